/*
 * Drives a 2D enemy character through ground movement, jumps, drops through platforms, ladders,
 * attacks, knockback and death. Outside code calls Move with input flags, and Move turns them into
 * Animator parameters, Rigidbody2D velocity and forces, and layer switches. FixedUpdate re-tests
 * grounding, caps fall speed, finishes or cancels ladder transitions, runs the knockback flash and
 * timers, and destroys the object once HP reaches zero. The trigger callbacks set the flags both
 * of them read: jump-through and block-down-jump zones, ladder top and bottom with the ladder's
 * position, and weapon overlap. The animator state snapshot m_A is refreshed only in Move, so
 * FixedUpdate and the check methods read the state from the latest Move call.
 */
using System;
using UnityEngine;

namespace UnityStandardAssets._2D
{
    /// <summary>
    /// Expects an Animator, Rigidbody2D, BoxCollider2D and SpriteRenderer on the same GameObject;
    /// Awake fetches them and the rest of the class uses them directly.
    /// </summary>
    public class PlatformerEnemy2D : MonoBehaviour
    {
        private const float k_GroundedRadius = .5f; // Radius of the overlap circle to determine if grounded
        /// <summary>
        /// In Move this value is the dead zone for horizontal input: any |move| below it counts as
        /// no input.
        /// </summary>
        private const float k_CeilingRadius = .01f; // Radius of the overlap circle to determine if the player can stand up
        /// <summary>
        /// Multiplies grounded horizontal input while crouched. At 0, Move also stops horizontal
        /// velocity and lets a crouch only turn the character.
        /// </summary>
        [Range(0, 1)] [SerializeField] private float m_CrouchSpeed;
        [SerializeField] private LayerMask m_WhatIsGround;  
        /// <summary>
        /// Allows one extra mid-air jump, which is re-armed whenever FixedUpdate finds ground.
        /// </summary>
        [SerializeField] private bool m_DoubleJump;
        /// <summary>
        /// When false, grounded horizontal movement is zeroed while the animator's Attack bool is
        /// set.
        /// </summary>
        [SerializeField] private bool m_Attack_While_Move;
        /// <summary>
        /// Its only effect here is to let FixedUpdate set haveThrown on the first attack-tagged
        /// step.
        /// </summary>
        [SerializeField] private bool m_Can_Throw;
        /// <summary>
        /// Normal physics layer. Awake turns off collisions between this layer and itself
        /// project-wide, so enemies on it pass through each other.
        /// </summary>
        [SerializeField] private int m_Layer = 17;
        /// <summary>
        /// Layer used during a drop through a platform, until FixedUpdate sees that the drop band
        /// has been left.
        /// </summary>
        [SerializeField] private int moveto_Layer = 8;
        [SerializeField] private int block_Layer = 9;
        /// <summary>
        /// Lets a new attack restart while the Attack bool is still true.
        /// </summary>
        [SerializeField] private bool m_Can_Interrupt_Attack;
        /// <summary>
        /// Read but never written in this class. It is forwarded to the AnimFinished parameter and
        /// gates the ladder hop-up and the startclimb snap.
        /// </summary>
        [SerializeField] private bool m_Anim_Finished;
        /// <summary>
        /// While set, each FixedUpdate clears knockback and lifts HP back to at least 1, so the
        /// enemy can't die.
        /// </summary>
        [SerializeField] private bool m_Invincible;
        [SerializeField] private bool m_Knocked_Back;
        /// <summary>
        /// While set, Move replaces every input with zero or false.
        /// </summary>
        [SerializeField] private bool m_Ignore_Controls;
        [SerializeField] private bool m_Ignore_Controls_On_Start;
        /// <summary>
        /// Seconds left before Destroy. The countdown only runs once HP is zero.
        /// </summary>
        [SerializeField] private float m_DeathTime;
        /// <summary>
        /// When false, the hit zone is retagged Untagged for the length of the knockback, then
        /// tagged Enemy again.
        /// </summary>
        [SerializeField] private bool m_HurtPlayer_WhileFlash;
        [SerializeField] private float m_MaxSpeed = 13f;                  // The fastest the player can travel in the x axis.
        [SerializeField] private float m_JumpForce = 1250f;               // Amount of force added when the player jumps.	

        /// <summary>
        /// Vertical velocity while in the climb state, signed by the up and down input.
        /// </summary>
        [SerializeField] private float m_ClimbSpeed = 8f;
        /// <summary>
        /// Animator playback speed for the endClimb and startclimb mantle clips. It is also the
        /// step size by which ladderRewind grows or shrinks.
        /// </summary>
        [SerializeField] private float m_MantleSpeed = 1f;             
        [SerializeField] private int ladder_Layer = 11;      
        /// <summary>
        /// Downward speed cap that FixedUpdate applies before it sends vSpeed to the animator.
        /// </summary>
        [SerializeField] private float m_Max_Fall_Speed = 20f;          
        /// <summary>
        /// Offset added to ladderY when the character is lifted off the top of a ladder after
        /// endClimb.
        /// </summary>
        [SerializeField] private float m_Ladder_Hop_Up = 2.2f;   
        /// <summary>
        /// Offset from ladderY for placing the character when it gets on the ladder from the top,
        /// or when it leaves through the top.
        /// </summary>
        [SerializeField] private float m_Ladder_Drop_Down = 0.56f;   
        /// <summary>
        /// Offset from ladderY for placing the character when it climbs off the bottom of a ladder.
        /// </summary>
        [SerializeField] private float m_Ladder_Hop_Off = 1.4f;   
        /// <summary>
        /// Offset subtracted from ladderY once the startclimb clip has finished.
        /// </summary>
        [SerializeField] private float m_Get_On_Ladder = 1.56f;

        [SerializeField] private bool m_AirControl = true;

        /// <summary>
        /// Attack presses are refused while at least this many EnemyWeapon-tagged objects exist in
        /// the scene.
        /// </summary>
        [SerializeField] private int m_MaxWeaps = 50; //rm
        /// <summary>
        /// Each new weapon hit taken outside knockback costs 1 HP. At zero, the death countdown
        /// starts.
        /// </summary>
        [SerializeField] private int m_HP = 1; //rm
        /// <summary>
        /// Knockback launch velocity. The X part points away from the facing direction, and the Y
        /// part is always upward.
        /// </summary>
        [SerializeField] private float m_Knockback_X = 15f; //rm
        [SerializeField] private float m_Knockback_Y = 25f; //rm
        /// <summary>
        /// Length of the knockback timer in seconds. The hit zone's tag and the ability to be hit
        /// again wait for it to run out.
        /// </summary>
        [SerializeField] private float m_Flash_Time = 2f; //rm
        /// <summary>
        /// Seconds between alpha toggles while flashing.
        /// </summary>
        [SerializeField] private float m_FlashDelay = 0.15f; //rm

        /// <summary>
        /// Starting height of the band around startDropY that a drop must leave. Each grounded step
        /// still inside the band shrinks it by 0.2, down to a floor of 0.1; from 2.4 it reaches the
        /// floor after about a dozen such steps.
        /// </summary>
        private float startHeightDrop = 2.4f;
        private Transform m_GroundCheck;    // A position marking where to check if the player is grounded.

        private bool m_Grounded;            // Whether or not the player is grounded.
        private Transform m_CeilingCheck;   // A position marking where to check for ceilings


        private Animator m_Anim;            // Reference to the player's animator component.

        private Rigidbody2D m_Rigidbody2D;
        private BoxCollider2D m_Box;
        /// <summary>
        /// Flip toggles this together with the sign of localScale.x, so the two always change as a
        /// pair.
        /// </summary>
        private bool m_FacingRight = false;  // For determining which way the player is currently facing.

        /// <summary>
        /// Set when the extra jump is used, and cleared on landing.
        /// </summary>
        private bool m_inDoubleJump;
        /// <summary>
        /// Set by any jump in Move and cleared at the start of each FixedUpdate. A ground jump
        /// therefore blocks the double jump in the same Move call.
        /// </summary>
        private bool m_JustJumped;
        private bool m_CanJumpThrough;
        private bool m_JustDropped;
        private bool m_BlockDownJump;
        /// <summary>
        /// Y position at the start of the current drop. Together with heightDrop it defines the
        /// band the character must leave before the layer is restored.
        /// </summary>
        private float startDropY;
        private float heightDrop;
        /// <summary>
        /// While true, gravity is 0, the ground test is skipped, and Move takes the ladder branch.
        /// </summary>
        private bool onLadder;
        private bool touchLadderBottom;
        private bool touchLadderTop;
        /// <summary>
        /// Position of the last LadderTop or LadderBottom trigger touched. Every ladder placement
        /// is an offset from this point.
        /// </summary>
        private float ladderX;
        private float ladderY;
        /// <summary>
        /// Gravity scale saved when getting on a ladder from its top or bottom, and restored on a
        /// jump-off or a canceled transition. Going back onto the ladder during endClimb does not
        /// overwrite it.
        /// </summary>
        private float prevGrav;
        /// <summary>
        /// Banked mantle progress. Each step with the matching key held adds m_MantleSpeed, and the
        /// reverse direction can only play back while steps remain banked.
        /// </summary>
        private float ladderRewind;
        /// <summary>
        /// Makes sure the hop-up teleport happens once per top exit. It is re-armed while in
        /// startclimb or climb.
        /// </summary>
        private bool ladderHopUp;
        /// <summary>
        /// Snapshot of animator layer 0, taken in Move. FixedUpdate and the public check methods
        /// all read this copy.
        /// </summary>
        private AnimatorStateInfo m_A; //rm
        private Transform m_Hand; //rm
        private Transform m_HitZone; //rm

        private bool haveThrown; //rm
        private bool was_up; //rm
        private bool was_down; //rm
        private bool was_right; //rm
        private bool was_crouch; //rm
        /// <summary>
        /// True while a Weapon or WeaponThrown trigger overlaps. FixedUpdate turns it into a hit
        /// only when the enemy is not already knocked back.
        /// </summary>
        private bool m_overlapBad; //rm
        /// <summary>
        /// Counts down to 0 in every FixedUpdate. While it is above 0 and knockback is active, the
        /// sprite flashes.
        /// </summary>
        private float knockbackTime; //rm
        private float flashTimePassed; //rm
        private bool flashHidden; //rm
        private SpriteRenderer m_Sprite; //rm
        /// <summary>
        /// For thrown weapons, holds the root object of the projectile so that the hit can destroy
        /// it.
        /// </summary>
        private bool wasThrown; //rm
        private GameObject lastWeaponHitMe; //rm

        private void Awake()
        {
            // Setting up references.
            this.gameObject.layer = m_Layer;
            // Children named GroundCheck and EnemyHitZone are required. Find returns null
            // otherwise, and FixedUpdate dereferences both.
            m_GroundCheck = transform.Find("GroundCheck");
            m_CeilingCheck = transform.Find("CeilingCheck");
            m_Hand = transform.Find("Hand"); //rm
            m_HitZone = transform.Find("EnemyHitZone"); //rm
            m_Anim = GetComponent<Animator>();
            m_Rigidbody2D = GetComponent<Rigidbody2D>();
            m_Box = GetComponent<BoxCollider2D>();
            m_Sprite = GetComponent<SpriteRenderer>(); //rm
            this.transform.gameObject.layer = m_Layer;
            // This is a global Physics2D setting, so it affects every object on m_Layer, not just
            // this one.
            Physics2D.IgnoreLayerCollision(m_Layer, m_Layer);
            // Lets a scene start the enemy with its controls disabled.
            m_Ignore_Controls = m_Ignore_Controls_On_Start;
            flashHidden = false; //rm
        }

        /// <summary>
        /// Order matters within each step. Grounding is rebuilt before the Ground parameter is
        /// sent. Ladder transitions are resolved from the m_A snapshot of the previous Move.
        /// Knockback ends before a new hit can start it again. HP is checked last, so a hit that
        /// brings HP to zero starts death in the same step.
        /// </summary>
        private void FixedUpdate()
        {
            // Grounding is recomputed from scratch each step. Move, called between steps, sees the
            // latest result.
            m_Grounded = false;

            m_JustJumped = false;

            //after ladder liftoff, check if left platforming layer
            if (m_JustDropped && (this.gameObject.transform.position.y <= (startDropY - heightDrop) || this.gameObject.transform.position.y >= (startDropY + heightDrop + 0.1f) && !onLadder))
            {
                // Drop exit check: && binds tighter than ||, so !onLadder only guards the upward
                // case. With startDropY 5 and heightDrop 2.4, the layer is restored at y <= 2.6 or
                // y >= 7.5.
                this.transform.gameObject.layer = m_Layer;
                m_JustDropped = false;
            }

            bool isGrounded = false;
            bool onRocket = false;

            // Rising faster than 0.1 during knockback skips the ground test, so the launch is not
            // seen as an instant landing.
            if (m_Rigidbody2D.velocity.y > 0.1 && m_Knocked_Back)
            {
                onRocket = true;
            }

            if (!onLadder && !onRocket)
            {
                // Collects every collider on the ground mask within the radius. A collider only
                // counts when it belongs to another object and passes the filters below.
                Collider2D[] hitColliders = Physics2D.OverlapCircleAll(m_GroundCheck.position, k_GroundedRadius, m_WhatIsGround); 
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    if (hitColliders[i].gameObject != gameObject)
                    {
                        // Only solid colliders count, and not those tagged PushableBlock, Player,
                        // Enemy or EnemyWeapon.
                        if (!hitColliders[i].isTrigger && hitColliders[i].tag != "PushableBlock")
                        if (hitColliders[i].tag != "Player") //also don't count players
                        if (hitColliders[i].tag != "Enemy") //also don't count enemies
                        if (hitColliders[i].tag != "EnemyWeapon") //also don't count enemy weapons
                        if (!onLadder)
                        {
                            // During a drop, ground only counts once the character is outside the
                            // band. Otherwise the band shrinks, and with no break each qualifying
                            // collider shrinks it again in the same step, so landing near the
                            // start point eventually counts.
                            if (m_JustDropped)
                            {
                                if (this.gameObject.transform.position.y <= (startDropY - heightDrop) || this.gameObject.transform.position.y >= (startDropY + heightDrop + 0.1f))
                                {
                                isGrounded = true;
                                    //layer changed back to platform via script, not physics
                                    this.transform.gameObject.layer = m_Layer;
                                    //gone far enough orslipped back down a ledge
                                    m_JustDropped = false;
                                }
                                else if (heightDrop > 0.1f)
                                {
                                    //slowly restore platforming height for jumping through
                                    heightDrop = Mathf.Max(0.1f, heightDrop - (0.2f));
                                }
                            }
                            else
                            {
                                isGrounded = true;
                                // One qualifying collider is enough, so the scan stops there.
                                break;
                            }
                        }
                    }
                }
            }

            if (isGrounded)
            {
                m_Grounded = true;
                m_inDoubleJump = false;
                m_JustJumped = false;
                // Turns the box collider back on after a landing; drops and ladder entry turn it
                // off.
                m_Box.enabled = true;
            }

            m_Anim.SetBool("Ground", m_Grounded);

            // Set the vertical animation
            if (m_Rigidbody2D.velocity.y < (-1f * m_Max_Fall_Speed))
            {
                // Fall speed is capped here, so vSpeed never reports less than -m_Max_Fall_Speed.
                m_Rigidbody2D.velocity = new Vector2(m_Rigidbody2D.velocity.x, (-1f * m_Max_Fall_Speed));
            }
            m_Anim.SetFloat("vSpeed", m_Rigidbody2D.velocity.y);

            //if attacking, stop attack mid way
            if (m_A.IsTag("atk") && !onLadder)
            {
                if (m_Can_Throw && !haveThrown)
                {
                    // Marks the attack's throw as done the first time an atk-tagged state is seen.
                    haveThrown = true;
                }
                if (m_Anim.GetBool("AttackTransition"))
                {
                    // Once the animator has reached an attack state, the AttackTransition request
                    // set by Move has done its job and is cleared.
                    m_Anim.SetBool("AttackTransition", false);
                }
            }

            //if attack, but moved out of attack anim, cancel attack
            if ((m_A.IsTag("jmp") || m_A.IsName("Idle") || m_A.IsName("Crouch") || m_A.IsName("Run")) && m_Anim.GetBool("Attack") && !m_Anim.GetBool("AttackTransition"))
            {
                // The Attack bool is dropped if the animator has moved back to a jump, idle,
                // crouch or run state with no transition pending, so a stale attack can't block
                // movement.
                m_Anim.SetBool("Attack", false);
            }

            //if ready to get on ladder and time is up, hop player up, switch physics to platforming
            if (m_Anim.GetBool("ClimbTransition") && m_A.IsName("endClimb") && !ladderHopUp && m_Anim.GetBool("Up") && m_Anim_Finished)
            {
                // Top exit, part 2: once endClimb has finished with Up held, the character is
                // lifted to ladderY + m_Ladder_Hop_Up, once only.
                m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Up, m_Rigidbody2D.transform.position.z);
                ladderHopUp = true;
            }

            //if ladder transition animation got canceled, put off ladder
            if (m_Anim.GetBool("ClimbTransition") && !m_A.IsName("endClimb") && !m_A.IsName("climb"))
            {
                // ClimbTransition is set, but the animator is in neither endClimb nor climb, so
                // the transition is abandoned and the ladder parameters are reset.
                m_Anim.SetBool("CanClimb", false);
                m_Anim.SetBool("ClimbTransition", false);
                m_Anim.SetFloat("ClimbSpeed", 0f);
                m_Anim.SetFloat("MantleSpeed", 0f);
                ladderRewind = 0f;
                if (m_Anim.GetBool("Up") && !ladderHopUp)
                {
                    // The lift still happens if a top exit was under way and had not yet hopped
                    // up.
                    m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Up, m_Rigidbody2D.transform.position.z);
                    ladderHopUp = true;
                }
                // Restores the normal layer, the saved gravity and the box collider, undoing the
                // ladder entry.
                this.transform.gameObject.layer = m_Layer;
                m_Rigidbody2D.gravityScale = prevGrav;
                m_Box.enabled = true;
            }

            m_Anim.SetBool("AnimFinished", m_Anim_Finished);

            //code to tell when done with knockback and can start moving around in control
            //also flash enemy health
            if (knockbackTime > 0 && m_Knocked_Back )
            {
                // Toggles the sprite between visible and alpha 0 every m_FlashDelay seconds while
                // knockback is active.
                flashTimePassed += Time.deltaTime;
                if (flashTimePassed >= m_FlashDelay)
                {
                    if (flashHidden)
                    {
                        m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 255);
                        flashHidden = false;
                    }
                    else
                    {
                        m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 0);
                        flashHidden = true;
                    }
                    flashTimePassed = 0f;
                }
            }
            else
            {
                if (flashHidden)
                {
                    // Makes sure the sprite is left visible once flashing stops mid-cycle.
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 255);
                    flashHidden = false;
                }
            }

            if (m_Knocked_Back)
            {
                //end knockback state only after landing on ground
                if (m_Rigidbody2D.velocity.y <= 0.1 && m_Grounded && m_HP > 0)
                {
                    // Gives back control on landing, but m_Knocked_Back stays true until the timer
                    // runs out. The enemy can move again yet can't be hit again until then.
                    m_Ignore_Controls = false;
                    m_Anim.SetBool("Knockback", false);
                }
            }

            //end knockback state after enemy is done flashing / invuln time
            if (m_Knocked_Back && knockbackTime <= 0 && m_HP > 0)
            {

                // Knockback fully ends when the timer expires; dead enemies stay in this state.
                m_Knocked_Back = false;
                m_Ignore_Controls = false;
                m_Anim.SetBool("Knockback", false);
                if (!m_HurtPlayer_WhileFlash) { m_HitZone.gameObject.tag = "Enemy"; };

            }

            //keep enemy alive if invincibility is on
            if (m_Invincible)
            {
                // Invincibility wins over both knockback and death in every step.
                m_Knocked_Back = false;
                m_Anim.SetBool("Knockback", false);
                if (m_HP <= 0) { m_HP = 1; }
            }
            else if ( !m_Knocked_Back  && m_overlapBad  && m_HP > 0) 
            {

                //enemy gets knocked backwards
                if (m_FacingRight) { m_Rigidbody2D.velocity  = new Vector2(-1f * m_Knockback_X, m_Knockback_Y); } else { m_Rigidbody2D.velocity =  new Vector2(m_Knockback_X, m_Knockback_Y); }
                // Example: facing right with the defaults, velocity becomes (-15, 25) and HP goes
                // from 1 to 0, so the death branch below starts in this same step.
                m_HP -= 1;
                //knockback counter starts
                knockbackTime = m_Flash_Time;
                m_Grounded = false;
                m_Ignore_Controls = true;
                m_Knocked_Back = true;
                if (!m_HurtPlayer_WhileFlash) { m_HitZone.gameObject.tag = "Untagged"; };
                m_Anim.SetBool("Knockback", true);

                //reflected projectiles are destroyed
                if (wasThrown && lastWeaponHitMe != null) { Destroy(lastWeaponHitMe); m_overlapBad = false; wasThrown = false; lastWeaponHitMe = null; }

            }
    
            //update knockback counter
            knockbackTime = Mathf.Max(0, knockbackTime - (1 * Time.deltaTime)); //rm

            //destroy enemy if HP drops to zero
            if (m_HP <= 0 && !m_Invincible)
            {
                // HP is clamped at 0. Controls stay off, and m_DeathTime counts down by the step
                // time until Destroy.
                m_HP = 0;
                m_Ignore_Controls = true;
                m_Anim.SetBool("Dead", true);
                m_HitZone.gameObject.tag = "Untagged"; //rm
                m_DeathTime = Mathf.Max(0, m_DeathTime - (1 * Time.deltaTime));
                if (m_DeathTime <= 0)
                {
                    Destroy(this.gameObject);
                }
            }
        }

        /// <summary>
        /// Per-step input entry. The sign of move picks the direction, and its magnitude is scaled
        /// by m_MaxSpeed. The flags are the up, down, jump and attack presses. m_A is refreshed
        /// before any ladder decision, then either the ladder branch or the normal branch runs.
        /// </summary>
        public void Move(float move, bool jump, bool up, bool down, bool attack)
        {

            // Crouch state is recomputed on every call, never carried over.
            bool m_Crouch = false;
            
            //control the player per the control scheme
            if (m_Ignore_Controls)
            {
                // Ignored controls still run the rest of Move, so animations and ladder logic keep
                // updating with neutral input.
                move = 0f;
                jump = false;
                up = false;
                down = false;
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

            // Example: move 0.005 is under the 0.01 threshold, so LeftOrRight, Left and Right are
            // all cleared.
            if (Mathf.Abs(move) >= k_CeilingRadius)
            {
                m_Anim.SetBool("LeftOrRight", true);
            }
            else
            {
                m_Anim.SetBool("LeftOrRight", false);
                m_Anim.SetBool("Left", false);
                m_Anim.SetBool("Right", false);
            }


            //if at ladder end, get back on ladder   
            m_A = m_Anim.GetCurrentAnimatorStateInfo(0);

            // Top entry needs grounded, Down without Up or jump, not already on the ladder, no
            // pending transition and no jump state.
            if (touchLadderTop)
            {
                //top of ladder, pressing down, climb down
                if (down && !up && !jump && !onLadder && m_Grounded && !m_Anim.GetBool("ClimbTransition") && !m_A.IsTag("jmp"))
                {
                    // Saves gravity, then turns it off. Switches to the ladder layer, snaps to the
                    // ladder's X at ladderY + m_Ladder_Drop_Down, disables the box and stops all
                    // motion.
                    prevGrav = m_Rigidbody2D.gravityScale;
                    m_Rigidbody2D.gravityScale = 0f;
                    this.transform.gameObject.layer = ladder_Layer;
                    m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, m_Rigidbody2D.transform.position.z);
                    onLadder = true;
                    m_Anim.SetBool("CanClimb", true);
                    m_Anim.SetBool("IsClimb", true);
                    m_Anim.SetBool("Down", true);
                    m_Anim.SetBool("Up", false);
                    m_Box.enabled = false;
                    m_Rigidbody2D.velocity = new Vector2(0f, 0f);
                }
                else { m_Anim.SetBool("CanClimb", false); }
            }

            // When both ladder triggers are touched, a top entry in the block above sets onLadder,
            // so this test fails and its else clears CanClimb again.
            if (touchLadderBottom)
            {
                //bottom of ladder, pressing up, climb up
                if (up && !down && !jump && !onLadder && m_Grounded && !m_Anim.GetBool("ClimbTransition") && !m_A.IsTag("jmp"))
                {
                    // Unlike the top entry, this does not move the character to the ladder; the
                    // ladder branch centers X on later calls.
                    prevGrav = m_Rigidbody2D.gravityScale;
                    m_Rigidbody2D.gravityScale = 0f;
                    this.transform.gameObject.layer = ladder_Layer;
                    onLadder = true;
                    m_Anim.SetBool("CanClimb", true);
                    m_Anim.SetBool("IsClimb", true);
                    m_Anim.SetBool("Down", false);
                    m_Anim.SetBool("Up", true);
                    m_Box.enabled = false;
                    m_Rigidbody2D.velocity = new Vector2(0f, 0f);
                }
                else { m_Anim.SetBool("CanClimb", false); }
            }

            if (!onLadder)
            {
                //control player normally

                //stop player from moving like normal if on a ladder end animation that is playing
                if ((m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition"))) { move = 0; }

                //if playing entering animation for ladder transition
                if (m_A.IsName("endClimb"))
                {
                    //move mantle speed up or down depending on direction of choice
                    if (up)
                    {
                       // In endClimb, holding Up plays the mantle forward and banks one step of
                       // progress.
                       m_Anim.SetFloat("MantleSpeed", m_MantleSpeed);
                       ladderRewind += m_MantleSpeed;
                    }
                    else { m_Anim.SetFloat("MantleSpeed", 0f); }
                    if (down)
                    {
                        // Holding Down plays the mantle backward while at least one step is
                        // banked. Example: with speed 1, three Up steps bank 3, the next three
                        // Down steps rewind them, and the fourth Down puts the character back on
                        // the ladder.
                        if (ladderRewind >= m_MantleSpeed)
                        {
                            m_Anim.SetFloat("MantleSpeed", (-1f * m_MantleSpeed));
                            ladderRewind -= m_MantleSpeed;
                        }
                        else
                        {
                            // Going back onto the ladder turns gravity off again without saving
                            // it, so prevGrav keeps the value from the first entry.
                            m_Rigidbody2D.gravityScale = 0f;
                            this.transform.gameObject.layer = ladder_Layer;
                            onLadder = true;
                            m_Anim.SetBool("ClimbTransition", false);
                            m_Anim.SetBool("CanClimb", true);
                            m_Anim.SetBool("IsClimb", true);
                            m_Anim.SetBool("Down", false);
                            m_Anim.SetBool("Up", true);
                        }
                    }
                }

                //if not in a ladder entering state of transition and not climbing, animate actual animation as if not in ladder states and controls are applied
                //else is member of climb state; enter climbing state set like normal animator side state on complete
                if (!m_Anim.GetBool("ClimbTransition") && !onLadder)
                {

                    // Up and Down are only passed straight through when no ladder transition owns
                    // them.
                    m_Anim.SetBool("Up", up);
                m_Anim.SetBool("Down", down);

                    //crawling / ducking
                    if (down && m_Grounded)
                    {
                        // Crouching needs vertical speed within ±0.1 as well as ground, so it
                        // can't start while the character is still rising or falling.
                        if (m_Rigidbody2D.velocity.y >= -0.1)
                        {
                            if (m_Rigidbody2D.velocity.y <= 0.1)
                            {
                                m_Crouch = true;
                                // With a crouch speed of 0 and no attack playing, a crouch only
                                // turns the character toward the input, then halts it.
                                if (m_CrouchSpeed == 0 && !m_A.IsTag("atk")) 
                        {
                            if (move > 0 && !m_FacingRight)
                            {
                                Flip();
                            }
                            else if (move < 0 && m_FacingRight)
                            {
                                Flip();
                            }

                            //force stop moving immediately until can go back
                            move = 0;
                            // move is already 0 here, so this sets horizontal velocity to 0 and
                            // keeps vertical velocity.
                            m_Rigidbody2D.velocity = new Vector3(move * m_MaxSpeed, m_Rigidbody2D.velocity.y);
                        }
                            }
                        }
                    }
                    // Sent whether or not a crouch started, so leaving the crouch conditions ends
                    // the crouch animation.
                    m_Anim.SetBool("Crouch", m_Crouch);
                
                    // Only control the player if grounded or airControl is turned on
                    if (m_Grounded || m_AirControl && !m_Ignore_Controls)
                    {
                        // Move the character
                        move = (m_Crouch && m_Grounded ? move * m_CrouchSpeed : move);

                        //if not supposed to move, can't move, even in air
                        if (!m_Attack_While_Move && m_Grounded && m_Anim.GetBool("Attack"))
                        {
                            // Example: move 1, m_CrouchSpeed 0.4, crouched and grounded gives 0.4,
                            // which becomes 5.2 horizontal speed at the default max. Any grounded
                            // attack without m_Attack_While_Move turns that into 0.
                            move = 0;
                        }

                        // The block's test reads as grounded, or air control with controls
                        // enabled, because && binds before ||.
                        m_Anim.SetFloat("Speed", Mathf.Abs(move));
                        m_Rigidbody2D.velocity = new Vector2(move*m_MaxSpeed, m_Rigidbody2D.velocity.y);
                    }

                    // If the input is moving the player right and the player is facing left...
                    if (move > 0 && !m_FacingRight && !m_A.IsTag("atk"))
                    {
                        // ... flip the player.
                        Flip();
                    }
                    // Otherwise if the input is moving the player left and the player is facing right...
                    else if (move < 0 && m_FacingRight && !m_A.IsTag("atk"))
                    {
                        // ... flip the player.
                        Flip();
                    }

                    //jumping
                    if (jump)
                    {
                        // downOK is false only when Down is held inside a jump-through zone with
                        // no BlockDownJump. In that case the press drops through the platform
                        // instead of jumping.
                        bool downOK = false;
                        bool canJump = true;
                        if (!down || !m_CanJumpThrough || m_BlockDownJump)
                        {
                            downOK = true;
                        }
                        // No jump is allowed from any climb-related animation, even when off the
                        // ladder.
                        if (m_A.IsName("endClimb") || m_A.IsName("climb") || m_A.IsName("startclimb"))
                        {
                            canJump = false;
                        }
                        // If the player should jump...
                        if (m_Grounded && m_Anim.GetBool("Ground") && downOK && canJump)
                        {
                            // The Ground parameter must agree with m_Grounded, so a jump only
                            // starts from ground that the last FixedUpdate confirmed.
                            m_Grounded = false;
                            m_JustJumped = true; //check to see if it overlaps with ground in next frame
                            m_Anim.SetBool("Ground", false);
                            m_Rigidbody2D.AddForce(new Vector2(0f, m_JumpForce));
                        }


                        if (m_Grounded && m_Anim.GetBool("Ground") && down && m_CanJumpThrough && !touchLadderTop && !touchLadderBottom && canJump)
                        {
                            // Drop: the start height is recorded and the band reset to 2.4. The
                            // enemy switches to moveto_Layer, gets a push of -0.2 times the jump
                            // force (-250 at the default) and loses its box collider. Standing on
                            // a ladder end blocks the drop.
                            m_Grounded = false;
                            m_JustJumped = true;
                            m_Anim.SetBool("Ground", false);
                            startDropY = this.gameObject.transform.position.y;
                            heightDrop = startHeightDrop;
                            m_JustDropped = true;
                            this.transform.gameObject.layer = moveto_Layer;
                            m_Rigidbody2D.AddForce(new Vector2(0f, -0.2f * m_JumpForce));
                            m_Box.enabled = false;
                        }

                        // Both ground actions above set m_JustJumped, so the extra jump can't fire
                        // in the same call as one of them. Vertical velocity is zeroed first, so
                        // the jump height doesn't depend on fall speed.
                        if (m_inDoubleJump == false && m_DoubleJump && !m_JustJumped && canJump)
                        {
                            m_inDoubleJump = true;
                            m_Rigidbody2D.velocity = new Vector2(m_Rigidbody2D.velocity.x, 0f);
                            m_Rigidbody2D.AddForce(new Vector2(0f, m_JumpForce));
                            m_Anim.SetFloat("Speed", Mathf.Abs(move));
                            m_Rigidbody2D.velocity = new Vector2(move * m_MaxSpeed, m_Rigidbody2D.velocity.y);
                        }

                    }
                            //attacking
                    if (attack)
                    {
                        //check if max weapons on screen already
                        GameObject[] weapons;
                        // Scans the whole scene for the tag on each attack press.
                        weapons = GameObject.FindGameObjectsWithTag("EnemyWeapon");
                        if (weapons.Length < m_MaxWeaps)
                        {
                            //start attack if not already in it or can interrupt it
                            if (!m_Anim.GetBool("Attack") || m_Can_Interrupt_Attack)
                            {
                                // Requests the attack and records the input and facing at that
                                // moment. FixedUpdate clears the request once the animator reaches
                                // an atk state.
                                m_Anim.SetBool("AttackTransition", true);
                                m_Anim.SetBool("Attack", true);
                                was_up = up;
                                was_down = down;
                                was_right = m_FacingRight;
                                was_crouch = m_Crouch;
                                haveThrown = false;
                            }
                        }
                        else { attack = false; }
                    }

                }
            }
            else
            {
                //control player on ladder

                //face right on ladder, passed state machine input to method
                if (!m_FacingRight)
                {
                    // Always faces right while climbing.
                    Flip();
                }

                //keep player centered on ladder
                m_Rigidbody2D.transform.position = new Vector3(ladderX, m_Rigidbody2D.transform.position.y, m_Rigidbody2D.transform.position.z);

                float climbSpeed = 0f;

                //going up
                if (up)
                {
                    // If both keys are held, Down is checked second, so the climb goes down.
                    climbSpeed =  m_ClimbSpeed;
                }

                //going down
                if (down)
                {
                    climbSpeed = -1 * m_ClimbSpeed;
                }

                if (m_A.IsName("climb"))
                {
                    // Velocity is only driven in the climb state, so the startclimb and exit clips
                    // don't slide the character.
                    m_Rigidbody2D.velocity = new Vector2(0f, climbSpeed);
                }

                m_Anim.SetFloat("ClimbSpeed", climbSpeed);

                //when at top of ladder / bottom of ladder, exit ladder, go back to normal physics world
                if ( (touchLadderTop && up) && (!jump && onLadder) )
                {
                    // Top exit, part 1: places the character at ladderY + m_Ladder_Drop_Down and
                    // starts ClimbTransition. FixedUpdate does the hop-up once endClimb has
                    // finished.
                    m_Grounded = false;
                    onLadder = false;
                    m_Rigidbody2D.velocity = new Vector2(0f, 0f);
                    m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, m_Rigidbody2D.transform.position.z);
                    m_Anim.SetBool("IsClimb", false);
                    m_Anim.SetBool("Up", true);
                    m_Anim.SetBool("ClimbTransition", true);
                }

                if ((touchLadderBottom && down) && (!jump && onLadder))
                {
                    // Bottom exit: places the character at ladderY + m_Ladder_Hop_Off and starts
                    // ClimbTransition with Down set.
                    m_Grounded = false;
                    onLadder = false;
                    m_Rigidbody2D.velocity = new Vector2(0f, 0f);
                    m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Off, m_Rigidbody2D.transform.position.z);
                    m_Anim.SetBool("IsClimb", false);
                    m_Anim.SetBool("Down", true);
                    m_Anim.SetBool("ClimbTransition", true);
                }

                //state to jump off of ladder and back onto ground
                if (jump && !m_JustJumped && !down)
                {
                    // Jumping off restores the normal layer and the saved gravity, applies the
                    // full jump force and the horizontal speed. Down blocks it.
                    m_Grounded = false;
                    m_JustJumped = true;
                    m_Anim.SetBool("Ground", false);
                    onLadder = false;
                    this.transform.gameObject.layer = m_Layer;
                    m_Rigidbody2D.gravityScale = prevGrav;
                    m_Anim.SetBool("IsClimb", false);
                    m_Rigidbody2D.AddForce(new Vector2(0f, m_JumpForce));
                    m_Anim.SetFloat("Speed", Mathf.Abs(move));
                    m_Rigidbody2D.velocity = new Vector2(move * m_MaxSpeed, m_Rigidbody2D.velocity.y);
                }

                if (onLadder)
                {
                    m_Anim.SetBool("IsClimb", true);
                    if (m_A.IsName("startclimb") || m_A.IsName("climb"))
                    {
                        // In the startclimb and climb states the directional, attack and crouch
                        // bools are cleared, so the climb animation owns the character.
                        ladderHopUp = false;
                        m_Anim.SetBool("Up", false);
                        m_Anim.SetBool("Down", false);
                        m_Anim.SetBool("Attack", false);
                        m_Anim.SetBool("Crouch", false);
                        //player adjusts themself up or down to the ladder if playing startclimb animation if onLadder
                        //if anim_Finished and adjust amount is > amount for completion, adjust to completion
                        if (m_A.IsName("startclimb"))
                        {
                            // In startclimb the keys are reversed: Down advances the mantle and Up
                            // rewinds it. Rewinding needs more than one banked step, where
                            // endClimb only needs one.
                            if (down)
                            {
                                m_Anim.SetFloat("MantleSpeed", m_MantleSpeed);
                                ladderRewind += m_MantleSpeed;
                            }
                            else { m_Anim.SetFloat("MantleSpeed", 0f); }
                            if (up && ladderRewind > m_MantleSpeed)
                            {
                                m_Anim.SetFloat("MantleSpeed", (-1f * m_MantleSpeed));
                                ladderRewind -= m_MantleSpeed;
                            }
                            if (m_Anim_Finished)
                            {
                                // Once the clip has finished, the character snaps to ladderY -
                                // m_Get_On_Ladder.
                                m_Rigidbody2D.transform.position = new Vector3(ladderX, ladderY - m_Get_On_Ladder, m_Rigidbody2D.transform.position.z);
                            }
                        }
                        else
                        {
                            // Progress is cleared once the character is in the climb state.
                            ladderRewind = 0f;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Negating localScale.x also mirrors the children, such as GroundCheck, Hand and
        /// EnemyHitZone, around the object's pivot.
        /// </summary>
        private void Flip()
        {
            m_FacingRight = !m_FacingRight;
            Vector3 theScale = transform.localScale;
            theScale.x *= -1;
            transform.localScale = theScale;
        }

        /// <summary>
        /// Clears the zone flags when leaving a zone. ladderX and ladderY keep the last ladder's
        /// position.
        /// </summary>
        void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.tag == "JumpThrough") { m_CanJumpThrough = false; }
            if (collision.tag == "BlockDownJump") { m_BlockDownJump = false; }
            if (collision.tag == "LadderTop") { touchLadderTop = false; }
            if (collision.tag == "LadderBottom") { touchLadderBottom = false; }
            if (collision.tag == "Weapon" || collision.tag == "WeaponThrown") { m_overlapBad = false; }
        }

        /// <summary>
        /// Ladder triggers store their own position as the ladder anchor. A thrown weapon records
        /// its topmost parent, so the hit destroys the whole projectile.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.tag == "JumpThrough") { m_CanJumpThrough = true; }
            if (collision.tag == "BlockDownJump") { m_BlockDownJump = true; }
            if (collision.tag == "LadderTop") { touchLadderTop = true; ladderX = collision.transform.position.x; ladderY = collision.transform.position.y; }
            if (collision.tag == "LadderBottom") { touchLadderBottom = true; ladderX = collision.transform.position.x; ladderY = collision.transform.position.y; }
            if (collision.tag == "Weapon" || collision.tag == "WeaponThrown") { m_overlapBad = true;
                if (collision.tag == "WeaponThrown") { wasThrown = true; lastWeaponHitMe = collision.gameObject.transform.root.gameObject; } else { wasThrown = false; lastWeaponHitMe = null; }
            }
        }
        /// <summary>
        /// Repeats the enter logic on every step while overlapping, so the flags stay set even if
        /// another handler cleared them.
        /// </summary>
        void OnTriggerStay2D(Collider2D collision)
        {
            if (collision.tag == "JumpThrough") { m_CanJumpThrough = true; }
            if (collision.tag == "BlockDownJump") { m_BlockDownJump = true; }
            if (collision.tag == "LadderTop") { touchLadderTop = true; ladderX = collision.transform.position.x; ladderY = collision.transform.position.y; }
            if (collision.tag == "LadderBottom") { touchLadderBottom = true; ladderX = collision.transform.position.x; ladderY = collision.transform.position.y; }
            if (collision.tag == "Weapon" || collision.tag == "WeaponThrown")
            {
                m_overlapBad = true;
                if (collision.tag == "WeaponThrown") { wasThrown = true; lastWeaponHitMe = collision.gameObject.transform.root.gameObject; } else { wasThrown = false; lastWeaponHitMe = null; }
            }
        }

        //manipulate refs from other scripts

        public bool isGrounded()
        {
            return m_Grounded;
        }

        public bool checkAnimTag(string tag)
        {
            // Reads the m_A snapshot from the latest Move call, not the animator's live state.
            return m_A.IsTag(tag);
        }

        public bool checkAnimName(string name)
        {
            return m_A.IsName(name);
        }

        public bool onJumpThrough()
        {
            // True while inside a JumpThrough zone.
            return m_CanJumpThrough;
        }
    }
}
