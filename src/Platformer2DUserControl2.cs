/*
 * Gathers player input for the PlatformerCharacter2D2 on the same object. Update latches jump,
 * push and attack once seen, so presses between physics steps aren't missed. FixedUpdate reads the
 * axes and passes them with the latched flags to Move, then clears every flag so each press is
 * delivered once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets._2D
{
    [RequireComponent(typeof (PlatformerCharacter2D2))]
    public class Platformer2DUserControl2 : MonoBehaviour
    {
        private PlatformerCharacter2D2 m_Character;
        private bool m_Jump;
        private bool m_Up;
        private bool m_Down;
        private bool m_Push;
        private bool m_Attk;
        private float timePassed;
        private float keyDelay = 0.3f;

        private void Awake()
        {
            m_Character = GetComponent<PlatformerCharacter2D2>();
        }

        private void Update()
        {
            timePassed += Time.deltaTime;
            if (!m_Jump)
            {
                // Read the jump input in Update so button presses aren't missed.
                m_Jump = CrossPlatformInputManager.GetButtonDown("Jump");
            }

            if (!m_Push)
            {
                // Uses GetButton rather than GetButtonDown, so push is sent on every physics step
                // while the button is held.
                m_Push = CrossPlatformInputManager.GetButton("Push");
            }

            if ( !m_Attk ) {
            	m_Attk = CrossPlatformInputManager.GetButtonDown("Attack");
            }

            // Makes timePassed wrap to zero each time it reaches keyDelay, for example after 0.3
            // seconds.
            if (timePassed >= keyDelay)
            {
                timePassed = 0;
            }
        }

        private void FixedUpdate()
        {
            // Read the inputs.
            float h = CrossPlatformInputManager.GetAxis("Horizontal");
            float v = CrossPlatformInputManager.GetAxis("Vertical");

            // Vertical input between -0.1 and 0.1, such as 0.05, sets neither up nor down.
            if (v > 0.10f)
                m_Up = true;
            if (v < -0.1f)
                m_Down = true;

            // Pass all parameters to the character control script.
            m_Character.Move(h, m_Jump, m_Up, m_Down, m_Push, m_Attk);
            m_Jump = false;
            m_Up = false;
            m_Down = false;
            m_Push = false;
            m_Attk = false;
        }
    }
}
