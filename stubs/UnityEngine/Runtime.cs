// Stand-in for the Unity engine (UnityEngine): time, screen, input, application, preferences, logging and resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }

        // Simulated like time, so runs are repeatable.
        public static float realtimeSinceStartup => time;
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    // Set by the host; Engine.Reset restores 1920x1080, landscape, full-screen safe area.
    public static class Screen
    {
        private static Rect? _safeArea;

        public static int width;
        public static int height;
        public static ScreenOrientation orientation;

        static Screen()
        {
            Reset();
        }

        public static Rect safeArea
        {
            get { return _safeArea ?? new Rect(0f, 0f, width, height); }
            set { _safeArea = value; }
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            orientation = ScreenOrientation.LandscapeLeft;
            _safeArea = null;
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Application
    {
        public static string absoluteURL;
        public static string version;

        static Application()
        {
            Reset();
        }

        internal static void Reset()
        {
            absoluteURL = "";
            // Fixed to 1.0 on Reset. Unity instead reports the version set in the player settings.
            version = "1.0";
        }
    }

    // Kept in the JSON file named by UNITY_PLAYERPREFS, else unity-playerprefs.json in the temp folder; Save writes it.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _data;
        private static string _path;

        private static Dictionary<string, string> Data
        {
            get
            {
                if (_data == null)
                {
                    _path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(Path.GetTempPath(), "unity-playerprefs.json");
                    _data = File.Exists(_path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path)) : new Dictionary<string, string>();
                }
                return _data;
            }
        }

        private static string Get(string key, char kind)
        {
            return Data.TryGetValue(key, out var v) && v[0] == kind ? v.Substring(2) : null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            var v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Data[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            Data[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value)
        {
            Data[key] = "s:" + value;
        }

        public static bool HasKey(string key)
        {
            return Data.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }

        public static void Save()
        {
            var data = Data;
            File.WriteAllText(_path, JsonSerializer.Serialize(data));
        }

        // Forgets unsaved values; the next access reads the file again.
        internal static void Drop()
        {
            _data = null;
        }
    }

    public enum LogType
    {
        Error,
        Warning = 2,
        Log,
        Exception
    }

    public static class Debug
    {
        // Host hook that receives every message; the default prints it.
        public static Action<LogType, string> Output = (type, message) => Console.WriteLine(message);

        public static void Log(object message)
        {
            Output(LogType.Log, message?.ToString());
        }

        public static void LogWarning(object message)
        {
            Output(LogType.Warning, message?.ToString());
        }

        public static void LogError(object message)
        {
            Output(LogType.Error, message?.ToString());
        }

        public static void LogException(Exception exception)
        {
            Output(LogType.Exception, exception.ToString());
        }
    }

    // Load returns one blank asset of the asked type per path, named by the path.
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        /// <summary>
        /// Never returns null. Unity returns null when no asset exists at the path or the asset is
        /// of another type.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var key = typeof(T).FullName + ":" + path;
            if (!Loaded.TryGetValue(key, out var asset) || !asset)
            {
                asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = path;
                Loaded[key] = asset;
            }
            return (T)asset;
        }
    }
}
