// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): Debug, Application, Screen and Cursor.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Log(message); }
        public static void LogWarning(object message, Object context) { Log(message); }
        public static void LogError(object message) { Log(message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        static string s_PersistentDataPath;
        public static int targetFrameRate = -1;
        public static bool quitRequested { get; private set; }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string persistentDataPath
        {
            get
            {
                // As in Unity, one folder per product that outlasts the run: here named after the running program.
                if (s_PersistentDataPath == null)
                {
                    s_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName);
                    Directory.CreateDirectory(s_PersistentDataPath);
                }
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }
        public static void Quit() { quitRequested = true; }
        internal static void Reset() { quitRequested = false; targetFrameRate = -1; }
    }

    public static class Screen
    {
        public static int width { get { return 1024; } }
        public static int height { get { return 576; } }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }
}
