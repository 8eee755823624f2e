/*
 * Shows one piece of text content in either a legacy UI Text or a TextMeshPro component. It
 * applies a portrait or landscape font setup, and applies it again on every screen size change.
 * SetText fills the component from an HTML node's inner markup and marks loading as done. The
 * container and interpreter are kept in protected fields, and the virtual members can be
 * overridden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HtmlAgilityPack;

public class TextElement : MonoBehaviour
{
    public enum Type { Text, Image }

    [SerializeField]
    protected Text _text;
    [SerializeField]
    protected TextMeshProUGUI _tmp;
    [SerializeField]
    protected FontData _fontLandscape;
    [SerializeField]
    protected FontData _fontPortrait;
	[SerializeField]
    private bool _activateOnShow;

    public bool ActivateOnShow { get { return _activateOnShow; } }
    public virtual bool DoneLoading { get; protected set; }
	public Type ContentType { get; protected set; }
	public string Content { get; protected set; }

    protected RectTransform _transform;
    protected BasicContent _container;
    protected XMLInterpreter _interpreter;
    protected Canvas _canvas;

	protected virtual void Awake()
	{
        // Paired with the removal in OnDestroy so that resizes no longer call a destroyed element.
        MobileEvents.AddOnScreenSizeChange(ApplyFont);

        // Looks for components only when neither is assigned: Text first, then TextMeshPro.
        if (_text == null && _tmp == null)
        {
            _text = GetComponent<Text>();
            if (_text == null)
            {
                _tmp = GetComponent<TextMeshProUGUI>();
            }
        }

        ApplyFont();

        _transform = transform as RectTransform;
	}

    protected virtual void Start()
	{
        _canvas = GetComponentInParent<Canvas>();
	}

    protected virtual void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(ApplyFont);
    }

	public virtual void SetText(HtmlNode aNode, XMLInterpreter aInterpreter)
    {
		// Empty or whitespace-only content removes the element; DoneLoading stays unset and
		// nothing else is stored.
		if (aNode.InnerHtml.Trim() == string.Empty)
        {
            Destroy(gameObject);
        	return;
        }

        if (_text != null)
        {
        	// The raw inner markup, tags included, becomes the displayed text.
        	_text.text = aNode.InnerHtml;
        }
        else
        {
        	_tmp.text = aNode.InnerHtml;
        }
		_interpreter = aInterpreter;
        ContentType = Type.Text;
		Content = aNode.InnerHtml;
		DoneLoading = true;
	}

	public void ApplyFont()
	{
        // With only one font set, that font is used in both orientations.
        if (_fontPortrait == null && _fontLandscape == null)
		{
            return;
		}

        if (_fontLandscape == null)
		{
			if (_text != null)
			{
                _fontPortrait.Apply(_text);
			}
			else
			{
                _fontPortrait.Apply(_tmp);
			}
        }
		else if (_fontPortrait == null)
		{
			if (_text != null)
			{
                _fontLandscape.Apply(_text);
			}
			else
			{
                _fontLandscape.Apply(_tmp);
			}
        }
		else
		{
            // With both fonts set, a square screen counts as landscape.
            if (Screen.width >= Screen.height)
            {
                if (_text != null)
                {
                    _fontLandscape.Apply(_text);
                }
                else
                {
                    _fontLandscape.Apply(_tmp);
                }
            }
            else
            {
                if (_text != null)
                {
                    _fontPortrait.Apply(_text);
                }
                else
                {
                    _fontPortrait.Apply(_tmp);
                }
            }
		}
    }

    public void SetContainer(BasicContent aContainer)
    {
        _container = aContainer;
    }
}
