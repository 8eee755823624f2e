/*
 * Strips every char.IsWhiteSpace character, including tabs and line breaks, from a string.
 */
using System.Linq;

/// <summary>
/// String helpers.
/// </summary>
public static class CStrings {

	public static string RemoveWhitespaces(string aText)
	{
		return new string(aText.Where(c => !char.IsWhiteSpace(c)).ToArray());
	}
}
