/*
 * Drives a slime that crawls along a ceiling and then drops. While attached it moves sideways,
 * reverses after stalling, steers toward a nearby player and sets m_Fall when the player is close
 * below. A player weapon or projectile hit, or a "SlimeDrop" trigger, sets dropDown instead. On
 * the first frame either flag is seen, it turns the slime 180 degrees, sets its Rigidbody2D to
 * kinematic and enables the PlatformerEnemy and SlimeInput components, after which this script no
 * longer moves it. It stays idle during pauses or cutscenes, and when m_Start_On_Screen is set,
 * until first seen.
 */
using UnityEngine;
using EZObjectPools;

public class CeilingSlimeInput : MonoBehaviour
{
    [SerializeField] GameObject m_Player = null;
    [SerializeField] bool m_Start_On_Screen = true;
    private bool offScreen = true;
    private bool m_Started_Yet = true;
    [SerializeField] bool m_Kill_Off_Screen = false;
    [SerializeField] bool m_KillTolerance = true;
    [SerializeField] float m_KillTimer = 3.0f;
    private float dir;
    private float killTimer;
    [SerializeField] PlatformerEnemy m_PlatformerScript = null;
    [SerializeField] SlimeInput m_ControllerScript = null;
    [SerializeField] Rigidbody2D m_RigidBody = null;
    [SerializeField] float m_Hunt_Within_Distance_X = 20.0f;
    [SerializeField] float m_HuntMaxOvershoot = 1.0f;
    [SerializeField] float m_Drop_Within_Distance_X = 10.0f;
    [SerializeField] float m_Drop_Within_Distance_Y = 40.0f;
    private bool dropDown;
    private Animator m_Anim;
    [SerializeField] bool m_Fall = false;
    private bool hasFallen = false;
    [SerializeField] float m_Start_Dir = 1.0f;
    [SerializeField] float m_Move_Velocity_X = 1.0f;
    [SerializeField] float m_DirChangeCooldown = 1.0f;
    private bool isActive = false;
    private int lastPlayerDmg = 1;
    private Platformer m_PlayerScript;
    private float dirCooldown;
    void Start()
    {
        if (m_PlatformerScript == null)
        {
            m_PlatformerScript = GetComponent<PlatformerEnemy>();
        }
        if (m_ControllerScript == null)
        {
            m_ControllerScript = GetComponent<SlimeInput>();
        }
        if (m_RigidBody == null)
        {
            m_RigidBody = GetComponent<Rigidbody2D>();
        }
        m_Anim = GetComponent<Animator>();
        if (m_Start_On_Screen)
        {
                // The slime waits until OnBecameVisible starts it.
                m_Started_Yet = false;
        }
        dir = m_Start_Dir;
        dirCooldown = m_DirChangeCooldown;
        if (m_Player == null)
        {
            m_Player = GameObject.FindWithTag("Player");
        }
        // Needs a "Player"-tagged object when none is assigned.
        m_PlayerScript = m_Player.GetComponent<Platformer>();
        
    }

    void Update()
    {
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // A pause clears isActive; it is set again only once the slime has started.
        if (EZObjectPool.isPaused() || EZObjectPool.isCutscene() || EZObjectPool.isEnemyPaused())
        {
            isActive = false;
        }
        else if (m_Started_Yet)
        {
            isActive = true;
        }
        if (isActive)
        {
            if (!m_Fall && !hasFallen)
            {
                m_Anim.SetBool("Ground", true);
                // A stalled slime reverses; the cooldown stops it from reversing again on the next
                // frames while its speed is still zero.
                if (m_RigidBody.velocity.x == 0 && dirCooldown <= 0.0f)
                {
                    dir *= -1.0f;
                    dirCooldown = m_DirChangeCooldown;
                }
                // With the player at x = 10 and an overshoot of 1, a slime at 11.5 turns left,
                // while one at 10.5 keeps its direction.
                if (Mathf.Abs((transform.position.x - m_Player.transform.position.x)) <= m_Hunt_Within_Distance_X)
                {
                    if (transform.position.x > m_Player.transform.position.x + m_HuntMaxOvershoot)
                    {
                        dir = -1.0f;
                    }
                    if (transform.position.x < m_Player.transform.position.x - m_HuntMaxOvershoot)
                    {
                        dir = 1.0f;
                    }
                }
                // Drops only when the slime is above the player, within 40 units vertically and 10
                // horizontally by default.
                if (Mathf.Abs((transform.position.y - m_Player.transform.position.y)) <= m_Drop_Within_Distance_Y)
                {
                    if (transform.position.y > m_Player.transform.position.y)
                    {
                        if (Mathf.Abs((transform.position.x - m_Player.transform.position.x)) <= m_Drop_Within_Distance_X)
                        {
                                m_Fall = true;
                            
                        }
                    }
                }
                float velX = m_Move_Velocity_X * dir;
                m_RigidBody.velocity = new Vector2(velX, m_RigidBody.velocity.y);
                // The cooldown counts down in object-delta seconds and never goes below zero.
                dirCooldown = Mathf.Max(0.0f, dirCooldown - (1.0f * EZObjectPool.getObjDelta()));
            }

            // hasFallen makes this transition run only once.
            if (m_Fall || dropDown)
            {
                if (!hasFallen)
                {
                    m_Anim.SetBool("Ground", false);
                    // Rotates by 180 degrees about z so the slime stands on the floor after
                    // falling.
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, (transform.eulerAngles.z - 180.0f));
                    m_RigidBody.isKinematic = true;
                    m_PlatformerScript.enabled = true;
                    m_ControllerScript.enabled = true;
                    AppMaster.OnNamedAudioEvent("SLIMEFELLFROMCEIL", "SOUND");
                    hasFallen = true;
                }
            }
        }
    }
    void OnBecameVisible()
        {
            if ((m_Start_On_Screen) && (!m_Started_Yet))
            {
                    m_Started_Yet = true;
            }
            offScreen = false;
        }

    void OnBecameInvisible()
    {
        
        // Off-screen removal applies only after the slime has started. With tolerance set, only
        // the timer and the off-screen flag are recorded.
        if ((m_Kill_Off_Screen) && (m_Started_Yet))
            {
                if (m_KillTolerance)
                {
                    killTimer = m_KillTimer;
                offScreen = true;
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
    }
    
    void OnTriggerEnter2D(Collider2D collision)
    {
        // Any weapon hit knocks the slime down; a thrown weapon is also deactivated.
        if ((collision.tag == "Weapon") || (collision.tag == "WeaponThrown"))
        {
            dropDown = true;
            if (collision.tag == "WeaponThrown")
            {
                collision.gameObject.SetActive(false);
            }
        }
        if (collision.tag == "Projectile")
        {
            Projectile projectileScript = collision.gameObject.GetComponent<Projectile>();
            if (projectileScript != null)
            {
                // Only non-enemy projectiles knock the slime down, and they are consumed.
                if (!projectileScript.isEnemy())
                {
                    dropDown = true;
                    collision.gameObject.SetActive(false);
                }
            }
        }
        // A "SlimeDrop" trigger knocks it down without any hit.
        if (collision.tag == "SlimeDrop")
        {
            dropDown = true;
        }
    }

}
