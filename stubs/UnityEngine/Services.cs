// Stand-in for Unity's static services (not Unity): Time, Input, Screen, Application, Debug,
// PlayerPrefs (saved to a file; UNITY_PLAYERPREFS points it at another file) and JsonUtility
// (handing on to System.Text.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Read-only here and always 0.02; in Unity this is settable, 0.02 being only its default.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        private static bool _held, _wasHeld;
        private static readonly HashSet<KeyCode> PendingKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => button == 0 && _held;
        public static bool GetMouseButtonDown(int button) => button == 0 && _held && !_wasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !_held && _wasHeld;
        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        /// <summary>The host moves the pointer and holds or releases the left button.</summary>
        public static void SetMouse(float x, float y, bool held)
        {
            mousePosition = new Vector3(x, y, 0);
            _held = held;
        }

        /// <summary>The host presses a key: GetKeyDown answers true during the next frame.</summary>
        public static void PressKey(KeyCode key) => PendingKeys.Add(key);

        private static bool _heldBefore;

        internal static void BeginFrame()
        {
            _wasHeld = _heldBefore;
            _heldBefore = _held;
            _keysDown = new HashSet<KeyCode>(PendingKeys);
            PendingKeys.Clear();
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public enum RuntimePlatform { LinuxPlayer, OSXPlayer, IPhonePlayer }

    public enum SystemLanguage { English, Ukrainian }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer, whatever the host; Unity reports the platform the player runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string identifier => "com.example.game";
        public static SystemLanguage systemLanguage
            => (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("uk") ? SystemLanguage.Ukrainian : SystemLanguage.English;

        /// <summary>Set once the game asked to quit; the host ends its run.</summary>
        public static bool IsQuitRequested { get; set; }

        public static void Quit()
        {
            IsQuitRequested = true;
            Console.WriteLine("[application quits]");
        }

        public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);
    }

    public static class Debug
    {
        /// <summary>Every error and exception logged, so that the host and tests can see them.</summary>
        public static readonly List<string> Errors = new List<string>();

        public static void Log(object message)
        {
            // Prints only when UNITY_LOG is set, while Unity always logs the message.
            if (Environment.GetEnvironmentVariable("UNITY_LOG") != null) Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Errors.Add(message?.ToString());
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception) => LogError(exception);
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;

        private static string FilePath
            => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")
               ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "game", "playerprefs.json");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null) return _values;
                var path = FilePath;
                _values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
                return _values;
            }
        }

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetString(string key, string value)
        {
            // Writes the file on every call, whereas Unity keeps changes in memory until Save or
            // quit.
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }
}
