// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): the UI graphics the scripts use, and the UI-side namespaces they import.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic
    {
        Material m_Material;
        public Material defaultMaterial { get; } = new Material(Shader.Find("UI/Default"));
        public Material material { get { return m_Material ?? defaultMaterial; } set { m_Material = value; } }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    // A list of calls, set in the scene, that Invoke makes in order.
    public class UnityEvent
    {
        private System.Action m_Calls;

        public void AddListener(System.Action call) { m_Calls += call; }

        public void Invoke() { m_Calls?.Invoke(); }
    }
}

// Imported by scripts that use nothing from them; a namespace exists only with a type in it.
namespace UnityEngine.Assertions { internal static class Imported { } }
namespace UnityEngine.Video { internal static class Imported { } }
namespace UnityEngine.EventSystems { internal static class Imported { } }
