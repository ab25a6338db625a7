using UnityEngine;
using UnityEngine.UI;
using EZObjectPools;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;

// The dialogue box: shows the lines of its queued stages one at a time; "Jump" or "Attack" shows the
// next line, and after the last it closes. While it is open the game's clock is held as a cutscene.
public class CutsceneController : MonoBehaviour
{
    [SerializeField] private GameObject m_Box;
    [SerializeField] private Text m_Text;

    private Queue<CutSceneStage> m_Stages = new Queue<CutSceneStage>();
    private string[] m_Lines;
    private int m_Line;
    private bool m_Activated;
    private bool m_Opened;
    private int m_OpenedFrame;
    private int m_ClosedFrame = -1;

    public void AddStage(CutSceneStage stage)
    {
        m_Stages.Enqueue(stage);
    }

    public void makeActive()
    {
        m_Activated = true;
    }

    public void boxOpen()
    {
        if (!m_Activated || m_Stages.Count == 0)
        {
            return;
        }
        m_Opened = true;
        m_OpenedFrame = Time.frameCount;
        m_Box.SetActive(true);
        EZObjectPool.setCutscene(true);
        NextStage();
    }

    public bool isOpened()
    {
        return m_Opened || Time.frameCount == m_ClosedFrame; // the press that closes it is the box's too
    }

    public bool isActivated()
    {
        return m_Activated;
    }

    void Update()
    {
        if (!m_Opened || Time.frameCount == m_OpenedFrame)
        {
            return;
        }
        if (CrossPlatformInputManager.GetButtonDown("Jump") || CrossPlatformInputManager.GetButtonDown("Attack"))
        {
            m_Line++;
            if (m_Line < m_Lines.Length)
            {
                m_Text.text = m_Lines[m_Line];
            }
            else if (m_Stages.Count > 0)
            {
                NextStage();
            }
            else
            {
                m_Opened = false;
                m_ClosedFrame = Time.frameCount;
                m_Activated = false;
                m_Box.SetActive(false);
                EZObjectPool.setCutscene(false);
            }
        }
    }

    private void NextStage()
    {
        m_Lines = m_Stages.Dequeue().getLines();
        m_Line = 0;
        m_Text.text = m_Lines.Length > 0 ? m_Lines[0] : "";
    }
}
