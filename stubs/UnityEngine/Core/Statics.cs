// Stand-in for Unity's static services: Time, Debug, Application, Screen, Input, PlayerPrefs, Resources, SceneManager.
// The host (player) sets the screen, the folders and the input through these and Engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static void Advance(float aStep)
        {
            frameCount++;
            unscaledDeltaTime = aStep;
            deltaTime = aStep * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            unscaledTime += aStep;
        }
        internal static void Reset() { timeScale = 1; deltaTime = unscaledDeltaTime = 0; }
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        static void Write(LogType aType, object aMessage)
        {
            string s = aType + ": " + aMessage;
            Engine.Logs.Add(s);
            if (aType == LogType.Error || aType == LogType.Exception || aType == LogType.Assert) Engine.Errors.Add(s);
            Engine.OnLog?.Invoke(aType, s);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void Assert(bool condition, object message = null) { if (!condition) Write(LogType.Assert, message ?? "Assertion failed"); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Spanish = 34, English = 10, Unknown = 42 }

    public static class Application
    {
        public static string version => Engine.Version;
        public static string dataPath => Engine.DataPath;
        public static string persistentDataPath => Engine.PersistentDataPath;
        public static string temporaryCachePath => Path.GetTempPath();
        public static string streamingAssetsPath => Path.Combine(Engine.DataPath, "StreamingAssets");
        public static string productName => "Edu";
        public static string companyName => "";
        public static string identifier => "";
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isMobilePlatform => false;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage => SystemLanguage.Spanish;
        public static NetworkReachability internetReachability => Engine.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        public static void Quit() { Engine.QuitRequested = true; Debug.Log("Application.Quit"); }
        public static void Quit(int exitCode) => Quit();
        /// <summary>Stands in for the desktop window call (user32 ShowWindow) a Windows build makes to minimize; recorded.</summary>
        public static void Minimize() { Engine.Minimized = true; Debug.Log("Application minimized"); }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        static int _width = 1080, _height = 1920;
        static ScreenOrientation _orientation = ScreenOrientation.Portrait;
        public static int width => _width;
        public static int height => _height;
        public static float dpi { get; set; } = 96;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait = true, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
        public static Resolution currentResolution => new Resolution { width = _width, height = _height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static Rect safeArea => new Rect(0, 0, _width, _height);

        /// <summary>Like a device, forcing portrait or landscape turns the screen when it stands the other way.</summary>
        public static ScreenOrientation orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                bool tPortrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                bool tLandscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                if (tPortrait && _width > _height || tLandscape && _height > _width) SetSize(_height, _width);
            }
        }
        public static void SetResolution(int w, int h, bool full) { SetSize(w, h); fullScreen = full; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { SetSize(w, h); fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed; }
        /// <summary>Host: the window or device size.</summary>
        public static void SetSize(int w, int h) { _width = w; _height = h; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition, rawPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Vector2 _mouse, _prevMouse, _nextMouse;
        static bool _down, _wasDown, _nextDown;
        static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _prevKeys = new HashSet<KeyCode>(), _nextKeys = new HashSet<KeyCode>(), _nextPresses = new HashSet<KeyCode>();
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static bool mousePresent => true;
        public static Vector3 mousePosition => _mouse;
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetMouseButton(int button) => button == 0 && _down;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down && !_wasDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && !_down && _wasDown;
        public static bool GetKey(KeyCode key) => _keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key) && !_prevKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !_keys.Contains(key) && _prevKeys.Contains(key);
        public static bool anyKey => _keys.Count > 0 || _down;
        public static bool anyKeyDown => _keys.Except(_prevKeys).Any() || GetMouseButtonDown(0);
        public static float GetAxis(string axisName) => 0;
        public static string inputString => "";
        internal static Vector2 mouseDelta => _mouse - _prevMouse;

        /// <summary>Host: where the pointer is and whether its button is held, from the next frame on.</summary>
        public static void SetPointer(Vector2 position, bool pressed) { _nextMouse = position; _nextDown = pressed; }
        /// <summary>Host: a key held (true) or released; Press holds a key for one frame.</summary>
        public static void SetKey(KeyCode key, bool held) { if (held) _nextKeys.Add(key); else _nextKeys.Remove(key); }
        public static void PressKey(KeyCode key) => _nextPresses.Add(key);

        internal static void BeginFrame()
        {
            _prevMouse = _mouse; _wasDown = _down;
            _mouse = _nextMouse; _down = _nextDown;
            _prevKeys.Clear(); _prevKeys.UnionWith(_keys);
            _keys.Clear(); _keys.UnionWith(_nextKeys); _keys.UnionWith(_nextPresses);
            _nextPresses.Clear();
        }
        internal static void EndFrame() { }
        internal static void Reset() { _nextDown = _down = _wasDown = false; _keys.Clear(); _prevKeys.Clear(); _nextKeys.Clear(); _nextPresses.Clear(); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> _prefs;
        static string _file;
        static Dictionary<string, object> Prefs
        {
            get
            {
                string tFile = Path.Combine(Engine.PersistentDataPath, "playerprefs.json");
                if (_prefs == null || _file != tFile)
                {
                    _file = tFile;
                    _prefs = File.Exists(tFile) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(tFile)) : new Dictionary<string, object>();
                }
                return _prefs;
            }
        }
        public static void SetInt(string key, int value) { Prefs[key] = (long)value; Save(); }
        public static void SetFloat(string key, float value) { Prefs[key] = (double)value; Save(); }
        public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Prefs.TryGetValue(key, out object v) && (v is double || v is long) ? Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_file ?? Path.Combine(Engine.PersistentDataPath, "playerprefs.json"))));
            File.WriteAllText(_file, JsonConvert.SerializeObject(Prefs));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        /// <summary>Host: an asset as if it sat at Assets/Resources/&lt;path&gt;.</summary>
        public static void Add(string path, Object asset) => _assets[path] = asset;
        public static T Load<T>(string path) where T : Object => _assets.TryGetValue(path, out Object o) ? o as T : null;
        public static Object Load(string path) => Load<Object>(path);
        public static T[] LoadAll<T>(string path) where T : Object =>
            _assets.Where(a => a.Key.StartsWith(path.TrimEnd('/') + "/")).Select(a => a.Value).OfType<T>().ToArray();
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };
    }

    public class TextAsset : Object
    {
        readonly string _text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text; }
        public string text => _text;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(_text);
        public override string ToString() => _text;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly Engine.SceneData _data;
        internal Scene(Engine.SceneData aData) { _data = aData; }
        public string name => _data?.name;
        public int buildIndex => _data?.buildIndex ?? -1;
        public bool isLoaded => _data != null;
        public bool IsValid() => _data != null;
        public int rootCount => _data?.roots.Count ?? 0;
        public GameObject[] GetRootGameObjects() => _data?.roots.ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a._data == b._data;
        public static bool operator !=(Scene a, Scene b) => a._data != b._data;
        public override bool Equals(object o) => o is Scene s && s._data == _data;
        public override int GetHashCode() => _data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => Engine.Scenes.Count();
        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneBuildIndex, new AsyncOperation(), 0);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(Index(sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation tOp = new AsyncOperation();
            Engine.LoadScene(sceneBuildIndex, tOp, 2);
            return tOp;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(Index(sceneName));
        static int Index(string aName) => int.TryParse(aName, out int i) ? i : Engine.SceneIndex(aName);
    }
}
