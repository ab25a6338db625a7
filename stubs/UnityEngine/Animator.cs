// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): Animator keeps its parameters and a current state that the host enters; it never invents transitions.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name, m_Tag;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return m_Name == name; }
        public bool IsTag(string tag) { return m_Tag == tag; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        readonly Dictionary<string, string> m_Tags = new Dictionary<string, string>();
        string m_State = "";
        float m_StateTime;

        public float speed = 1f;
        public bool isInitialized { get; private set; }

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public bool GetBool(string name) { return m_Parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { m_Parameters[name] = value; }
        public float GetFloat(string name) { return m_Parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
        public int GetInteger(string name) { return m_Parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetTrigger(string name) { m_Parameters[name] = true; }
        public void ResetTrigger(string name) { m_Parameters.Remove(name); }

        /// <summary>
        /// This stub ignores layerIndex and switches state on Play at once. Unity keeps a state for
        /// each layer and applies Play at its next update.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State, m_Tag = m_Tags.TryGetValue(m_State, out string t) ? t : "", normalizedTime = m_StateTime };
        }
        public void Play(string stateName) { m_State = stateName; m_StateTime = 0f; }
        public void Rebind() { m_Parameters.Clear(); m_State = ""; m_StateTime = 0f; }

        // The host's part: gives a state its tag.
        public void SetStateTag(string stateName, string tag) { m_Tags[stateName] = tag; }

        /// <summary>
        /// normalizedTime here counts scaled seconds spent in the state. Unity's counts loops of
        /// the state's length.
        /// </summary>
        internal void Advance() { if (enabled) m_StateTime += Time.deltaTime * speed; }
        internal override void OnActiveChanged(bool active)
        {
            if (active) isInitialized = true;
            else Rebind();
        }
    }
}
