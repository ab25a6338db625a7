using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/*
 * Reads the player's input each frame and hands it to Maddi's Platformer,
 * as Platformer2DUserControl2 does for the older motor.
 */
[RequireComponent(typeof(Platformer))]
public class MaddiInput : MonoBehaviour
{
    private Platformer m_Maddi;

    void Awake()
    {
        m_Maddi = GetComponent<Platformer>();
    }

    void Update()
    {
        Vector2 move = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
        m_Maddi.Input(move,
            CrossPlatformInputManager.GetButtonDown("Jump"),
            CrossPlatformInputManager.GetButton("Push"),
            CrossPlatformInputManager.GetButtonDown("Attack"),
            CrossPlatformInputManager.GetButton("Attack"),
            CrossPlatformInputManager.GetButtonDown("LB"),
            CrossPlatformInputManager.GetButtonDown("RB"));
    }
}
