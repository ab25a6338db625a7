// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): Resources; prefabs are built in code by the host, missing art is a blank placeholder.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load<GameObject>(path); }
        public static T Load<T>(string path) where T : Object
        {
            if (s_Assets.TryGetValue(path, out Object found) && found is T) return (T)found;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object blank = typeof(T) == typeof(AudioClip) ? new AudioClip { name = name } : (Object)new GameObject(name);
            Add(path, blank);
            return (T)blank;
        }

        // The host's part: registers a prefab; it stays out of the scene.
        public static void Add(string path, Object obj)
        {
            if (obj is GameObject go)
            {
                go.m_Inert = true;
                World.Objects.Remove(go);
                World.RefreshActive(go);
            }
            s_Assets[path] = obj;
        }

        internal static void Reset() { s_Assets.Clear(); }
    }
}
