// Stand-in for Unity's static services: Time, Debug, Application, Screen, Input, PlayerPrefs, Resources, SceneManager.
// The host (player) sets the screen, the folders and the input through these and Engine.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static void Advance(float aStep)
        {
            frameCount++;
            unscaledDeltaTime = aStep;
            deltaTime = aStep * timeScale;
            time += deltaTime;
            unscaledTime += aStep;
        }
    }

    public static class Debug
    {
        static void Write(LogType aType, object aMessage)
        {
            string s = aType + ": " + aMessage;
            if (aType == LogType.Error || aType == LogType.Exception) Engine.Errors.Add(s);
            Engine.OnLog?.Invoke(aType, s);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string version => Engine.Version;
        public static string dataPath => Engine.DataPath;
        public static string persistentDataPath => Engine.PersistentDataPath;
        /// <summary>
        /// Fixed to false, where Unity reports true on a phone or tablet.
        /// </summary>
        public static bool isMobilePlatform => false;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability => Engine.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        public static void Quit() { Engine.QuitRequested = true; Debug.Log("Application.Quit"); }
        /// <summary>Stands in for the desktop window call (user32 ShowWindow) a Windows build makes to minimize; recorded.</summary>
        public static void Minimize() { Engine.Minimized = true; Debug.Log("Application minimized"); }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
    public struct Resolution { public int width, height; }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// The size starts at 1080 by 1920 until the host sets it, where Unity reads the real
        /// screen or window.
        /// </summary>
        static int _width = 1080, _height = 1920;
        static ScreenOrientation _orientation = ScreenOrientation.Portrait;
        public static int width => _width;
        public static int height => _height;
        /// <summary>
        /// A fixed 96, where Unity reports the device's own dpi.
        /// </summary>
        public static float dpi => 96;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = _width, height = _height };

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
        /// <summary>Host: the window or device size.</summary>
        public static void SetSize(int w, int h) { _width = w; _height = h; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Vector2 _mouse, _nextMouse;
        static bool _down, _wasDown, _nextDown;
        static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _prevKeys = new HashSet<KeyCode>(), _nextPresses = new HashSet<KeyCode>();
        public static Vector3 mousePosition => _mouse;
        /// <summary>
        /// No touches are ever reported, where Unity lists the fingers on the screen.
        /// </summary>
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        /// <summary>
        /// Only button 0 is tracked, so every other button always reads as not held, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _down;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down && !_wasDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && !_down && _wasDown;
        public static bool GetKey(KeyCode key) => _keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key) && !_prevKeys.Contains(key);

        /// <summary>Host: where the pointer is and whether its button is held, from the next frame on.</summary>
        public static void SetPointer(Vector2 position, bool pressed) { _nextMouse = position; _nextDown = pressed; }
        /// <summary>Host: holds a key for one frame.</summary>
        public static void PressKey(KeyCode key) => _nextPresses.Add(key);

        internal static void BeginFrame()
        {
            _wasDown = _down;
            _mouse = _nextMouse; _down = _nextDown;
            _prevKeys.Clear(); _prevKeys.UnionWith(_keys);
            _keys.Clear(); _keys.UnionWith(_nextPresses);
            _nextPresses.Clear();
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> _prefs;
        static string _file;
        static Dictionary<string, object> Prefs
        {
            get
            {
                // Prefs live in a JSON file under persistentDataPath, not where Unity keeps them,
                // and they are read again whenever that folder changes.
                string tFile = Path.Combine(Engine.PersistentDataPath, "playerprefs.json");
                if (_prefs == null || _file != tFile)
                {
                    _file = tFile;
                    _prefs = File.Exists(tFile) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(tFile)) : new Dictionary<string, object>();
                }
                return _prefs;
            }
        }
        /// <summary>
        /// Each set writes the whole file at once, where Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Prefs[key] = (long)value; Save(); }
        public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        public static void Save()
        {
            string tJson = JsonConvert.SerializeObject(Prefs);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_file)));
            File.WriteAllText(_file, tJson);
        }
    }

    // The build packs no assets into Resources (content comes from the server), so loads find none. Art is blank, so
    // unloading an asset frees nothing and leaves it usable (Unity reads it from disk again when it is next used).
    public static class Resources
    {
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class TextAsset : Object
    {
        readonly string _text;
        public TextAsset(string text) { _text = text; }
        public string text => _text;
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
        public bool IsValid() => _data != null;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);
        /// <summary>
        /// The mode argument is ignored, unlike Unity, where Additive keeps the scenes already
        /// loaded.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneBuildIndex, new AsyncOperation(), 0);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(Index(sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation tOp = new AsyncOperation();
            Engine.LoadScene(sceneBuildIndex, tOp, 2);
            return tOp;
        }
        /// <summary>
        /// A name made only of digits is taken as a build index, where Unity would look for a scene
        /// with that name.
        /// </summary>
        static int Index(string aName) => int.TryParse(aName, out int i) ? i : Engine.SceneIndex(aName);
    }
}
