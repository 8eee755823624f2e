using System.IO;
using Xunit;

[Collection("in-process")]
public class SaveTests
{
    [Fact]
    public void ACorruptSaveFileIsMovedAsideAndLoadingGoesOnWithoutIt()
    {
        InProcess.Up();
        string tFile = CSaveLoad.GetFileName("save");
        Directory.CreateDirectory(Path.GetDirectoryName(tFile));
        File.WriteAllText(tFile, "not a save");
        SaveData.Load();
        Assert.True(File.Exists(tFile + "~"));
        Assert.False(File.Exists(tFile));
    }
}
