/*
 * Drives the firstBoss character with an AI that picks one action at a time: stomp, hop toward the
 * player, hop away at an arena edge, attack, or open coffins to spawn minions. A new action is
 * chosen only while the animator is in its idle-tagged state, the boss is not turning and a random
 * cooldown has run out. The chosen action lives in flags that later frames advance by reading
 * animation tags and collisions. Each frame the flags become a sign-only horizontal input plus
 * jump and attack pulses for firstBoss.Input, and Stomp, Poke and Turn are mirrored into animator
 * bools. Start must run before Update, because it fetches the firstBoss and Platformer components
 * that Update reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using EZObjectPools;

[RequireComponent(typeof(firstBoss))]
public class firstBossInput : MonoBehaviour
{
    private firstBoss m_Character;
    /// <summary>
    /// Must be set in the inspector or through setPlayer before Start, which reads its Platformer
    /// component.
    /// </summary>
    [SerializeField] private GameObject m_Player;
    /// <summary>
    /// When set, player input from CrossPlatformInputManager replaces the AI's movement, jump and
    /// attack after the AI has run.
    /// </summary>
    [SerializeField] private bool m_Control_With_Player;
    [SerializeField] private bool m_Disable_Control;
    [SerializeField] private bool m_Start_On_Screen;
    [SerializeField] private bool m_Kill_Off_Screen;
    [SerializeField] private float m_Start_Dir;

    /// <summary>
    /// Only its changes are used: while stomping, each switch from false to true counts one
    /// finished stomp.
    /// </summary>
    [SerializeField] private bool m_StompFinished;
    [SerializeField] private bool m_CanSpawn;
    /// <summary>
    /// With m_MaxHopStompX, this marks the arena edges past which stomps and forward hops are
    /// replaced by a hop away from the player.
    /// </summary>
    [SerializeField] private float m_MinHopStompX;

    [SerializeField] private int m_MaxHopsBeforeRethink = 2;
    [SerializeField] private float m_AttkMaxDist = 16.4f;
    [SerializeField] private float m_StompMaxDist = 8.0f;
    /// <summary>
    /// Percentage chance of a minion spawn: a roll from 0 to 100 must land strictly between 50 -
    /// c/2 and 50 + c/2, so 40 accepts 30 &lt; roll &lt; 70.
    /// </summary>
    [SerializeField] private float m_PokeChance = 40.0f;
    [SerializeField] private int m_MaxZombs = 3;
    [SerializeField] private float m_StompSpeed = 10.0f;
    [SerializeField] private int m_MaxStomps = 6;
    [SerializeField] private bool m_StompStopAtWall = true;
    [SerializeField] private int m_SpawnCoffins = 3;
    [SerializeField] private float m_MinHopDist = 16.4f;
    [SerializeField] private float m_PokeDist = 18.0f;
    [SerializeField] private float m_HopSpeed = 9.0f;
    [SerializeField] private float m_IdleMinCooldown = 1.0f;
    [SerializeField] private float m_IdleRandCooldown = 2.0f;
    /// <summary>
    /// World x range in which each coffin is placed before it wakes.
    /// </summary>
    [SerializeField] private float m_MinCoffinX = -10.0f;
    [SerializeField] private float m_MaxCoffinX = 10.0f;
    [SerializeField] private float m_MaxHopStompX = 2000.0f;
    /// <summary>
    /// The edge rule needs both the boss beyond a bound and the player within this distance of it:
    /// with max 2000 and grace 6, a boss at 2001 and a player at 1995 count as at the edge.
    /// </summary>
    [SerializeField] private float m_EdgeStompGrace = 6.0f;

    private int numJumps;
    private bool m_LastStomp;
    private int numStomps;

    /// <summary>
    /// Overwritten on the first Update with the boss's own move speed and restored whenever a stomp
    /// or hop ends.
    /// </summary>
    private float m_RegularSpeed = 8.0f;

    /// <summary>
    /// timePassed wraps back to zero once it reaches this many seconds.
    /// </summary>
    private float keyDelay = 0.3f;

    private float dir;
    /// <summary>
    /// Horizontal magnitude: set to 1 while the AI runs and then zeroed unless the boss is stomping
    /// or in the air during a hop.
    /// </summary>
    private float xSpd;
    private float ySpd;
    private bool m_Hop;
    private bool m_BackHop;
    private bool m_Stomp;
    private bool m_Poke;
    private bool m_Turn;
    private bool m_Jump;
    private bool m_Attk;
    private bool m_ForceStomp;
    private bool m_HaveSpawned;
    private bool m_GroundTouchSlope;

    private bool m_FacingRight;
    private float timePassed;

    /// <summary>
    /// True unless m_Start_On_Screen holds, in which case it stays false until the boss first
    /// becomes visible.
    /// </summary>
    private bool m_Started_Yet = true;

    /// <summary>
    /// Filled once, in the same order as coffinScripts, so index i in both refers to child Coffin
    /// i.
    /// </summary>
    private List<UnityEngine.Transform> coffins = new List<UnityEngine.Transform>();
    private List<coffinDropSpawn> coffinScripts = new List<coffinDropSpawn>();

    private bool justStarted;

    /// <summary>
    /// Starts at 1, so a player damage of 1 never needs to be copied to the boss.
    /// </summary>
    private int lastPlayerDmg = 1;

    Platformer m_PlayerScript;
    /// <summary>
    /// Random delay between decisions: with the defaults of 1 and 2 it lies between 1 and 3
    /// seconds.
    /// </summary>
    private float idleCooldown;

    private void Start()
    {
        m_Character = GetComponent<firstBoss>();

        if (m_Start_On_Screen)
        {
            m_Started_Yet = false;
        }

        dir = m_Start_Dir;

        m_PlayerScript = m_Player.GetComponent<Platformer>();

        idleCooldown = m_IdleMinCooldown + UnityEngine.Random.Range(0.0f, m_IdleRandCooldown);

        justStarted = true;
    }

    private void Update()
    {
        // Must be always at start of the frame, makes sure internal time tracking is correct
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        if (justStarted)
        {
            // Read here, not in Start, and kept so stomps and hops can change speed and later
            // restore it.
            m_RegularSpeed = m_Character.getMoveSpd();
            // we spawn them on launch for performance reasons, we want 0% CPU processing when not in use
            for (int i = 0; i < m_SpawnCoffins; i++)
            {
                // Each child Coffin0 to Coffin(m_SpawnCoffins-1) must exist with a coffinDropSpawn
                // component, or the next line throws.
                Transform trans = this.transform.Find("Coffin" + i);

                coffinDropSpawn cs = trans.gameObject.GetComponent<coffinDropSpawn>();

                coffinScripts.Add(cs);
                coffins.Add(trans);

                cs.setParent(this);
            }

            justStarted = false;
        }


        timePassed += EZObjectPool.getObjDelta();

        // There is a fixed delay for smoother controls
        Vector2 targetInput;

        float playerX = m_Player.transform.position.x;
        float playerY = m_Player.transform.position.y;

        // Cache player damage, update boss damage to match on change
        if (m_PlayerScript.getDamage() != lastPlayerDmg)
        {
            lastPlayerDmg = m_PlayerScript.getDamage();
            m_Character.setDamage(lastPlayerDmg);
        }

        // These two conditions are exact opposites, so a disabled or not-yet-started boss gets
        // zero input and makes no decisions.
        if (m_Disable_Control || !m_Started_Yet)
        {
            xSpd = 0;
            ySpd = 0;
        }

        if (!m_Disable_Control && m_Started_Yet)
        {
            xSpd = 1;
            ySpd = 0;

            bool grounded = m_Character.isGrounded();
            bool idle = false;

            if (m_Stomp) // Stomping
            {
                // Edge detection on m_StompFinished, so a flag that stays true counts one stomp
                // rather than one stomp per frame.
                if (m_LastStomp != m_StompFinished)
                {

                    m_LastStomp = m_StompFinished;

                    if (m_StompFinished)
                    {
                        numStomps += 1;
                    }

                    // With m_MaxStomps at 6, the stomp ends on the sixth finished stomp and the
                    // normal speed returns.
                    if (numStomps >= m_MaxStomps)
                    {
                        m_Character.setMoveSpd(m_RegularSpeed);
                        m_Stomp = false;
                        m_ForceStomp = false;
                    }

                }

                // Hitting a wall on either side cuts the stomp short and clears any forced stomp.
                if (m_Stomp && m_StompStopAtWall)
                {
                    if (m_Character.collisions.left || m_Character.collisions.right)
                    {
                        m_Character.setMoveSpd(m_RegularSpeed);
                        m_Stomp = false;
                        m_ForceStomp = false;
                    }
                }
            }
            if (m_Hop) // Hopping away
            {
                // Hops advance only while touching the ground: the hop bool is cleared as the hop
                // animation lands, and a new hop starts from land or idle.
                if (m_Character.collisions.below)
                {
                    if (m_Character.isAnimTag("hop"))
                    {
                        m_Character.setAnimBool("Hop", false);
                        xSpd = 0;
                    }
                    else if (m_Character.isAnimTag("land") || m_Character.isAnimTag("idle"))
                    {
                        // The first hop also starts here because numJumps begins at 0, so a limit
                        // of 2 gives two hops in total (0 to 1, then 1 to 2) before rethinking.
                        if (numJumps < m_MaxHopsBeforeRethink) // Continue the hops
                        {
                            numJumps += 1;
                            m_Character.setAnimBool("Hop", true);
                            m_Jump = true;
                        }
                        else // Stop hopping at X hops and rethink
                        {
                            m_Character.setMoveSpd(m_RegularSpeed);
                            m_Hop = false;
                            m_BackHop = false;
                            xSpd = 0;
                        }
                    }
                }
            }

            // Runs once per poke because m_HaveSpawned is set below; m_CanSpawn must also be true.
            if (m_Poke && m_CanSpawn && !m_HaveSpawned)
            {
                foreach (UnityEngine.Transform trans in coffins)
                {
                    // Each coffin gets its own random x but keeps the boss's y and z.
                    trans.position = new Vector3(UnityEngine.Random.Range(m_MinCoffinX, m_MaxCoffinX), transform.position.y, transform.position.z);
                }

                foreach (coffinDropSpawn cds in coffinScripts)
                {
                    cds.coffinWakeup();
                }

                // Poke is an action that causes the boss to stop walking and only spawn the minions
                m_Poke = false;
                m_HaveSpawned = true;
            }


            // The attack pulse keeps being sent until the animator reaches an atk-tagged state.
            if (m_Attk && m_Character.isAnimTag("atk"))
            {
                m_Attk = false;
                m_Character.setAnimBool("Attack", false);
            }
            // The facing stored on the character changes only after the turn animation reports it
            // has finished.
            if (m_Turn && m_Character.isAnimBool("AnimFinished") && m_Character.isAnimTag("turn"))
            {
                m_Character.setFacingRight(m_FacingRight);
                m_Turn = false;
            }
            
            // When the boss and player share the same x, dir becomes -1.
            if (m_Character.isAnimTag("idle"))
            {
                idle = true; // idle NOT being true in this block will STOP rethinking until we hit idle animation again

                // The AI:

                // Identify positive if player on right, negative if on left
                if (transform.position.x < playerX)
                {
                    // use positive number to go right
                    dir = 1;
                }
                else
                {
                    // use negative number to go left
                    dir = -1;
                }

                if (dir == 1 && !m_FacingRight)
                {
                    m_FacingRight = true;
                    m_Turn = true;
                }
                else if (dir == -1 && m_FacingRight)
                {
                    m_FacingRight = false;
                    m_Turn = true;
                }
                // The cooldown counts down only while the idle animation plays, so time spent in
                // other actions does not shorten it.
                idleCooldown = Mathf.Max(0, idleCooldown - 1f * EZObjectPool.getObjDelta());
            }

            if (idle && !m_Turn && idleCooldown <= 0)
            {
                bool reAction = false;
                bool doubleSpawn = false;
                bool atEdge = false;

                // Don't hop/stomp past the boundaries

                if (transform.position.x <= m_MinHopStompX && playerX <= m_MinHopStompX+m_EdgeStompGrace)
                {
                    atEdge = true;
                }
                if (transform.position.x >= m_MaxHopStompX && playerX >= m_MaxHopStompX-m_EdgeStompGrace)
                {
                    atEdge = true;
                }

                // A spawn is considered only when at most one pooled "skele" object exists, no
                // stomp is forced and the player is farther than m_PokeDist on either side.
                if (EZObjectPool.GetNumByPoolTag("skele") <= 1 && !m_ForceStomp)
                {
                    if (playerX < transform.position.x - m_PokeDist || playerX > transform.position.x + m_PokeDist)
                    {
                        float num = UnityEngine.Random.Range(0f, 100f);
                        if (num > 50 - (m_PokeChance / 2) && num < 50 + m_PokeChance / 2)
                        {
                            doubleSpawn = true;
                        }
                    }
                }

                // spawn minions trigger
                if (doubleSpawn)
                {
                    // the reaction of a poke is the coffins opening to spawn the minions
                    m_HaveSpawned = false;
                    m_Poke = true;
                    reAction = true;
                }
                else if ((playerX >= transform.position.x - m_StompMaxDist && playerX <= transform.position.x + m_StompMaxDist) || m_ForceStomp)
                {
                    // no double spawn, and not at the edge
                    if (!atEdge)
                    {
                        // stomping has priority
                        m_Stomp = true;
                        numStomps = 0;
                        m_Character.setMoveSpd(m_StompSpeed);
                        reAction = true;
                    }
                }

                // not reacted yet, so check for an attack
                if (!reAction && grounded)
                {
                    if (!m_FacingRight)
                    {
                        // Facing left, the player must be between 8 and 16.4 units to the left
                        // with the defaults: for a boss at x 100, player x from 83.6 to 92.
                        if (playerX >= transform.position.x - m_AttkMaxDist && playerX <= transform.position.x - m_StompMaxDist)
                        {
                            m_Attk = true;
                        }
                    }
                    else if (playerX <= transform.position.x + m_AttkMaxDist && playerX >= transform.position.x + m_StompMaxDist)
                    {
                        m_Attk = true;
                    }
                    // attack forces a stomp afterwards
                    if (m_Attk)
                    {
                        reAction = true;
                        m_ForceStomp = true;
                    }

                }

                // don't react and not at edge, then conditions are met to try
                //  to hop towards the player if far enough away
                if (!reAction && !atEdge)
                {
                    // hop as a fallback
                    if (playerX < transform.position.x - m_MinHopDist || playerX > transform.position.x + m_MinHopDist)
                    {
                        numJumps = 0; // Reset amount of hops
                        m_Hop = true;
                        m_Character.setMoveSpd(m_HopSpeed);
                        reAction = true;
                    }
                }
                else if (!reAction)
                {
                    numJumps = 0; // Reset amount of hops
                    m_Hop = true;
                    m_BackHop = true;
                    m_Character.setMoveSpd(m_HopSpeed);
                    reAction = true;
                }

                // Reset cooldown so we don't spam choices
                if (reAction)
                {
                    idleCooldown = m_IdleMinCooldown + UnityEngine.Random.Range(0.0f, m_IdleRandCooldown);
                }
            }
        }

        // Outside a stomp, horizontal motion is kept only in the air during a hop, so the boss
        // does not slide while landing or idling.
        if (!m_Stomp)
        {
            if (!(m_Hop && m_Character.isAnimTag("hop")))
            {
                xSpd = 0;
            }
        }

        if (m_BackHop)
        {
            xSpd *= -1;
        }

        targetInput = new Vector2(xSpd * dir, ySpd);

        // Only the sign is sent, for example xSpd 1 with dir -1 gives -1; actual speed comes from
        // setMoveSpd.
        if (targetInput.x != 0)
        {
            targetInput.x = Mathf.Sign(targetInput.x);
        }

        if (m_Control_With_Player)
        {
            targetInput = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"),
                                        CrossPlatformInputManager.GetAxis("Vertical"));
        }

        if (m_Control_With_Player){
            m_Jump = CrossPlatformInputManager.GetButtonDown("Jump");
        }

        if (m_Control_With_Player)
        {
            m_Attk = CrossPlatformInputManager.GetButtonDown("Attack");
        }

        // Pause, cutscene or enemy pause override both the AI and player control.
        if (EZObjectPool.isPaused() || EZObjectPool.isCutscene() || EZObjectPool.isEnemyPaused())
        {
            targetInput = Vector2.zero;
            m_Jump = false;
            m_Attk = false;
        }

        m_Character.Input(targetInput, m_Jump, m_Attk);

        // These bools are written every frame, so the animator always mirrors the current flags.
        m_Character.setAnimBool("Stomp", m_Stomp);
        m_Character.setAnimBool("Poke", m_Poke);
        m_Character.setAnimBool("Turn", m_Turn);

        // Decay our targetInput values to neutral
        xSpd = Mathf.Max(0, xSpd - 0.2f);
        ySpd = Mathf.Max(0, ySpd - 0.2f);

        // Clear jump after boss gets to process it
        m_Jump = false;

        if (timePassed >= keyDelay)
        {
            timePassed = 0.0f;
        }
    }

    private void OnBecameVisible()
    {
        if (m_Start_On_Screen && !m_Started_Yet)
        {
            m_Started_Yet = true;
        }
    }

    private void OnBecameInvisible()
    {
        // Only a boss that has already started can be deactivated by leaving the screen.
        if (m_Kill_Off_Screen && m_Started_Yet)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// m_GroundTouchSlope is true while the boss overlaps a trigger tagged SlopeMeetsGround.
    /// </summary>
    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "SlopeMeetsGround")
        {
            m_GroundTouchSlope = false;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "SlopeMeetsGround")
        {
            m_GroundTouchSlope = true;
        }
    }

    /// <summary>
    /// Faces the boss toward the new player, with equal x giving -1. If called before Start, Start
    /// then fetches this player's Platformer and copies m_Start_Dir into dir.
    /// </summary>
    public void setPlayer(GameObject _player)
    {
        m_Player = _player;

        float playerX = m_Player.transform.position.x;

        // Identify positive if player on right, negative if on left
        if (transform.position.x < playerX)
        {
            // use positive number to go right
            m_Start_Dir = 1;
            dir = 1; // manual sync
        }
        else
        {
            // use negative number to go left
            m_Start_Dir = -1;
            dir = -1; // manual sync
        }
    }
}
