/*
 * Loads courses from three places: JSON text assets under Resources when Offline is set, JSON
 * files in the app's data folder, and a web service reached through CConnection.
 * GetAssignedCourses requests the student course list and, for teachers, the teacher list.
 * OnGetCourseList checks each entry and downloads only the courses with no local file; ApplyCourse
 * waits in a coroutine until each reports Loaded, then it is saved. Failures are recorded in the
 * shared ErrorCode, Error and IsError state instead of being thrown. Static helpers sort courses
 * by grade title then title, and walk pages and games to collect image and audio file names.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using HtmlAgilityPack;
using SimpleJSON;

using Debug = UnityEngine.Debug;
using Api.Utils;

/**
 * Retrieves a course from the specified url and returns a CCourse object filled in
 */
public class CCourseRetriever
{
	/// <summary>
	/// Pairs a course id with its title; used to test whether a course already has a local file.
	/// </summary>
	public class CourseID
	{
		public int ID;
		public string title;
	}

	/// <summary>
	/// JSON field names read from course data returned by the server.
	/// </summary>
	public const string ID = "id";
	public const string TITLE = "title";
	public const string DESCRIPTION = "description";
	public const string COUNTRY = "country";
	public const string UNITS = "units";
	public const string GRADE = "grade";

	/// <summary>
	/// Subfolder names under COptions.Inst.dataPath; COURSES_FOLDER is also the Resources folder
	/// read in offline mode.
	/// </summary>
	public const string COURSES_FOLDER = "courses";
	public const string UNITS_FOLDER = "units";

	/// <summary>
	/// Offline only.
	/// </summary>
	public static bool Offline = false;

	/// <summary>
	/// Created on the first read of Inst and reused from then on.
	/// </summary>
	private static CCourseRetriever _inst;
	public static CCourseRetriever Inst
	{
		get
		{
			if (_inst == null)
			{
				_inst = new CCourseRetriever();
			}
			return _inst;
		}
	}

    /// <summary>
    /// Offline only
    /// </summary>
    public static CCourse[] GetOfflineCourses()
    {
        // Course bodies and their metadata both arrive as text assets; the metadata for a course
        // named X must be an asset named X.meta.
        TextAsset[] textAssets = Resources.LoadAll<TextAsset>(COURSES_FOLDER);
        List<CCourse> courses = new List<CCourse>();
        foreach (TextAsset courseData in textAssets.ToList())
        {
            if (courseData.name.EndsWith(".meta"))
            {
                continue;
            }
            CCourse course = JsonUtility.FromJson<CCourse>(courseData.text);
            // First throws if no matching .meta asset exists, so one course without metadata stops
            // the whole offline load.
            TextAsset metaAsset = textAssets.First(asset => asset.name == (courseData.name + ".meta"));
            course.LoadMeta(metaAsset.text);
            courses.Add(course);
        }

        foreach(CCourse c in courses)
        {
            Debug.Log("course " + c);
        }

        //--------------------sort courses
        courses.Sort(SortCourse);

        return courses.ToArray();
    }

    public static CCourse[] GetLocalCourses()
    {
#pragma warning disable 0162
        // In offline mode the bundled Resources courses replace the data-folder scan entirely.
        if (Offline)
        {
            return GetOfflineCourses();
        }
#pragma warning restore 0162
        string coursesDir = COptions.Inst.dataPath + "/" + COURSES_FOLDER;
        if (Directory.Exists(coursesDir))
        {
            // Course bodies and their .meta.json companions both match *.json, so the companions
            // are filtered out below.
            string[] files = Directory.GetFiles(coursesDir, "*.json");
            List<CCourse> courses = new List<CCourse>();
            for (int i = 0; i < files.Length; i++)
            {
                if(files[i].EndsWith(".meta.json"))
                {
                    continue;
                }
                try
                {
                    CCourse course = JsonUtility.FromJson<CCourse>(File.ReadAllText(files[i]));
                    // Only courses listed in the current user profile are returned; files for
                    // other courses stay on disk but are ignored.
                    if (ListUtils.Contains(CConnection.UserProfile.courses, course.id))
                    {
                        // Failed asset downloads are retried first; if the course still reports
                        // failure, it is handed to GlobalValues.SaveCourseWhenOK.
                        course.RetryFailedDownloads();
                        if (course.Failed())
                        {
                            GlobalValues.SaveCourseWhenOK(course);
                        }
                        course.LoadMeta();
                        courses.Add(course);
                    }
                }
                catch
                {
                    // Any exception, such as unreadable JSON, skips just that file and the scan
                    // goes on.
                    Debug.LogWarning("Couldn't load course: " + files[i]);
                }
            }
            //--------------------sort courses
            courses.Sort(SortCourse);

            return courses.ToArray();
        }
        // A missing courses folder yields an empty array, not null.
        return new CCourse[0];
    }

    /// <summary>
    /// Orders by grade title, then by course title, using culture-sensitive string.Compare. For
    /// example, grade "A" sorts before "B" whatever the titles, and two courses in grade "A" are
    /// ordered by title.
    /// </summary>
    private static int SortCourse(CCourse aCourse1, CCourse aCourse2)
    {
        //-------------compare by grade
        int gradeComp = string.Compare(aCourse1.grade.title, aCourse2.grade.title);
        // Only the sign matters to List.Sort, so the grade result is reduced to -1 or 1 before
        // falling through to titles.
        if (gradeComp < 0)
        {
            return -1;
        }
        if (gradeComp > 0)
        {
            return 1;
        }
        //-----------------compare by name
        int titleComp = string.Compare(aCourse1.title, aCourse2.title);
        return titleComp;
    }

    /// <summary>
    /// Destroys all of the stores courses
    /// </summary>
    public static void RemoveAllLocalCourses()
    {
        // Deletes every file directly in the courses folder, including .meta.json files;
        // subfolders are left alone.
        string coursesDir = COptions.Inst.dataPath + "/" + COURSES_FOLDER;
        if (Directory.Exists(coursesDir))
        {
            string[] files = Directory.GetFiles(coursesDir);
            for (int i = 0; i < files.Length; i++)
            {
                File.Delete(files[i]);
            }
        }
    }

    /// <summary>
    /// Gets all of the local units.
    /// </summary>
    public static CCourse.Unit[] GetLocalUnits()
    {
        string unitsDir = COptions.Inst.dataPath + "/" + UNITS_FOLDER;
        if (Directory.Exists(unitsDir))
        {
            // Unlike the course scan, every file here is parsed as a unit with no extension
            // filter, and units are not checked against the user profile.
            string[] files = Directory.GetFiles(unitsDir);
            List<CCourse.Unit> units = new List<CCourse.Unit>();
            for(int i = 0; i < files.Length; i++)
            {
                try
                {
                    CCourse.Unit unit = JsonUtility.FromJson<CCourse.Unit>(File.ReadAllText(files[i]));
                    units.Add(unit);
                }
                catch
                {
                    Debug.LogWarning("Couldn't load unit: " + files[i]);
                }
            }
            return units.ToArray();
        }
        return new CCourse.Unit[0];
    }


    /// <summary>
    /// Bit flags, so several failures can be recorded at once; a failed course plus a failed grade
    /// gives 1 | 8 = 9.
    /// </summary>
    [Flags]
    public enum ErrorCodes
    {
        None = 0,
        CouldntRetrieveCourse = 1 << 0,
        CouldntRetrieveUnit = 1 << 1,
        CouldntRetrievePage = 1 << 2,
        CouldntRetrieveGrade = 1 << 3,
        CouldntRetrieveGame = 1 << 4,
        CouldntRetrieveUser = 1 << 5,
    };
    /// <summary>
    /// The request handlers add to this with |=, and it is reset to None only at the start of
    /// GetAssignedCourses; IsError and Error keep the latest network failure and are not cleared by
    /// the methods here.
    /// </summary>
    public ErrorCodes ErrorCode { get; private set; }
    public bool Done { get; private set; }
    public string Error { get; private set; }
    public bool IsError { get; private set; }



    public void GetAssignedCourses(Action aCallback, Action<int> aTotal, Action aOndownloadCourse)
    {
        ErrorCode = ErrorCodes.None;

		//----------as a student
		List<string> tURL = new List<string>() { CConnection.CoursesAsStudentDir[CConnection.UserProfile.id] };
		//----------as a teacher
		if (CConnection.UserProfile.is_teacher)
		{
			tURL.Add(CConnection.CoursesAsTeacherDir[CConnection.UserProfile.id]);
		}

		// A counter shared by the per-URL responses. Each finished list calls tCallback, and
		// aCallback runs once the count reaches tURL.Count: 1 for a student, 2 for a teacher.
		int tFinished = 0;
		Action tCallback = () =>
		{
			tFinished++;
			if(tFinished >= tURL.Count && aCallback != null)
			{
				aCallback();
			}
		};

		// Requests go to each distinct URL, so identical student and teacher URLs are fetched
		// once.
		HashSet<string> uSet = new HashSet<string>(tURL);
		foreach (string s in uSet)
		{
			Debug.Log("Getting: " + s);
			// tCallback is passed down so each list response counts toward completion whether it
			// succeeds or fails.
			CConnection.Inst.Get(s, (UnityWebRequest aRequest) => OnGetCourseList(aRequest, tCallback, aTotal, aOndownloadCourse));
		}
	}

    /// <summary>
    /// List should have same order as user.courses
    /// </summary>
    public void OnGetCourseList(UnityWebRequest aRequest, Action aCallback, Action<int> aTotal, Action aOndownloadCourse)
    {
        // A network error still completes this URL, so the caller is not left waiting.
        if (aRequest.isNetworkError)
        {
            Debug.LogWarning(aRequest.error);
            IsError = true;
            Error = aRequest.error;
            ErrorCode |= ErrorCodes.CouldntRetrieveCourse;
            aCallback();
            return;
        }
        // Ensures the courses folder exists before any course is checked or saved.
        string coursesDir = COptions.Inst.dataPath + "/" + COURSES_FOLDER;
        if (!Directory.Exists(coursesDir))
        {
            Directory.CreateDirectory(coursesDir);
        }
        // A response that does not parse to a JSON array still calls aCallback, so the URL counts
        // as finished with no courses.
        JSONNode tList = JSON.Parse(aRequest.downloadHandler.text);
        List<JSONNode> tLocalCourses = new List<JSONNode>();
        if (tList != null && tList.IsArray)
        {
            if (aTotal != null)
            {
                // aTotal gets this list's entry count, so a caller can size progress before any
                // course finishes.
                aTotal(tList.Count);
            }
            // done tracks entries by list index: local or malformed entries are marked at once,
            // downloads mark theirs when their course loads. tCourseIDs keeps the server order.
            bool[] done = new bool[tList.Count];
            int[] tCourseIDs = new int[tList.Count];
            for (int i = 0; i < tList.Count; i++)
            {
                // Copy of i for the download lambda. The for loop's i is one variable shared by
                // all iterations, so capturing it would read the final value when the download
                // finishes later.
                int tInd = i;
                //--------------------verify integrity
                if (CheckCourseIntegrity(tList[tInd]))
                {
                    CourseID tCourse = new CourseID()
                    {
                        ID = tList[i][ID].AsInt,
                        title = tList[i][TITLE]
                    };

                    tCourseIDs[i] = tCourse.ID;

                    //--------------------COURSE IS NOT LOCAL
                    if (!IsCourseLocal(tCourse))
                    {
                        // Only courses without a matching local file are downloaded. The lambda
                        // saves the loaded course, marks its entry and runs aCallback if it was
                        // the last unfinished entry, then reports the download.
                        ApplyCourse(tList[tInd], (CCourse aCourse) => {
                            aCourse.Save();
                            done[tInd] = true;
                            if (ListUtils.AllTrue(done))
                            {
                                aCallback();
                            }
                            if (aOndownloadCourse != null)
                                aOndownloadCourse();
                        });
                    }
                    else
                    {
                        // Courses already on disk are collected but not downloaded again.
                        tLocalCourses.Add(tList[tInd]);
                        done[i] = true;
                        if (aOndownloadCourse != null)
                            aOndownloadCourse();
                    }
                    
                }
                else
                {
                    // Malformed entries still record their id when it is numeric, else -1, so
                    // tCourseIDs keeps one slot per list entry.
                    if (tList[i][ID] != null && tList[i][ID].IsNumber)
                    {
                        tCourseIDs[i] = tList[i][ID].AsInt;
                    }
                    else
                    {
                        tCourseIDs[i] = -1;
                    }
                    Debug.Log("Integrity error: \n" + tList.ToString());
                    done[tInd] = true;
                    if (aOndownloadCourse != null)
                        aOndownloadCourse();
                }
            }
            // Every id from the list, including -1 for malformed entries, goes to AddCourses, and
            // the profile is saved before any download finishes.
            CConnection.UserProfile.AddCourses(tCourseIDs);
            CConnection.SaveUser();
            // Covers lists where nothing needed downloading; three local courses leave every done
            // flag true, so the URL completes here. If a download is pending, its lambda makes
            // this call instead.
            if (ListUtils.AllTrue(done))
            {
                aCallback();
            }

        }
        else
        {
            aCallback();
        }
    }

    /// <summary>
    /// Accepts an entry only if it has a units array, any grade value and a numeric id; an entry
    /// with "id":"7" fails because that id is a string.
    /// </summary>
    private bool CheckCourseIntegrity(JSONNode aData)
    {
        //----------------UNITS
        JSONNode unitsNode = aData[UNITS];
        if (unitsNode == null || !unitsNode.IsArray)
        {
            return false;
        }

        //----------------GRADE
        JSONNode gradeNode = aData[GRADE];
        if (gradeNode == null)
        {
            return false;
        }

        //----------------ID
        JSONNode idNode = aData[ID];
        if (idNode == null || !idNode.IsNumber)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Treats a course as local when &lt;id&gt;.json exists in the courses folder and the id stored
    /// inside equals the requested one; creates the folder if it is missing.
    /// </summary>
    private bool IsCourseLocal(CourseID aCourse)
    {
        string coursesDir = COptions.Inst.dataPath + "/" + COURSES_FOLDER;
        if (!Directory.Exists(coursesDir))
        {
            Directory.CreateDirectory(coursesDir);
        }

        //------------------discover if course is already there from before
        string courseFile = coursesDir + "/" + aCourse.ID + ".json";

        if (File.Exists(courseFile))
        {
            CCourse localCourse = JsonUtility.FromJson<CCourse>(File.ReadAllText(courseFile));
            return localCourse.id == aCourse.ID;
        }

        return false;
    }

    /// <summary>
    /// Fetches one course by id; aCallback receives the loaded course, or null after a network
    /// error.
    /// </summary>
    public void GetCourse(int aCourseID, Action<CCourse> aCallback)
    {
        CConnection.Inst.Get(CConnection.CoursesDir[aCourseID], (UnityWebRequest aRequest) => OnGetCourse(aRequest, aCallback));
    }
    private void OnGetCourse(UnityWebRequest aRequest, Action<CCourse> aCallback)
    {
        if (aRequest.isNetworkError)
        {
            Debug.LogWarning(aRequest.error);
            IsError = true;
            Error = aRequest.error;
            ErrorCode |= ErrorCodes.CouldntRetrieveCourse;
            if (aCallback != null)
            {
                aCallback(null);
            }
            return;
        }

        JSONNode data = JSON.Parse(aRequest.downloadHandler.text);
        ApplyCourse(data, aCallback);

    }

    /// <summary>
    /// ApplyData fills the course from JSON; OnCourseDone then polls Loaded before handing the
    /// course on.
    /// </summary>
    private void ApplyCourse(JSONNode aData, Action<CCourse> aCallback)
    {
        CCourse course = new CCourse();
        course.ApplyData(aData);
        Debug.Log("Downloading course: " + course.id + ") " + course.title);
        // The coroutine runs on GlobalValues.Inst because this class is not a MonoBehaviour and
        // cannot start coroutines itself.
        GlobalValues.Inst.StartCoroutine(OnCourseDone(course, aCallback));
    }

    /// <summary>
    /// Checks Loaded once per frame, so aCallback runs in the first frame the course is loaded, or
    /// within StartCoroutine itself if it already is.
    /// </summary>
    private IEnumerator OnCourseDone(CCourse aCourse, Action<CCourse> aCallback)
    {
        while (!aCourse.Loaded)
        {
            yield return null;
        }
        if (aCallback != null)
        {
            aCallback(aCourse);
        }
    }

    /// <summary>
    /// Fetches a grade by id; on a network error aCallback gets null and CouldntRetrieveGrade is
    /// added to ErrorCode.
    /// </summary>
    private void GetGrade(int aGradeID, Action<CCourse.Grade> aCallback)
    {
        CConnection.Inst.Get(CConnection.GradesDir[aGradeID], (UnityWebRequest aRequest) => OnGetGrade(aRequest, aGradeID, aCallback));
    }
    private void OnGetGrade(UnityWebRequest aRequest, int aID, Action<CCourse.Grade> aCallback)
    {
        if (aRequest.isNetworkError)
        {
            Debug.LogWarning(aRequest.error);
            IsError = true;
            Error = aRequest.error;
            ErrorCode |= ErrorCodes.CouldntRetrieveGrade;
            if (aCallback != null)
            { 
                aCallback(null);
            }
            return;
        }

        CCourse.Grade grade = new CCourse.Grade();
        grade.ApplyData(aRequest);
        aCallback(grade);
    }

    //-------------------------------------static method
    public static List<string> GetAllImages(CCourse aCourse)
    {
        // Gathers names from every unit's page HTML and games, in unit order; duplicates are kept.
        List<string> Ls = new List<string>();
        foreach (CCourse.Unit u in aCourse.units)
        {
            foreach (CCourse.Page p in u.pages){
                GetImages(p.text, ref Ls);
            }
            foreach (CCourse.Game g in u.games)
            {
                GetImages(g, ref Ls);
            }
        }
        return Ls;
    }

    public static List<string> GetAllUnitImages(CCourse.Unit aUnit)
    {
        // The same walk as GetAllImages, limited to one unit.
        List<string> Ls = new List<string>();
        foreach (CCourse.Page p in aUnit.pages)
        {
            GetImages(p.text, ref Ls);
        }
        foreach (CCourse.Game g in aUnit.games)
        {
            GetImages(g, ref Ls);
        }
        return Ls;
    }

    public static List<string> GetFirstImages(CCourse aCourse)
    {
        // At most one entry per unit, the first name found in its pages; units with none add
        // nothing.
        List<string> Ls = new List<string>();
        foreach (CCourse.Unit u in aCourse.units)
        {  
            string fp = GetFirstImageInUnit(u);
            if (fp.Trim() != string.Empty)
            {
                Ls.Add(fp);
            }
        }
        return Ls;
    }
    /// <summary>
    /// Looks only at pages, not games, and stops at the first page whose HTML yields a name.
    /// </summary>
    private static string GetFirstImageInUnit(CCourse.Unit aUnit)
    {
        List<string> list = new List<string>();
        foreach (CCourse.Page p in aUnit.pages)
        {
            GetImages(p.text, ref list, true);
            if (list.Count > 0)
            {
                return list[0];
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Adds item images, each item's extra images and the slot. For some game types, titles holding
    /// image names are added too: item titles for "dnd2" and the game title for "dnd1".
    /// </summary>
    public static void GetImages(CCourse.Game aGame, ref List<string> aList)
    {
        bool isImageTitle = aGame.type == "dnd2";
        foreach(CCourse.GameItem gi in aGame.items)
        {
            if(gi.image != null && gi.image.Trim() != string.Empty)
            {
                aList.Add(gi.image);
            }
            if(isImageTitle && gi.title != null && gi.title.Trim() != string.Empty)
            {
                aList.Add(gi.title);
            }
            if(gi.images.Length > 0)
            {
                foreach(CCourse.GameItemImage img in gi.images)
                {
                    aList.Add(img.image);
                }
            }
        }
        if(aGame.type == "dnd1" && aGame.title != null && aGame.title.Trim() != string.Empty)
        {
            aList.Add(aGame.title);
        }
        if(aGame.slot != null && aGame.slot.Trim() != string.Empty)
        {
            aList.Add(aGame.slot);
        }
    }

    /// <summary>
    /// Searches the parsed HTML in a fixed order: img src, sequence and animation images lists,
    /// touch src, button img, then button audio. With aOnlyOne, the first hit returns; otherwise
    /// every hit is appended. Null text adds nothing.
    /// </summary>
    public static void GetImages(string aHtmlText, ref List<string> aList, bool aOnlyOne = false)
    {
        if(aHtmlText == null)
        {
            return;
        }

        HtmlDocument doc = new HtmlDocument();
        doc.LoadHtml(aHtmlText);
        // HtmlAgilityPack's SelectNodes returns null rather than an empty collection when nothing
        // matches, hence each null check.
        HtmlNodeCollection imgNodes = doc.DocumentNode.SelectNodes("//img");
        if (imgNodes != null)
        {
            foreach (HtmlNode node in imgNodes)
            {
                HtmlAttribute tSrc = node.Attributes["src"];
                if (tSrc != null)
                {
                    aList.Add(tSrc.Value);
                    if (aOnlyOne)
                    {
                        return;
                    }
                }
            }
        }
	    
        HtmlNodeCollection sequenceNodes = doc.DocumentNode.SelectNodes("//sequence");
        if (sequenceNodes != null)
        {
            foreach (HtmlNode node in sequenceNodes)
            {
                HtmlAttribute tattImages = node.Attributes["images"];
                if (tattImages != null)
                {
                    // The images attribute is a comma list: "a.png, b.png" adds "a.png" and "
                    // b.png" with the space kept, and with aOnlyOne both are added before
                    // returning. An empty attribute adds one empty string.
                    string[] tFileNames = tattImages.Value.Split(',');
                    aList.AddRange(tFileNames);
                    if (tFileNames.Length > 0 && aOnlyOne)
                    {
                        return;
                    }
                }
            }
        }
	    
        HtmlNodeCollection animationNodes = doc.DocumentNode.SelectNodes("//animation");
        if (animationNodes != null)
        {
            foreach (HtmlNode node in animationNodes)
            {
                HtmlAttribute tattImages = node.Attributes["images"];
                if (tattImages != null)
                {
                    string[] tFileNames = tattImages.Value.Split(',');
                    aList.AddRange(tFileNames);
                    if (tFileNames.Length > 0 && aOnlyOne)
                    {
                        return;
                    }
                }
            }
        }
	    
        HtmlNodeCollection touchNodes = doc.DocumentNode.SelectNodes("//touch");
        if (touchNodes != null)
        {
            foreach (HtmlNode node in touchNodes)
            {
                HtmlAttribute tattSrc = node.Attributes["src"];
                if (tattSrc != null)
                {
                    aList.Add(tattSrc.Value);
                    if (aOnlyOne)
                    {
                        return;
                    }
                }
            }
        }
	    
        HtmlNodeCollection btnNodes = doc.DocumentNode.SelectNodes("//button");
        if (btnNodes != null)
        {
            foreach (HtmlNode node in btnNodes)
            {
                HtmlAttribute tattSrc = node.Attributes["img"];
                if (tattSrc != null)
                {
                    aList.Add(tattSrc.Value);
                    if (aOnlyOne)
                    {
                        return;
                    }
                }
            }
        }
	    
        // A second pass over the same buttons adds their audio file names, so callers get audio as
        // well as images.
        if (btnNodes != null)
        {
            foreach (HtmlNode node in btnNodes)
            {
                HtmlAttribute tattSrc = node.Attributes["audio"];
                if (tattSrc != null)
                {
                    aList.Add(tattSrc.Value);
                    if (aOnlyOne)
                    {
                        return;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Returns true only when every flag is set; an empty array gives true.
    /// </summary>
    public static bool AllDone(bool[] aList)
    {
        for (int i = 0; i < aList.Length; i++)
        {
            if (!aList[i])
            {
                return false;
            }
        }
        return true;
    }
}
