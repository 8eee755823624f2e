/*
 * Tests the save layer in the test process. A save file that can't be read, or that holds another
 * type, is moved aside with a "~" suffix when loaded. A page's vocabulary is created when it is
 * null, and a clone's vocabulary is separate from the original's. An empty data_path in the
 * settings file leaves the data folder at the default. xUnit runs tests of the "in-process"
 * collection one after another.
 */
using System.IO;
using UnityEngine;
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
        // A file holding data of another type is moved aside too.
        CSaveLoad.Save("not a SaveData", "save");
        SaveData.Load();
        Assert.False(File.Exists(tFile));
    }

    [Fact]
    public void APagesVocabularyIsSetOnASaveWithoutOneAndACloneKeepsItsOwn()
    {
        SaveData.PageData tPage = new SaveData.PageData { vocabulary = null };
        tPage.setVocabularyData(1, new SaveData.VocabularyData { id = 1 });
        // A change through the clone must leave the original's list at one entry.
        tPage.Clone().setVocabularyData(2, new SaveData.VocabularyData { id = 2 });
        Assert.Equal(new[] { 1 }, tPage.Vocabulary.ConvertAll(v => v.id));
    }

    [Fact]
    public void AnEmptyDataPathInTheSettingsFileKeepsTheDefaultFolder()
    {
        InProcess.Up();
        string tSettings = Application.dataPath + "/../settings.txt";
        File.WriteAllText(tSettings, "data_path = \n");
        string tPath = new COptions().dataPath;
        // The file is deleted before the assert, so a failure does not leave it behind for other
        // tests.
        File.Delete(tSettings);
        Assert.Equal(Application.persistentDataPath, tPath);
    }
}
