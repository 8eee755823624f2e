/*
 * Moves keyboard focus through a fixed list of Selectables with Tab, wrapping around at both ends
 * of the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CTextInputNav : MonoBehaviour {

    [SerializeField]
    private Selectable[] _list;

	void Update () {

        bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            int i = GetCurrentIndex();
            // Shift+Tab moves to the next index and plain Tab to the previous one.
            if(shift)
            {
                i += 1;
            }
            else
            {
                i -= 1;
            }

            if (i < 0)
            {
                i = _list.Length - 1;
            }
            else if (i >= _list.Length)
            {
                i = 0;
            }
            _list[i].Select();
        }
		
	}

    /// <summary>
    /// When nothing is selected, or the selection is outside the list, this returns the last index,
    /// so plain Tab then lands on the second-to-last entry and Shift+Tab wraps to the first.
    /// </summary>
    int GetCurrentIndex()
    {
        if(EventSystem.current.currentSelectedGameObject == null)
        {
            return _list.Length - 1;
        }

        for (int i = 0; i < _list.Length; i++)
        {
            if(EventSystem.current.currentSelectedGameObject == _list[i].gameObject)
            {
                return i;
            }
        }

        return _list.Length - 1;
    }
}
