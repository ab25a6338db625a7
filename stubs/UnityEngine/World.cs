// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): the one world of objects, their lifecycle messages and the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        internal class PendingInvoke { public MonoBehaviour target; public string method; public float time; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<KeyValuePair<Object, float>> PendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Clear()
        {
            foreach (GameObject g in Objects.ToArray())
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
            }
            Objects.Clear();
            Components.Clear();
            PendingDestroys.Clear();
            Invokes.Clear();
        }

        // Messages are found by name at any access level, like Unity.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (s_Messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
                if (m != null) break;
            }
            return s_Messages[(type, name)] = m;
        }

        internal static bool Send(Component c, string name, params object[] args)
        {
            if (!(c is MonoBehaviour)) return false;
            MethodInfo m = FindMessage(c.GetType(), name);
            if (m == null) return false;
            int n = m.GetParameters().Length;
            try { m.Invoke(c, n == 0 ? null : args.Take(n).ToArray()); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
            return true;
        }

        static bool IsLive(Component c)
        {
            return !c.m_Destroyed && c.m_GameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        // Sends Awake, OnEnable and OnDisable where a component's state changed.
        internal static void Refresh(Component c)
        {
            if (c.m_Destroyed) return;
            bool active = c.m_GameObject.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            bool live = IsLive(c);
            if (live == c.m_Live) return;
            c.m_Live = live;
            Send(c, live ? "OnEnable" : "OnDisable");
        }

        internal static void RefreshActive(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
            {
                c.OnActiveChanged(active);
                Refresh(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) RefreshActive(child.gameObject);
        }

        internal static void Kill(Component c)
        {
            if (c.m_Destroyed) return;
            if (c.m_Live) { c.m_Live = false; Send(c, "OnDisable"); }
            if (c.m_Awoken) Send(c, "OnDestroy");
            c.m_Destroyed = true;
            if (!(c is Transform)) c.m_GameObject.m_Components.Remove(c);
            Components.Remove(c);
            if (c is Collider2D col) Physics2D.Forget(col);
        }

        static IEnumerable<MonoBehaviour> AllBehaviours()
        {
            return Components.OfType<MonoBehaviour>().ToArray();
        }

        internal static void Broadcast(string name, params object[] args)
        {
            foreach (MonoBehaviour b in AllBehaviours())
                if (IsLive(b)) Send(b, name, args);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in AllBehaviours())
                if (!b.m_Started && IsLive(b)) { b.m_Started = true; Send(b, "Start"); }
        }

        static void Update(string name)
        {
            RunStarts();
            foreach (MonoBehaviour b in AllBehaviours())
                if (b.m_Started && IsLive(b)) Send(b, name);
        }

        internal static void Frame()
        {
            Time.BeginFrame(true);
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
            // times per frame depending on the fixed time step.
            Update("FixedUpdate");
            Physics2D.Simulate();
            Time.BeginFrame(false);
            Update("Update");
            foreach (Animator a in Components.OfType<Animator>().ToArray())
                if (a.gameObject.activeInHierarchy) a.Advance();
            foreach (PendingInvoke i in Invokes.Where(i => i.time <= Time.time).ToArray())
            {
                Invokes.Remove(i);
                if (i.target != null) FindMessage(i.target.GetType(), i.method)?.Invoke(i.target, null);
            }
            Update("LateUpdate");
            Renderer.UpdateVisibility();
            // Each live script on a camera gets two new screen-sized RenderTexture objects, not
            // the camera's rendered image and destination as in Unity.
            foreach (Camera cam in Camera.allCameras)
                foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>())
                    if (IsLive(b)) Send(b, "OnRenderImage", new RenderTexture(Screen.width, Screen.height, 24), new RenderTexture(Screen.width, Screen.height, 24));
            // OnGUI is sent once per frame, whereas Unity can call it several times a frame, once
            // for each GUI event such as layout and repaint.
            Broadcast("OnGUI");
            foreach (var d in PendingDestroys.Where(d => d.Value <= Time.time).ToArray())
            {
                PendingDestroys.Remove(d);
                d.Key.DestroyNow();
            }
            SceneManagement.SceneManager.LoadPending();
            Input.EndFrame();
            Time.EndFrame();
        }
    }
}
