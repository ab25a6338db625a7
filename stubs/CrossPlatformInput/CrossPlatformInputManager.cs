// Stand-in for the Standard Assets' CrossPlatformInputManager (outside code that can't be had): hands on to UnityEngine.Input.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name) { return Input.GetAxis(name); }
        public static bool GetButton(string name) { return Input.GetButton(name); }
        public static bool GetButtonDown(string name) { return Input.GetButtonDown(name); }
    }
}
