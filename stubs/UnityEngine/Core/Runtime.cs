// Stand-in for Unity's Time, Application and Debug (engine not available here): game time advanced by
// EngineHost.Frame, quit request, data paths the host may set, a log kept in memory and written to the console.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)EngineHost.now;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Grows only by the frame steps passed to Advance in this stub, not by wall-clock time as
        /// in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)real;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        static double real;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            real += dt;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = 0;
            real = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Application
    {
        static string dataPath;
        public static int targetFrameRate { get; set; } = -1;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                dataPath ??= Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
        }
        public static void SetPersistentDataPath(string path) => dataPath = path;
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Debug
    {
        public static List<string> Logs = new List<string>();

        public static void Log(object message) => Write(message, "");
        public static void LogWarning(object message) => Write(message, "Warning: ");
        public static void LogError(object message) => Write(message, "Error: ");

        static void Write(object message, string prefix)
        {
            string line = prefix + (message?.ToString() ?? "Null");
            lock (Logs) Logs.Add(line);
            Console.WriteLine(line);
        }
    }
}
