using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Makes a TextMeshPro text act as a link: it turns blue under the mouse, black when the mouse
/// leaves, and opens url on click.
/// </summary>
public class HyperlinkText : MonoBehaviour
{
	[SerializeField] private string url;
	private TextMeshProUGUI text;

	// Use this for initialization
	void Start()
	{
		text = GetComponent<TextMeshProUGUI>();
	}

	private void OnMouseEnter()
	{
		text.color = Color.blue;
	}

	private void OnMouseExit()
	{
		text.color = Color.black;
	}

	private void OnMouseDown()
	{
		OpenLink();
	}

	public void OpenLink()
	{
		print("Abriendo url: " + url);
		Application.OpenURL(url);
	}
}
