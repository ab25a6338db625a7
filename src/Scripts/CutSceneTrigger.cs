using UnityEngine;
using System.Collections.Generic;

// Queues its stages into a dialogue box, its own unless it is given one, and opens the box
// (an open box reads on and shows them after the stages it holds).
public class CutSceneTrigger : MonoBehaviour
{
    [SerializeField] private CutsceneController m_Cutscene;
    [SerializeField] private List<CutSceneStage> m_Stages = new List<CutSceneStage>();

    public void PerformTrigger(CutsceneController controller)
    {
        CutsceneController cutscene = controller != null ? controller : m_Cutscene;
        foreach (CutSceneStage stage in m_Stages)
        {
            cutscene.AddStage(stage);
        }
        cutscene.makeActive();
        if (!cutscene.isOpened())
        {
            cutscene.boxOpen();
        }
    }
}
