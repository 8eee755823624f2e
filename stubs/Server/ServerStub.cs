// Stand-in for the app's server: an HttpListener on 127.0.0.1 answering the routes the missing
// CConnection is written to. Every answer is computed from the JSON files in content/ (copied to the
// output folder) and from what was posted since Start (kept in memory).
//
// Routes ({u} = user id; every /api/ route but the client configuration needs "Authorization: Bearer <access_token>", else 401
// {"error":"invalid_token"}; {u} must be the signed-in user, except that a teacher may GET the stats
// of his students; unknown ids give 404 {"detail":"Not found."}):
//   POST /oauth/token  grant_type=password (username, password) | refresh_token (refresh_token)
//   GET  /api/profile/                      GET /api/client_configuration/
//   GET  /api/students/{u}/courses/         GET /api/teachers/{u}/courses/   GET /api/teachers/{u}/students/
//   GET  /api/{courses|grades|units|pages|games|extra_contents}/{id}/
//   POST /api/page_stats/{u}/add_time/ (profile, unit, page, time_spent, extra)   GET /api/page_stats/{u}/
//   POST /api/scores/{u}/ (profile, unit, game, stars, score, time_spent)           GET /api/game_stats/{u}/
//   GET  /media/{name}  (no auth; name may hold a subfolder, e.g. Default/whiteimage.png)
//
// Page HTML tags chosen for the missing XMLInterpreter, beside p, h2, img, a, touch, sequence,
// animation and wordcomplete: <spark text="" height=""></spark> (SparkElement),
// <tabs src=""><button src="" color="#RRGGBB">label</button>...</tabs> (CTabbedSpriteElement) and
// <urlbutton>https://...</urlbutton> (TextUrlButton). Touch buttons also carry img="" so that
// CCourseRetriever.GetImages lists their picture.
// Game items for the missing managers: truefalse {text, image, value}; cat {text, options:[{text}],
// correct:[{correct: 1-based}]}; puzzle {image} (one picture a round); memory {image} (each image
// makes a pair); notifications {text, image, value} (true = belongs right). draganddrop has 4
// items: its scene's round size (OptionObjects) is 2. dnd2's items (here one, the spawner) carry
// their own "slots" [{x, y}], and the game's "extra_slots" [{x, y}] are its empty decoy slots.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ServerStub : IDisposable
{
    record Reply(int Status, byte[] Body, string Type);

    static readonly string[] Collections = { "courses", "grades", "units", "pages", "games", "extra_contents" };

    /// <summary>The content folder copied beside the assembly that references this project.</summary>
    public static string DefaultContentDir => Path.Combine(AppContext.BaseDirectory, "content");

    public string BaseUrl { get; private set; }
    public int TokenLifetimeSeconds { get; set; } = 3600;
    /// <summary>Served instead of latest_version_win when set.</summary>
    public string LatestVersionOverride { get; set; }

    readonly string _dir;
    readonly HttpListener _listener = new HttpListener();
    readonly Dictionary<string, Dictionary<int, JObject>> _data = new Dictionary<string, Dictionary<int, JObject>>();
    readonly List<JObject> _users, _scores, _pageTimes = new List<JObject>();
    readonly Dictionary<string, (int user, DateTime expires)> _access = new Dictionary<string, (int, DateTime)>();
    readonly Dictionary<string, int> _refresh = new Dictionary<string, int>();
    readonly object _lock = new object();
    string _state;

    void LoadState()
    {
        if (_state == null || !File.Exists(_state)) { return; }
        var tState = JObject.Parse(File.ReadAllText(_state));
        foreach (var p in (JObject)tState["access"]) { _access[p.Key] = ((int)p.Value[0], (DateTime)p.Value[1]); }
        foreach (var p in (JObject)tState["refresh"]) { _refresh[p.Key] = (int)p.Value; }
        _scores.Clear(); _scores.AddRange(tState["scores"].Cast<JObject>());
        _pageTimes.AddRange(tState["pageTimes"].Cast<JObject>());
    }

    void SaveState()
    {
        if (_state == null) { return; }
        File.WriteAllText(_state, new JObject
        {
            ["access"] = new JObject(_access.Select(a => new JProperty(a.Key, new JArray(a.Value.user, a.Value.expires)))),
            ["refresh"] = JObject.FromObject(_refresh), ["scores"] = new JArray(_scores), ["pageTimes"] = new JArray(_pageTimes)
        }.ToString());
    }

    ServerStub(string aDir)
    {
        _dir = aDir;
        foreach (var tName in Collections) { _data[tName] = Read(tName).ToDictionary(o => (int)o["id"]); }
        _users = Read("users");
        _scores = Read("scores");
    }

    List<JObject> Read(string aName) => Load(aName).Cast<JObject>().ToList();

    /// <summary>content/&lt;name&gt;.json, with its strings (dates too) kept as written.</summary>
    JToken Load(string aName) =>
        JToken.ReadFrom(new JsonTextReader(new StringReader(File.ReadAllText(Path.Combine(_dir, aName + ".json")))) { DateParseHandling = DateParseHandling.None });

    /// <summary>stateFile, when given, keeps tokens and posts across restarts, as a real server's database does.</summary>
    public static ServerStub Start(string contentDir = null, int port = 0, string stateFile = null)
    {
        var tServer = new ServerStub(contentDir ?? DefaultContentDir) { _state = stateFile };
        tServer.LoadState();
        if (port == 0)
        {
            var tProbe = new TcpListener(IPAddress.Loopback, 0);
            tProbe.Start();
            port = ((IPEndPoint)tProbe.LocalEndpoint).Port;
            tProbe.Stop();
        }
        tServer.BaseUrl = "http://127.0.0.1:" + port + "/";
        tServer._listener.Prefixes.Add(tServer.BaseUrl);
        tServer._listener.Start();
        Task.Run(tServer.Loop);
        return tServer;
    }

    public void Dispose() { if (_listener.IsListening) { _listener.Stop(); } _listener.Close(); }

    async Task Loop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext tContext;
            try { tContext = await _listener.GetContextAsync(); } catch { return; }
            _ = Task.Run(() => Handle(tContext));
        }
    }

    void Handle(HttpListenerContext aContext)
    {
        var tRequest = aContext.Request;
        Reply tReply;
        try
        {
            string tBody = new StreamReader(tRequest.InputStream, Encoding.UTF8).ReadToEnd();
            var tForm = new Dictionary<string, string>();
            foreach (var tPair in tBody.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var tKv = tPair.Split('=', 2);
                tForm[WebUtility.UrlDecode(tKv[0])] = tKv.Length > 1 ? WebUtility.UrlDecode(tKv[1]) : "";
            }
            string tPath = Uri.UnescapeDataString(tRequest.Url.AbsolutePath).Trim('/');
            lock (_lock) { tReply = Route(tRequest.HttpMethod, tPath, tForm, tRequest.Headers["Authorization"]); SaveState(); }
        }
        catch (Exception e) { tReply = J(500, new { error = e.Message }); }
        try
        {
            var tResponse = aContext.Response;
            tResponse.StatusCode = tReply.Status;
            tResponse.ContentType = tReply.Type;
            tResponse.ContentLength64 = tReply.Body.Length;
            tResponse.OutputStream.Write(tReply.Body, 0, tReply.Body.Length);
            tResponse.Close();
        }
        catch (Exception) { }
    }

    static Reply J(int aStatus, object aBody) =>
        new Reply(aStatus, Encoding.UTF8.GetBytes(JToken.FromObject(aBody).ToString(Formatting.None)), "application/json; charset=utf-8");
    static Reply Error(int aStatus, string aCode) => J(aStatus, new { error = aCode });
    static readonly Reply NotFound = J(404, new { detail = "Not found." });
    static readonly Reply Forbidden = J(403, new { detail = "You do not have permission to perform this action." });

    Reply Route(string aMethod, string aPath, Dictionary<string, string> aForm, string aAuth)
    {
        var tSeg = aPath.Split('/');
        if (tSeg[0] == "media") { return Media(aPath.Substring(5).TrimStart('/')); }
        if (aMethod == "POST" && aPath == "oauth/token") { return Token(aForm); }
        if (tSeg[0] != "api") { return NotFound; }
        if (aMethod == "GET" && aPath.TrimEnd('/') == "api/client_configuration")
        {
            // Read by the app at start, before anyone signs in.
            var tConfig = Load("client_configuration");
            if (LatestVersionOverride != null) { tConfig["latest_version_win"] = LatestVersionOverride; }
            return J(200, tConfig);
        }

        JObject tMe = null;
        if (aAuth != null && aAuth.StartsWith("Bearer ") && _access.TryGetValue(aAuth.Substring(7).Trim(), out var tToken) && tToken.expires > DateTime.UtcNow)
        {
            tMe = User(tToken.user);
        }
        if (tMe == null) { return Error(401, "invalid_token"); }

        // "GET api/scores/3" -> key "GET api/scores/#", id 3
        int.TryParse(tSeg.Length > 2 ? tSeg[2] : "", out int tId);
        string tKey = aMethod + " " + string.Join("/", tSeg.Select(s => int.TryParse(s, out _) ? "#" : s));
        bool tSelf = tId == (int)tMe["id"];
        bool tTeacher = (bool)tMe["is_teacher"];
        switch (tKey)
        {
            case "GET api/profile": return J(200, Profile(tMe));
            case "GET api/students/#/courses": return tSelf ? J(200, tTeacher ? new JObject[0] : Courses(tMe)) : Forbidden;
            case "GET api/teachers/#/courses": return tSelf ? J(200, tTeacher ? Courses(tMe) : new JObject[0]) : Forbidden;
            case "GET api/teachers/#/students": return tSelf && tTeacher ? J(200, Students(tMe).Select(s => Results(s, tMe))) : Forbidden;
            case "POST api/page_stats/#/add_time":
                if (!tSelf) { return Forbidden; }
                return Post(_pageTimes, tId, aForm, "unit", "page", "time_spent", "extra");
            case "POST api/scores/#":
                if (!tSelf) { return Forbidden; }
                return Post(_scores, tId, aForm, "unit", "game", "stars", "score", "time_spent");
            case "GET api/page_stats/#":
                if (!tSelf && !Students(tMe).Any(s => (int)s["id"] == tId)) { return Forbidden; }
                return J(200, _pageTimes.Where(p => (int)p["profile"] == tId).GroupBy(p => ((int)p["unit"], (int)p["page"]))
                    .Select(g => new { unit = g.Key.Item1, page = g.Key.Item2, time_spent = g.Sum(p => (int)p["time_spent"]) }));
            case "GET api/game_stats/#":
                if (!tSelf && !Students(tMe).Any(s => (int)s["id"] == tId)) { return Forbidden; }
                return J(200, Best(tId).Select(b => new { unit = b.Key.unit, game = b.Key.game, stars = b.Value.stars, score = b.Value.score }));
        }
        if (aMethod == "GET" && tSeg.Length == 3 && tKey.EndsWith("/#") && _data.TryGetValue(tSeg[1], out var tItems))
        {
            return tItems.TryGetValue(tId, out var tItem) ? J(200, tItem) : NotFound;
        }
        return NotFound;
    }

    Reply Token(Dictionary<string, string> aForm)
    {
        aForm.TryGetValue("grant_type", out string tGrant);
        JObject tUser;
        if (tGrant == "password")
        {
            aForm.TryGetValue("username", out string tName);
            aForm.TryGetValue("password", out string tPassword);
            if (string.IsNullOrEmpty(tName) || string.IsNullOrEmpty(tPassword)) { return Error(400, "invalid_request"); }
            tUser = _users.FirstOrDefault(u => (string)u["username"] == tName && (string)u["password"] == tPassword);
        }
        else if (tGrant == "refresh_token")
        {
            if (!aForm.TryGetValue("refresh_token", out string tOld) || tOld == "") { return Error(400, "invalid_request"); }
            tUser = _refresh.Remove(tOld, out int tUserId) ? User(tUserId) : null;
        }
        else { return Error(400, "unsupported_grant_type"); }
        if (tUser == null) { return Error(400, "invalid_grant"); }

        string tAccess = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)), tRefresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        _access[tAccess] = ((int)tUser["id"], DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds));
        _refresh[tRefresh] = (int)tUser["id"];
        return J(200, new { access_token = tAccess, refresh_token = tRefresh, token_type = "Bearer", expires_in = TokenLifetimeSeconds });
    }

    Reply Media(string aName)
    {
        string tFile = Path.Combine(_dir, "media", aName);
        if (aName == "" || aName.Split('/').Contains("..") || !File.Exists(tFile)) { return NotFound; }
        string tType = Path.GetExtension(aName).ToLowerInvariant() switch
        {
            ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".wav" => "audio/wav",
            ".ogg" => "audio/ogg", ".mp3" => "audio/mpeg", _ => "application/octet-stream"
        };
        return new Reply(200, File.ReadAllBytes(tFile), tType);
    }

    /// <summary>Stores the posted form as {profile, fields...} when every field is an int ("extra" may be any text).</summary>
    static Reply Post(List<JObject> aList, int aUser, Dictionary<string, string> aForm, params string[] aFields)
    {
        var tEntry = new JObject { ["profile"] = aUser };
        foreach (var tField in aFields.Append("profile"))
        {
            if (!aForm.TryGetValue(tField, out string tValue)) { return Error(400, "missing " + tField); }
            if (tField == "extra") { tEntry[tField] = tValue; }
            else if (!int.TryParse(tValue, out int tNumber)) { return Error(400, "not an int: " + tField); }
            else if (tField != "profile") { tEntry[tField] = tNumber; }
        }
        aList.Add(tEntry);
        return J(201, new { ok = true });
    }

    JObject User(int aId) => _users.FirstOrDefault(u => (int)u["id"] == aId);
    static IEnumerable<int> Ints(JToken aArray) => aArray.Select(x => (int)x);
    JObject Get(string aCollection, int aId) => _data[aCollection][aId];
    IEnumerable<JObject> Courses(JObject aUser) => Ints(aUser["courses"]).Select(id => Get("courses", id));

    /// <summary>Students enrolled in any course the teacher teaches.</summary>
    IEnumerable<JObject> Students(JObject aTeacher) =>
        (bool)aTeacher["is_teacher"] ? _users.Where(u => !(bool)u["is_teacher"] && Ints(u["courses"]).Intersect(Ints(aTeacher["courses"])).Any()) : new JObject[0];

    /// <summary>Best stars and best score per (unit, game), from the seed and posted scores.</summary>
    Dictionary<(int unit, int game), (int stars, int score)> Best(int aUser)
    {
        var tBest = new Dictionary<(int unit, int game), (int stars, int score)>();
        foreach (var s in _scores.Where(s => (int)s["profile"] == aUser))
        {
            var tKey = ((int)s["unit"], (int)s["game"]);
            tBest.TryGetValue(tKey, out var b);
            tBest[tKey] = (Math.Max(b.stars, (int)s["stars"]), Math.Max(b.score, (int)s["score"]));
        }
        return tBest;
    }

    JObject Profile(JObject aUser)
    {
        var tBest = Best((int)aUser["id"]);
        int tGames = Courses(aUser).SelectMany(c => Ints(c["units"])).Sum(u => Get("units", u)["games"].Count());
        return new JObject
        {
            ["id"] = aUser["id"], ["first_name"] = aUser["first_name"], ["last_name"] = aUser["last_name"],
            ["is_teacher"] = aUser["is_teacher"], ["courses"] = aUser["courses"],
            ["activities_played"] = tBest.Count, ["total_stars"] = 3 * tGames, ["earned_stars"] = tBest.Values.Sum(b => b.stars)
        };
    }

    /// <summary>A student's profile plus, for each unit of his courses that the teacher teaches, the stars he got there.</summary>
    JObject Results(JObject aStudent, JObject aTeacher)
    {
        var tBest = Best((int)aStudent["id"]);
        var tProfile = Profile(aStudent);
        tProfile["results"] = new JArray(Courses(aStudent).Intersect(Courses(aTeacher)).SelectMany(c => Ints(c["units"]).Select(u =>
        {
            var tUnit = Get("units", u);
            var tPlayed = Ints(tUnit["games"]).Where(g => tBest.ContainsKey((u, g))).ToList();
            return new JObject
            {
                ["course"] = c["title"], ["unit"] = u, ["title"] = tUnit["title"], ["stars"] = tPlayed.Sum(g => tBest[(u, g)].stars),
                ["total"] = 3 * tUnit["games"].Count(), ["activities"] = tPlayed.Count
            };
        })));
        return tProfile;
    }
}
