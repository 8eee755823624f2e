// The host's part (what Unity's player does): sets up the folders, settings.txt and the server stand-in,
// loads scene 0, runs frames, turns typed commands into input and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class App : IDisposable
{
    /// <summary>Frames run after each command, so that next-frame reactions show.</summary>
    const int SETTLE_FRAMES = 4;

    public readonly ServerStub Server;
    int _errorsPrinted;

    /// <summary>Options: --dir FOLDER (run folder, default beside the program), --server URL (an outside server),
    /// --offline, --version X.Y.Z (the app's version), --size WxH (screen), --scene NAME (a first scene instead of 0), --log (every log line to standard error), --seed N (repeatable random draws).</summary>
    public App(params string[] aArgs)
    {
        string Arg(string aName) { int i = Array.IndexOf(aArgs, aName); return i >= 0 && i + 1 < aArgs.Length ? aArgs[i + 1] : null; }
        string tDir = Path.GetFullPath(Arg("--dir") ?? AppContext.BaseDirectory);
        string tUrl = Arg("--server");
        Directory.CreateDirectory(Path.Combine(tDir, "Edu_Data"));
        if (tUrl == null) { Server = ServerStub.Start(null, 0, Path.Combine(tDir, "server.json")); tUrl = Server.BaseUrl; }
        File.WriteAllText(Path.Combine(tDir, "settings.txt"), "data_path = " + Path.Combine(tDir, "data") + "\nserver = " + tUrl + "\n");
        Engine.DataPath = Path.Combine(tDir, "Edu_Data");
        Engine.PersistentDataPath = Path.Combine(tDir, "persistent");
        Engine.InternetReachable = !aArgs.Contains("--offline");
        if (aArgs.Contains("--log")) Engine.OnLog = (t, m) => Console.Error.WriteLine(m);
        Engine.Version = Arg("--version") ?? Engine.Version;
        if (Arg("--seed") != null) UnityEngine.Random.InitState(int.Parse(Arg("--seed")));
        string[] tSize = (Arg("--size") ?? "1080x1920").Split('x');
        Screen.SetSize(int.Parse(tSize[0]), int.Parse(tSize[1]));
        Scenes.Register();
        string tScene = Arg("--scene");
        Engine.LoadSceneNow(tScene == null ? 0 : SceneIndex(tScene));
        Engine.RunFrames(SETTLE_FRAMES);
    }

    public void Dispose() => Server?.Dispose();

    static int SceneIndex(string aName) => int.TryParse(aName, out int i) ? i : Engine.SceneIndex(aName);

    /// <summary>Runs one typed command and returns the screen after it.</summary>
    public string Do(string aLine)
    {
        string[] tWords = aLine.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (tWords.Length == 0) return Show();
        string tArg = tWords.Length > 1 ? tWords[1].Trim() : "";
        switch (tWords[0])
        {
            case "show": break;
            case "wait": Engine.RunSeconds(float.Parse(tArg, CultureInfo.InvariantCulture)); break;
            case "click": Click(Find(tArg)); break;
            case "type": Type(tArg); break;
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), tArg, true)); Engine.RunFrames(SETTLE_FRAMES); break;
            case "drag": Drag(tArg); break;
            case "swipe": Swipe(tArg); break;
            case "scene": SceneLoad(tArg); break;
            default: return "unknown command: " + tWords[0] + "\n" + Show();
        }
        return Show();
    }

    void SceneLoad(string aName)
    {
        int tIndex = SceneIndex(aName);
        if (tIndex < 0) throw new ArgumentException("no scene " + aName);
        UnityEngine.SceneManagement.SceneManager.LoadScene(tIndex);
        Engine.RunFrames(SETTLE_FRAMES);
    }

    // ---- input ----

    void Press(Vector2 aPos, bool aDown) { Input.SetPointer(aPos, aDown); Engine.RunFrame(); }

    void Click(Vector2 aPos)
    {
        Press(aPos, false);
        Press(aPos, true);
        Press(aPos, false);
        Engine.RunFrames(SETTLE_FRAMES);
    }

    void Move(Vector2 aFrom, Vector2 aTo, int aSteps)
    {
        Press(aFrom, false);
        Press(aFrom, true);
        for (int i = 1; i <= aSteps; i++) Press(Vector2.Lerp(aFrom, aTo, (float)i / aSteps), true);
        Press(aTo, false);
        Engine.RunFrames(SETTLE_FRAMES);
    }

    void Drag(string aArg)
    {
        // "drag <from> <to>": each end is a path, a visible text, or x,y in screen pixels; quote ends with spaces.
        List<string> tEnds = Regex.Matches(aArg, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
        if (tEnds.Count != 2) throw new ArgumentException("drag <from> <to>");
        Move(Find(tEnds[0]), Find(tEnds[1]), 12);
    }

    void Swipe(string aDirection)
    {
        Vector2 tCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector2 tDelta = aDirection switch
        {
            "left" => new Vector2(-Screen.width * 0.4f, 0),
            "right" => new Vector2(Screen.width * 0.4f, 0),
            "up" => new Vector2(0, Screen.height * 0.3f),
            "down" => new Vector2(0, -Screen.height * 0.3f),
            _ => throw new ArgumentException("swipe left|right|up|down")
        };
        Move(tCenter - tDelta / 2, tCenter + tDelta / 2, 6);
    }

    void Type(string aArg)
    {
        // "type <path or placeholder> <text>": the field gets the text as if typed, then ends editing.
        int tSpace = aArg.StartsWith("\"") ? aArg.IndexOf('"', 1) + 1 : aArg.IndexOf(' ');
        string tTarget = (tSpace < 0 ? aArg : aArg.Substring(0, tSpace)).Trim('"');
        string tText = tSpace < 0 ? "" : aArg.Substring(tSpace + 1);
        GameObject tObj = FindObject(tTarget).obj ?? throw new ArgumentException("nothing named " + tTarget);
        TMP_InputField tTmp = tObj.GetComponentInParent<TMP_InputField>() ?? tObj.GetComponentInChildren<TMP_InputField>();
        InputField tInput = tObj.GetComponentInParent<InputField>() ?? tObj.GetComponentInChildren<InputField>();
        if (tTmp != null) { tTmp.text = tText; tTmp.onEndEdit.Invoke(tText); }
        else if (tInput != null) { tInput.text = tText; tInput.onEndEdit.Invoke(tText); }
        else throw new ArgumentException(tTarget + " is no input field");
        Engine.RunFrames(SETTLE_FRAMES);
    }

    // ---- finding what is on screen ----

    /// <summary>A screen point: "x,y" pixels, or the centre of an object found by path or visible text (of its part on screen).</summary>
    Vector2 Find(string aTarget)
    {
        Match m = Regex.Match(aTarget, @"^(-?[\d.]+),(-?[\d.]+)$");
        if (m.Success) return new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
        var t = FindObject(aTarget);
        if (t.obj == null) throw new ArgumentException("nothing on screen is " + aTarget);
        return t.shown is Rect r ? r.center : (Vector2)Camera.main.WorldToScreenPoint(t.obj.transform.position);
    }

    /// <summary>An object on screen whose path ends with aTarget, else one showing aTarget as text (exact, then contained).</summary>
    public (GameObject obj, string path, string text, Rect? shown) FindObject(string aTarget)
    {
        var tShown = Visible().ToList();
        var t = tShown.FirstOrDefault(v => v.path == aTarget || v.path.EndsWith("/" + aTarget));
        if (t.obj == null) t = tShown.LastOrDefault(v => string.Equals(v.text, aTarget, StringComparison.OrdinalIgnoreCase));
        if (t.obj == null) t = tShown.LastOrDefault(v => v.text != null && v.text.IndexOf(aTarget, StringComparison.OrdinalIgnoreCase) >= 0);
        return t;
    }

    static IEnumerable<(GameObject obj, string path, string text, Rect? shown)> Visible()
    {
        foreach (GameObject tRoot in Engine.RootObjects())
            foreach (var v in Visible(tRoot, tRoot.name, ScreenRect())) yield return v;
    }

    static IEnumerable<(GameObject, string, string, Rect?)> Visible(GameObject aObj, string aPath, Rect aClip)
    {
        if (!aObj.activeInHierarchy || Hidden(aObj)) yield break;
        if (!Outside(aObj, ref aClip, out Rect? tShown)) yield return (aObj, aPath, TextOf(aObj), tShown);
        foreach (Transform t in aObj.transform)
            foreach (var v in Visible(t.gameObject, aPath + "/" + t.name, aClip)) yield return v;
    }

    static Rect ScreenRect() => new Rect(0, 0, Screen.width, Screen.height);
    static Rect MinMax(float x0, float y0, float x1, float y1) => new Rect(x0, y0, x1 - x0, y1 - y0);

    /// <summary>True for a screen UI object whose rect lies wholly outside aClip (the screen, narrowed by each Mask or
    /// RectMask2D above it); aShown is the part of a UI object's rect within aClip, and an enabled mask narrows aClip to it
    /// for what lies under it.</summary>
    static bool Outside(GameObject aObj, ref Rect aClip, out Rect? aShown)
    {
        aShown = null;
        if (!(aObj.transform is RectTransform rt) || !(aObj.GetComponentInParent<Canvas>() is Canvas c) || c.renderMode == RenderMode.WorldSpace) return false;
        Vector3[] k = new Vector3[4];
        rt.GetWorldCorners(k);
        Rect r = MinMax(k.Min(v => v.x), k.Min(v => v.y), k.Max(v => v.x), k.Max(v => v.y));
        Rect tShown = MinMax(Mathf.Max(r.xMin, aClip.xMin), Mathf.Max(r.yMin, aClip.yMin), Mathf.Min(r.xMax, aClip.xMax), Mathf.Min(r.yMax, aClip.yMax));
        bool tOutside = r.xMax <= aClip.xMin || r.xMin >= aClip.xMax || r.yMax <= aClip.yMin || r.yMin >= aClip.yMax;
        aShown = tShown;
        if (aObj.GetComponent<Mask>() is Mask m && m.enabled || aObj.GetComponent<RectMask2D>() is RectMask2D m2 && m2.enabled) aClip = tShown;
        return tOutside;
    }

    static bool Hidden(GameObject aObj)
    {
        CanvasGroup g = aObj.GetComponent<CanvasGroup>();
        Canvas c = aObj.GetComponent<Canvas>();
        return g != null && g.alpha <= 0 || c != null && !c.enabled;
    }

    static string TextOf(GameObject aObj)
    {
        TMP_Text tTmp = aObj.GetComponent<TMP_Text>();
        if (tTmp != null && tTmp.enabled) return tTmp.color.a > 0 ? Plain(tTmp.text) : null;
        Text tText = aObj.GetComponent<Text>();
        return tText != null && tText.enabled ? Plain(tText.text) : null;
    }

    static string Plain(string aText) => Regex.Replace(aText ?? "", "<[^>]*>", "").Replace("\n", " / ").Trim();

    // ---- the screen (the renderer's stand-in) ----

    /// <summary>The active objects that show something on screen, indented by hierarchy, then any new errors.</summary>
    public string Show()
    {
        StringBuilder s = new StringBuilder();
        s.Append("== ").Append(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name).Append(" ==\n");
        foreach (GameObject tRoot in Engine.RootObjects()) Print(tRoot, 0, s, ScreenRect());
        for (; _errorsPrinted < Engine.Errors.Count; _errorsPrinted++) s.Append("!! ").Append(Engine.Errors[_errorsPrinted].Split('\n')[0]).Append('\n');
        foreach (string u in Engine.OpenedUrls) s.Append("(opened ").Append(u).Append(")\n");
        if (Engine.QuitRequested) s.Append("(quit)\n");
        if (Engine.Minimized) s.Append("(minimized)\n");
        return s.ToString();
    }

    static void Print(GameObject aObj, int aDepth, StringBuilder s, Rect aClip)
    {
        if (!aObj.activeInHierarchy || Hidden(aObj)) return;
        string tShows = Outside(aObj, ref aClip, out _) ? "" : Shows(aObj);
        if (tShows.Length > 0) { s.Append(' ', aDepth * 2).Append(aObj.name).Append(':').Append(tShows).Append('\n'); aDepth++; }
        foreach (Transform t in aObj.transform) Print(t.gameObject, aDepth, s, aClip);
    }

    /// <summary>How far a picture is turned (whole degrees, counter-clockwise), if at all.</summary>
    static string Turn(GameObject aObj)
    {
        int t = (Mathf.RoundToInt(aObj.transform.eulerAngles.z) % 360 + 360) % 360;
        return t == 0 ? "" : " turned " + t + "°";
    }

    static string Shows(GameObject aObj)
    {
        StringBuilder s = new StringBuilder();
        string tText = TextOf(aObj);
        if (!string.IsNullOrEmpty(tText)) s.Append(" \"").Append(tText).Append('"');
        Image tImage = aObj.GetComponent<Image>();
        if (tImage != null && tImage.enabled && tImage.sprite != null && tImage.color.a > 0) s.Append(" [img ").Append(tImage.sprite.name).Append(Turn(aObj)).Append(']');
        SpriteRenderer tSprite = aObj.GetComponent<SpriteRenderer>();
        if (tSprite != null && tSprite.enabled && tSprite.sprite != null && tSprite.color.a > 0) s.Append(" [sprite ").Append(tSprite.sprite.name).Append(Turn(aObj)).Append(']');
        Button tButton = aObj.GetComponent<Button>();
        if (tButton != null && tButton.enabled) s.Append(tButton.interactable ? " [button]" : " [button off]");
        Toggle tToggle = aObj.GetComponent<Toggle>();
        if (tToggle != null) s.Append(tToggle.isOn ? " [x]" : " [ ]");
        Slider tSlider = aObj.GetComponent<Slider>();
        if (tSlider != null) s.Append(" <slider ").Append(tSlider.value.ToString("0.##", CultureInfo.InvariantCulture)).Append('>');
        TMP_InputField tTmp = aObj.GetComponent<TMP_InputField>();
        if (tTmp != null) s.Append(" [input \"").Append(tTmp.text).Append("\"]");
        InputField tInput = aObj.GetComponent<InputField>();
        if (tInput != null) s.Append(" [input \"").Append(tInput.text).Append("\"]");
        return s.ToString();
    }
}
