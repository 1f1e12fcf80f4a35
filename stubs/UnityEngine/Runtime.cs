// Stand-in for the Unity engine: Time, Debug, Application, Screen, PlayerPrefs, Input, Resources and the attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    /// <summary>
    /// Writes to the console.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Unlike Unity, which logs the text unchanged with a warning type, this stub writes
        /// "Warning: " plus the text to standard output; LogError does the same with "Error: ".
        /// </summary>
        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
        Android = 11
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// The host sets it (the stand-in's own setter).
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>
        /// Only raises the engine's quit flag, whereas Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    /// <summary>
    /// 1920x1080 unless the host sets them (the stand-in's own setters).
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, float> values = new Dictionary<string, float>();

        public static float GetFloat(string key, float defaultValue)
        {
            return values.TryGetValue(key, out float value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }
    }

    public enum KeyCode
    {
        None = 0,
        D = 100,
        F = 102,
        J = 106,
        K = 107
    }

    /// <summary>
    /// Keys set since the last frame hold for that frame only.
    /// </summary>
    public static class Input
    {
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static HashSet<KeyCode> nextDown = new HashSet<KeyCode>();
        private static HashSet<KeyCode> nextUp = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        internal static void Set(KeyCode key, bool isDown)
        {
            if (key != KeyCode.None)
            {
                (isDown ? nextDown : nextUp).Add(key);
            }
        }

        internal static void NextFrame()
        {
            (down, nextDown) = (nextDown, down);
            (up, nextUp) = (nextUp, up);
            nextDown.Clear();
            nextUp.Clear();
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The empty body returns nothing, whereas Unity's call starts unloading unused assets and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
