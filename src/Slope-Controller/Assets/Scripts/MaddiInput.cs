using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using EZObjectPools;

/*
 * Reads the player's input each frame and hands it to Maddi's Platformer,
 * as Platformer2DUserControl2 does for the older motor.
 */
[RequireComponent(typeof(Platformer))]
public class MaddiInput : MonoBehaviour
{
    private Platformer m_Maddi;
    private bool m_WasPaused;

    void Awake()
    {
        m_Maddi = GetComponent<Platformer>();
    }

    void Update()
    {
        // While the game is paused or in a cutscene (or was last frame: the pause menu or dialogue box, read first, may have just closed), they have the buttons.
        bool wasPaused = m_WasPaused;
        m_WasPaused = EZObjectPool.isPaused() || EZObjectPool.isCutscene();
        if (wasPaused || m_WasPaused)
        {
            return;
        }
        Vector2 move = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
        m_Maddi.Input(move,
            CrossPlatformInputManager.GetButtonDown("Jump"),
            CrossPlatformInputManager.GetButton("Push"),
            CrossPlatformInputManager.GetButtonDown("Attack"),
            CrossPlatformInputManager.GetButton("Attack"),
            CrossPlatformInputManager.GetButtonDown("LB"),
            CrossPlatformInputManager.GetButtonDown("RB"));
        if (CrossPlatformInputManager.GetButtonDown("Pause"))
        {
            m_Maddi.activatePauseObj();
        }
    }
}
