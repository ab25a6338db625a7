/*
 * Controls a stationary plant shooter through StaticShooter. Start builds a pool of 24
 * "stg1PlantShot" objects and sets the coiled pose and the first shooting angle. Each awake frame
 * in Update uncoils the plant, turns it toward the player, picks the left or right shooting angle,
 * and sets the Shoot animator bool when the cooldown has expired. If m_SleepOffScreen is set, it
 * shoots only while visible. It also passes the player's current damage on to StaticShooter
 * whenever that value changes. OnBecameVisible and OnBecameInvisible keep the visibility flags
 * that gate starting and shooting.
 */
using UnityEngine;

[RequireComponent(typeof(StaticShooter))]
public class PlanterShooter1 : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Player;
    [SerializeField]
    private bool m_Disable_At_Distance;

    private StaticShooter m_Character;


    [SerializeField]
    private bool m_Start_On_Screen = true;
    private bool m_Started_Yet = true;

    [SerializeField]
    private float m_Sleep_Distance = 40;

    [SerializeField]
    private float m_Attack_Time = 5.0f;
    /// <summary>
    /// Seconds until the next shot. It is reduced every frame, even while asleep, and floored at 0.
    /// </summary>
    private float attkCoolDown;

    [SerializeField]
    private float m_LeftShootAngle = 225;
    [SerializeField]
    private float m_RightShootAngle = 315;
    
    /// <summary>
    /// Starts true and is cleared on the first awake frame.
    /// </summary>
    private bool coiled = true;
    [SerializeField]
    private float m_UncoilShootDelay = 2.5f;
    [SerializeField]
    private bool m_SleepOffScreen = true;

    /// <summary>
    /// Marks a pending right turn. Facing is switched to the right once the "turnright" animation
    /// finishes or isn't playing.
    /// </summary>
    private bool turnedRight;
    private Platformer m_PlayerScript;
    private int lastPlayerDmg = 1; // stg1 PC's initial dmg
    private bool m_OnScreen;

    void Start()
    {
        m_Character = null;
        m_Character = GetComponent<StaticShooter>();
        // The pool holds 24 shots loaded from Resources.
        m_Character.SetWepPool(EZObjectPools.EZObjectPool.CreateObjectPool( (GameObject) Resources.Load("stg1PlantShot"), "stg1PlantShot", 24, false, true, true));
        
        if (m_Start_On_Screen)
        {
            m_Started_Yet = false;
        }

        if (m_Character != null)
        {
            m_Character.setAnimBool("Coiled", coiled);
            // The first shooting angle follows the animator's FacingLeft bool.
            if (m_Character.isAnimBool("FacingLeft"))
            {
                m_Character.setAngle(m_LeftShootAngle);
            }
            else
            {
                m_Character.setAngle(m_RightShootAngle);
            }
        }

        m_PlayerScript = m_Player.GetComponent<Platformer>();
        if (m_Character != null){
            m_Character.setPlayer(m_PlayerScript);
        }
    }
    void Update()
    {        
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);
        // If StaticShooter was missing at Start, the setup is redone here. The pool and setPlayer
        // are not repeated.
        if (m_Character == null) 
        {
            m_Character = GetComponent<StaticShooter>();
            if (m_Start_On_Screen)
            {
                m_Started_Yet = false;
            }
            m_Character.setAnimBool("Coiled", coiled);
            if (m_Character.isAnimBool("FacingLeft"))
            {
                m_Character.setAngle(m_LeftShootAngle);
            }
            else
            {
                m_Character.setAngle(m_RightShootAngle);
            }
            m_PlayerScript = m_Player.GetComponent<Platformer>();
        }
        
        float x = m_Player.transform.position.x;
        float y = m_Player.transform.position.y;

        // Passes the player's damage on to StaticShooter only when it changes.
        if (m_PlayerScript.getDamage() != lastPlayerDmg)
        {
            lastPlayerDmg = m_PlayerScript.getDamage();
            m_Character.setDamage(lastPlayerDmg);
        }

        bool asleep = false;
        if (m_Disable_At_Distance)
        {
            if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(x, y)) >= m_Sleep_Distance)
            {
                asleep = true;
            }
        }
        if (!asleep)
        {
            if (!m_Start_On_Screen || m_Started_Yet)
            {
                if (!m_Character.isDead()) {
                    // For example, the default delay of 2.5 means the first shot comes 2.5 seconds
                    // after uncoiling.
                    if (coiled) {
                        coiled = false;
                        m_Character.setAnimBool("Coiled", coiled);
                        attkCoolDown = m_UncoilShootDelay;
                    }
                    // This code exists only for Left <-> Right Turns for this enemy.
                    if (m_Character.isAnimBool("Turn")) {
                        m_Character.setAnimBool("Turn", false);
                    }
                    // Finishes a right turn, either when the turn was requested but "turnright"
                    // isn't playing, or when that animation has finished.
                    if ((turnedRight && (!m_Character.isAnimName("turnright"))) ||
                        ((m_Character.isAnimName("turnright")) && m_Character.isAnimFinished()))
                    {
                        m_Character.faceRight(true);
                        turnedRight = false;
                        m_Character.setAngle(m_RightShootAngle);
                    }
                
                    // Aiming and shooting happen only while the animator is in the state named
                    // "left". If the player's x equals this x, neither branch runs.
                    if (m_Character.isAnimName("left") && !coiled) {
                        // Attack if head aimed at player...
                        if(x < transform.position.x){
                            // switch to left if not facing
                            if (!m_Character.isAnimBool("FacingLeft")) {
                                m_Character.setAnimBool("Turn", true);
                                m_Character.faceRight(false);
                                m_Character.setAngle(m_LeftShootAngle);
                            }
                            // lines are needed to set this just in case the AI was initially programmed to be facing right called on screen on something.
                            else {
                                m_Character.setAngle(m_LeftShootAngle);
                            }
                        }
                        if(x > transform.position.x){
                            // switch to right if not already
                            if(m_Character.isAnimBool("FacingLeft")) {
                                m_Character.setAnimBool("Turn", true);
                                turnedRight = true;
                                m_Character.setAngle(m_RightShootAngle);
                            }
                            else {
                                m_Character.setAngle(m_RightShootAngle);
                            }
                        }
                        // Sets the cooldown, so with m_Attack_Time at 5 the shots are at least 5
                        // seconds apart.
                        if (!coiled && (attkCoolDown <= 0)) {
                            if (!m_SleepOffScreen || m_OnScreen)
                            {
                                m_Character.setAnimBool("Shoot", true);
                                attkCoolDown = m_Attack_Time;
                            }
                        }
                    }
                    // Shoot is cleared once an "atk"-tagged state is entered, so the flag triggers
                    // a single attack.
                    if (m_Character.isAnimTag("atk")) {
                        m_Character.setAnimBool("Shoot", false);
                    }
                }
            } // level intro time
        } // sleep time

        attkCoolDown = Mathf.Max(0, attkCoolDown - 1f * EZObjectPools.EZObjectPool.getObjDelta());
    }

    void OnBecameVisible()
    {
        // Releases the start gate on first render and marks the plant visible for the shooting
        // check.
        if (m_Start_On_Screen && !m_Started_Yet)
        {
            m_Started_Yet = true;
        }
        m_OnScreen = true;
    }

    void OnBecameInvisible()
    {
        // Off screen, shooting stops while m_SleepOffScreen is set.
        m_OnScreen = false;
    }
}
