using System;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets._2D
{
    /// <summary>
    /// Drives PlatformerEnemy2D with made-up input. It walks toward the player, attacks when close,
    /// and presses jump with the vertical axis pushed down on a jump-through when the player is
    /// below.
    /// </summary>
    [RequireComponent(typeof (PlatformerEnemy2D))]
    public class WinterZomb1Control : MonoBehaviour
    {
        [SerializeField] private float m_Sleep_Distance = 40f;             // How much distance must be between player + this, before it freezes.

        [SerializeField] private PlatformerCharacter2D2 m_Player;          // Keeping track of the player's position, for targeting and Disable_At_Distance.
        [SerializeField] private bool m_Control_With_Player;
        [SerializeField] private bool m_Disable_Control = false; 
        [SerializeField] private bool m_Disable_At_Distance;
        [SerializeField] private bool m_Hunt_Player = false;

        [SerializeField] private bool m_Random_Dir_Changes = true;         // Does it randomly turn around?
        [SerializeField] private float m_Random_Dir_Wait_Min = 5.0f;
        [SerializeField] private float m_Random_Dir_Wait_Max = 9.0f;

        [SerializeField] private bool m_Start_On_Screen = true;            // Does it need to be onscreen for it to activate?
        [SerializeField] private bool m_Kill_Off_Screen;                   // Does it die when offscreen?
        private bool m_Started_Yet = true;		                           

        private PlatformerEnemy2D m_Character;

        private float dir = 0;

        private float xSpd = 0;
        private float ySpd = 0;
        private float attkCoolDown = 0;
        private float randDirCoolDown = 0;
        private float keyDelay = 0.3f;

        private bool m_Jump = false;
        private bool m_Up = false;
        private bool m_Down = false;
        private bool m_Attk = false;

        private float timePassed;

        private void Awake()
        {
            m_Character = GetComponent<PlatformerEnemy2D>();
            // The first random turn comes after 5 to 9 s.
            if (m_Random_Dir_Changes) {randDirCoolDown = UnityEngine.Random.Range(m_Random_Dir_Wait_Min, m_Random_Dir_Wait_Max);}
            // With m_Start_On_Screen it stays frozen until it is first seen.
            if (m_Start_On_Screen) {m_Started_Yet = false;}
        }
        
        private void Update()
        {
            timePassed += Time.deltaTime;

            float playerX = m_Player.transform.position.x;
            float playerY = m_Player.transform.position.y;
            bool beyondDistance = false;

            // If we are to disable when player goes past a set distance... 
            if (m_Disable_At_Distance)
            {
                Vector2 enemy = new Vector2(transform.position.x, transform.position.y);
                Vector2 player = new Vector2(playerX, playerY);
                float distance = Vector2.Distance(enemy,player);

                if (distance >= m_Sleep_Distance) {beyondDistance = true;}
            }

            // When frozen, speeds are cleared but the cooldowns keep counting down.
            if (m_Disable_Control || beyondDistance || !m_Started_Yet)
            {
                xSpd = 0;
                ySpd = 0;
            }

            // Do Input

            if (!m_Character.checkAnimTag("atk") && m_Character.isGrounded() && !m_Disable_Control && !beyondDistance && m_Started_Yet)
            {
                // New input is chosen only when grounded and not attacking. Otherwise the last
                // speeds fade out in FixedUpdate.
                xSpd = 1;
                ySpd = 0;
                if (dir == 0 || m_Hunt_Player)
                {
                    // Not a fully analog way of doing this but it should work in this instance, 
                    // dir should stay fairly constant since there is a tiny bit of delta change between enemy & player.
                    // dir will only change if randomness is set, or if m_Hunt_Player is true, for continous direction change.
                    
                    if (transform.position.x < playerX){ dir = 1;}
                    else { dir = -1;}

                    
                }

                if (m_Random_Dir_Changes && randDirCoolDown <= 0)
                {
                    // The cast truncates toward zero. -1.5 to -1 gives -1, 1 to 1.5 gives 1, and
                    // everything between gives 0, about two thirds of draws. A 0 stops it this
                    // frame and makes it face the player on the next.
                    dir = (int)UnityEngine.Random.Range(-1.50f, 1.50f);
                    randDirCoolDown = UnityEngine.Random.Range(m_Random_Dir_Wait_Min, m_Random_Dir_Wait_Max);
                }

                // It attacks within 3 units across and 1.6 up or down, then waits 4 s.
                if ((transform.position.x > playerX - 3) && (transform.position.x < playerX + 3))
                {
                    if (transform.position.y < playerY + 1.6f) 
                    {
                        if (transform.position.y > playerY - 1.6f)
                        {
                            if (attkCoolDown <= 0) 
                            { 
                                m_Attk = true;
                                attkCoolDown = 4.00f;
                            }
                        }
                    }
                }

                // This drops only when 1.6 to 9.6 above the player, and not in the same frame as
                // an attack.
                if ((transform.position.x > playerX - 3.2f) && (transform.position.x < playerX + 3.2f))
                {
                    if (transform.position.y > playerY + 1.6f) 
                    {
                        if (transform.position.y <= playerY + 9.6f)
                        {
                            if (!m_Attk && m_Character.onJumpThrough())
                            {
                                m_Jump = true;
                                ySpd = -1;
                            }
                        }
                    }
                }
            }

            // Under player control, the real buttons fill in only what the AI left unset.
            if (!m_Jump && m_Control_With_Player) {m_Jump = CrossPlatformInputManager.GetButtonDown("Jump");}
            if (!m_Attk && m_Control_With_Player) {m_Attk = CrossPlatformInputManager.GetButtonDown("Attack");}

            if (timePassed >= keyDelay){timePassed = 0;}

            attkCoolDown = Mathf.Max(0, attkCoolDown - 1*Time.deltaTime);
            randDirCoolDown = Mathf.Max(0, randDirCoolDown - 1*Time.deltaTime);
        }

        private void FixedUpdate()
        {

            float h = xSpd * dir;
            if (m_Control_With_Player) {h = CrossPlatformInputManager.GetAxis("Horizontal");}

            float v = ySpd;
            if (m_Control_With_Player) {v = CrossPlatformInputManager.GetAxis("Vertical");}

            // Up and down are triggers/impulse events only, on fixed update just keep em from being too quick, (reacts the same.)
            if (v > .1f) {m_Up = true;}
            if (v < -.1f) {m_Down = true;}

            m_Character.Move(h, m_Jump, m_Up, m_Down, m_Attk);

            // Each fixed step removes 0.2, so a speed of 1 coasts for five steps after Update
            // stops setting it.
            xSpd = Mathf.Max(0, xSpd - 0.20f);
            // The -1 set for a drop is clamped to 0 here, so the down push lasts one fixed step.
            ySpd = Mathf.Max(0, ySpd - 0.20f);

            // Cleared after every fixed step, so each press reaches Move once. Presses from
            // several Updates between fixed steps merge into one.
            m_Jump = false;
            m_Up = false;
            m_Down = false;
            m_Attk = false;
        }

        void OnBecameVisible() // Start when on screen, if setup to do so, and if we haven't begun already.
        {
            if (m_Start_On_Screen && !m_Started_Yet) {m_Started_Yet = true;}
        }

        void OnBecameInvisible() // Kill off screen if we are already active, (Started_Yet = true).
        {
            // Only an enemy that has started is destroyed off screen. A frozen one waiting to be
            // seen stays.
            if (m_Kill_Off_Screen && m_Started_Yet)
            {
                Destroy(gameObject);
            }
        }
    }
}
