using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Fills and shows a unit's index popup with its number, title and stars, and gives the unit data
/// the default section names. A unit with only one section skips the popup's show animation and
/// loads the book at part 0.
/// </summary>
public class IndexPopup : MonoBehaviour
{

	[SerializeField] private UnitStars _stars;
	[SerializeField] private TextMeshProUGUI _unitNumText;
	[SerializeField] private TextMeshProUGUI _unitTitle;
	/// <summary>
	/// Static, so every IndexPopup shares one array, which Awake also hands to Index.Inst.
	/// </summary>
	[SerializeField] static private string[] _defaultSectionNames = new string[] { "Introducción", "Experimento", "Para pensar", "Actividades", "Desafíos" };
	[SerializeField] private CSectionButton[] _buttons;
	private DoozyUI.UIElement _uiElement;

	void Awake()
	{
		_uiElement = GetComponent<DoozyUI.UIElement>();
		Index.Inst._defaultSectionNames = _defaultSectionNames;
	}

	public void Show(int aUnit, CCourse.Unit aData, bool containsOnlyOneSection)
	{
		gameObject.SetActive(true);
		if (!containsOnlyOneSection)
		{
			// The show animation is deferred through GlobalValues.ExecuteNextFrame.
			GlobalValues.ExecuteNextFrame(() => { _uiElement.Show(false); }, 1);
		}
		aData.SetSectionNames(_defaultSectionNames);
		_unitNumText.text = UnitButton.GetUnitNumber(aUnit);
		_unitTitle.text = aData.title;
		_stars.Unit = aUnit;
		if (containsOnlyOneSection)
		{
			MainMenu.Inst.LoadBookAtPart(0);
		}
	}

	public static string[] GetDefaultSectionNames()
	{
		return _defaultSectionNames;
	}
}
