/*
 * Holds a set of alternative children and shows one at a time. Unless _leaveStructureAsIs is set,
 * Start moves it under the nearest parent TemplateBase and stretches it to fill that page.
 * ShowContent activates this object and only the chosen child.
 */
using UnityEngine;

public class ExtraContent : MonoBehaviour
{
    [SerializeField] private GameObject[] _content;
    [SerializeField] private bool _leaveStructureAsIs;

	private void Start()
	{
        MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);

        if(!_leaveStructureAsIs)
        {
            var rectTransform = GetComponent<RectTransform>();
            rectTransform.SetParent(GetComponentInParent<TemplateBase>().transform);
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
        }
	}

    private void OnDestroy()
    {
		MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }

    public void ShowContent(int aIndex)
    {
        gameObject.SetActive(true);

        // Every child except aIndex is switched off, and the index must fall inside the array.
        for(int i = 0; i < aIndex; ++i)
        {
            _content[i].SetActive(false);
        }

        _content[aIndex].SetActive(true);

        for(int i = aIndex + 1; i < _content.Length; ++i)
        {
            _content[i].SetActive(false);
        }
    }

    private void OnScreenSizeChange()
    {
        // A landscape or square screen hides the panel, and in this class only ShowContent shows
        // it again.
        if(Screen.width >= Screen.height)
        {
            gameObject.SetActive(false);
        }
    }
}
