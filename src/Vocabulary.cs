using System.Collections.Generic;

/// <summary>
/// Vocabulary word data, read from a page's wordcomplete tag.
/// </summary>
public class Vocabulary {

	public class BaseData
	{
		public string Text;
		public string Title;
		public string Description;
		public string Clause;
		public string Audio;
		public List<string> extra = new List<string>();
	}
}
