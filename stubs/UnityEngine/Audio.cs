// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): sound is a device, so nothing is heard; each Play/PlayOneShot prints "[audio] CLIPNAME".
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play()
        {
            if (clip == null) return;
            Console.WriteLine("[audio] " + clip.name);
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) Console.WriteLine("[audio] " + clip.name);
        }
        public void Stop() { }
    }
}
