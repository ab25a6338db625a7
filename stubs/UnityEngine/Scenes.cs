// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): scenes; the host registers a builder for each.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool IsValid() { return buildIndex >= 0; }
    }

    public static class SceneManager
    {
        internal static readonly List<KeyValuePair<string, Action>> Builders = new List<KeyValuePair<string, Action>>();
        static Scene s_Active = new Scene { name = "", buildIndex = -1 };
        static string s_Pending;

        public static Scene GetActiveScene() { return s_Active; }
        public static Scene GetSceneByName(string name)
        {
            return s_Active.name == name ? s_Active : new Scene { name = name, buildIndex = -1 };
        }
        /// <summary>
        /// Returns true only for the scene already active and changes nothing, unlike Unity, which
        /// makes any loaded scene the active one.
        /// </summary>
        public static bool SetActiveScene(Scene scene) { return scene.IsValid() && scene.name == s_Active.name; }
        public static void LoadScene(string sceneName) { s_Pending = sceneName; }
        /// <summary>
        /// An index outside Builders throws ArgumentOutOfRangeException here, unlike Unity, which
        /// logs an error.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { s_Pending = Builders[sceneBuildIndex].Key; }

        internal static void LoadPending()
        {
            if (s_Pending == null) return;
            string name = s_Pending;
            s_Pending = null;
            Load(name);
        }

        // Every object not kept by DontDestroyOnLoad goes, the scene's builder runs, then OnLevelWasLoaded.
        internal static void Load(string name)
        {
            int index = Builders.FindIndex(b => b.Key == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no scene was registered under that name");
                return;
            }
            foreach (GameObject go in World.Objects.ToArray())
                if (go.transform.m_Parent == null && !go.m_KeepOnLoad && !go.m_Inert) go.DestroyNow();
            s_Active = new Scene { name = name, buildIndex = index };
            Builders[index].Value();
            World.Broadcast("OnLevelWasLoaded", index);
        }

        internal static void Reset()
        {
            Builders.Clear();
            s_Active = new Scene { name = "", buildIndex = -1 };
            s_Pending = null;
        }
    }
}
