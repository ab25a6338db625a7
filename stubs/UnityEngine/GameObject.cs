// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_KeepOnLoad;
        internal bool m_Inert;
        string m_Tag = "Untagged";

        // A RectTransform among the components takes the Transform's place, as Unity's UI objects have.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            World.Objects.Add(this);
            foreach (Type c in components) if (c != typeof(RectTransform)) AddComponent(c);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public int layer { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_Inert) return false;
                for (Transform t = transform; t != null; t = t.m_Parent)
                    if (!t.gameObject.m_ActiveSelf || t.gameObject.m_Inert) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            World.RefreshActive(this);
        }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            Serializer.FillDefaults(c);
            m_Components.Add(c);
            World.Components.Add(c);
            World.Refresh(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }
        void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.m_Children) Collect(child, includeInactive, found);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// A tag that no object carries gives an empty array here, and null from
        /// FindGameObjectWithTag; Unity throws a UnityException for a tag that is not defined in
        /// its tag settings.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return World.Objects.Where(g => !g.m_Destroyed && g.m_Tag == tag && g.activeInHierarchy).ToArray();
        }
        /// <summary>
        /// Only an exact match of the whole name counts here, while Unity also reads a name
        /// containing '/' as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return World.Objects.FirstOrDefault(g => !g.m_Destroyed && g.activeInHierarchy && g.name == name);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.DestroyNow();
            for (int i = m_Components.Count - 1; i >= 0; i--) World.Kill(m_Components[i]);
            if (transform.m_Parent != null) transform.m_Parent.m_Children.Remove(transform);
            m_Destroyed = true;
            World.Objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_Live, m_Started;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        // Engine components hear of their object's activity here.
        internal virtual void OnActiveChanged(bool active) { }
        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            // Destroying a Transform here takes its whole GameObject with it, while Unity refuses
            // to destroy a Transform and logs an error instead.
            if (this is Transform) { m_GameObject.DestroyNow(); return; }
            World.Kill(this);
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; World.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            World.Invokes.Add(new World.PendingInvoke { target = this, method = methodName, time = Time.time + time });
        }
    }

    // A script's data asset: no GameObject, no messages; the host makes it and hands it to the scripts.
    public class ScriptableObject : Object
    {
    }

}
