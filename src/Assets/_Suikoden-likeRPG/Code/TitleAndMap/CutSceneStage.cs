using UnityEngine;

// One stage of dialogue: the lines the dialogue box shows, one after another.
public class CutSceneStage : MonoBehaviour
{
    [SerializeField] private string[] m_Lines;

    public string[] getLines()
    {
        return m_Lines;
    }
}
