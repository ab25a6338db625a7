/*
 * Drives a PlatformerNPC boss each frame by turning its trigger contacts, the player's position
 * and its animator state into a movement vector plus jump and attack flags, which are passed to
 * PlatformerNPC.Input. It idles until an Enemy-tagged object enters its trigger, which starts a
 * wake animation; with m_Start_On_Screen set, it also waits until it has first been seen on
 * screen. Once awake it turns toward the nearest overlapping enemy and attacks. After its fourth
 * attack it walks left, and it can deactivate itself once off screen. The trigger callbacks fill
 * the Enemies list that Update reads, OnEnable resets per-spawn state for pooled reuse, and
 * setPlayer points it at a player.
 */
using EZObjectPools;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(PlatformerNPC))]
public class OldMan1Input : MonoBehaviour
{

    // ============================== INTERNAL VARIABLES ===================================== //

    // Variables
    private PlatformerNPC m_Character;
    /// <summary>
    /// Must be assigned, in the inspector or through setPlayer, before Start runs, because Start
    /// and every Update read its transform and Platformer component.
    /// </summary>
    [SerializeField] private GameObject m_Player;
    private Platformer m_PlayerScript;
    /// <summary>
    /// Counts attacks since the last enable. Once it exceeds 3, enemies to the right are no longer
    /// chosen as targets and the walk home can begin.
    /// </summary>
    int numAttacks = 0;
    /// <summary>
    /// Wake handshake: triedWakeup means the Wake animation has been requested, and wokeUp means it
    /// finished. Movement and attacks only run after wokeUp.
    /// </summary>
    private bool goingHome = false, wokeUp = false, triedWakeup = false;

    // Public Function Variables
    [SerializeField] private bool m_Control_With_Player = false;
    [SerializeField] private bool m_Disable_Control = false;
    /// <summary>
    /// Compared against the straight-line distance to the player, but only when
    /// m_Disable_At_Distance is set; at or beyond this range the AI stops steering.
    /// </summary>
    [SerializeField] private float m_Sleep_Distance = 40.0f;

    // At Start
    [SerializeField] private bool m_Random_Dir_Changes = true;
    [SerializeField] private float m_Random_Dir_Wait_Min = 5.0f;
    [SerializeField] private float m_Random_Dir_Wait_Max = 9.0f;
    [SerializeField] private bool m_Start_On_Screen = true;
    [SerializeField] private bool m_Kill_When_Walk_Off_Screen = true;
    [SerializeField] private bool m_Kill_Off_Screen = false;
    [SerializeField] private float m_Start_Dir = 1.0f;
    [SerializeField] private float m_Jump_Cooldown_Time = 3.0f;
    [SerializeField] private bool m_Jump_Cooldown = false;
    [SerializeField] private bool m_Disable_At_Distance = false;

    // Steering
    private bool hasAttacked = false;
    [SerializeField] private float m_Attack_Dist_X = 1.5f;
    /// <summary>
    /// Enemy-tagged objects currently inside this object's triggers, kept free of duplicates by the
    /// trigger callbacks and pruned of destroyed or inactive entries during targeting.
    /// </summary>
    private List<GameObject> Enemies = new List<GameObject>();
    private bool m_hasSpawned = false;

    // Directions Doings
    private float dir = 0.0f, xSpd = 0.0f, ySpd = 0.0f;
    private bool m_Jump = false, m_Push = false, m_Attk = false;
    /// <summary>
    /// Time-based countdowns reduced by the object-pool delta at the end of Update and clamped at
    /// zero; landingTimer instead counts up while the fallAttk animation plays.
    /// </summary>
    private float attkCoolDown = 0.0f, randDirCoolDown = 0.0f, jumpCoolDown = 0.0f, spawnedCoolDown = 0.0f, landingTimer = 0.0f;

    // Key Timings
    private bool m_Started_Yet = true;
    /// <summary>
    /// timePassed resets whenever it reaches this value.
    /// </summary>
    private float keyDelay = 0.3f; // in seconds
    private float timePassed = 0.0f;

    // Extra logic Variables
    private bool m_GroundTouchSlope = false;
    private bool m_Doing_Fall_Attack = false;
    /// <summary>
    /// Starts at 1, so the NPC's damage is only pushed once the player's damage first differs from
    /// 1.
    /// </summary>
    private int lastPlayerDmg = 1;

    private void Awake()
    {
        
    }

    // Use this for initialization
    void Start()
    {
        // Start runs once per object, after the first OnEnable, so values set here are not
        // restored when a pooled instance is re-enabled.
        m_Character = GetComponent<PlatformerNPC>();
        if (m_Random_Dir_Changes)
        {
            randDirCoolDown = UnityEngine.Random.Range(m_Random_Dir_Wait_Min, m_Random_Dir_Wait_Max);
        }

        if (m_Start_On_Screen)
        {
            // Holds the AI idle until OnBecameVisible sets this back to true.
            m_Started_Yet = false;
        }
        dir = m_Start_Dir;

        m_PlayerScript = m_Player.GetComponent<Platformer>();
    }

    /// <summary>
    /// Clears every per-spawn timer and flag so a pooled instance behaves like a fresh spawn. dir
    /// becomes 0 here and only Start or setPlayer set it again.
    /// </summary>
    private void OnEnable()
    {
        hasAttacked = false;
        dir = 0.0f;
        xSpd = 0.0f;
        ySpd = 0.0f;
        m_Jump = false;
        m_Push = false;
        m_Attk = false;
        attkCoolDown = 0.0f;
        spawnedCoolDown = 0.0f;
        randDirCoolDown = 0.0f;
        landingTimer = 0.0f;
        jumpCoolDown = 0.0f;
        m_GroundTouchSlope = false;
        m_Doing_Fall_Attack = false;

        // Consumed by the next Update, which issues a single jump.
        m_hasSpawned = true;
        numAttacks = 0;
        goingHome = false;
        wokeUp = false;
        triedWakeup = false;

        if (m_Start_On_Screen && m_Started_Yet)
        {
            m_Started_Yet = false;
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Handle global key delay values
        EZObjectPool.UpdateDeltas(Time.deltaTime);
        timePassed += EZObjectPool.getObjDelta();
        // Second half of the wake handshake: once the Wake animation finishes, the bool is cleared
        // and the AI is allowed to act.
        if (triedWakeup && !wokeUp && m_Character.isAnimFinished())
        {
            m_Character.setAnimBool("Wake", false);
            wokeUp = true;
            triedWakeup = false;
        }
        // The first overlapping enemy starts the wake animation, but only once per enable because
        // triedWakeup stays set until it completes.
        if (Enemies.Count > 0 && !wokeUp && !triedWakeup)
        {
            m_Character.setAnimBool("Wake", true);
            triedWakeup = true;
        }

        // Local variables
        Vector2 movement;
        float playerX = m_Player.transform.position.x, playerY = m_Player.transform.position.y;

        // Update player dmg
        if (m_PlayerScript.getDamage() != lastPlayerDmg)
        {
            lastPlayerDmg = m_PlayerScript.getDamage();
            m_Character.setDamage(lastPlayerDmg);
        }

        bool tooFar = false;
        if (m_Disable_At_Distance)
        {
            // Uses the full 2D distance, not just the x gap. For example, a player 30 units away
            // horizontally and 30 vertically is about 42.4 away, which meets the default 40.
            if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(playerX, playerY)) >= m_Sleep_Distance)
            {
                tooFar = true;
            }
        }

        // Handle Disabling AI
        if (m_Disable_Control || tooFar || !m_Started_Yet)
        {
            xSpd = 0.0f;
            ySpd = 0.0f;
        }

        // Runs in the first Update after each enable, so every spawn starts with a jump.
        if (m_hasSpawned)
        {
            m_Jump = true;
            if (m_Jump_Cooldown)
            {
                jumpCoolDown = m_Jump_Cooldown_Time;
            }
            m_hasSpawned = false;
        }

        // Only compute movement when not attacking, enabled and awake
        if (!m_Character.checkAnimTag("atk") && !m_Disable_Control && !tooFar && m_Started_Yet && wokeUp)
        {
            // Entities can ONLY move/attack while grounded!

            // Reset all values to begin
            // Directions
            xSpd = 0.0f;
            ySpd = 0.0f;

            // Another timer for holding off the landing until fully landed...
            landingTimer = 0.0f;

            // Find the closest enemy on the left OR right, turn towards it and attack (up to 4 attacks towards the right)

            // Reset checks
            bool grounded = m_Character.isGrounded(), turned = false;

            // The boss only picks targets while grounded and after attkCoolDown has run out, so a
            // 2-second cooldown separates consecutive attacks.
            if (grounded && Enemies.Count > 0 && attkCoolDown <= 0.0f)
            {
                // Something's touching him; find the closest
                float closestSqrMag = 9999.0f;
                float closestSign = 1.0f;
                GameObject closestObj = null;
                // Iterates over a copy so that stale entries can be removed from the list during
                // the loop.
                foreach (GameObject obj in Enemies.ToArray())
                {
                    // Remove null or inactive entries
                    if (obj == null)
                    {
                        Enemies.Remove(obj);
                        continue;
                    }
                    else if (!obj.activeInHierarchy)
                    {
                        Enemies.Remove(obj);
                        continue;
                    }
                    Vector3 comp = transform.position - obj.transform.position;
                    float sqrM = comp.sqrMagnitude;
                    if (sqrM < closestSqrMag)
                    {
                        // Enemies at or left of the boss are always eligible. Enemies to the right
                        // are eligible only while numAttacks is 3 or less, which allows four
                        // attacks to the right at most.
                        if (obj.transform.position.x <= transform.position.x)
                        {
                            closestSqrMag = sqrM;
                            closestSign = -1.0f;
                            closestObj = obj;
                        }
                        else
                        {
                            if (numAttacks <= 3)
                            {
                                closestSqrMag = sqrM;
                                closestSign = 1.0f;
                                closestObj = obj;
                            }
                        }
                    }
                }
                // If object exists, turn towards it, otherwise attack
                if (closestObj != null)
                {
                    // Turning and attacking take separate frames. The turn frame sets dir and a
                    // unit speed, and the attack happens on a later frame once dir already
                    // matches.
                    if (dir != closestSign)
                    {
                        xSpd = 1.0f;
                        dir = closestSign;
                        turned = true;
                    }
                    else
                    {
                        // Attack!
                        m_Attk = true;
                        xSpd = 0.0f;
                        dir = closestSign;
                        ySpd = 0.0f;
                        m_Attk = true;
                        attkCoolDown = 2.0f; // enough time for the attack to run its course before moving towards next enemy
                        numAttacks++;
                    }
                }
            }

            // Done attacking, so walk home; disabled once off screen
            if (!m_Attk && !turned && attkCoolDown <= 0.0f && numAttacks > 3)
            {
                goingHome = true;
                xSpd = 1.0f;
                dir = -1.0f;
            }
            
            // UPDATE movement vectors
            movement = new Vector2(xSpd * dir, ySpd);
            if (movement.x != 0.0f)
            {
                // Only the direction is kept, so any leftover xSpd gives full speed. For example,
                // xSpd 0.4 with dir -1 becomes -1.
                movement.x = Mathf.Sign(movement.x);
            }
        }
        else
        {
            // Outside the steering branch, the xSpd left from a previous frame still moves the
            // boss. After a turn, it decays 1.0, 0.8, 0.6 and so on, one step per frame.
            movement = new Vector2(xSpd * dir, ySpd);
            if (movement.x != 0.0f)
            {
                movement.x = Mathf.Sign(movement.x);
            }
        }

        // Reset any backToIdle animations
        if (m_Character.isAnimBool("BackToIdle") && m_Character.isAnimName("Idle"))
        {
            m_Character.setAnimBool("BackToIdle", false);
        }

        // Handle Landing, turn off back to idle otherwise
        if (m_Character.collisions.below)
        {
            // On touching down after a fall attack or landing, the jump is cancelled, the timers
            // reset, the boss stops horizontally, and the animator is sent back toward Idle.
            if (m_Character.isAnimName("fallAttk") || m_Character.isAnimName("land"))
            {
                // Reset jump so he actually stops
                m_Jump = false;

                // Reset timer
                landingTimer = 0.0f;
                jumpCoolDown = 0.0f;

                // Freeze in place
                movement.x = 0.0f;


                m_Character.setAnimBool("FallAtk", false);
                m_Character.setAnimBool("BackToIdle", true);
            }

            // Starts the fall-attack animation on the ground only after spawnedCoolDown has
            // expired.
            if (m_Doing_Fall_Attack && spawnedCoolDown <= 0.0f)
            {
                m_Character.setAnimBool("FallAtk", true);
                m_Doing_Fall_Attack = false;
            }

        }

        // The animator receives the value from before this frame's increment.
        m_Character.setAnimFloat("LandingTimer", landingTimer);
        if (m_Character.isAnimName("fallAttk"))
        {
            landingTimer = Mathf.Max(0.0f, landingTimer + 1.0f * EZObjectPool.getObjDelta());
        }

        // Handle in air
        if (!m_Character.collisions.below)
        {
            // Horizontal movement is only sent while grounded.
            movement.x = 0.0f;
        }


        // Handle death anim if fell off and dead
        if (m_Character.isDead())
        {
            // A death during a fall attack needs the FallAtk and BackToIdle flags cleared so that
            // the GoToDeath transition can win; this is set only once, until the dead animation
            // plays.
            if (m_Doing_Fall_Attack || m_Character.isAnimName("fallAttk"))
            {
                if (!m_Character.isAnimName("dead"))
                {
                    m_Doing_Fall_Attack = false;
                    m_Character.setAnimBool("FallAtk", false);
                    m_Character.setAnimBool("BackToIdle", false);
                    m_Character.setAnimBool("GoToDeath", true);
                }
            }
        }

        if (!m_Character.isDead() && hasAttacked && m_Character.collisions.below)
        {
        }

        // This allows you to control the character with your own input if you want
        if (m_Control_With_Player)
        {
            // Player control replaces the computed vector entirely, including the in-air and
            // landing zeroing above.
            movement = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
        }

        // If Control with player, get keyDown to Jump
        if (m_Control_With_Player)
        {
            m_Jump = CrossPlatformInputManager.GetButtonDown("Jump");
        }
        // If ControlWithPlayer, get keyDown to Attack
        if (m_Control_With_Player)
        {
            m_Attk = CrossPlatformInputManager.GetButtonDown("Attack");
        }
        // Send to PlatformerNPC class
        m_Character.Input(movement, m_Jump, m_Attk);

        // Cool Downs
        xSpd = Mathf.Max(0.0f, xSpd - 0.2f);
        ySpd = Mathf.Max(0.0f, ySpd - 0.2f);
        // Jump, push and attack act as one-frame pulses, so each request reaches Input exactly
        // once.
        m_Jump = false;
        m_Push = false;
        m_Attk = false;
        if (timePassed >= keyDelay)
        {
            timePassed = 0.0f; // reset
        }

        // Object Pool Cool Downs
        attkCoolDown = Mathf.Max(0.0f, attkCoolDown - 1.0f * EZObjectPool.getObjDelta());
        spawnedCoolDown = Mathf.Max(0.0f, spawnedCoolDown - 1.0f * EZObjectPool.getObjDelta());
        randDirCoolDown = Mathf.Max(0.0f, randDirCoolDown - 1.0f * EZObjectPool.getObjDelta());
        jumpCoolDown = Mathf.Max(0.0f, jumpCoolDown - 1.0f * EZObjectPool.getObjDelta());
    }

    private void OnBecameVisible()
    {
        // Starts the AI the first time a camera sees the renderer.
        if (m_Start_On_Screen && !m_Started_Yet)
        {
            m_Started_Yet = true;
        }
    }

    private void OnBecameInvisible()
    {
        // Either condition deactivates the object, which returns it to the pool state that
        // OnEnable resets. The walk-home case needs goingHome, which is only set after four
        // attacks.
        if (m_Kill_Off_Screen && m_Started_Yet)
        {
            gameObject.SetActive(false);
        }
        if (m_Kill_When_Walk_Off_Screen && m_Started_Yet && goingHome)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "SlopeMeetsGround")
        {
            m_GroundTouchSlope = false;
        }
        // Removes an enemy as soon as it leaves the trigger; entries that are destroyed or
        // deactivated without exiting are pruned during targeting instead.
        if (collision.tag == "Enemy")
        {
            if (Enemies.Contains(collision.gameObject))
            {
                Enemies.Remove(collision.gameObject);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "SlopeMeetsGround")
        {
            m_GroundTouchSlope = true;
        }
        if (collision.tag == "Enemy")
        {
            // The Contains check keeps each enemy in the list only once, even if it has several
            // colliders entering.
            if (!Enemies.Contains(collision.gameObject))
            {
                Enemies.Add(collision.gameObject);
            }
        }
    }


    public void setPlayer(GameObject _player) // Sets the player from the spawner script
    {
        m_Player = _player;

        // Determine direction to start
        float playerX = m_Player.transform.position.x;
        // Faces the boss toward the player, and an equal x faces left. dir is set as well as
        // m_Start_Dir because Start only reads m_Start_Dir once, and OnEnable zeroes dir.
        if (transform.position.x < playerX)
        {
            m_Start_Dir = 1.0f;
            dir = 1.0f;
        }
        else
        {
            m_Start_Dir = -1.0f;
            dir = -1.0f;
        }
    }

}
