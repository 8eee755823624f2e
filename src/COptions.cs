/*
 * Holds client options (the saved app version, the data folder and remembered usernames) as a
 * lazily loaded shared instance saved through CSaveLoad. The data folder starts as Unity's
 * persistent data path. A settings text file one level above Application.dataPath can override it,
 * and that file is read again after loading so it wins over the saved value. Loading also hands
 * ExecuteNextFrame a callback that checks the server's client configuration, may show the update
 * popup, and saves. CompareVersions drives both that check and the test for saved data that is too
 * old.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

[Serializable]
public class COptions
{
    /// <summary>
    /// Shape of the server's client configuration JSON; below, only latest_version_win is read.
    /// </summary>
    public class ClientConfiguration
    {
        public string latest_version_win;
        public string latest_build_win;
        
        public string latest_version_linux;
        public string latest_build_linux;
        
        public string latest_version_osx;
        public string latest_build_osx;

        public string latest_data_version;

        public object[] builds;
    } 

    private const string SETTINGS_FILE = "../settings.txt";
    private const string DATA_PATH = "data_path";

    private const string FILENAME = "options";

    private static COptions _inst;

    public string appVersion;
    public string dataPath;

    public List<string> usernames;

    public COptions()
    {
        usernames = new List<string>();
        dataPath = Application.persistentDataPath;

        // Applied even to the default instance that Load then hands to CSaveLoad.
        ApplySettingsFile();
    }

    public static COptions Inst
    {
        get
        {
            if (_inst == null)
            {
                Load();
            }
            return _inst;
        }
    }

    public static void Load()
    {
        _inst = new COptions();
        CSaveLoad.Load<COptions>(ref _inst, FILENAME);

        if (_inst.usernames == null)
        {
            _inst.usernames = new List<string>();
        }

        // Loading replaces dataPath, so the settings file is applied again to keep its override.
        _inst.ApplySettingsFile();

        GlobalValues.ExecuteNextFrame(() =>
        {
            // Inside this callback, Save runs right after the request is issued and does not wait
            // for its response.
            CConnection.Inst.Get(CConnection.ClientConfigurationUrl(), r =>
            {
                // Offline there is no configuration to compare with.
                if (r.isNetworkError || r.isHttpError) { return; }
                Debug.Log("" + r.downloadHandler.text);
                ClientConfiguration tConfig = JsonConvert.DeserializeObject<ClientConfiguration>(r.downloadHandler.text);

                string tLatestAppVersion = tConfig.latest_version_win;
                // Only the Windows field is compared, on every platform; a result above 0 means
                // the running version is lower than the latest.
                if (CompareVersions(Application.version, tLatestAppVersion, true) > 0)
                {
                    MainMenu.Inst.ShowUpdatePopup();
                }
            });
            
            Save();
        }, 1);
    }

    public static void Save()
    {
        CSaveLoad.Save<COptions>(_inst, FILENAME);
    }

    public static void Reset()
    {
        _inst = new COptions();
        Save();
    }
    
    private void ApplySettingsFile()
    {
        if (File.Exists(Application.dataPath + "/" + SETTINGS_FILE))
        {
            StreamReader tReader = File.OpenText(Application.dataPath + "/" + SETTINGS_FILE);
            while (tReader.Peek() >= 0)
            {
                string tLine = tReader.ReadLine();
                Debug.Log(tLine);

                // Lines without '=' give a single item and are skipped; any text after a second
                // '=' is dropped, since only the first two items are used.
                string[] tItems = tLine.Split('=');
                if (tItems.Length >= 2)
                {
                    ApplyItem(tItems);
                }
            }
            tReader.Close();
        }
    }

    private void ApplyItem(string[] items)
    {
        string tKey = items[0].Trim();
        string tValue = items[1].Trim();
        Debug.Log("Key: " + tKey + ", Value: " + tValue);
        // data_path is the only recognised key; other keys are only logged.
        if (tKey == DATA_PATH)
        {
            dataPath = tValue;
            // An empty path, or one whose root drive does not exist, falls back to the default.
            string tRootPath = string.IsNullOrEmpty(dataPath.Trim()) ? string.Empty : Path.GetPathRoot(dataPath);
            // A relative path has an empty root, so it falls back to the default as well.
            if (string.IsNullOrEmpty(dataPath.Trim()) || !Directory.Exists(tRootPath))
            {
                dataPath = Application.persistentDataPath;
            }
        }
    }

    public void AddUsername(string aUsername)
    {
        if (usernames == null)
        {
            usernames = new List<string>();
        }
        // Keeps each name once, with a case-sensitive comparison.
        if (!usernames.Contains(aUsername))
        {
            usernames.Add(aUsername);
        }
    }

    /// <summary>
    /// Returns 1 when version1 is lower, -1 when it is higher and 0 when they are equal. It
    /// compares major, then minor, and the patch part only if compareLastDigit is set. A
    /// non-numeric part in version1 gives 1, and one in version2 gives -1. Each version needs at
    /// least two dot-separated parts, or three with compareLastDigit, or indexing throws. Example:
    /// 1.4.2 against 1.5.0 ties on 1, then 4 &lt; 5 returns 1.
    /// </summary>
    public static int CompareVersions(string version1, string version2, bool compareLastDigit)
    {
        string[] tVersionArray1 = version1.Split('.');
        string[] tVersionArray2 = version2.Split('.');
 
        int tFirstValue = 0;
        int tSecondValue = 0; 
        bool tIsValid = false;
 
        tIsValid = Int32.TryParse(tVersionArray1[0], out tFirstValue);
        if(!tIsValid)
        {
            return 1;
        }
 
        tIsValid = Int32.TryParse(tVersionArray2[0], out tSecondValue);
        if (!tIsValid)
        {
            return -1;
        }
 
        if (tFirstValue < tSecondValue)
        {
            return 1;
        }
        else if (tFirstValue > tSecondValue)
        {
            return -1;
        }

        tIsValid = Int32.TryParse(tVersionArray1[1], out tFirstValue);
        if(!tIsValid)
        {
            return 1;
        }
 
        tIsValid = Int32.TryParse(tVersionArray2[1], out tSecondValue);
        if (!tIsValid)
        {
            return -1;
        }
 
        if (tFirstValue < tSecondValue)
        {
            return 1;
        }
        else if (tFirstValue > tSecondValue)
        {
            return -1;
        }

        // Without compareLastDigit, 1.4.2 and 1.4.9 compare as 0.
        if (compareLastDigit)
        {
            tIsValid = Int32.TryParse(tVersionArray1[2], out tFirstValue);
            if(!tIsValid)
            {
                return 1;
            }
    
            tIsValid = Int32.TryParse(tVersionArray2[2], out tSecondValue);
            if (!tIsValid)
            {
                return -1;
            }
    
            if (tFirstValue < tSecondValue)
            {
                return 1;
            }
            else if (tFirstValue > tSecondValue)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        return 0;
    }

    public bool IsSavedDataVersionTooOld()
    {
        Debug.Log("saved appVersion: " + appVersion);

        // A missing, empty or 0.0.0 saved version counts as too old.
        if (appVersion == null || appVersion == "0.0.0" || appVersion == string.Empty)
        {
            Debug.Log("Data version too old!");
            return true;
        }

        // The patch part is ignored: running 2.1.0 against saved 2.0.5 gives -1, so too old;
        // running 2.0.9 against saved 2.0.1 gives 0, so not.
        int tDiff = CompareVersions(Application.version, appVersion, false);
        if (tDiff < 0)
        {
    	    return true;
        }

        return false;
    }

    public void SetAppVersion()
    {
        // Records the running version and saves at once, so that IsSavedDataVersionTooOld compares
        // against it on the next run.
        appVersion = Application.version;
    	Save();
    }
}
