/*
 * Turns a node into a vocabulary entry. The inner HTML becomes the text, and the title,
 * description, clause and audio attributes fill their fields when present. The extra attribute is
 * split on commas into a list. The element counts as loaded at once, and Show hands the entry to
 * ActivityButtons.
 */
using HtmlAgilityPack;
using UnityEngine;

public class CWordCompleteElement : TextElement {

	private const string TITLE = "title";
	private const string DESCRIPTION = "description";
	private const string CLAUSE = "clause";
	private const string AUDIO = "audio";
	private const string EXTRA = "extra";
	private Vocabulary.BaseData _data;

	public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter) {
		_data = new Vocabulary.BaseData() {
			Text = aNode.InnerHtml
		};
		
		HtmlAttribute tAttr = aNode.Attributes[TITLE];

		if (tAttr != null) {
			_data.Title = tAttr.Value;
		}
		
		tAttr = aNode.Attributes[DESCRIPTION];

		if (tAttr != null) {
			_data.Description = tAttr.Value;
		}

		tAttr = aNode.Attributes[CLAUSE];

		if (tAttr != null) {
			_data.Clause = tAttr.Value;
		}

		tAttr = aNode.Attributes[AUDIO];

		if (tAttr != null) {
			_data.Audio = tAttr.Value;
		}
		
		tAttr = aNode.Attributes[EXTRA];

		if (tAttr != null) {
			// The entries are added exactly as written, so any spaces after the commas remain.
			var tSplit = tAttr.Value.Split(new char[]{','});

			for (int i = 0; i < tSplit.Length; i++) {
				_data.extra.Add(tSplit[i]);
			}
		}

		DoneLoading = true;
	}

	public void Show() {
		ActivityButtons.Inst.ShowVocabulary(_data);
	}
}
