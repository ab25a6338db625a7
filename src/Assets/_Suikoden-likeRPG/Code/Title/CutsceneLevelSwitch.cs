/*
 * SwitchLevel loads the scene named in m_SceneName; m_Switched, set before the load, turns every
 * later call into a no-op.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// Loads the scene it names, once.
public class CutsceneLevelSwitch : MonoBehaviour
{
    [SerializeField] private string m_SceneName;

    private bool m_Switched;

    public void SwitchLevel()
    {
        if (m_Switched)
        {
            return;
        }
        m_Switched = true;
        SceneManager.LoadScene(m_SceneName);
    }
}
