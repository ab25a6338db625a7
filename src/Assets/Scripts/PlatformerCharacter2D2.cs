/*
 * Drives a 2D platformer player: input-driven movement, jumping, dropping through platforms,
 * ladders, thrown-weapon attacks, armor sprites, knockback damage and death with revive or scene
 * reload. Move receives one frame of input, reads the flags that the trigger callbacks keep
 * current (jump-through, ladder top/bottom, enemy overlap) and sets Rigidbody2D velocity, layers
 * and Animator parameters. FixedUpdate then finds grounding, clamps falling, resolves which armor
 * sprite shows, spawns the projectile for an attack, cleans up finished climb transitions and
 * applies damage, knockback and death. The two share m_A, the Animator state captured in Move, so
 * FixedUpdate's state checks use whatever Move saw last. Many steps depend on Animator booleans
 * written in one method and cleared in the other.
 */
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine.SceneManagement;

namespace UnityStandardAssets._2D
{
    /// <summary>
    /// All movement, ladder, attack and health state lives in fields shared by Move, FixedUpdate
    /// and the trigger callbacks, so a change to one flag usually affects more than one of them.
    /// </summary>
    public class PlatformerCharacter2D2 : MonoBehaviour
    {
        [SerializeField] private float m_MaxSpeed = 10f;                    // The fastest the player can travel in the x axis.
        [SerializeField] private float m_JumpForce = 400f;                  // Amount of force added when the player jumps.
        [Range(0, 1)] [SerializeField] private float m_CrouchSpeed = .36f;  // Amount of maxSpeed applied to crouching movement. 1 = 100%
        /// <summary>
        /// Default layer for the player. Code that switches to moveto_Layer or ladder_Layer puts
        /// this value back when the drop or climb ends.
        /// </summary>
        [SerializeField] private int m_Layer = 18;   //player's layer
        /// <summary>
        /// Layer used while dropping through a platform. Awake turns off collision between it and
        /// block_Layer.
        /// </summary>
        [SerializeField] private int moveto_Layer = 8;
        [SerializeField] private int block_Layer = 9;
        [SerializeField] private float m_ClimbSpeed = 10f;
        [SerializeField] private float m_MantleSpeed = 1f;
        /// <summary>
        /// Layer the player is moved to while climbing.
        /// </summary>
        [SerializeField] private int ladder_Layer = 11;
        /// <summary>
        /// Number of child objects named "Armor0", "Armor1" and so on that Awake looks up. Sprite i
        /// is shown when m_Armor equals i or extraArmors contains i.
        /// </summary>
        [SerializeField] private int m_Num_Armor = 2;
        /// <summary>
        /// Largest downward speed FixedUpdate allows. Faster falls are clamped to
        /// -m_Max_Fall_Speed.
        /// </summary>
        [SerializeField] private float m_Max_Fall_Speed = 30f;
        /// <summary>
        /// The ladder offsets here and below are added to or taken from ladderY, the y of the last
        /// ladder trigger touched, when the player is snapped into place.
        /// </summary>
        [SerializeField] private float m_Ladder_Hop_Up = 2.5f;
        [SerializeField] private float m_Ladder_Drop_Down = 0.558f;
        [SerializeField] private float m_Ladder_Hop_Off = 1.4f;
        [SerializeField] private float m_Get_On_Ladder = 1.558f;
        [SerializeField] private bool m_AirControl = false;                 // Whether or not a player can steer while jumping;
        [SerializeField] private LayerMask m_WhatIsGround;                  // A mask determining what is ground to the character
        [SerializeField] private bool m_DoubleJump = false;                 //Whether or not a player can jump twice
        [SerializeField] private bool m_Attack_While_Move = false;
        [SerializeField] private bool m_Can_Throw;                          //Can it throw now?
        [SerializeField] private int m_Weapon = 1;                          //Current weapon ID
        [SerializeField] private int m_MaxWeaps = 5;                        //Max weapons allowed onscreen
        /// <summary>
        /// Each new enemy overlap removes one point. At 1 or less FixedUpdate forces m_Armor to 4
        /// (or 5 with the coat), and at 0 the death logic runs.
        /// </summary>
        [SerializeField] private int m_HP = 2;
        [SerializeField] private float m_Knockback_X = 15f;
        [SerializeField] private float m_Knockback_Y = 25f;
        /// <summary>
        /// Length in seconds of knockback and flashing. A hit copies it into knockbackTime.
        /// </summary>
        [SerializeField] private float m_Flash_Time = 2f;
        /// <summary>
        /// Seconds between visibility toggles of the active armor sprite while flashing.
        /// </summary>
        [SerializeField] private float m_FlashDelay = 0.15f;
        /// <summary>
        /// Revive needs m_Fritzy.getLifeMeter() to be at least this value, and this amount is
        /// passed to subLifeMeter on revive.
        /// </summary>
        [SerializeField] private float m_Revive_MP_Cost = 14f;
        [SerializeField] private bool m_Restart_No_MP = true;
        [SerializeField] private float m_Restart_Countdown_Time = 1f;
        [SerializeField] private float m_Respawn_Countdown_Time = 1f;

        /// <summary>
        /// Index of the armor sprite to show. FixedUpdate maps 0↔3 and 4↔5 depending on
        /// m_Wear_Coat, and forces 4 or 5 when HP is 1 or less.
        /// </summary>
        [SerializeField] private int m_Armor = 0;                           // Whether or not a player has armor on
        [SerializeField] private bool m_Can_Interrupt_Attack = false;       //Whether or not a player will yield to a macro when in attack
        /// <summary>
        /// Read by FixedUpdate and Move as a sign that the current animation has finished. This
        /// class never writes it.
        /// </summary>
        [SerializeField] private bool m_Anim_Finished = false;
        [SerializeField] private ProCamera2D gameCam;
        const float k_GroundedRadius = .5f; //Radius of the overlap circle to determine if grounded
        /// <summary>
        /// Also used in Move as the dead zone for horizontal input: any |move| below 0.01 counts as
        /// no input.
        /// </summary>
        const float k_CeilingRadius = .01f; // Radius of the overlap circle to determine if the player can stand up
        private Transform m_GroundCheck;    // A position marking where to check if the player is grounded.
        private bool m_Grounded;            // Whether or not the player is grounded.
        private Transform m_CeilingCheck;   // A position marking where to check for ceilings
        private Animator m_Anim;            // Reference to the player's animator component.
        private Rigidbody2D m_Rigidbody2D;
        private bool m_FacingRight = true;  // For determining which way the player is currently facing.
        private BoxCollider2D m_Box;
        private BoxCollider2D m_PushBlock;
        private bool m_inDoubleJump;
        /// <summary>
        /// Set when a jump starts in Move so the double-jump test in the same call does not fire
        /// too. FixedUpdate clears it each step.
        /// </summary>
        private bool m_JustJumped;
        /// <summary>
        /// Set by the JumpThrough trigger callbacks or by CanJumpThrough. With down held, it turns
        /// a jump into a drop-through.
        /// </summary>
        private bool m_CanJumpThrough;
        /// <summary>
        /// True while dropping through a platform on moveto_Layer. Cleared once the player leaves
        /// the vertical band around startDropY.
        /// </summary>
        private bool m_JustDropped = false;
        private bool m_BlockDownJump = false;
        /// <summary>
        /// startDropY and heightDrop define the band [startDropY - heightDrop, startDropY +
        /// heightDrop + 0.1]. The drop ends when the player's y leaves it.
        /// </summary>
        private float startDropY;
        private float startHeightDrop = 2.4f;
        private float heightDrop;
        [SerializeField] DogeScript m_Fritzy;

        private bool onLadder;
        private bool touchLadderBottom;
        private bool touchLadderTop;
        private float ladderX;
        private float ladderY;
        /// <summary>
        /// Gravity scale saved when climbing starts, because climbing sets gravity to 0. It is
        /// restored when jumping off or when a climb transition ends.
        /// </summary>
        private float prevGrav;
        /// <summary>
        /// Running total of m_MantleSpeed added while a mantle animation plays forward. It lets the
        /// opposite input play it backward only as far as it went.
        /// </summary>
        private float ladderRewind;
        /// <summary>
        /// Makes sure the hop-up teleport at the ladder top runs once per climb-out. Cleared while
        /// in the startclimb or climb state.
        /// </summary>
        private bool ladderHopUp;

        /// <summary>
        /// Animator layer 0 state, captured in Move and reused by FixedUpdate.
        /// </summary>
        private AnimatorStateInfo m_A;
        private Transform m_Hand;                               // A position marking where we throw things from
        private bool haveThrown; //did we throw our projectile weapon yet
        /// <summary>
        /// Captured from the inputs when an attack starts.
        /// </summary>
        private bool was_up, was_down, was_right, was_crouch; //before throwing upgrade remember where we were moving
        private List<SpriteRenderer> armorSprites = new List<SpriteRenderer>();
        /// <summary>
        /// Set to -1 in Awake so the first FixedUpdate always applies the armor sprites.
        /// </summary>
        private int lastArmor;
        private bool randomizedIdle;
        private List<int> extraArmors = new List<int>();
        [SerializeField] private bool m_Invincible = false;
        [SerializeField] private bool m_Knocked_Back = false;
        /// <summary>
        /// Set while touching an Enemy or EnemyWeapon trigger, unless the player is well above it.
        /// FixedUpdate turns it into a hit.
        /// </summary>
        private bool m_overlapBad = false;
        /// <summary>
        /// How far above an enemy's y the player may be and still take a hit.
        /// </summary>
        private float touchEnemyRangeY = 3.6f;
        /// <summary>
        /// Seconds of knockback left. It counts down in FixedUpdate, and a new hit cannot land
        /// until it reaches 0 and m_Knocked_Back clears.
        /// </summary>
        private float knockbackTime;
        [SerializeField] private bool m_Ignore_Controls = false;
        [SerializeField] private bool m_Ignore_Controls_On_Start = false;
        [SerializeField] private bool m_Wear_Coat = false;
        /// <summary>
        /// The countdown fields count down from their *_Time values while dead. flashTimePassed and
        /// flashHidden drive the damage flashing.
        /// </summary>
        private float m_Restart_Countdown;
        private float m_Respawn_Countdown;
        private float flashTimePassed;
        private bool flashHidden;

        /// <summary>
        /// Resolves references to child objects by name. Transform.Find returns null for a missing
        /// child, so a missing PushBlock or ArmorN child makes the following .gameObject access
        /// throw.
        /// </summary>
        private void Awake()
        {
            gameObject.layer = m_Layer;
            // Setting up references.
            m_GroundCheck = transform.Find("GroundCheck");
            m_CeilingCheck = transform.Find("CeilingCheck");
            m_Hand = transform.Find("Hand");
            m_Anim = GetComponent<Animator>();
            m_Rigidbody2D = GetComponent<Rigidbody2D>();
            m_Box = GetComponent<BoxCollider2D>();
            Transform PushBlockTransform = transform.Find("PushBlock");
            GameObject PushBlock = PushBlockTransform.gameObject;
            m_PushBlock = PushBlock.GetComponent<BoxCollider2D>();
            // The push collider stays off until Move sees push input.
            m_PushBlock.enabled = false;

            transform.gameObject.layer = m_Layer;
            // A global physics setting: while on moveto_Layer during a drop-through, the player
            // passes through block_Layer colliders. It applies to every object on those layers.
            Physics2D.IgnoreLayerCollision(moveto_Layer, block_Layer);

            // The weapon ID is added to the resource name "ThrowWep" when spawning projectiles, so
            // it is kept at 1 or above.
            if (m_Weapon <= 0)
            {
                m_Weapon = 1;
            }

            for (int i = 0; i < m_Num_Armor; i++)
            {
                Transform armorTransform = transform.Find("Armor" + i);
                GameObject armorGameObject = armorTransform.gameObject;
                armorSprites.Add(armorGameObject.GetComponent<SpriteRenderer>());
            }

            lastArmor = -1;

            m_Restart_Countdown = m_Restart_Countdown_Time;
            m_Respawn_Countdown = m_Respawn_Countdown_Time;
            // The player can start with controls locked. Landing after knockback or a revive
            // unlocks them.
            m_Ignore_Controls = m_Ignore_Controls_On_Start;
            flashHidden = false;
        }

        /// <summary>
        /// The order matters: grounding is decided first so knockback recovery sees it, armor is
        /// resolved before sprites and flashing use it, and a hit is applied before the death check
        /// reads HP.
        /// </summary>
        private void FixedUpdate()
        {
            // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so the camera
            // advances one physics step.
            gameCam.Move(Time.deltaTime);

            if (m_A.IsName("Idle"))
            {
                if (m_Anim_Finished && !randomizedIdle)
                {
                    // The integer Random.Range excludes its upper bound, so s is 80 to 120 and the
                    // idle plays at 0.8 to 1.2 speed. For example, s = 95 gives 0.95.
                    int s = Random.Range(80, 121);
                    m_Anim.speed = 0.01f * s;
                    randomizedIdle = true;
                }
            }
            else
            {
                m_Anim.speed = 1;
            }

            // Clearing the flag while the animation is unfinished lets the next finished idle pick
            // a new speed.
            if (randomizedIdle && !m_Anim_Finished)
            {
                randomizedIdle = false;
            }

            // Grounding is re-derived every step. Only the overlap test below can set it back to
            // true.
            m_Grounded = false;
            m_JustJumped = false;

            // && binds tighter than ||, so the drop ends when y is below the band, or above it
            // while not on a ladder. With startDropY 10 and heightDrop 2.4 that means y ≤ 7.6 or y
            // ≥ 12.5.
            if (m_JustDropped && (gameObject.transform.position.y <= startDropY - heightDrop || gameObject.transform.position.y >= startDropY + heightDrop + .1f && !onLadder))
            {
                gameObject.transform.gameObject.layer = m_Layer;
                m_JustDropped = false;
            }


            bool groundedJustChanged = false;
            bool skipGroundCheck = false;

            // While rising from a knockback launch, the ground check is skipped so the ground the
            // player was just pushed off does not count as a landing.
            if (m_Rigidbody2D.velocity.y > 0.1 && m_Knocked_Back)
            {
                skipGroundCheck = true;
            }

            if (!onLadder && !skipGroundCheck)
            {
                // The player is grounded if a circlecast to the groundcheck position hits anything designated as ground
                // This can be done using layers instead but Sample Assets will not overwrite your project settings.
                Collider2D[] colliders = Physics2D.OverlapCircleAll(m_GroundCheck.position, k_GroundedRadius, m_WhatIsGround);
                for (int i = 0; i < colliders.Length; i++)
                {
                    if (colliders[i].gameObject != gameObject)
                    {
                        // Triggers, pushable blocks, enemies and enemy weapons on ground layers do
                        // not count as ground.
                        bool isGround = colliders[i].isTrigger == false && colliders[i].tag != "PushableBlock" && colliders[i].tag != "Enemy" && colliders[i].tag != "EnemyWeapon";

                        if (isGround)
                        {
                            // During a drop, ground inside the band shrinks heightDrop by 0.2 each
                            // step, down to 0.1. From 2.4 that takes about a dozen steps, so a
                            // player who lands back inside the band soon leaves the dropping
                            // state.
                            if (m_JustDropped)
                            {
                                if (gameObject.transform.position.y <= startDropY - heightDrop || gameObject.transform.position.y >= startDropY + heightDrop + .1f)
                                {
                                    groundedJustChanged = true;
                                    gameObject.transform.gameObject.layer = m_Layer;
                                    m_JustDropped = false;
                                }
                                else
                                {
                                    if (heightDrop > .1f)
                                    {
                                        heightDrop = Mathf.Max(0.1f, heightDrop - 0.2f);
                                    }
                                }
                            }
                            else
                            {
                                // Without a drop in progress, the first ground collider found is
                                // enough.
                                groundedJustChanged = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Landing resets the double jump and restores the main box collider that climbing or
            // dropping switched off.
            if (groundedJustChanged)
            {
                m_Grounded = true;
                m_inDoubleJump = false;
                m_JustJumped = false;
                m_Box.enabled = true;
            }

            m_Anim.SetBool("Ground", m_Grounded);

            // For example, with m_Max_Fall_Speed 30, a velocity.y of -42 becomes -30 while x is
            // kept.
            if (m_Rigidbody2D.velocity.y < -1 * m_Max_Fall_Speed)
            {
                m_Rigidbody2D.velocity = new Vector2(m_Rigidbody2D.velocity.x, -1 * m_Max_Fall_Speed);
            }

            // Set the vertical animation
            m_Anim.SetFloat("vSpeed", m_Rigidbody2D.velocity.y);

            // HP of 1 or less forces armor 4 unless it is already 4 or 5. The coat mapping below
            // then turns 4 into 5 if the coat is worn. For example, HP 1 with the coat goes 0 → 4
            // → 5.
            if ((m_HP <= 1 && m_Armor != 4 && m_Armor != 5))
            {
                m_Armor = 4;
            }

            if (m_Wear_Coat)
            {
                if (m_Armor == 0)
                {
                    m_Armor = 3;
                }
                if (m_Armor == 4)
                {
                    m_Armor = 5;
                }
            }
            else
            {
                if (m_Armor == 3)
                {
                    m_Armor = 0;
                }
                if (m_Armor == 5)
                {
                    m_Armor = 4;
                }
            }

            // Sprites are only switched when the resolved armor index differs from the one last
            // applied.
            if (m_Armor != lastArmor)
            {
                for (int i = 0; i < m_Num_Armor; i++)
                {
                    if ((m_Armor == i || extraArmors.Contains(i)))
                    {
                        armorSprites[i].enabled = true;
                    }
                    else
                    {
                        armorSprites[i].enabled = false;
                    }
                }
                lastArmor = m_Armor;
            }

            // One projectile is spawned per attack: haveThrown is reset in Move when the attack
            // starts and set here after the spawn. The prefab is loaded by name, for example
            // "ThrowWep1" for weapon 1, at the Hand position.
            if (m_A.IsTag("atk") && !onLadder)
            {
                if (m_Can_Throw)
                {
                    if (!haveThrown)
                    {
                        GameObject thrownweapon = (GameObject)Instantiate(Resources.Load("ThrowWep" + m_Weapon), m_Hand.position, Quaternion.identity);
                        WeaponThrown projectilescript = thrownweapon.GetComponent<WeaponThrown>();
                        if (m_A.IsName("shootRegular"))
                        {
                            if (m_FacingRight)
                            {
                                projectilescript.SetupProjectile(0, true, 0f, false); // right
                            }
                            else
                            {
                                projectilescript.SetupProjectile(1, true, 0f, false); // left
                            }
                        }

                        if (m_A.IsName("shootDuck"))
                        {
                            if (m_FacingRight)
                            {
                                projectilescript.SetupProjectile(0, true, 0f, false);//right
                            }
                            else
                            {
                                projectilescript.SetupProjectile(1, true, 0f, false);//left
                            }
                        }
                        if (m_A.IsName("shootUp"))
                        {
                            projectilescript.SetupProjectile(2, false, 0f, false); //up
                        }
                        // A downward shot is only set up while airborne.
                        if (m_A.IsName("shootDown") && !m_Grounded)
                        {
                            projectilescript.SetupProjectile(3, false, 0f, false); //down
                        }

                        haveThrown = true;
                    }
                }

                // AttackTransition is cleared once an attack state is reached. Later, the check
                // below can clear Attack when the animator is back in a jump, idle, crouch or run
                // state.
                if (m_Anim.GetBool("AttackTransition"))
                {
                    m_Anim.SetBool("AttackTransition", false);
                }
            }
            if (m_A.IsTag("jmp") || m_A.IsName("Idle") || m_A.IsName("Crouch") || m_A.IsName("Run"))
            {
                if (m_Anim.GetBool("Attack") && !m_Anim.GetBool("AttackTransition"))
                {
                    m_Anim.SetBool("Attack", false);
                }
            }

            // Once the upward mantle animation finishes, the player is placed at the hop-up point
            // above the ladder. ladderHopUp keeps this from repeating.
            if (m_Anim.GetBool("ClimbTransition") && m_A.IsName("endClimb"))
            {
                if (!ladderHopUp)
                {
                    if (m_Anim.GetBool("Up"))
                    {
                        if (m_Anim_Finished)
                        {
                            m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Up, m_Rigidbody2D.transform.position.z);
                            ladderHopUp = true;
                        }
                    }
                }
            }

            // A climb transition that has left both climb states is finished: climb parameters
            // reset, and layer, gravity and box collider go back to normal. If the hop-up was not
            // applied yet for an upward exit, it is applied here.
            if (m_Anim.GetBool("ClimbTransition") && !m_A.IsName("endClimb") && !m_A.IsName("climb"))
            {
                m_Anim.SetBool("CanClimb", false);
                m_Anim.SetBool("ClimbTransition", false);
                m_Anim.SetFloat("ClimbSpeed", 0);
                m_Anim.SetFloat("MantleSpeed", 0);
                ladderRewind = 0f;

                if (m_Anim.GetBool("Up"))
                {
                    if (!ladderHopUp)
                    {
                        m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Up, m_Rigidbody2D.transform.position.z);
                        ladderHopUp = true;
                    }
                }
                transform.gameObject.layer = m_Layer;
                m_Rigidbody2D.gravityScale = prevGrav;
                m_Box.enabled = true;
            }

            m_Anim.SetBool("AnimFinished", m_Anim_Finished);

            //Flash invincibility during damage period
            if (knockbackTime > 0 && m_Knocked_Back)
            {
                flashTimePassed += Time.deltaTime;

                for (int i = 0; i < m_Num_Armor; i++)
                {
                    if (m_Armor == i || extraArmors.Contains(i))
                    {
                        if (flashTimePassed >= m_FlashDelay)
                        {
                            if (flashHidden)
                            {
                                armorSprites[i].color = new Color(armorSprites[i].color.r, armorSprites[i].color.g, armorSprites[i].color.b, 255);
                                flashHidden = false;
                            }
                            else
                            {
                                armorSprites[i].color = new Color(armorSprites[i].color.r, armorSprites[i].color.g, armorSprites[i].color.b, 0);
                                flashHidden = true;
                            }
                            flashTimePassed = 0;
                        }
                    }
                    else
                    {
                        armorSprites[i].color = new Color(armorSprites[i].color.r, armorSprites[i].color.g, armorSprites[i].color.b, 255);
                    }
                }
            }
            else
            {
                // When flashing ends hidden, every armor sprite is made visible again.
                if (flashHidden)
                {
                    for (int i = 0; i < m_Num_Armor; i++)
                    {
                        armorSprites[i].color = new Color(armorSprites[i].color.r, armorSprites[i].color.g, armorSprites[i].color.b, 255);
                    }
                    flashHidden = false;
                }
            }

            // Landing during knockback returns controls early. m_Knocked_Back stays set until
            // knockbackTime runs out, which blocks a new hit until then.
            if (m_Knocked_Back)
            {
                if (m_Rigidbody2D.velocity.y <= .1 && m_Grounded && m_HP > 0)
                {
                    m_Ignore_Controls = false;
                    m_Anim.SetBool("Knockback", false);
                }
            }
            if (m_Knocked_Back && knockbackTime <= 0 && m_HP > 0)
            {
                m_Knocked_Back = false;
                m_Ignore_Controls = false;
                m_Anim.SetBool("Knockback", false);
            }

            // Invincibility cancels knockback and keeps HP at least 1, so the hit and death
            // branches below are skipped.
            if (m_Invincible)
            {
                m_Knocked_Back = false;
                m_Anim.SetBool("Knockback", false);
                if (m_HP <= 0)
                {
                    m_HP = 1;
                }
            }
            else if (!m_Knocked_Back && m_overlapBad && m_HP > 0)
            {
                if (m_FacingRight)
                {
                    m_Rigidbody2D.velocity = new Vector2(-1 * m_Knockback_X, m_Knockback_Y);
                }
                else
                {
                    m_Rigidbody2D.velocity = new Vector2(m_Knockback_X, m_Knockback_Y);
                }

                m_HP--;

                knockbackTime = m_Flash_Time;
                m_Grounded = false;
                m_Ignore_Controls = true;
                m_Knocked_Back = true;
                m_Anim.SetBool("Knockback", true);
            }

            knockbackTime = Mathf.Max(0, knockbackTime - 1 * Time.deltaTime);

            // While dead, the player is revived after the respawn countdown if getLifeMeter()
            // covers the revive cost: HP returns to 2, armor to 0, and the cost is subtracted.
            // Otherwise, when m_Restart_No_MP is set, the current scene is reloaded after the
            // restart countdown.
            if (m_HP <= 0 && !m_Invincible)
            {
                m_HP = 0;
                m_Ignore_Controls = true;
                m_Anim.SetBool("Dead", true);
                if (m_Fritzy.getLifeMeter() >= m_Revive_MP_Cost)
                {
                    m_Respawn_Countdown = Mathf.Max(0, m_Respawn_Countdown - 1 * Time.deltaTime);

                    if (m_Respawn_Countdown <= 0)
                    {
                        m_HP = 2;
                        m_Armor = 0;
                        m_Ignore_Controls = false;
                        m_Fritzy.subLifeMeter(m_Revive_MP_Cost);
                        m_Anim.SetBool("Dead", false);
                    }
                }
                else if (m_Restart_No_MP && m_Fritzy.getLifeMeter() < m_Revive_MP_Cost)
                {
                    m_Restart_Countdown = Mathf.Max(0, m_Restart_Countdown - 1 * Time.deltaTime);

                    if (m_Restart_Countdown <= 0)
                    {
                        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                    }
                }
            }
            else
            {
                // Living resets the respawn countdown, so each death waits the full time.
                m_Respawn_Countdown = m_Respawn_Countdown_Time;
            }
        }

        /// <summary>
        /// Applies one frame of input. move is multiplied by m_MaxSpeed for horizontal velocity.
        /// Ladder entry and exit, mantle scrubbing, crouch, push, jump, drop-through, double jump
        /// and starting attacks are all decided here from the input and from the trigger flags.
        /// </summary>
        public void Move(float move, bool jump, bool up, bool down, bool push, bool attack)
        {
            //Variables
            bool crouch = false;

            // Locked controls clear every input, but the rest of Move still runs so animation and
            // climb states keep updating.
            if (m_Ignore_Controls)
            {
                move = 0;
                jump = false;
                up = false;
                down = false;
                push = false;
                attack = false;
            }

            if (move < 0)
            {
                m_Anim.SetBool("Left", true);
                m_Anim.SetBool("Right", false);
            }
            if (move > 0)
            {
                m_Anim.SetBool("Left", false);
                m_Anim.SetBool("Right", true);
            }

            if (Mathf.Abs(move) < k_CeilingRadius)
            {
                m_Anim.SetBool("LeftOrRight", false);
                m_Anim.SetBool("Left", false);
                m_Anim.SetBool("Right", false);
            }
            else
            {
                m_Anim.SetBool("LeftOrRight", true);
            }

            // Refreshes the cached animator state that FixedUpdate also reads.
            m_A = m_Anim.GetCurrentAnimatorStateInfo(0);

            if (touchLadderTop)
            {
                // The player can step onto a ladder from its top only when grounded, pressing down
                // alone, not in a jump state and not mid-transition. Gravity is saved and zeroed,
                // the layer switched, the box collider turned off, and the player snapped just
                // below the top trigger.
                if (down && !up && !jump && !onLadder && m_Grounded && !m_Anim.GetBool("ClimbTransition") && !m_A.IsTag("jmp"))
                {
                    prevGrav = m_Rigidbody2D.gravityScale;
                    m_Rigidbody2D.gravityScale = 0;
                    transform.gameObject.layer = ladder_Layer;
                    m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, m_Rigidbody2D.transform.position.z);
                    onLadder = true;
                    m_Anim.SetBool("CanClimb", true);
                    m_Anim.SetBool("IsClimb", true);
                    m_Anim.SetBool("Down", true);
                    m_Anim.SetBool("Up", false);
                    m_Box.enabled = false;
                    m_Rigidbody2D.velocity = new Vector2(0, 0);
                }
                else
                {
                    m_Anim.SetBool("CanClimb", false);
                }
            }
            if (touchLadderBottom)
            {
                // Entering from the bottom does the same without a position snap. The startclimb
                // handling later moves the player to ladderY - m_Get_On_Ladder when its animation
                // finishes.
                if (up && !down && !jump && !onLadder && m_Grounded && !m_Anim.GetBool("ClimbTransition") && !m_A.IsTag("jmp"))
                {
                    prevGrav = m_Rigidbody2D.gravityScale;
                    m_Rigidbody2D.gravityScale = 0;
                    transform.gameObject.layer = ladder_Layer;
                    onLadder = true;
                    m_Anim.SetBool("CanClimb", true);
                    m_Anim.SetBool("IsClimb", true);
                    m_Anim.SetBool("Down", false);
                    m_Anim.SetBool("Up", true);
                    m_Box.enabled = false;
                    m_Rigidbody2D.velocity = new Vector2(0, 0);
                }
                else
                {
                    m_Anim.SetBool("CanClimb", false);
                }
            }
            if (!onLadder)
            {
                // Horizontal movement is frozen while any climb animation or transition plays.
                if (m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition"))
                {
                    move = 0;
                }
                // While mantling at the top, up plays the animation forward and adds to
                // ladderRewind, and down plays it backward. For example, with speed 1: three
                // up-steps give 3, three down-steps rewind to 0, and a fourth down-step puts the
                // player back on the ladder.
                if (m_A.IsName("endClimb"))
                {
                    if (up)
                    {
                        m_Anim.SetFloat("MantleSpeed", m_MantleSpeed);
                        ladderRewind += m_MantleSpeed;
                    }
                    else
                    {
                        m_Anim.SetFloat("MantleSpeed", 0f);
                    }
                    if (down)
                    {
                        if (ladderRewind >= m_MantleSpeed)
                        {
                            m_Anim.SetFloat("MantleSpeed", -1 * m_MantleSpeed);
                            ladderRewind -= m_MantleSpeed;
                        }
                        else
                        {
                            m_Rigidbody2D.gravityScale = 0;
                            transform.gameObject.layer = ladder_Layer;
                            onLadder = true;
                            m_Anim.SetBool("ClimbTransition", false);
                            m_Anim.SetBool("CanClimb", true);
                            m_Anim.SetBool("IsClimb", true);
                            m_Anim.SetBool("Down", false);
                            m_Anim.SetBool("Up", true);
                        }
                    }
                }
                // Normal ground and air control only runs outside climb transitions and ladders.
                if (!m_Anim.GetBool("ClimbTransition") && !onLadder)
                {
                    m_Anim.SetBool("Up", up);
                    m_Anim.SetBool("Down", down);

                    // If attacks can be interrupted, the player may turn around mid-attack.
                    if (m_A.IsTag("atk") && m_Can_Interrupt_Attack)
                    {
                        if (move > 0 && !m_FacingRight)
                        {
                            Flip();
                        }
                        else if (move < 0 && m_FacingRight)
                        {
                            Flip();
                        }
                    }

                    // Crouch needs to be grounded with vertical speed within ±0.1, so it cannot
                    // start while moving up or down.
                    if (down)
                    {
                        if (m_Grounded)
                        {
                            if (m_Rigidbody2D.velocity.y >= -.1)
                            {
                                if (m_Rigidbody2D.velocity.y <= .1)
                                {
                                    crouch = true;

                                    // A crouch speed of 0 lets the player turn in place but stops
                                    // horizontal motion.
                                    if (m_CrouchSpeed == 0)
                                    {
                                        if (!m_A.IsTag("atk") || m_Can_Interrupt_Attack)
                                        {
                                            if (move > 0 && !m_FacingRight)
                                            {
                                                Flip();
                                            }
                                            else if (move < 0 && m_FacingRight)
                                            {
                                                Flip();
                                            }
                                            move = 0;
                                            m_Rigidbody2D.velocity = new Vector3(move * m_MaxSpeed, m_Rigidbody2D.velocity.y);
                                        }
                                    }
                                }
                            }
                        }
                    }


                    m_Anim.SetBool("Crouch", crouch);

                    // Set animations and values for crouching

                    if (crouch && push)
                    {
                        push = false;
                    }
                    if (push)
                    {
                        m_PushBlock.enabled = true;
                    }
                    else
                    {
                        m_PushBlock.enabled = false;
                    }
                    m_Anim.SetBool("Push", push);


                    // Only control the player if grounded or airControl is turned on
                    if (m_Grounded || m_AirControl && !m_Ignore_Controls)
                    {
                        // Reduce the speed if crouching by the crouchSpeed multiplier
                        move = (crouch && m_Grounded ? move * m_CrouchSpeed : move);

                        // A grounded attack roots the player unless m_Attack_While_Move is set.
                        if(!m_Attack_While_Move && m_Grounded && m_Anim.GetBool("Attack"))
                        {
                            move = 0;
                        }

                        m_Anim.SetFloat("Speed", Mathf.Abs(move));

                        // Move the character
                        m_Rigidbody2D.velocity = new Vector2(move * m_MaxSpeed, m_Rigidbody2D.velocity.y);
                    }

                    // If the input is moving the player right and the player is facing left...
                    if (move > 0 && !m_FacingRight && !m_A.IsTag("atk"))
                    {
                        // ... flip the player.
                        Flip();
                    }
                        // Otherwise if the input is moving the player left and the player is facing right...
                    else
                    {
                        if (move < 0 && m_FacingRight)
                        {
                            // ... flip the player.
                            if (!m_A.IsTag("atk"))
                            {
                                Flip();
                            }
                        }
                    }

                    // If player inputs jump...
                    if (jump)
                    {
                        // proceed allows a normal jump unless down is held on a jump-through
                        // platform that is not marked BlockDownJump. Climbing states block both
                        // kinds of ground jump and the double jump.
                        bool proceed = false;
                        bool notClimbing = true;

                        if (!down || !m_CanJumpThrough || m_BlockDownJump)
                        {
                            proceed = true;
                        }
                        if (m_A.IsName("endClimb") || m_A.IsName("climb") || m_A.IsName("startclimb"))
                        {
                            notClimbing = false;
                        }

                        // Jump normally if on ground
                        if (m_Grounded && m_Anim.GetBool("Ground") && proceed && notClimbing)
                        {
                            m_Grounded = false;
                            m_JustJumped = true;
                            m_Anim.SetBool("Ground", false);
                            // Add a vertical force to the player
                            m_Rigidbody2D.AddForce(new Vector2(0f, m_JumpForce));
                        }
                        // A drop-through records the start height, opens the band, moves to
                        // moveto_Layer, gives a small downward push (-80 with JumpForce 400) and
                        // turns off the box collider. It is not allowed while touching ladder
                        // triggers.
                        if (m_Grounded && m_Anim.GetBool("Ground") && down && m_CanJumpThrough && !touchLadderTop && !touchLadderBottom && notClimbing)
                        {
                            m_Grounded = false;
                            m_JustJumped = true;
                            m_Anim.SetBool("Ground", false);
                            startDropY = gameObject.transform.position.y;
                            heightDrop = startHeightDrop;
                            m_JustDropped = true;
                            transform.gameObject.layer = moveto_Layer;
                            
                            m_Rigidbody2D.AddForce(new Vector2(0f, -0.2f * m_JumpForce));
                            m_Box.enabled = false;
                        }

                        // m_JustJumped keeps this from firing in the same call as a ground jump.
                        // Zeroing vertical velocity first makes the second jump the same height
                        // whether the player is rising or falling.
                        if (!m_inDoubleJump && m_DoubleJump && !m_JustJumped && notClimbing)
                        {
                            m_inDoubleJump = true;
                            m_Rigidbody2D.velocity = new Vector2(m_Rigidbody2D.velocity.x, 0);
                            m_Rigidbody2D.AddForce(new Vector2(0f, m_JumpForce));
                            m_Anim.SetFloat("Speed", Mathf.Abs(move));
                            m_Rigidbody2D.velocity = new Vector2(move * m_MaxSpeed, m_Rigidbody2D.velocity.y);
                        }
                    }

                    if (attack)
                    {
                        if (!push)
                        {
                            // Fire a shot!
                            GameObject[] currentWeaps = GameObject.FindGameObjectsWithTag("WeaponThrown");
                            // Attacks are limited by how many objects tagged WeaponThrown exist.
                            // With 5, a new attack starts only while 4 or fewer are present.
                            if (currentWeaps.Length < m_MaxWeaps)
                            {
                                if (!m_Anim.GetBool("Attack") || m_Can_Interrupt_Attack)
                                {
                                    // Starting an attack sets the animator flags and clears
                                    // haveThrown, so FixedUpdate spawns exactly one projectile
                                    // once the attack state plays.
                                    m_Anim.SetBool("AttackTransition", true);
                                    m_Anim.SetBool("Attack", true);
                                    was_up = up;
                                    was_down = down;
                                    was_right = m_FacingRight;
                                    was_crouch = crouch;
                                    haveThrown = false;
                                }
                            }
                            else
                            {
                                attack = false;
                            }
                        }
                    }
                }
            }

            else
            {
                // On a ladder the player always faces right and is pinned to the ladder's x.
                if (!m_FacingRight)
                {
                    Flip();
                }
                m_Rigidbody2D.transform.position = new Vector3(ladderX, m_Rigidbody2D.transform.position.y, m_Rigidbody2D.transform.position.z);

                float ladderMovespeed = 0;
                if (up)
                {
                    ladderMovespeed = m_ClimbSpeed;
                }
                // If up and down are both held, down wins.
                if (down)
                {
                    ladderMovespeed = -1 * m_ClimbSpeed;
                }
                // Velocity is only driven in the climb state. The startclimb state is positioned
                // by the mantle logic below.
                if (m_A.IsName("climb"))
                {
                    m_Rigidbody2D.velocity = new Vector2(0, ladderMovespeed);
                }
                m_Anim.SetFloat("ClimbSpeed", ladderMovespeed);

                // Reaching the top trigger while pressing up leaves the ladder and starts the
                // end-of-climb transition. Gravity stays 0 until FixedUpdate's transition cleanup
                // restores prevGrav.
                if (touchLadderTop && up && !jump && onLadder)
                {
                    m_Grounded = false;
                    onLadder = false;
                    m_Rigidbody2D.velocity = new Vector2(0, 0);
                    m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, m_Rigidbody2D.transform.position.z);
                    m_Anim.SetBool("IsClimb", false);
                    m_Anim.SetBool("Up", true);
                    m_Anim.SetBool("ClimbTransition", true);
                }
                // Reaching the bottom trigger while pressing down hops off at ladderY +
                // m_Ladder_Hop_Off through the same transition cleanup.
                if (touchLadderBottom && down && !jump && onLadder)
                {
                    m_Grounded = false;
                    onLadder = false;
                    m_Rigidbody2D.velocity = new Vector2(0, 0);
                    m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Off, m_Rigidbody2D.transform.position.z);
                    m_Anim.SetBool("IsClimb", false);
                    m_Anim.SetBool("Down", true);
                    m_Anim.SetBool("ClimbTransition", true);
                }
                // Jumping off a ladder restores layer and gravity at once. Holding down blocks it.
                // The box collider comes back on the next landing.
                if (jump && !m_JustJumped && !down)
                {
                    m_Grounded = false;
                    m_JustJumped = true;
                    m_Anim.SetBool("Ground", false);
                    onLadder = false;
                    transform.gameObject.layer = m_Layer;
                    m_Rigidbody2D.gravityScale = prevGrav;
                    m_Anim.SetBool("IsClimb", false);
                    // Add a vertical force to the player
                    m_Rigidbody2D.AddForce(new Vector2(0f, m_JumpForce));
                    m_Anim.SetFloat("Speed", Mathf.Abs(move));
                    m_Rigidbody2D.velocity = new Vector2(move * m_MaxSpeed, m_Rigidbody2D.velocity.y);
                }
                if (onLadder)
                {
                    m_Anim.SetBool("IsClimb", true);

                    // In the climb states, ground and attack flags are cleared so the animator
                    // cannot leave the climb through them.
                    if (m_A.IsName("startclimb") || m_A.IsName("climb"))
                    {
                        ladderHopUp = false;

                        m_Anim.SetBool("Up", false);
                        m_Anim.SetBool("Down", false);
                        m_Anim.SetBool("Attack", false);
                        m_Anim.SetBool("Push", false);
                        m_Anim.SetBool("Crouch", false);

                        // The mount animation is scrubbed like the top mantle, with down going
                        // forward. Up rewinds only while ladderRewind is strictly above one step,
                        // and the finished animation snaps the player onto the ladder.
                        if (m_A.IsName("startclimb"))
                        {
                            if (down)
                            {
                                m_Anim.SetFloat("MantleSpeed", m_MantleSpeed);
                                ladderRewind += m_MantleSpeed;
                            }
                            else
                            {
                                m_Anim.SetFloat("MantleSpeed", 0f);
                            }
                            if (up && ladderRewind > m_MantleSpeed)
                            {
                                m_Anim.SetFloat("MantleSpeed", -1 * m_MantleSpeed);
                                ladderRewind -= m_MantleSpeed;
                            }
                            if (m_Anim_Finished)
                            {
                                m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY - m_Get_On_Ladder, m_Rigidbody2D.transform.position.z);
                            }
                        }
                        else
                        {
                            // In the plain climb state there is no mantle to rewind.
                            ladderRewind = 0f;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors the player by negating the x scale. Child points such as GroundCheck, Hand and
        /// the armor sprites mirror with it.
        /// </summary>
        private void Flip()
        {
            // Switch the way the player is labelled as facing.
            m_FacingRight = !m_FacingRight;

            // Multiply the player's x local scale by -1.
            Vector3 theScale = transform.localScale;
            theScale.x *= -1;
            transform.localScale = theScale;
        }

        /// <summary>
        /// Lets other code set the jump-through flag directly. The effector argument is not used.
        /// </summary>
        public void CanJumpThrough(bool canJump, PlatformEffector2D effector = null) { m_CanJumpThrough = canJump; }

        /// <summary>
        /// Leaving a trigger clears its flag. ladderX and ladderY keep their last values.
        /// </summary>
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.tag == "JumpThrough")
            {
                m_CanJumpThrough = false;
            }
            if (collision.tag == "BlockDownJump")
            {
                m_BlockDownJump = false;
            }
            if (collision.tag == "LadderTop")
            {
                touchLadderTop = false;
            }
            if (collision.tag == "LadderBottom")
            {
                touchLadderBottom = false;
            }
            if (collision.tag == "Enemy" || collision.tag == "EnemyWeapon")
            {
                m_overlapBad = false;
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.tag == "JumpThrough")
            {
                m_CanJumpThrough = true;
                
            }
            if (collision.tag == "BlockDownJump")
            {
                m_BlockDownJump = true;
            }
            // Top and bottom ladder triggers share ladderX and ladderY, so the trigger entered
            // last sets the snap position.
            if (collision.tag == "LadderTop")
            {
                touchLadderTop = true;
                ladderX = collision.transform.position.x;
                ladderY = collision.transform.position.y; 
            }
            if (collision.tag == "LadderBottom")
            {
                touchLadderBottom = true;
                ladderX = collision.transform.position.x;
                ladderY = collision.transform.position.y;
            }
            if (collision.tag == "Enemy" || collision.tag == "EnemyWeapon")
            {
                // Contact only counts as a hit when the player is no more than 3.6 above the
                // enemy's y. With the enemy at y = 0, a player at y = 4 takes no damage.
                if (m_Rigidbody2D.transform.position.y <= collision.gameObject.transform.position.y + touchEnemyRangeY)
                {
                    m_overlapBad = true;
                }
            }
        }

        /// <summary>
        /// Repeats the enter logic every physics step, so a flag cleared by leaving one trigger is
        /// set again while another trigger with the same tag is still overlapped.
        /// </summary>
        private void OnTriggerStay2D(Collider2D collision)
        {
            if (collision.tag == "JumpThrough")
            {
                m_CanJumpThrough = true;
            }
            if (collision.tag == "BlockDownJump")
            {
                m_BlockDownJump = true;
            }
            if (collision.tag == "LadderTop")
            {
                touchLadderTop = true;
                ladderX = collision.transform.position.x;
                ladderY = collision.transform.position.y;
            }
            if (collision.tag == "LadderBottom")
            {
                touchLadderBottom = true;
                ladderX = collision.transform.position.x;
                ladderY = collision.transform.position.y;
            }
            if (collision.tag == "Enemy" || collision.tag == "EnemyWeapon")
            {
                if (m_Rigidbody2D.transform.position.y <= collision.gameObject.transform.position.y + touchEnemyRangeY)
                {
                    m_overlapBad = true;
                }
            }
        }
    }
}
