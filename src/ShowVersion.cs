/*
 * Shows a configurable prefix followed by the application version in bold, using TextMeshPro rich
 * text tags.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class ShowVersion : MonoBehaviour {

	[SerializeField]
	private string _version = "v";

	private void Start()
	{
		TextMeshProUGUI tTxt = GetComponent<TextMeshProUGUI>();
		tTxt.text = _version + "<b>"+ Application.version + "</b>";
	}
}
