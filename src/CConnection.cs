/*
 * Keeps one session (access token, refresh token, UTC expiry and user profile) in a static field.
 * The session is loaded once through CSaveLoad under the name "user" and written back after every
 * token request and on logout. Login and Refresh post a grant to oauth/token, store the tokens,
 * then fetch api/profile/ with the new bearer token before saving and calling back. Get and Post
 * run any request through the same coroutine, which adds the bearer header whenever an access
 * token is held. Every URL is Server plus a relative path, and the persistent object made by Inst
 * hosts the coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

/// <summary>
/// Session with the server (the "server" line of settings.txt): OAuth sign-in and refresh, the profile kept on disk, authorized requests.
/// </summary>
public class CConnection : MonoBehaviour
{
    /// <summary>
    /// Resolved against Application.dataPath in Server, so the file sits in the folder above the
    /// data folder.
    /// </summary>
    private const string SETTINGS_FILE = "../settings.txt";
    private const string SERVER = "server";
    private const string FILENAME = "user";

    [Serializable]
    public class Profile
    {
        public int id;
        public string first_name;
        public string last_name;
        public bool is_teacher;
        public int[] courses = new int[0];
        public int activities_played;
        public int total_stars;
        public int earned_stars;
        public UnitResult[] results = new UnitResult[0];

        // Invalid ids (-1) are skipped, known ones kept once.
        public void AddCourses(int[] aIds)
        {
            // A null courses array counts as empty. Example: courses {3} with aIds {3, -1, 5, 5}
            // gives {3, 5}, with the existing order kept.
            List<int> tCourses = new List<int>(courses ?? new int[0]);
            foreach (int tId in aIds)
            {
                if (tId >= 0 && !tCourses.Contains(tId))
                {
                    tCourses.Add(tId);
                }
            }
            courses = tCourses.ToArray();
        }
    }

    // A student's stars in one unit, as a teacher sees them.
    [Serializable]
    public class UnitResult
    {
        public string course;
        public int unit;
        public string title;
        public int stars;
        public int total;
        public int activities;
    }

    [Serializable]
    private class Session
    {
        public Profile profile = new Profile();
        public string access;
        public string refresh;
        public DateTime expires;
    }

    // Builds a URL from an id: CoursesDir[4] is the course 4's address.
    public class UrlIndex
    {
        private readonly string _format;

        public UrlIndex(string aFormat)
        {
            _format = aFormat;
        }

        public string this[int aId]
        {
            get { return Server + string.Format(_format, aId); }
        }
    }

    public static readonly UrlIndex CoursesAsStudentDir = new UrlIndex("api/students/{0}/courses/");
    public static readonly UrlIndex CoursesAsTeacherDir = new UrlIndex("api/teachers/{0}/courses/");
    public static readonly UrlIndex CoursesDir = new UrlIndex("api/courses/{0}/");
    public static readonly UrlIndex GradesDir = new UrlIndex("api/grades/{0}/");
    public static readonly UrlIndex UnitsDir = new UrlIndex("api/units/{0}/");
    public static readonly UrlIndex PagesDir = new UrlIndex("api/pages/{0}/");
    public static readonly UrlIndex GamesDir = new UrlIndex("api/games/{0}/");
    public static readonly UrlIndex ExtraContentsDir = new UrlIndex("api/extra_contents/{0}/");
    public static readonly UrlIndex PageStatsAddTime = new UrlIndex("api/page_stats/{0}/add_time/");
    public static readonly UrlIndex StudentsDir = new UrlIndex("api/teachers/{0}/students/");

    private static CConnection _inst;
    private static Session _session;
    private static string _server;

    public static string Error { get; private set; }

    public static CConnection Inst
    {
        get
        {
            // Made on first use and kept across scene loads, because the coroutines started by
            // Get, Post, Login and Refresh stop if their host object is destroyed.
            if (_inst == null)
            {
                GameObject tObj = new GameObject("CConnection");
                DontDestroyOnLoad(tObj);
                _inst = tObj.AddComponent<CConnection>();
            }
            return _inst;
        }
    }

    private static Session CurrentSession
    {
        get
        {
            if (_session == null)
            {
                // Starts as a blank Session, which CSaveLoad.Load may replace through ref; this
                // happens once per run, and Logout later swaps in a new blank one.
                _session = new Session();
                CSaveLoad.Load<Session>(ref _session, FILENAME);
            }
            return _session;
        }
    }

    public static Profile UserProfile
    {
        get { return CurrentSession.profile; }
    }

    public static bool LoggedIn
    {
        // Needs both a non-empty access token and an expiry still in the future.
        get { return !string.IsNullOrEmpty(CurrentSession.access) && CurrentSession.expires > DateTime.UtcNow; }
    }

    // The access token ran out but a refresh token can renew it.
    public static bool Expired
    {
        get { return !LoggedIn && !string.IsNullOrEmpty(CurrentSession.refresh); }
    }

    public static string Server
    {
        get
        {
            if (_server == null)
            {
                // Set to empty before reading, so a missing file or line is not looked for again
                // and every URL becomes just its relative path.
                _server = string.Empty;
                string tFile = Application.dataPath + "/" + SETTINGS_FILE;
                if (File.Exists(tFile))
                {
                    foreach (string tLine in File.ReadAllLines(tFile))
                    {
                        // Lines without "=" are skipped, and if several lines name the server the
                        // last one wins. Example: " server = host/api// " gives "host/api/", since
                        // all trailing slashes are trimmed and one is added back.
                        string[] tItems = tLine.Split('=');
                        if (tItems.Length >= 2 && tItems[0].Trim() == SERVER)
                        {
                            _server = tItems[1].Trim().TrimEnd('/') + "/";
                        }
                    }
                }
            }
            return _server;
        }
    }

    public static string UpdateScoreUrl(int aUserId)
    {
        return Server + "api/scores/" + aUserId + "/";
    }

    public static string GameStatsUrl(int aUserId)
    {
        return Server + "api/game_stats/" + aUserId + "/";
    }

    public static string ClientConfigurationUrl()
    {
        return Server + "api/client_configuration/";
    }

    public static string MediaUrl(string aName)
    {
        return Server + "media/" + aName;
    }

    public static void SaveUser()
    {
        CSaveLoad.Save<Session>(CurrentSession, FILENAME);
    }

    public static void Logout()
    {
        // Writes the blank session too, so the tokens and profile are gone from disk as well as
        // from memory.
        _session = new Session();
        SaveUser();
    }

    public void Get(string aUrl, Action<UnityWebRequest> aCallback)
    {
        // Returns at once; the callback gets the finished request later, with the bearer header
        // added in Send.
        StartCoroutine(Send(UnityWebRequest.Get(aUrl), aCallback));
    }

    public void Post(string aUrl, Dictionary<string, string> aFields, Action<UnityWebRequest> aCallback)
    {
        StartCoroutine(Send(UnityWebRequest.Post(aUrl, aFields), aCallback));
    }

    public void Login(string aUsername, string aPassword, Action aCallback)
    {
        StartCoroutine(RequestToken(new Dictionary<string, string> {
            { "grant_type", "password" }, { "username", aUsername }, { "password", aPassword }
        }, aCallback));
    }

    public void Refresh(Action aCallback)
    {
        StartCoroutine(RequestToken(new Dictionary<string, string> {
            { "grant_type", "refresh_token" }, { "refresh_token", CurrentSession.refresh }
        }, aCallback));
    }

    private IEnumerator Send(UnityWebRequest aRequest, Action<UnityWebRequest> aCallback)
    {
        if (!string.IsNullOrEmpty(CurrentSession.access))
        {
            aRequest.SetRequestHeader("Authorization", "Bearer " + CurrentSession.access);
        }
        yield return aRequest.SendWebRequest();
        if (aCallback != null)
        {
            aCallback(aRequest);
        }
    }

    // The token, then the profile; aCallback runs either way, Error telling what failed.
    private IEnumerator RequestToken(Dictionary<string, string> aFields, Action aCallback)
    {
        Error = null;
        UnityWebRequest tRequest = UnityWebRequest.Post(Server + "oauth/token", aFields);
        yield return tRequest.SendWebRequest();
        JSONNode tJson = JSON.Parse(tRequest.downloadHandler.text ?? string.Empty);
        if (tRequest.isNetworkError || tRequest.isHttpError || tJson == null)
        {
            // The server's "error" field is preferred over the request's own error message.
            Error = tJson != null && tJson["error"] != null ? tJson["error"].Value : tRequest.error;
            // Tokens are dropped only on an HTTP error; after a network error the refresh token is
            // kept, so Expired stays true and Refresh can be tried again.
            if (tRequest.isHttpError)
            {
                CurrentSession.access = null;
                CurrentSession.refresh = null;
            }
        }
        else
        {
            CurrentSession.access = tJson["access_token"];
            CurrentSession.refresh = tJson["refresh_token"];
            // expires_in counts seconds from now: 3600 gives an expiry one hour ahead, while a
            // missing value reads as 0 and leaves LoggedIn false.
            CurrentSession.expires = DateTime.UtcNow.AddSeconds(tJson["expires_in"].AsInt);
            UnityWebRequest tProfile = UnityWebRequest.Get(Server + "api/profile/");
            // Run through Send and waited on, so the access token just stored goes out as the
            // bearer header.
            yield return StartCoroutine(Send(tProfile, null));
            if (tProfile.isNetworkError || tProfile.isHttpError)
            {
                Error = tProfile.error;
                // Only the access token is cleared here; the refresh token stays, so Expired can
                // be true after a failed profile fetch.
                CurrentSession.access = null;
            }
            else
            {
                // The whole profile is replaced by the server's JSON, so local changes such as
                // courses added earlier are not merged in.
                CurrentSession.profile = JsonUtility.FromJson<Profile>(tProfile.downloadHandler.text);
            }
        }
        // Saving and calling back happen on every path, success or failure, so callers read Error
        // to tell which one it was.
        SaveUser();
        aCallback();
    }
}
