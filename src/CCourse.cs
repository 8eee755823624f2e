/*
 * Models a course downloaded as JSON: the course fetches its grade and units, each unit its pages
 * and games, and each page its extra contents, through asynchronous CConnection.Inst.Get callbacks
 * that fill arrays, sized up front, by index. Every node parses the same way:
 * ApplyData(UnityWebRequest) flags network errors, ApplyData(JSONNode) keeps the node in _data and
 * flags a null parse, and the virtual ApplyData() reads the fields. Loaded and Failed() walk the
 * tree so callers can poll for completion, and RetryFailedDownloads re-requests failed nodes. Save
 * and LoadMeta persist the course with JsonUtility, with section image names in a separate meta
 * file.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;
using Api.Utils;

[System.Serializable]
public class CCourse
{
    /// <summary>
    /// Type name that Page.ApplyData gives to pages sent with the ACTIVITIES type.
    /// </summary>
    public const string TYPE_GAMES = "games";

    /// <summary>
    /// Key names read from the server JSON by the ApplyData methods below; ID, TITLE and
    /// DESCRIPTION are read by every item type.
    /// </summary>
    public const string ID = "id";
    public const string TITLE = "title";
    public const string NAME = "name";
    public const string DESCRIPTION = "description";
    public const string USE_PROGRESSION = "use_progression";
    public const string PAGES = "pages";
    public const string SECTIONS = "sections";
    public const string INDEX = "index";
    public const string SECTION_NAMES = "section_names";
    public const string GAMES = "games";
    public const string COUNTRY = "country";
    public const string UNITS = "units";
    public const string TEXT = "text";
    public const string TEXTS = "texts";
    public const string TEACHER_PAGE = "teacher_page";
    public const string TYPE = "type";
    public const string GRADE = "grade";
    public const string COURSES_FOLDER = "courses";
    public const string UNITS_FOLDER = "units";
    public const string EXTRA_CONTENT = "extra_contents";
    /// <summary>
    /// ExtraContent type values: a type found in POPUPS is parsed as a text popup, one in DIALOGUES
    /// as a dialogue, and any other type reads neither.
    /// </summary>
    public static readonly string[] POPUPS = new string[] { "teacher_guide", "deepen", "curiosity" };
    public static readonly string[] DIALOGUES = new string[] { "dialogue" };

    public const string CHARACTERS = "characters";
    public const string CHARACTER = "character";
    public const string COLORS = "colors";
    public const string COLOR = "color";
    public const string LINES = "lines";
    public const string LINE = "line";

    public const string SLOT = "slot";
    public const string SLOTS = "slots";
    public const string AMOUNT = "amount";
    public const string EXTRA = "extra";
    public const string EXTRASLOTS = "extra_slots";
    public const string EXTRAS = "extras";
    public const string ITEMS = "items";
    public const string IMAGE = "image";
    public const string IMAGES = "images";
    public const string AUDIO = "audio";
    public const string OPTIONS = "options";
    public const string CORRECT = "correct";
    public const string POSITION = "position";
    /// <summary>
    /// Page type sent by the server for activity pages; Page.ApplyData replaces it with TYPE_GAMES.
    /// </summary>
    public const string ACTIVITIES = "challenge";
    public const string VALUE = "value";

    /// <summary>
    /// Coordinate keys used for extra slots, item positions and item slots in games.
    /// </summary>
    public const string POS_X = "x";
    public const string POS_Y = "y";

    public int id;
    public string title;
    public string description;

    public Grade grade;
    public string country;

    /// <summary>
    /// Filled in server order by GetUnitList; an entry stays null until its response arrives, and a
    /// unit whose request failed is still stored, with failed set.
    /// </summary>
    public Unit[] units;

    /// <summary>
    /// Set when the last response had a network error or did not parse as JSON; cleared when a
    /// parse succeeds.
    /// </summary>
    public bool failed;

    /// <summary>
    /// Last parsed response, read by ApplyData(); excluded from Save so the saved file holds only
    /// the extracted fields.
    /// </summary>
    [System.NonSerialized] JSONNode _data;

    /// <summary>
    /// Set by Save and cleared when a retry reports a failed item, so callers can tell the file on
    /// disk may be behind the downloads.
    /// </summary>
    public bool Saved { get; private set; }

    /// <summary>
    /// For id 12 this is dataPath + "/courses/12.json"; Save writes here and MetaPath is derived
    /// from it.
    /// </summary>
    string FilePath { get { return COptions.Inst.dataPath + "/courses/" + id + ".json"; } }
    protected virtual string URL { get { return CConnection.CoursesDir[id]; } }

    /// <summary>
    /// Server key holding when a unit last changed; Unit.ApplyData compares it with the unit's
    /// download date.
    /// </summary>
    public const string LAST_UPDATED = "last_updated";

    // Defines if everything that should be loaded by Corse has been loaded
    public bool Loaded
    {
        // False while the grade or any unit is missing or not loaded, so it turns true only once
        // the grade and every unit report Loaded themselves.
        get
        {
            if (grade == null || !grade.Loaded) { return false; }
            foreach (Unit tUnit in units)
            {
                if (tUnit == null || !tUnit.Loaded) { return false; }
            }
            return true;
        }
    }

    public void ApplyData(UnityWebRequest aRequest)
    {
        // A network error marks the course failed and leaves the existing fields untouched.
        if (aRequest.isNetworkError)
        {
            failed = true;
            return;
        }

        ApplyData(JSON.Parse(aRequest.downloadHandler.text));
    }

    public void ApplyData(JSONNode aJson)
    {
        _data = aJson;

        // A response that did not parse marks the course failed and stops before ApplyData() would
        // read from a null node.
        if (_data == null)
        {
            failed = true;
            return;
        }

        failed = false;
        ApplyData();
    }

    // Updates its content with the data that it has
    public virtual void ApplyData()
    {
        // Reads the course's own fields, then starts the unit and grade downloads; both finish
        // later through callbacks, so Loaded stays false until they do.
        id = _data[ID];
        title = _data[TITLE];
        description = _data[DESCRIPTION];
        country = _data[COUNTRY];

        // Unit ids arrive as an array of numbers; without an array the course has no units and
        // Loaded depends on the grade alone.
        JSONNode tUnits = _data[UNITS];
        if (tUnits != null && tUnits.IsArray)
        {
            JSONArray tUnitIdsNode = tUnits.AsArray;
            int[] tUnitIds = new int[tUnitIdsNode.Count];
            for (int i = 0; i < tUnitIds.Length; i++)
            {
                tUnitIds[i] = tUnitIdsNode[i].AsInt;
            }

            GetUnitList(tUnitIds);
        }
        else
        {
            units = new Unit[0];
        }

        // Grade data
        CConnection.Inst.Get(CConnection.GradesDir[_data[GRADE].AsInt],
            (UnityWebRequest aRequest) =>
            {
                // A new Grade is created and assigned only here, so grade stays null until the
                // first grade response arrives.
                grade = new Grade();
                grade.ApplyData(aRequest);
            });
    }

    void GetUnitList(int[] aList)
    {
        // Sizes units to the id count before any request returns, so each callback can write to
        // its fixed slot; existing entries are marked not loaded.
        CourseItem.AdjustLength<Unit>(ref units, aList.Length);

        for (int i = 0; i < aList.Length; ++i)
        {
            // The loop variable is copied so each callback keeps its own index; a C# for loop
            // shares one variable across iterations, so capturing i directly would give every
            // callback the final value.
            int tInd = i;
            CConnection.Inst.Get(CConnection.UnitsDir[aList[tInd]], (UnityWebRequest aRequest) => { OnGetUnit(aRequest, tInd); });
        }
    }

    void OnGetUnit(UnityWebRequest aRequest, int aIndex)
    {
        // A fresh Unit per response parses the data and is stored even on failure, so Failed() and
        // RetryFailedDownloads can find it.
        Unit tUnit = new Unit();
        tUnit.ApplyData(aRequest);
        units[aIndex] = tUnit;
    }

    public void ReDownload()
    {
        // Passes the UnityWebRequest overload of ApplyData as the callback, so network errors take
        // the same failed path.
        CConnection.Inst.Get(URL, ApplyData);
    }

    public string MetaPath
    {
        get
        {
            // For ".../courses/12.json" this gives ".../courses/12.meta.json".
            int tLastIndex = FilePath.LastIndexOf(".json");
            return FilePath.Remove(tLastIndex) + ".meta.json";
        }
    }

    public void Save()
    {
        string tDataFolder = COptions.Inst.dataPath + "/" + COURSES_FOLDER;
        // The courses folder is created on first save, since File.WriteAllText does not create
        // missing folders.
        if (!Directory.Exists(tDataFolder)) { Directory.CreateDirectory(tDataFolder); }

        // JsonUtility writes serializable fields only, so _data, properties such as Loaded, and
        // the NonSerialized section_image_names are left out; the meta file below carries the
        // image names.
        File.WriteAllText(FilePath, JsonUtility.ToJson(this));

        // Metadata
        MetaData tData = new MetaData();
        // One meta entry per unit, in the same order as units, because LoadMeta matches them by
        // index.
        tData.units = new MetaData.MetaUnit[units.Length];

        for (int i = 0; i < units.Length; ++i)
        {
            MetaData.MetaUnit tUnit = new MetaData.MetaUnit();
            tUnit.section_image_names = units[i].section_image_names;

            tData.units[i] = tUnit;
        }

        File.WriteAllText(MetaPath, JsonUtility.ToJson(tData));

        Saved = true;
    }

    /// <summary>
    /// Shape of the meta file: per unit, the section image names left out of the main save.
    /// </summary>
    [System.Serializable]
    class MetaData
    {
        public MetaUnit[] units;

        [System.Serializable]
        public class MetaUnit
        {
            public string[] section_image_names;
        }
    }

    public void LoadMeta(string text)
    {
        MetaData tData = JsonUtility.FromJson<MetaData>(text);

        // Copies only the overlapping count: with 3 meta entries and 2 units, units 0 and 1 get
        // names and the third entry is ignored.
        int tMax = Mathf.Min(tData.units.Length, units.Length);

        for (int i = 0; i < tMax; ++i)
        {
            units[i].section_image_names = tData.units[i].section_image_names;
        }
    }

    public void LoadMeta()
    {
        var tPath = MetaPath;
        // Falls back to the "<id>.json.meta" name when the ".meta.json" file does not exist; if
        // neither exists nothing is loaded.
        if (!File.Exists(tPath)) { tPath = FilePath + ".meta"; }
        if (File.Exists(tPath)) { LoadMeta(File.ReadAllText(tPath)); }
    }

    public bool Failed()
    {
        // Checks the grade, then each unit, whose Failed() descends into its pages and games; the
        // first failure found returns true.
        if (grade.Failed()) { return true; }

        foreach (var tUnit in units)
        {
            if (tUnit.Failed()) { return true; }
        }

        return false;
    }

    void RetryCallback(bool aFailed)
    {
        // Any item that reports a failure clears Saved, since its retry may bring data that
        // differs from the file.
        if (aFailed) { Saved = false; }
    }

    public void RetryFailedDownloads()
    {
        // Each item reports its failed state to RetryCallback before re-requesting, so Saved is
        // cleared before any retried response arrives.
        grade.RetryIfFailed(RetryCallback);

        foreach (var tUnit in units)
        {
            tUnit.RetryIfFailed(RetryCallback);
        }
    }

    // --- Nested Classes ---
    [System.Serializable]
    public class CourseItem
    {
        /// <summary>
        /// Base for every downloaded item: it holds the shared id, title and description, the same
        /// parse chain as the course, and a Loaded flag that subclasses keep false until their own
        /// child downloads finish.
        /// </summary>
        public int id;
        public string title;
        public string description;

        public bool failed;

        [System.NonSerialized] protected JSONNode _data;

        /// <summary>
        /// Stored flag that ApplyData() sets; Unit overrides the getter to compute it from its
        /// pages and games, so for a Unit only the setter reaches this flag.
        /// </summary>
        public virtual bool Loaded { get; protected set; }

        /// <summary>
        /// Gives "/12/" for id 12; subclasses override it with their own directory lookup, and
        /// ReDownload requests whatever this returns.
        /// </summary>
        protected virtual string URL { get { return "/" + id + "/"; } }

        public void ApplyData(UnityWebRequest aRequest)
        {
            // On a network error the item is marked failed and keeps its previous fields and
            // Loaded value.
            if (aRequest.isNetworkError)
            {
                failed = true;
                return;
            }

            ApplyData(JSON.Parse(aRequest.downloadHandler.text));
        }

        public void ApplyData(JSONNode aJson)
        {
            _data = aJson;

            // A response that does not parse marks the item failed before ApplyData() could read a
            // null node.
            if (_data == null)
            {
                failed = true;
                return;
            }

            failed = false;
            ApplyData();
        }

        public virtual void ApplyData()
        {
            id = _data[ID];
            title = _data[TITLE];
            description = _data[DESCRIPTION];

            // Plain items are loaded as soon as their own fields are read; Page resets this while
            // it still has extra contents to fetch.
            Loaded = true;
        }

        public void ReDownload()
        {
            CConnection.Inst.Get(URL, ApplyData);
        }

        public virtual void RetryIfFailed(System.Action<bool> aCallback)
        {
            // Reports the state before retrying, so the caller learns of the failure even though
            // the new request completes later.
            aCallback(failed);

            if (failed) { ReDownload(); }
        }

        public virtual bool Failed()
        {
            return failed;
        }

        public static void AdjustLength<T>(ref T[] aList, int aLength) where T : CourseItem
        {
            // A null array is created at the requested length with empty slots; otherwise
            // ListUtils resizes the existing one.
            if (aList == null) { aList = new T[aLength]; }
            else { ListUtils.AdjustLength<T>(ref aList, aLength); }

            // Existing items are marked not loaded so loaded checks wait for the responses to the
            // new requests.
            foreach (var tItem in aList)
            {
                if (tItem != null) { tItem.Loaded = false; }
            }
        }
    }

    [System.Serializable]
    public class Grade : CourseItem
    {
        /// <summary>
        /// Grade differs from the base item only in where it is re-downloaded from.
        /// </summary>
        protected override string URL { get { return CConnection.GradesDir[id]; } }
    }

    [System.Serializable]
    public class ExtraContent : CourseItem
    {
        /// <summary>
        /// A type matched by neither POPUPS nor DIALOGUES leaves contentType as it was, which for a
        /// new object is TextPopup, the first enum value.
        /// </summary>
        public enum ContentType { TextPopup, Dialogue }

        public string type;
        public ContentType contentType;

        // For Dialogues
        public string[] characters;
        /// <summary>
        /// characters, colors and lines are parsed from three separate arrays, each of objects
        /// holding one value under CHARACTER, COLOR or LINE; their lengths are not checked against
        /// each other.
        /// </summary>
        public string[] colors;
        public string[] lines;

        // For Popups
        public string text;

        protected override string URL { get { return CConnection.ExtraContentsDir[id]; } }

        public override void ApplyData()
        {
            base.ApplyData();

            // Stops when the base parse marked the item failed, so no dialogue or popup fields are
            // read.
            if (failed)
            {
                return;
            }

            type = _data[TYPE];

            if (ListUtils.Contains(DIALOGUES, type))
            {
                JSONNode tCharacters = _data[CHARACTERS];
                if (tCharacters != null && tCharacters.IsArray)
                {
                    JSONArray tCharactersArray = tCharacters.AsArray;
                    characters = new string[tCharactersArray.Count];
                    for (int i = 0; i < characters.Length; ++i)
                    {
                        characters[i] = tCharactersArray[i][CHARACTER];
                    }
                }
                else
                {
                    // A missing or non-array list gives an empty array rather than null; colors
                    // and lines below do the same.
                    characters = new string[0];
                }

                JSONNode tColors = _data[COLORS];
                if (tColors != null && tColors.IsArray)
                {
                    JSONArray tColorsArray = tColors.AsArray;
                    colors = new string[tColorsArray.Count];
                    for (int i = 0; i < colors.Length; ++i)
                    {
                        colors[i] = tColorsArray[i][COLOR];
                    }
                }
                else
                {
                    colors = new string[0];
                }

                JSONNode tLines = _data[LINES];
                if (tLines != null && tLines.IsArray)
                {
                    JSONArray tLinesArray = tLines.AsArray;
                    lines = new string[tLinesArray.Count];
                    for (int i = 0; i < lines.Length; ++i)
                    {
                        lines[i] = tLinesArray[i][LINE];
                    }
                }
                else
                {
                    lines = new string[0];
                }

                contentType = ContentType.Dialogue;
            }
            else if (ListUtils.Contains(POPUPS, type))
            {
                // Popups carry only text; dialogue arrays from an earlier parse are left as they
                // were.
                text = _data[TEXT];
                contentType = ContentType.TextPopup;
            }
        }
    }

    [System.Serializable]
    public class Page : CourseItem
    {
        public string text;
        public string type;
        public bool teacher_page;

        // It's not saving the reference, it's only "downloading" the required data
        public ExtraContent[] extraContents;

        protected override string URL { get { return CConnection.PagesDir[id]; } }

        public override void RetryIfFailed(System.Action<bool> aCallback)
        {
            // Children are retried only when the page itself succeeded; a failed page re-downloads
            // below and rebuilds its extra contents in its own ApplyData.
            if (!failed)
            {
                foreach (var tContent in extraContents)
                {
                    tContent.RetryIfFailed(aCallback);
                }
            }

            base.RetryIfFailed(aCallback);
        }

        public override bool Failed()
        {
            // A page counts as failed if it or any of its extra contents failed.
            if (base.Failed()) { return true; }

            foreach (var tContent in extraContents)
            {
                if (tContent.Failed()) { return true; }
            }

            return false;
        }

        public override void ApplyData()
        {
            base.ApplyData();

            if (failed) { return; }

            // The base parse set Loaded, but a page is not ready until its extra contents arrive,
            // so it is reset here and set again when the last one responds.
            Loaded = false;

            text = _data[TEXT];

            type = _data[TYPE];

            JSONNode tTeacherPage = _data[TEACHER_PAGE];
            // teacher_page is true only when the key holds a JSON boolean true; any other value or
            // a missing key gives false.
            if (tTeacherPage != null && tTeacherPage.IsBoolean) { teacher_page = tTeacherPage.AsBool; }
            else { teacher_page = false; }

            // Example: a page sent with type "challenge" ends up with type "games".
            if (type == ACTIVITIES) { type = TYPE_GAMES; }

            JSONNode tExtraContent = _data[EXTRA_CONTENT];
            if (tExtraContent != null && tExtraContent.IsArray)
            {
                JSONArray tExtraContentArray = tExtraContent.AsArray;
                int[] tExtraContentList = new int[tExtraContentArray.Count];
                for (int i = 0; i < tExtraContentList.Length; ++i)
                {
                    // Ids go through SimpleJSON's implicit int conversion.
                    tExtraContentList[i] = tExtraContentArray[i];
                }

                GetExtraContentList(tExtraContentList);
            }
            else
            {
                extraContents = new ExtraContent[0];
                Loaded = true;
            }
        }

        void GetExtraContentList(int[] aIDs)
        {
            CourseItem.AdjustLength<ExtraContent>(ref extraContents, aIDs.Length);
            // With no ids the page has nothing to wait for and is loaded at once.
            if (aIDs.Length == 0) { Loaded = true; return; }
            // Counter shared by every callback below: each response, failed or not, adds one, and
            // the page is loaded when the count reaches the array length; with 3 ids, whichever
            // response arrives third sets Loaded.
            int tLoaded = 0;

            for (int i = 0; i < aIDs.Length; ++i)
            {
                int tInd = i;
                CConnection.Inst.Get(CConnection.ExtraContentsDir[aIDs[i]],
                    (UnityWebRequest aRequest) =>
                    {
                        OnGetExtraContent(aRequest, tInd);

                        ++tLoaded;
                        if (tLoaded >= extraContents.Length) { Loaded = true; }
                    });
            }
        }

        void OnGetExtraContent(UnityWebRequest aRequest, int aIndex)
        {
            // Each response gets a fresh ExtraContent, stored at the index of its id even when the
            // request failed.
            ExtraContent tExtraContent = new ExtraContent();
            tExtraContent.ApplyData(aRequest);
            extraContents[aIndex] = tExtraContent;
        }

        ExtraContent GetExtraContentByTag(string aTag)
        {
            // Returns the first extra content whose type equals the tag, or null when none
            // matches.
            foreach (var tExtra in extraContents)
            {
                if (tExtra.type == aTag) { return tExtra; }
            }
            return null;
        }
    }

    [System.Serializable]
    public class Unit : CourseItem
    {

        public bool ImagesLoaded { get; set; }

        public bool use_progression;    // Whether the progression bar is used or not
        public Page[] pages;          // List of individual html files

        public int[] sections;          // List of sections per page, the first section might not show in the list
        public string[] section_names;  // The names of the sections, if any
        /// <summary>
        /// Not written by JsonUtility; CCourse.Save stores these in the meta file and LoadMeta
        /// restores them by unit index.
        /// </summary>
        [System.NonSerialized] public string[] section_image_names;

        /// <summary>
        /// Serialized form of DateDownloaded; Unit.ApplyData uses it to skip re-parsing data that
        /// is no newer than the last download.
        /// </summary>
        public string date_downloaded;

        public System.DateTime DateDownloaded
        {
            get
            {
                System.DateTime tDate = System.DateTime.UtcNow;
                // TryParse overwrites tDate, so an empty or unparsable string returns
                // DateTime.MinValue.
                System.DateTime.TryParse(date_downloaded, out tDate);
                return tDate;
            }
            // Stored with DateTime.ToString, which the getter parses back.
            set { date_downloaded = value.ToString(); }
        }

        public Game[] games;

        // Defines if everything that should be loaded by Course has been loaded
        public override bool Loaded
        {
            get
            {
                // Until both arrays exist the unit is not loaded; games is only created when the
                // JSON has a games array, so a unit whose data lacks one reports loaded only if
                // games was already set.
                if (pages == null || games == null) { return false; }

                foreach (Page tPage in pages) { if (tPage == null || !tPage.Loaded) { return false; } }
                foreach (Game tGame in games) { if (tGame == null || !tGame.Loaded) { return false; } }

                return true;
            }
            // The setter still writes the base flag, but this getter never reads it.
            protected set { base.Loaded = value; }
        }

        protected override string URL { get { return CConnection.UnitsDir[id]; } }

        public override void RetryIfFailed(System.Action<bool> aCallback)
        {
            // As in Page, children are retried only when the unit itself succeeded.
            if (!failed)
            {
                foreach (var tPage in pages) { tPage.RetryIfFailed(aCallback); }
                foreach (var tGame in games) { tGame.RetryIfFailed(aCallback); }
            }

            base.RetryIfFailed(aCallback);
        }

        public override bool Failed()
        {
            if (base.Failed()) { return true; }

            foreach (var tPage in pages)
            {
                if (tPage.Failed()) { return true; }
            }
            foreach (var tGame in games)
            {
                if (tGame.Failed()) { return true; }
            }

            return false;
        }

        // Updates its content with the data that it has
        public override void ApplyData()
        {
            base.ApplyData();

            if (failed) { return; }

            System.DateTime tDate;
            // Keeps the current data when a previous download date exists, the server's
            // last_updated parses and is earlier than that date, and nothing in the unit failed.
            // Example: downloaded at 10:00 and updated at 09:00 returns here; updated at 11:00
            // re-parses everything.
            if (date_downloaded != null && date_downloaded.Trim() != string.Empty && System.DateTime.TryParse(_data[LAST_UPDATED], out tDate) && tDate < DateDownloaded && !Failed())
            {
                return;
            }

            // Stamped before the child requests start, so the date marks when the refresh began,
            // not when it finished.
            DateDownloaded = System.DateTime.UtcNow;

            // Sections
            JSONNode tSectionsNode = _data[SECTIONS];
            if (tSectionsNode != null && tSectionsNode.IsArray)
            {
                JSONArray tSections = tSectionsNode.AsArray;
                sections = new int[tSections.Count];
                for (int i = 0; i < sections.Length; ++i)
                {
                    // Server section indexes are 1-based page numbers; sections [1, 4, 7] become
                    // page indexes [0, 3, 6], the first page of each section.
                    sections[i] = tSections[i][INDEX].AsInt - 1;    // it results in a list of page indexes for each section
                }

                if (sections.Length == 0)
                {
                    // Without sections the unit is one section starting at page 0.
                    sections = new int[1];
                    sections[0] = 0;
                }
            }
            else { sections = new int[1]; sections[0] = 0; }

            JSONNode tSectionNamesNode = _data[SECTION_NAMES];
            // Section names are replaced only when the array is present; otherwise earlier names,
            // possibly padded by SetSectionNames, are kept.
            if (tSectionNamesNode != null && tSectionNamesNode.IsArray)
            {
                JSONArray tSectionNames = tSectionNamesNode.AsArray;
                section_names = new string[tSectionNames.Count];
                for (int i = 0; i < section_names.Length; ++i)
                {
                    section_names[i] = tSectionNames[i].Value;
                }
            }

            // Set through SimpleJSON's implicit bool conversion.
            use_progression = _data[USE_PROGRESSION];

            // Games
            JSONNode tGamesList = _data[GAMES];
            if (tGamesList != null && tGamesList.IsArray)
            {
                JSONArray tGamesListArray = tGamesList.AsArray;
                int[] tGamesIDList = new int[tGamesListArray.Count];
                for (int i = 0; i < tGamesIDList.Length; ++i)
                {
                    tGamesIDList[i] = tGamesListArray[i].AsInt;
                }

                // Games and pages are requested at once and land in their arrays by index as
                // responses arrive, in any order.
                GetGamesList(tGamesIDList);
            }

            // Pages
            JSONNode tPagesList = _data[PAGES];
            if (tPagesList != null && tPagesList.IsArray)
            {
                JSONArray tPagesListArray = tPagesList.AsArray;
                int[] tPagesIDList = new int[tPagesListArray.Count];
                for (int i = 0; i < tPagesIDList.Length; ++i)
                {
                    tPagesIDList[i] = tPagesListArray[i].AsInt;
                }

                GetPagesList(tPagesIDList);
            }
        }

        void GetGamesList(int[] aList)
        {
            // Resizes games first so every callback has a slot to write to; GetPagesList does the
            // same for pages.
            CourseItem.AdjustLength<Game>(ref games, aList.Length);

            for (int i = 0; i < aList.Length; ++i)
            {
                int tInd = i;
                CConnection.Inst.Get(CConnection.GamesDir[aList[i]], (UnityWebRequest aRequest) => { OnGetGame(aRequest, tInd); });
            }
        }

        void OnGetGame(UnityWebRequest aRequest, int aIndex)
        {
            Game tGame = new Game();
            tGame.ApplyData(aRequest);
            games[aIndex] = tGame;
        }

        void GetPagesList(int[] aList)
        {
            CourseItem.AdjustLength<Page>(ref pages, aList.Length);

            for (int i = 0; i < aList.Length; ++i)
            {
                int tInd = i;
                CConnection.Inst.Get(CConnection.PagesDir[aList[i]], (UnityWebRequest aRequest) => { OnGetPage(aRequest, tInd); });
            }
        }

        void OnGetPage(UnityWebRequest aRequest, int aIndex)
        {
            Page tPage = new Page();
            tPage.ApplyData(aRequest);
            pages[aIndex] = tPage;
        }

        /// <summary>
        /// Needs pages to be set, either by a parse or by a loaded save, or reading Length throws.
        /// </summary>
        public int PageCount { get { return pages.Length; } }

        public int GetProgression(int aIndex)
        {
            // Negative indexes count as page 0. Returns the section whose first page is at or
            // before aIndex: with sections [0, 3, 6], page 4 gives section 1 and page 7 gives
            // section 2.
            if (aIndex < 0) { aIndex = 0; }
            // With no sections the loop does not run and the result is -1.
            if (sections == null) { sections = new int[0]; }

            for (int i = 1; i < sections.Length; ++i)
            {
                if (aIndex < sections[i])
                {
                    return i - 1;
                }
            }

            // Pages at or past the last section's start belong to the last section.
            return sections.Length - 1;
        }

        public IEnumerator FindSectionImages(System.Action aCallback, System.Action aOnStep = null)
        {
            // Marks images as found and reports completion at once, then yields one frame.
            ImagesLoaded = true;

            if (aCallback != null) { aCallback(); }

            yield return null;
        }

        public Page GetPage(int aIndex)
        {
            // Out-of-range indexes are clamped: with 5 pages, -2 gives page 0 and 9 gives page 4.
            if (aIndex < 0) { aIndex = 0; }
            else if (aIndex >= pages.Length) { aIndex = pages.Length - 1; }

            return pages[aIndex];
        }

        public IEnumerator FindFirstImage(System.Action<string> aCallback)
        {
            List<string> tImages = new List<string>();

            // Only the first page is searched; a null first page skips straight to the
            // empty-string callback.
            CCourse.Page tPage = pages[0];

            if (tPage != null)
            {
                CCourseRetriever.GetImages(pages[0].text, ref tImages, false);
                // The callback runs exactly once: with the first image found, or at the end with
                // string.Empty.
                if (tImages.Count > 0) { aCallback(tImages[0]); yield break; }
                yield return null;
            }

            aCallback(string.Empty);
        }

        public void SetSectionNames(string[] aDefaults)
        {
            if (section_names == null) { section_names = new string[0]; }

            // Pads only when there are fewer names than both defaults and sections; otherwise the
            // names stay as they are.
            if (section_names.Length < aDefaults.Length && section_names.Length < sections.Length)
            {
                // Defaults fill by position, so existing names keep their slots and defaults start
                // after them. Example: names ["Intro"], defaults ["A", "B", "C"] and 4 sections
                // give ["Intro", "B", "C", ""].
                int tLength = Mathf.Min(sections.Length, aDefaults.Length);

                string[] tNewList = new string[sections.Length];

                for (int i = 0; i < section_names.Length; ++i)
                {
                    tNewList[i] = section_names[i];
                }

                for (int i = section_names.Length; i < tLength; ++i)
                {
                    tNewList[i] = aDefaults[i];
                }

                for (int i = tLength; i < sections.Length; ++i)
                {
                    tNewList[i] = string.Empty;
                }

                section_names = tNewList;
            }
        }
    }

    [System.Serializable]
    public class GameItemImage
    {
        /// <summary>
        /// Wrapper so each item image is serialized as an object holding one string.
        /// </summary>
        public string image;
    }

    // Activities -------------------------------------
    [System.Serializable]
    public class GameItem : CourseItem
    {
        public string text;     // Can also be used as value (boolean)
        public bool value;

        public string image;
        public string[] options;    //  Used for multiple choice questions

        public string audio;
        /// <summary>
        /// Values read from the CORRECT key of each entry in the item's CORRECT array; non-numeric
        /// entries stay 0.
        /// </summary>
        public int[] correct;

        /// <summary>
        /// Set from the item's own x and y keys, then replaced by the POSITION object when one is
        /// present.
        /// </summary>
        public Vector2 position;

        public Vector2[] slots;

        public GameItemImage[] images;
    }

    [System.Serializable]
    public class Game : CourseItem
    {
        public string type;
        public string slot;
        public string[] extra;
        public Vector2[] extraSlots;
        public int amount;

        public GameItem[] items;

        protected override string URL { get { return CConnection.GamesDir[id]; } }

        // Updates the content with the data that it has
        public override void ApplyData()
        {
            // The base parse sets the common fields; everything else is read straight from _data.
            base.ApplyData();

            slot = _data[SLOT];
            type = _data[TYPE];

            JSONNode tAmount = _data[AMOUNT];
            // amount changes only when the key holds a number; otherwise it keeps its previous
            // value.
            if (tAmount != null && tAmount.IsNumber) { amount = tAmount.AsInt; }

            JSONNode tExtras = _data[EXTRAS];
            if (tExtras != null && tExtras.IsArray)
            {
                JSONArray tExtrasArray = tExtras.AsArray;
                extra = new string[tExtrasArray.Count];

                for (int i = 0; i < extra.Length; ++i)
                {
                    JSONNode tExtraItem = tExtrasArray[i];
                    // Each extras entry is an object whose EXTRA value is kept as a string.
                    extra[i] = tExtraItem[EXTRA];
                }
            }

            JSONNode tExtraSlots = _data[EXTRASLOTS];
            if (tExtraSlots != null && tExtraSlots.IsArray)
            {
                JSONArray tExtraSlotsArray = tExtraSlots.AsArray;
                extraSlots = new Vector2[tExtraSlotsArray.Count];

                for (int i = 0; i < extraSlots.Length; ++i)
                {
                    JSONNode tExtraSlotItem = tExtraSlotsArray[i];
                    // Each extra slot is an object with x and y coordinates.
                    extraSlots[i] = new Vector2(tExtraSlotItem[POS_X].AsFloat, tExtraSlotItem[POS_Y].AsFloat);
                }
            }

            JSONNode tItems = _data[ITEMS];
            if (tItems != null && tItems.IsArray)
            {
                JSONNode tItemsArray = tItems.AsArray;
                items = new GameItem[tItemsArray.Count];

                for (int i = 0; i < items.Length; ++i)
                {
                    JSONNode tItem = tItemsArray[i];

                    GameItem tGameItemObj = new GameItem {
                        text = tItem[TEXT],
                        image = tItem[IMAGE],
                        audio = tItem[AUDIO],
                        title = tItem[TITLE],
                        value = tItem[VALUE].AsBool,
                        position = new Vector2(tItem[POS_X].AsFloat, tItem[POS_Y].AsFloat)
                    };

                    // Options are objects; only their TEXT value is kept.
                    JSONNode tOptions = tItem[OPTIONS];
                    if (tOptions != null && tOptions.IsArray)
                    {
                        JSONNode tOptionsArray = tOptions.AsArray;

                        tGameItemObj.options = new string[tOptionsArray.Count];

                        for (int j = 0; j < tGameItemObj.options.Length; ++j)
                        {
                            tGameItemObj.options[j] = tOptionsArray[j][TEXT];
                        }
                    }

                    JSONNode tCorrect = tItem[CORRECT];
                    if (tCorrect != null && tCorrect.IsArray)
                    {
                        JSONNode tCorrectArray = tCorrect.AsArray;

                        tGameItemObj.correct = new int[tCorrectArray.Count];

                        for (int j = 0; j < tGameItemObj.correct.Length; ++j)
                        {
                            JSONNode tCorrectObj = tCorrectArray[j][CORRECT];

                            if (tCorrectObj.IsNumber) { tGameItemObj.correct[j] = tCorrectObj.AsInt; }
                        }
                    }

                    JSONNode tImages = tItem[IMAGES];
                    if (tImages != null && tImages.IsArray)
                    {
                        JSONNode tImagesArray = tImages.AsArray;

                        tGameItemObj.images = new GameItemImage[tImagesArray.Count];

                        for (int j = 0; j < tGameItemObj.images.Length; ++j)
                        {
                            JSONNode tImage = tImagesArray[j][IMAGE];
                            tGameItemObj.images[j] = new GameItemImage { image = tImage};
                        }
                    }

                    JSONNode tPosition = tItem[POSITION];
                    // A POSITION object overrides the x and y read in the initializer above.
                    if (tPosition != null)
                    {
                        tGameItemObj.position = new Vector2(tPosition[POS_X].AsFloat, tPosition[POS_Y].AsFloat);
                    }

                    JSONNode tSlots = tItem[SLOTS];
                    if (tSlots != null && tSlots.IsArray)
                    {
                        JSONNode tSlotsArray = tSlots.AsArray;

                        tGameItemObj.slots = new Vector2[tSlots.Count];

                        for (int j = 0; j < tGameItemObj.slots.Length; ++j)
                        {
                            JSONNode tSlot = tSlotsArray[j];
                            // x and y go through SimpleJSON's implicit float conversion.
                            tGameItemObj.slots[j] = new Vector2(tSlot[POS_X], tSlot[POS_Y]);
                        }
                    }

                    items[i] = tGameItemObj;
                }
            }

            // A game has no child downloads, so it is loaded once its own parse completes.
            Loaded = true;
        }
    }
}
