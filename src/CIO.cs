using System.IO;

/// <summary>
/// File system helpers.
/// </summary>
public static class CIO {

	public static void RemoveDirectoryAndAllItsContent(string aPath)
	{
		if (Directory.Exists(aPath))
		{
			Directory.Delete(aPath, true);
		}
	}
}
