/*
 * A hint element with a character: clicking toggles a text bubble and the character's show or hide
 * animation. SetText sets the hint text and the height. The first time any spark is seen, it
 * prefixes the intro line, adds 25 to the default height and saves that the spark was seen. Start
 * hides the bubble and colours the blocker for night or day mode.
 */
using HtmlAgilityPack;
using UnityEngine;
using UnityEngine.UI;

public class SparkElement : TextElement {
	
	private const string TEXT = "text";
	private const string HEIGHT = "height";

	[SerializeField] private DoozyUI.UIElement textContainer;
	
	[SerializeField] private Animator critterAnimator;

	[SerializeField] private Image blocker;

	[SerializeField] private float defaultHeight = 100;

	[SerializeField] private string sparkIntroText = "Hola, soy Edi. Mi primer consejo es: ";

	private bool shown = false;

	protected override void Start() {
		base.Start();
		textContainer.Hide(true);

		if (SaveData.Inst.nightMode) {
			blocker.color = GlobalValues.BookData.nightBGColor;
		} else {
			blocker.color = GlobalValues.BookData.dayBGColor;
		}
	}

	public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter) {
		_interpreter = aInterpreter;

		var tAttr = aNode.Attributes[TEXT];

		if (tAttr != null) {

			if (SaveData.Inst.sparkSeen) {
				_tmp.text = tAttr.Value;
			} else {
				defaultHeight += 25;
				_tmp.text = sparkIntroText + tAttr.Value;
				SaveData.Inst.sparkSeen = true;
			}
			
		}

		tAttr = aNode.Attributes[HEIGHT];
		float tHeight = defaultHeight;
		bool correct = false;
		
		if (tAttr != null) {
			correct = float.TryParse(tAttr.Value, out tHeight);
			// A missing, unparsable or zero height falls back to defaultHeight, which already
			// includes the first-time extra 25.
			if (!correct || tHeight == 0) {
				tHeight = defaultHeight;
				print("ERROR: incorrect Spark height [" + tAttr.Value + "], setting default");
			}
		}

		_transform.sizeDelta = new Vector2(_transform.sizeDelta.x, tHeight);
		
		DoneLoading = true;
	}

	public void OnClick() {
		if (!shown) {
			textContainer.Show(false);
			critterAnimator.SetTrigger("show");
		} else {
			textContainer.Hide(false);
			critterAnimator.SetTrigger("hide");
		}
		// Toggled after the call, so the next click does the opposite.
		shown = !shown;
	}
}
