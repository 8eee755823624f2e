/*
 * Keeps target renderers stretched to a TextMeshPro text's width. When the text changes, it forces
 * a mesh update, sets the RectTransform width to the rendered width, and rescales each target on x
 * to match. An empty rendered width resets the x scale to 1.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TextMeshPro))]
[ExecuteInEditMode]
public class TMProAdjuster : MonoBehaviour
{
    [SerializeField]
    private Renderer[] _targets;
    private string _textCache;
    private TextMeshPro _tmp;
    private RectTransform _transform;

    private RectTransform rectTransform
    {
        get
        {
            if (_transform == null)
            {
                _transform = GetComponent<RectTransform>();
            }

            return _transform;
        }
    }

    private void Awake()
    {
        _tmp = GetComponent<TextMeshPro>();
    }

    // Update is called once per frame
    private void Update()
    {
		if (_textCache != _tmp.text)
		{
			Vector3 s = rectTransform.sizeDelta;
			_tmp.ForceMeshUpdate();


			if (_tmp.renderedWidth == 0)
			{
				for (int i = 0; i < _targets.Length; i++)
				{
					Renderer r = _targets[i];

					s = r.transform.localScale;
					s.x = 1;
					r.transform.localScale = s;
				}
			}
			else
			{
				s.x = _tmp.renderedWidth;
				rectTransform.sizeDelta = s;

				for (int i = 0; i < _targets.Length; i++)
				{
					Renderer r = _targets[i];

					s = r.transform.localScale;
					// Divides by the renderer's unscaled width: a bounds width of 4 at scale 2
					// gives a base of 2, so a rendered width of 6 gives scale 3.
					s.x = _tmp.renderedWidth / ((r.bounds.extents.x * 2) / r.transform.localScale.x);
					r.transform.localScale = s;
				}
			}
			_textCache = _tmp.text;
		}
    }
}
