/*
 * Keeps the player's persistent state in one lazily loaded instance. It covers progress per unit
 * and page with vocabulary placements, volumes, tutorial and rating flags, the trivia record and
 * text display preferences. Inst loads on first access, and Save writes the current instance under
 * a fixed file name through CSaveLoad. Reset replaces the instance with defaults, saves it, wipes
 * PlayerPrefs, reapplies volumes and raises onReset. Page timing can also be posted to a server,
 * with retries after failures.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SaveData
{
    public const int MAX_SCORE = 3;

    /// <summary>
    /// Raised at the end of Reset, after the new defaults are saved and volumes are reapplied.
    /// </summary>
    public static System.Action onReset;

    private const string FILENAME = "save";
    private static SaveData _inst;

    public Dictionary<int, Dictionary<int, PageData>> units;
    public float masterVolume = 1f;
    public float fxVolume = 1f;
    public float musicVolume = 1f;
    public float voiceVolume = 1f;
    public bool studentTutorial = false;
    public bool teacherTutorial = false;
    public bool ratedStudent = false;
    public bool ratedTeacher = false;
    public bool deckTutorialSeen = false;
    public bool ttGameTutorialSeen = false;
    public bool sparkSeen = false;

    public bool newCardNotificationSeen = true;

    public int triviaRecord = 5;

    /// <summary>
    /// Added to FontData sizes and best-fit limits when a preset opts into saved sizes.
    /// </summary>
    public int fontSizeMod = 0;

    public bool nightMode = false;

    public bool smallCaps = false;

    /// <summary>
    /// Passed by FontData to the GlobalValues font lookups; when a lookup returns null, the
    /// preset's own font is used.
    /// </summary>
    public string font = string.Empty;

    public SaveData()
    {
        units = new Dictionary<int, Dictionary<int, PageData>>();
        masterVolume = 1f;
        fxVolume = 1f;
        musicVolume = 1f;
        voiceVolume = 1f;
        studentTutorial = false;
        teacherTutorial = false;
        ratedStudent = false;
        ratedTeacher = false;
    }

    //Singleton
    public static SaveData Inst
    {
        get
        {
            // The first read of Inst triggers a load, so callers need not call Load themselves.
            if (_inst == null)
            {
                Load();
            }
            return _inst;
        }
    }

    public static void Load()
    {
        // A fresh instance is created first and passed by ref, so CSaveLoad starts from the
        // default field values.
        _inst = new SaveData();
        CSaveLoad.Load<SaveData>(ref _inst, FILENAME);
    }

    public static void Save()
    {
        CSaveLoad.Save<SaveData>(_inst, FILENAME);
    }

    public static void Reset()
    {
        _inst = new SaveData();
        Save();

        // PlayerPrefs are wiped as well, so a reset also clears values stored outside the save
        // file.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        GlobalValues.SetVolumes();

        if (onReset != null)
            onReset();
    }

    /// <summary>
    /// Creates the unit's page map on first use and replaces any earlier entry for the page. The
    /// given PageData object is stored as is, so later changes to that object also show here.
    /// </summary>
    public void SetData(int aUnit, int aPage, PageData aData)
    {
        if (units == null)
        {
            units = new Dictionary<int, Dictionary<int, PageData>>();
        }
        Dictionary<int, PageData> pages;
        if (units.ContainsKey(aUnit))
        {
            pages = units[aUnit];
        }
        else
        {
            pages = new Dictionary<int, PageData>();
            units.Add(aUnit, pages);
        }
        if (pages.ContainsKey(aPage))
        {
            pages[aPage] = aData;
        }
        else
        {
            pages.Add(aPage, aData);
        }
    }
    
    public static void UploadPageData(int aUnit, int aPage, PageData aData)
    {
        // time_spent is sent as an integer thousandth count: a timeSpent of 2.5 becomes 2500, and
        // 2.0004 floors to 2000. The URL is chosen per profile id from
        // CConnection.PageStatsAddTime.
        var dataDic = new Dictionary<string,string>
        {
            {"profile", CConnection.UserProfile.id.ToString()},
            {"unit", aUnit.ToString()},
            {"page", aPage.ToString()},
            {"time_spent", Mathf.FloorToInt(aData.timeSpent * 1000).ToString()},
            {"extra", string.Empty}
        };

        UploadDataRec( CConnection.PageStatsAddTime[ CConnection.UserProfile.id ], dataDic);
    }

    public static void UploadDataRec(string aURL, Dictionary<string, string> aData)
    {
        // On success nothing more happens. On an HTTP or network error, the same URL and form data
        // are posted again through ExecuteAfterTime with a delay argument of 30. This repeats with
        // no cap until a request succeeds.
        CConnection.Inst.Post(aURL, aData, (aRequest) =>
        {
            if(aRequest.isHttpError || aRequest.isNetworkError)
            {
                GlobalValues.ExecuteAfterTime(()=>
                {
                    UploadDataRec(aURL, aData);
                }, 30);
            }
        });
    }

    /// <summary>
    /// A missing unit or page gives a new PageData that is not stored, so edits to it last only if
    /// it is passed to SetData.
    /// </summary>
    public PageData GetData(int aUnit, int aPage)
    {
        Dictionary<int, PageData> pages;
        if (units.ContainsKey(aUnit))
        {
            pages = units[aUnit];
        }
        else
        {
            return new PageData();
        }
        if (pages.ContainsKey(aPage))
        {
            return pages[aPage];
        }
        return new PageData();
    }

    /// <summary>
    /// Counts seenOnce pages across the singleton's units rather than this instance's, and returns
    /// as soon as the count reaches aNumOfPages. With an argument of 0 it still needs at least one
    /// seen page to return true.
    /// </summary>
    public bool PagesSeen(int aNumOfPages)
    {
        int numSeen = 0;
        foreach (var unit in Inst.units)
        {
            foreach (var page in unit.Value)
            {
                if (page.Value.seenOnce)
                {
                    numSeen++;
                    if (numSeen >= aNumOfPages)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void SetTriviaRecord(int record)
    {
        triviaRecord = record;
    }
    
    public int GetTriviaRecord()
    {
        return triviaRecord;
    }

    [System.Serializable]
    public class VocabularyData
    {
        public List<Vector2> positions;
        public List<int> drops;
        public int id;
        /// <summary>
        /// Recreates the list if it is null, so callers always get a usable list.
        /// </summary>
        public List<int> Drops
        {
            get
            {
                if(drops == null)
                {
                    drops = new List<int>();
                }
                return drops;
            }
        }
        public VocabularyData()
        {
            positions = new List<Vector2>();
            drops = new List<int>();
        }
    }

    /// <summary>
    /// A plain serializable x/y pair. Its implicit conversions let positions accept and return
    /// UnityEngine.Vector2 values directly.
    /// </summary>
    [System.Serializable]
    public struct Vector2 {
        public float x;
        public float y;

        public static implicit operator Vector2(UnityEngine.Vector2 v) {
            return new Vector2 {
                x = v.x,
                y = v.y
            };
        }

        public static implicit operator UnityEngine.Vector2(Vector2 v) {
            return new UnityEngine.Vector2(v.x, v.y);
        }
    }

    [System.Serializable]
    public class PageData
    {
        public bool cleared;
        public bool seenOnce;
        public float timeSpent;
        public List<VocabularyData> vocabulary;

        public List<VocabularyData> Vocabulary
        {
            get
            {
                if(vocabulary == null)
                {
                    vocabulary = new List<VocabularyData>();
                }
                return vocabulary;
            }
        }

        /// <summary>
        /// Returns the first entry with the given id, or null when none matches.
        /// </summary>
        public VocabularyData vocabularyDataForId(int id) {

            Debug.Log("vocabulary is null; " + (vocabulary == null));
            return Vocabulary.Find(v => v.id == id);
        }

        /// <summary>
        /// Replaces the first entry whose id matches; otherwise appends the given data.
        /// </summary>
        public void setVocabularyData(int id, VocabularyData data) {
            int i = Vocabulary.FindIndex(v => v.id == id);
            if (i >= 0) {
                Vocabulary[i] = data;
            } else {
                Vocabulary.Add(data);
            }
        }

        public PageData()
        {
            cleared = false;
            seenOnce = false;
            vocabulary = new List<VocabularyData>();
        }

        /// <summary>
        /// The vocabulary list is new, but its VocabularyData entries are the same objects, so
        /// editing an entry affects both copies.
        /// </summary>
        public PageData Clone()
        {
            return new PageData
            {
                cleared = cleared,
                seenOnce = seenOnce,
                vocabulary = new List<VocabularyData>(Vocabulary),
                timeSpent = timeSpent
            };
        }
    }
}
