// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): sound is a device, so nothing is heard; each Play/PlayOneShot prints "[audio] CLIPNAME".
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartTime;
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public bool isPlaying { get { return m_Playing && clip != null && (loop || Time.time - m_StartTime < clip.length); } }
        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_StartTime = Time.time;
            Console.WriteLine("[audio] " + clip.name);
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) Console.WriteLine("[audio] " + clip.name);
        }
        public void Stop() { m_Playing = false; }
    }
}
