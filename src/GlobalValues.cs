/*
 * Holds the app's shared state and services in one object that is kept across scenes. Awake keeps
 * the first instance, destroys later copies and applies the saved volumes. Static fields carry the
 * current course, unit and game list between scenes; LoadBook or LoadDefaultUnit set them, and
 * LoadingScreen performs the scene changes. Setting methods write into SaveData, save it, and
 * reapply volumes or fonts. Images and audio are read as files under the data path's assets folder
 * and are downloaded from the media server when missing; images are cached by path. These
 * coroutines run on the kept instance, so they survive scene changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using RhoTools.Audio;

/// <summary>
/// App-wide state and services kept across scenes (loading, timing, current unit and game, media, volumes, fonts); the first one lives on.
/// </summary>
public class GlobalValues : MonoBehaviour
{
    /// <summary>
    /// Build indices handed to LoadingScreen.Load, which loads the scene by its build index.
    /// </summary>
    public const int MainMenuScene = 1;
    public const int BookScene = 2;
    public const int GameMapScene = 3;
    public const int DeckScene = 4;
    public const int GameTutorialScene = 5;
    public const int CardGameScene = 6;

    // Score of each answer in a mini-game.
    public const int RightAnswerPoints = 10;
    public const int WrongAnswerPoints = 0;
    /// <summary>
    /// A retry is a right answer given after a wrong one on the same question.
    /// </summary>
    public const int RetryAnswerPoints = 5;

    // Seconds a swipe is sampled to tell its direction.
    public const float SampleTime = 0.1f;

    /// <summary>
    /// Includes both slashes, so AssetFile can join the data path and the name directly.
    /// </summary>
    private const string ASSETS_FOLDER = "/assets/";

    public static GlobalValues Inst { get; private set; }

    [SerializeField]
    private BookData _bookData;
    [SerializeField]
    private CardData _cardData;
    [SerializeField]
    private FontData[] _fontDatas;
    [SerializeField]
    private Font[] _fonts;
    [SerializeField]
    private TMP_FontAsset[] _tmpFonts;
    [SerializeField]
    private Sprite _missingImage;
    [SerializeField]
    private float _mobileFontMultiplier = 1.5f;
    public Sprite _loadingImage;
    public float _standaloneMarginPercent;
    public float _standaloneScalePercent;
    public int minScreenWidth = 600;
    public int minScreenHeight = 1200;
    public bool InCardGame;

    // Book and game state.
    public static CCourse.Unit currentUnit;
    /// <summary>
    /// Same value as currentUnit under another name.
    /// </summary>
    public static CCourse.Unit BookUnit { get { return currentUnit; } }
    public static CCourse currentCourse;
    /// <summary>
    /// Starts empty, so GamesLength reads 0 before any unit is loaded.
    /// </summary>
    public static CCourse.Game[] GamesList = new CCourse.Game[0];
    public static int currentGame;
    public static bool loadGames;
    public static int bookPage;
    public static bool startInPage;
    public static bool startUnitAtPart;
    public static int unitProgression;

    // Main menu state; it opens on its login menu (1) until told otherwise.
    public static int menu = 1;
    public static bool afterSearchButtons;
    public static string lastSearch = string.Empty;
    public static bool contentDownloaded;
    public static int maxGameLevel = 1;
    public static bool dontBotherRating;

    /// <summary>
    /// Game types by name, filled by SetGameDict; lookups before that fall back to their defaults.
    /// </summary>
    private static readonly Dictionary<string, TemplatePrefabs.GameName> _games = new Dictionary<string, TemplatePrefabs.GameName>();
    /// <summary>
    /// Sprites from LoadImage, keyed by asset path; being static, they outlive scene changes.
    /// </summary>
    private static readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
    private static Action<bool> _teacherModeCallbacks;

    private void Awake()
    {
        // A later copy, such as one from reloading the scene that holds this object, destroys
        // itself so that Inst stays the first.
        if (Inst != null && Inst != this)
        {
            Destroy(gameObject);
            return;
        }
        Inst = this;
        DontDestroyOnLoad(gameObject);
        // Volumes come from SaveData, so SaveData.Inst must be ready this early.
        SetVolumes();
    }

    // ---- State ----

    public static int GamesLength
    {
        get { return GamesList.Length; }
    }

    public static CCourse.Game GameData
    {
        // Throws when currentGame is outside GamesList, for example 0 with an empty list.
        get { return GamesList[currentGame]; }
    }

    public static BookData BookData
    {
        get { return Inst._bookData; }
    }

    public CardData GetCardData()
    {
        return _cardData;
    }

    public float MobileFontMultiplier
    {
        // Returns 1 off mobile, so sizes multiplied by it stay unchanged on desktop.
        get { return Application.isMobilePlatform ? _mobileFontMultiplier : 1f; }
    }

    public static bool TeacherMode
    {
        get { return CConnection.LoggedIn && CConnection.UserProfile.is_teacher; }
    }

    public static void AddTeacherModeCallback(Action<bool> aCallback)
    {
        // Delegates combine, so adding a callback twice makes it run twice, and each removal takes
        // off one copy.
        _teacherModeCallbacks += aCallback;
    }

    public static void RemoveTeacherModeCallback(Action<bool> aCallback)
    {
        _teacherModeCallbacks -= aCallback;
    }

    // Number of games of the unit at that index of the current course.
    public static int UnitGameCount(int aUnitIndex)
    {
        if (currentCourse == null || aUnitIndex < 0 || aUnitIndex >= currentCourse.units.Length)
        {
            // With no course or an index out of range, it falls back to the game count of the
            // loaded unit.
            return GamesLength;
        }
        return currentCourse.units[aUnitIndex].games.Length;
    }

    // ---- Frames and time ----

    public static void ExecuteNextFrame(Action aAction, int aFrames = 1)
    {
        // With aFrames 0 the action runs at once, inside this call.
        Inst.StartCoroutine(AfterFrames(aAction, aFrames));
    }

    public static void ExecuteAfterTime(Action aAction, float aSeconds)
    {
        Inst.StartCoroutine(AfterTime(aAction, aSeconds));
    }

    private static IEnumerator AfterFrames(Action aAction, int aFrames)
    {
        for (int i = 0; i < aFrames; i++)
        {
            yield return null;
        }
        aAction();
    }

    private static IEnumerator AfterTime(Action aAction, float aSeconds)
    {
        yield return new WaitForSeconds(aSeconds);
        aAction();
    }

    // ---- Scenes ----

    public static void SetGameDict(TemplatePrefabs aPrefabs)
    {
        _games.Clear();
        foreach (TemplatePrefabs.GameName tGame in aPrefabs.games)
        {
            // Assigning by index means a repeated name keeps its last entry instead of throwing.
            _games[tGame.name] = tGame;
        }
    }

    public static int GetGameScene(string aType)
    {
        TemplatePrefabs.GameName tGame;
        // -1 marks an unknown game type.
        return _games.TryGetValue(aType, out tGame) ? tGame.scene : -1;
    }

    public static string GetGameName(string aType)
    {
        TemplatePrefabs.GameName tGame;
        // Unknown types show their raw type string.
        return _games.TryGetValue(aType, out tGame) ? tGame.publicName : aType;
    }

    public static void LoadMainMenu()
    {
        LoadingScreen.Load(MainMenuScene);
    }

    public static void LoadBook(CCourse.Unit aUnit, CCourse aCourse = null)
    {
        currentUnit = aUnit;
        // Without a course, the previous currentCourse stays.
        if (aCourse != null)
        {
            currentCourse = aCourse;
        }
        GamesList = aUnit.games ?? new CCourse.Game[0];
        LoadingScreen.Load(BookScene);
    }

    public static void LoadGame()
    {
        // Passing true keeps the overlay up until the card game scene calls DoneLoading.
        LoadingScreen.Load(CardGameScene, true);
    }

    // The book opened without a unit shows the first unit of the local courses.
    public void LoadDefaultUnit()
    {
        CCourse[] tCourses = CCourseRetriever.GetLocalCourses();
        foreach (CCourse tCourse in tCourses)
        {
            // Takes the first course that has a unit; if there is none, an empty Unit is set and
            // the course and game list keep their old values.
            if (tCourse.units.Length > 0)
            {
                currentCourse = tCourse;
                currentUnit = tCourse.units[0];
                GamesList = currentUnit.games ?? new CCourse.Game[0];
                return;
            }
        }
        currentUnit = new CCourse.Unit();
    }

    public static void UnloadUnusedAssets()
    {
        Resources.UnloadUnusedAssets();
    }

    public static void Logout()
    {
        CConnection.Logout();
        contentDownloaded = false;
        // The delegate is null when no callback is registered.
        if (_teacherModeCallbacks != null)
        {
            _teacherModeCallbacks(false);
        }
        LoadMainMenu();
    }

    public static void LogoutFromBook()
    {
        Logout();
    }

    public static void LogoutAndQuitFromBook()
    {
        Logout();
        Quit();
    }

    public static void Quit()
    {
        Application.Quit();
    }

    public static void OnMinimizeButtonClick()
    {
        // The window is minimized by the desktop player; the host records it.
        Application.Minimize();
    }

    // ---- Orientation ----

    public static void Portrait()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }

    public static void Landscape()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    public static void AutoRotate()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    // ---- Settings ----

    public static void Save()
    {
        SaveData.Save();
    }

    public static void SetVolumes()
    {
        AudioManager.MasterVolume = SaveData.Inst.masterVolume;
        AudioManager.MusicVolume = SaveData.Inst.musicVolume;
        AudioManager.FXVolume = SaveData.Inst.fxVolume;
    }

    public static void SetMasterVolume(float aVolume)
    {
        SaveData.Inst.masterVolume = aVolume;
        SetVolumes();
        // Each change is saved at once.
        Save();
    }

    public static void SetMusicVolume(float aVolume)
    {
        SaveData.Inst.musicVolume = aVolume;
        SetVolumes();
        Save();
    }

    public static void SetFXVolume(float aVolume)
    {
        SaveData.Inst.fxVolume = aVolume;
        SetVolumes();
        Save();
    }

    public static void SetVoiceVolume(float aVolume)
    {
        SaveData.Inst.voiceVolume = aVolume;
        SetVolumes();
        Save();
    }

    public static void ModifyFontSize(int aDelta)
    {
        // The offset accumulates: +2 then -1 leaves +1, and ResetFontSize sets it back to 0.
        SaveData.Inst.fontSizeMod += aDelta;
        ApplyFonts();
    }

    public static void ResetFontSize()
    {
        SaveData.Inst.fontSizeMod = 0;
        ApplyFonts();
    }

    public static void SetNightMode(bool aValue)
    {
        SaveData.Inst.nightMode = aValue;
        ApplyFonts();
    }

    public static void SetFont(string aName)
    {
        SaveData.Inst.font = aName;
        ApplyFonts();
    }

    public static void SetSmallCaps(bool aValue, bool aApply)
    {
        SaveData.Inst.smallCaps = aValue;
        // With aApply false the value is only stored in memory; neither the texts nor the save
        // file change until the next ApplyFonts.
        if (aApply)
        {
            ApplyFonts();
        }
    }

    // Restyles every text with the saved settings, and keeps them.
    private static void ApplyFonts()
    {
        Save();
        foreach (FontData tFont in Inst._fontDatas)
        {
            tFont.Reapply();
        }
    }

    public static Font GetFontAsset(string aName)
    {
        // Matched by asset name; null when no font has that name.
        return Array.Find(Inst._fonts, f => f.name == aName);
    }

    public static TMP_FontAsset GetTMPFontAsset(string aName)
    {
        return Array.Find(Inst._tmpFonts, f => f.name == aName);
    }

    // ---- Images and audio: from <data>/assets/, fetched from the server once ----

    public static Sprite MissingImage
    {
        get { return Inst._missingImage; }
    }

    private static string AssetFile(string aName)
    {
        // Example: data path "/data" and name "img/a.png" give "/data/assets/img/a.png".
        return COptions.Inst.dataPath + ASSETS_FOLDER + aName;
    }

    // Runs on GlobalValues, so it can be left running or be yielded.
    public static Coroutine GetImage(string aPath, Action<Sprite> aCallback, bool aDownload = true)
    {
        return Inst.StartCoroutine(LoadImage(aPath, aCallback, aDownload));
    }

    public static IEnumerator GetImageRoutine(string aPath, Action<Sprite> aCallback)
    {
        return LoadImage(aPath, aCallback, true);
    }

    // The sprite, or null when the file is neither on disk nor on the server.
    private static IEnumerator LoadImage(string aPath, Action<Sprite> aCallback, bool aDownload)
    {
        // The first yield makes even a cached sprite arrive a frame later, never inside the
        // caller's StartCoroutine call.
        yield return null;
        Sprite tSprite = null;
        // An empty path or a cache hit skips the disk entirely.
        if (!string.IsNullOrEmpty(aPath) && !_sprites.TryGetValue(aPath, out tSprite))
        {
            if (aDownload)
            {
                yield return Download(aPath);
            }
            string tFile = AssetFile(aPath);
            // LoadImage resizes the placeholder 2x2 texture to the file's real size.
            Texture2D tTexture = new Texture2D(2, 2);
            if (File.Exists(tFile) && tTexture.LoadImage(File.ReadAllBytes(tFile)))
            {
                tSprite = Sprite.Create(tTexture, new Rect(0, 0, tTexture.width, tTexture.height), new Vector2(0.5f, 0.5f));
                tSprite.name = Path.GetFileNameWithoutExtension(aPath);
                // Only successful loads are cached, so a missing file is tried again on the next
                // request.
                _sprites[aPath] = tSprite;
            }
        }
        aCallback(tSprite);
    }

    public static IEnumerator GetAudioRoutine(string aPath, Action<AudioClip> aCallback)
    {
        yield return Download(aPath);
        AudioClip tClip = null;
        if (File.Exists(AssetFile(aPath)))
        {
            UnityWebRequest tRequest = UnityWebRequestMultimedia.GetAudioClip("file://" + Path.GetFullPath(AssetFile(aPath)), AudioType.WAV);
            yield return tRequest.SendWebRequest();
            tClip = DownloadHandlerAudioClip.GetContent(tRequest);
        }
        aCallback(tClip);
    }

    // Fetches a file from the server into assets/, unless it is there already.
    private static IEnumerator Download(string aName)
    {
        string tFile = AssetFile(aName);
        // An existing file is not fetched again from the server.
        if (string.IsNullOrEmpty(aName) || File.Exists(tFile))
        {
            yield break;
        }
        UnityWebRequest tRequest = UnityWebRequest.Get(CConnection.MediaUrl(aName));
        yield return tRequest.SendWebRequest();
        // A failed request writes nothing, so later loads find no file and report null.
        if (!tRequest.isNetworkError && !tRequest.isHttpError)
        {
            // Creates the subfolders named in aName first, since WriteAllBytes needs them to
            // exist.
            Directory.CreateDirectory(Path.GetDirectoryName(tFile));
            File.WriteAllBytes(tFile, tRequest.downloadHandler.data);
        }
    }

    public static void DownloadCoursesImages(CCourse[] aCourses, Action<int> aOnTotal, Action aOnProgress, Action aOnDone)
    {
        List<string> tList = new List<string>();
        foreach (CCourse tCourse in aCourses)
        {
            tList.AddRange(CCourseRetriever.GetAllImages(tCourse));
        }
        // The total is reported before any download, so callers can count one aOnProgress per
        // entry against it.
        aOnTotal(tList.Count);
        DownloadImageList(tList, aOnProgress, aOnDone);
    }

    public static void DownloadImageList(List<string> aList, Action aOnProgress, Action aOnDone)
    {
        Inst.StartCoroutine(DownloadList(aList, aOnProgress, aOnDone));
    }

    private static IEnumerator DownloadList(List<string> aList, Action aOnProgress, Action aOnDone)
    {
        // Files are fetched one at a time, and aOnProgress runs once per entry, skipped or failed
        // ones included.
        foreach (string tName in aList)
        {
            yield return Download(tName);
            aOnProgress();
        }
        aOnDone();
    }

    // A course whose downloads failed is saved once its retries have loaded it.
    public static void SaveCourseWhenOK(CCourse aCourse)
    {
        Inst.StartCoroutine(SaveWhenLoaded(aCourse));
    }

    private static IEnumerator SaveWhenLoaded(CCourse aCourse)
    {
        // Polls once per frame until the course reports itself loaded.
        while (!aCourse.Loaded)
        {
            yield return null;
        }
        aCourse.Save();
    }
}
