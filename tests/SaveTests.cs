using System.IO;
using UnityEngine;
using Xunit;

[Collection("in-process")]
public class SaveTests
{
    [Fact]
    public void SavesComeBackFromTheDataFolderAndACorruptOneIsSetAside()
    {
        InProcess.Up();
        SaveData.Inst.fontSizeMod = 3;
        SaveData.Save();
        CGameSave.Inst.SetGameStars(10, 500, 2, 20);
        CGameSave.Save();
        COptions.Inst.SetAppVersion();
        COptions.Save();

        SaveData.Load();
        CGameSave.Load();
        COptions.Load();
        Assert.Equal(3, SaveData.Inst.fontSizeMod);
        Assert.Equal(2, CGameSave.Inst.GameScore(10, 500));
        Assert.Equal(Application.version, COptions.Inst.appVersion);

        string tFile = CSaveLoad.GetFileName("save");
        File.WriteAllText(tFile, "not a save");
        SaveData.Load();
        Assert.True(File.Exists(tFile + "~"));
        Assert.False(File.Exists(tFile));
        Assert.Equal(0, SaveData.Inst.fontSizeMod);
    }
}
