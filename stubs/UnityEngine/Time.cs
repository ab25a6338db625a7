// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): Time (one frame is 1/60 s).
namespace UnityEngine
{
    public static class Time
    {
        const float Frame = 1f / 60f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = Frame;
        public static float deltaTime { get; private set; } = Frame;
        public static float unscaledDeltaTime { get { return Frame; } }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(bool fixedStep)
        {
            deltaTime = fixedStep ? fixedDeltaTime * timeScale : Frame * timeScale;
        }
        internal static void EndFrame()
        {
            time += Frame * timeScale;
            frameCount++;
        }
        internal static void Reset()
        {
            timeScale = 1f; fixedDeltaTime = Frame; deltaTime = Frame; time = 0f; frameCount = 0;
        }
    }
}
