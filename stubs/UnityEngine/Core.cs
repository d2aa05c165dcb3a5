// Stand-in for Unity's static services: Debug, Time, Random, Application, PlayerPrefs, Input,
// Screen, and the attributes that scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>Writes the log to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);

        public static void LogError(object message) => Console.WriteLine("[Error] " + message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
    }

    /// <summary>The engine's clock: each frame advances it by the frame's step.</summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float time { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        internal static void Reset()
        {
            deltaTime = 0;
            time = 0;
            realtimeSinceStartup = 0;
        }

        internal static void Advance(float step)
        {
            deltaTime = step;
            time += step;
            realtimeSinceStartup += step;
        }
    }

    public static class Random
    {
        /// <summary>An int in [min, max), or min when max is not above it.</summary>
        public static int Range(int min, int max) => max <= min ? min : Engine.random.Next(min, max);

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) => min + (float)Engine.random.NextDouble() * (max - min);
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        WebGLPlayer = 17,
    }

    public static class Application
    {
        /// <summary>The stand-in runs as a Windows player.</summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;

        public static string dataPath { get; internal set; }

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        public static string persistentDataPath { get; internal set; }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The stand-in has no browser or store: it says what it was asked to open.</summary>
        public static void OpenURL(string url) => Console.WriteLine("[Application] open " + url);
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath, written on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) =>
            values.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetString(string key, string value) => values[key] = value;

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
    }

    public enum KeyCode
    {
        F1 = 282,
    }

    public static class Input
    {
        /// <summary>True during the frame after Engine.PressKey(key).</summary>
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    /// <summary>The stand-in's screen is a portrait phone's, 1080 by 1920.</summary>
    public static class Screen
    {
        public static int width => 1080;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order)
        {
        }
    }
}
