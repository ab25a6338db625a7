/*
 * Runs a pooled 2D platformer NPC that moves its own transform by raycasts instead of through
 * physics. Input turns a movement vector and jump and attack flags into a smoothed velocity with
 * gravity, multi-jumps, wall slides and wall jumps, then calls Move. Move resolves slopes,
 * jump-through platforms, bridges and moving platforms through HorizontalCollisions and
 * VerticalCollisions, calls characterMove for facing, crouching, attacks and ladders, and
 * translates by the result. Update decides whether the NPC sleeps and runs characterUpdate for
 * animator timing, hits, knockback flashing and death. Trigger callbacks set the flags these
 * methods read, and the collisions struct carries contact state between calls.
 */
using EZObjectPools;
using UnityEngine;

/// <summary>
/// Inherits skinWidth, raycastOrigins, the ray counts and spacings, collisionMask and
/// UpdateRaycastOrigins from RaycastController; Awake and Start override that class and call
/// through to it.
/// </summary>
public class PlatformerNPC : RaycastController
{
    private const float k_GroundedRadius = .5f; // Radius of the overlap circle to determine if grounded
    /// <summary>
    /// characterMove also uses this value as the dead zone for logicInput.x: below 0.01 in
    /// magnitude, the Left, Right and LeftOrRight animator bools are all cleared.
    /// </summary>
    private const float k_CeilingRadius = .01f; // Radius of the overlap circle to determine if the player can stand up
    /// <summary>
    /// Start derives gravity and maxJumpVelocity from this and timeToJumpApex; with 4 and 0.4,
    /// gravity = -(2*4)/0.16 = -50 and maxJumpVelocity = 50*0.4 = 20 units per second.
    /// </summary>
    public float maxJumpHeight = 4;
    public float minJumpHeight = 1;
    public float timeToJumpApex = .4f;
    /// <summary>
    /// SmoothDamp times in seconds to reach the target horizontal speed; Input uses the grounded
    /// time while collisions.below is set and the airborne time otherwise.
    /// </summary>
    public float accelerationTimeAirborne = .2f;
    public float accelerationTimeGrounded = .1f;
    [SerializeField] private float moveSpeed = 8;
    /// <summary>
    /// Cap on fall speed while sliding on a wall; with 3, a fall at -10 units per second is cut to
    /// -3 once the NPC touches a wall in the air.
    /// </summary>
    public float wallSlideSpeedMax = 3;
    /// <summary>
    /// Seconds the NPC must hold away from a wall during a slide before it lets go;
    /// timeToWallUnstick is refilled to this value.
    /// </summary>
    public float wallStickTime = .25f;
    /// <summary>
    /// Wall jump launch vectors with x mirrored away from the wall: Climb is used when input points
    /// into the wall, Off with no horizontal input, and Leap when input points away.
    /// </summary>
    public Vector2 wallJumpClimb;
    public Vector2 wallJumpOff;
    public Vector2 wallLeap;
    /// <summary>
    /// Degrees between the hit normal and Vector2.up; steeper surfaces stop the NPC like walls, and
    /// steeper downward slopes are not followed.
    /// </summary>
    public float maxClimbAngle = 80;
    public float maxDescendAngle = 80;
    /// <summary>
    /// Countdown in seconds while holding away from a wall during a slide; above zero, horizontal
    /// velocity is pinned to zero.
    /// </summary>
    private float timeToWallUnstick;
    /// <summary>
    /// Negative acceleration in units per second squared, set in Start or by setGravity and added
    /// to velocity.y once per Input call.
    /// </summary>
    private float gravity;
    private float maxJumpVelocity;
    /// <summary>
    /// Velocity in units per second that persists across Input calls; Move receives it already
    /// multiplied by the frame delta.
    /// </summary>
    private Vector3 velocity;
    /// <summary>
    /// SmoothDamp's running state for velocity.x; Input passes a copy of it for the target-speed
    /// preview so the real damping is not disturbed.
    /// </summary>
    private float velocityXSmoothing;
    /// <summary>
    /// A value of zero blocks every jump in Input; VerticalCollisions and ClimbSlope raise it to 1
    /// when the NPC drops through a platform.
    /// </summary>
    [SerializeField] private int m_NumJumps = 2; // How many times the player can jump
    /// <summary>
    /// Layer applied in characterStart and whenever the NPC leaves a ladder; ladder_Layer replaces
    /// it while climbing.
    /// </summary>
    [SerializeField] private int m_Layer = 18;
    [SerializeField] private bool m_AirControl = true; // Whether or not a player can steer while jumping
    /// <summary>
    /// Ladder climb speed in units per second, applied only while the animator is in the climb
    /// state.
    /// </summary>
    [SerializeField] private float m_ClimbSpeed = 10f;
    /// <summary>
    /// Animator speed for the start and end of a climb, and the step by which ladderRewind grows or
    /// shrinks each frame.
    /// </summary>
    [SerializeField] private float m_MantleSpeed = 1f;
    [SerializeField] private int ladder_Layer = 11;
    /// <summary>
    /// Offsets added to ladderY, the position of the last ladder trigger entered: hop up sets the
    /// height after climbing out at the top, drop down the start point for climbing down from the
    /// top, hop off the exit point at the bottom, and get on the snap below ladderY at the start of
    /// a climb.
    /// </summary>
    [SerializeField] private float m_Ladder_Hop_Up = 2.5f;
    [SerializeField] private float m_Ladder_Drop_Down = .558f;
    [SerializeField] private float m_Ladder_Hop_Off = 1.4f;
    [SerializeField] private float m_Get_On_Ladder = 1.558f;
    /// <summary>
    /// Compared against EZObjectPool.GetNumByPoolTag("projectile") before a new attack is allowed
    /// to start.
    /// </summary>
    [SerializeField] private int m_MaxWeaps = 50; // The max number of weapons that the player can be throwing.
    /// <summary>
    /// Awake copies this into m_StartHP and OnEnable restores it, so damage taken in one life does
    /// not carry into the next.
    /// </summary>
    [SerializeField] private int m_HP = 1;
    [SerializeField] private bool m_Attack_While_Move = false;
    [SerializeField] private bool m_Can_Throw = false;
    [SerializeField] private bool m_Can_Interrupt_Attack = false;
    /// <summary>
    /// Gates the hop out of the top of a ladder and the snap at the start of a climb; copied to the
    /// AnimFinished animator bool each update.
    /// </summary>
    [SerializeField] private bool m_Anim_Finished = false;
    [SerializeField] private bool m_Invincible = false;
    /// <summary>
    /// Extra knockback speed; X is added to moveSpeed for the sideways push and Y to
    /// maxJumpVelocity for the upward launch.
    /// </summary>
    [SerializeField] private float m_Knockback_Extra_X = 0f;
    [SerializeField] private float m_Knockback_Extra_Y = 0f;
    /// <summary>
    /// While set, Move zeroes horizontal input and the jump, up, down and attack flags; hits and
    /// death set it, and landing after a knockback or the end of the knockback timer clears it.
    /// </summary>
    [SerializeField] private bool m_Ignore_Controls = false;
    [SerializeField] private bool m_Ignore_Controls_On_Start = false;
    /// <summary>
    /// Seconds between HP reaching zero and deactivation, counted down in characterUpdate and
    /// restored from m_StartDeathTime on enable; with 0 the NPC deactivates on the frame it dies.
    /// </summary>
    [SerializeField] private float m_DeathTime = 0f;
    private int m_JumpsTaken;    // How many times the player has jumped

    private bool m_FacingRight = true;  // For determining which way the player is currently facing.
    [SerializeField] private bool m_CanWallJump;
    [SerializeField] private bool m_CanWallSlide;
    /// <summary>
    /// Knockback duration in seconds; during it the sprite alpha toggles every m_FlashDelay
    /// seconds, so 2 and 0.15 give about 13 toggles.
    /// </summary>
    [SerializeField] private float m_Flash_Time = 2f;
    [SerializeField] private float m_FlashDelay = 0.15f;
    /// <summary>
    /// When false, the hit zone is untagged during knockback and retagged "Weapon" when it ends;
    /// when true the tag is left alone.
    /// </summary>
    [SerializeField] private bool m_HurtPlayer_WhileFlash = false;
    /// <summary>
    /// Used twice: Input clamps velocity.y in units per second and Move clamps the per-frame
    /// accVelocity.y, both to -20 by default.
    /// </summary>
    [SerializeField] private float m_Max_Fall_Speed = 20f;
    /// <summary>
    /// When false, a hit that leaves HP at zero gets no knockback launch and Move zeroes that
    /// frame's movement.
    /// </summary>
    [SerializeField] private bool m_Knockback_When_Die = false;
    [SerializeField] private bool m_Knockback_Launch = false;

    /// <summary>
    /// Set by a registered hit and cleared when knockbackTime runs out; Move steers the NPC
    /// opposite its facing while it holds.
    /// </summary>
    private bool m_Knocked_Back = false;
    private bool m_KnockBack_Launched = false;
    /// <summary>
    /// Vertical knockback speed, set once per hit to maxJumpVelocity plus m_Knockback_Extra_Y and
    /// reduced by gravity each frame until a ceiling or ground contact in Input zeroes it.
    /// </summary>
    private float knockedUp = 0;

    /// <summary>
    /// Set while the animator is in shootDuck, or by attacking from Crouch; Input cancels jumps
    /// while it holds.
    /// </summary>
    private bool shootducked;

    private Transform m_Character;
    private Transform m_GroundCheck;
    private bool m_Grounded;            // Whether or not the player is grounded.
    private Transform m_CeilingCheck;
    private Animator m_Anim;            // Reference to the player's animator component.
    private Rigidbody2D m_Rigidbody2D;
    private Animator m_CapeAnim;
    private SpriteRenderer m_CapeSprite;

    /// <summary>
    /// True while climbing; Move skips all collision handling and lets characterMove drive
    /// accVelocity instead.
    /// </summary>
    private bool onLadder;
    /// <summary>
    /// Set each frame on a ladder and cleared on the ground or on a jump; mirrored to the
    /// wasOnLadder animator bool.
    /// </summary>
    private bool wasOnLadder = false;
	/// <summary>
	/// Set by the ladder top and bottom triggers; together with ladderX and ladderY, taken from the
	/// last of those triggers entered, they decide where climbs start and end.
	/// </summary>
	private bool touchLadderBottom;
	private	bool touchLadderTop;
	private	float ladderX;
	private	float ladderY;
    private float prevGrav;
	/// <summary>
	/// Mantle progress in m_MantleSpeed steps; holding the climb direction adds a step per frame
	/// and holding the opposite one removes it, so the animation can be played backwards to where
	/// it began.
	/// </summary>
	private float ladderRewind;
	/// <summary>
	/// Makes sure the hop to ladderY + m_Ladder_Hop_Up happens once per climb-out; reset while in
	/// the startclimb or climb states.
	/// </summary>
	private bool ladderHopUp;

    /// <summary>
    /// Set at the end of characterStart; OnEnable checks it because the first enable happens before
    /// Start has looked up the animator and sprite.
    /// </summary>
    private bool animLoaded;
	/// <summary>
	/// Cached layer-0 state of the body animator, refreshed in Move, characterUpdate, characterMove
	/// and capeUpdate; checkAnimTag and checkAnimName read this cached copy.
	/// </summary>
	private AnimatorStateInfo m_A;
	private AnimatorStateInfo m_CA;
	private Transform m_Hand;
	private Transform m_HitZone;			// Used for hit registration.
    private bool haveThrown = false;
    /// <summary>
    /// Pending-hit flag set by an enemy projectile trigger and consumed by characterUpdate, which
    /// applies damage only when not already knocked back.
    /// </summary>
    private bool m_overlapBad = false;
    /// <summary>
    /// Seconds of knockback left; reduced every update and floored at zero.
    /// </summary>
    private float knockbackTime = 0f;
    private float flashTimePassed = 0f;
    /// <summary>
    /// True while the sprite alpha is 0, either from flashing or after OnEnable; the flash logic
    /// uses it to toggle and to restore full alpha.
    /// </summary>
    private bool flashHidden = false;
    private GameObject gameMaster = null;
    private GameMaster masterScript = null;
    private SpriteRenderer m_Sprite;
    /// <summary>
    /// Hit bookkeeping: after a hit, the stored weapon or projectile object is deactivated and
    /// projDamage returns to 1.
    /// </summary>
    private bool wasThrown = false;
    private GameObject lastWeaponHitMe = null;
    private GameObject lastProjectileHitMe = null;
    private int projDamage = 1;
    /// <summary>
    /// Inspector values captured in Awake so each enable can restore HP and death time.
    /// </summary>
    private int m_StartHP = 0;
    private float m_StartDeathTime = 0f;

    /// <summary>
    /// Contact state shared by the collision methods, Input and characterMove; Move resets it each
    /// frame before casting rays.
    /// </summary>
    public CollisionInfo collisions;
    [HideInInspector]
	public Vector2 logicInput;
	/// <summary>
	/// Displacement for the current frame, rebuilt from zero in each Move call and applied by
	/// transform.Translate; the animators and getYVel read its y as vertical speed.
	/// </summary>
	private Vector3 accVelocity;
    /// <summary>
    /// Horizontal displacement saved at the start of a jump when air control is off and added to
    /// every airborne frame, shrinking by skinWidth times the frame delta each frame until it
    /// reaches zero.
    /// </summary>
    private float jumpVelX = 0;

    [SerializeField]
    private LayerMask bridgeMask;
    /// <summary>
    /// Rigidbody2D of the bridge piece under the first downward ray, refreshed by
    /// VerticalCollisions; FixedUpdate pushes it down while set.
    /// </summary>
    private Rigidbody2D bridgePiece;
    /// <summary>
    /// Set inside a SlopeMeetsGround trigger; with m_SlopeDir it lets the lowest horizontal ray
    /// pass through a jump-through slope.
    /// </summary>
    private bool m_GroundTouchSlope;
	/// <summary>
	/// Flags from UnsafeGround and NPCJump triggers, only reported through onUnsafeGround and
	/// onNPCJumpBlock.
	/// </summary>
	private bool m_UnsafeGround;
	private bool m_NPCJump;
	/// <summary>
	/// Instance ID of the jump-through platform the NPC is standing on, or -1; slope rays only
	/// count jump-through hits on that platform.
	/// </summary>
	private int lastJumpThroughID = -1;

	[SerializeField]
	private float bridgePushForce = 30f;

    [SerializeField]
    private bool m_Atk_Spawn_Weapon = false;

    /// <summary>
    /// 1 when the last SlopeMeetsGround trigger had zero z rotation, -1 otherwise; moving in the
    /// other direction lets the lowest ray pass through the jump-through.
    /// </summary>
    private int m_SlopeDir = 1;
    [SerializeField]
    private float stairClimbY = 0.2f;
    [SerializeField]
    private string m_Weapon = string.Empty;
    private int m_PlayerDmg = 1;
    /// <summary>
    /// Instance ID of the moving platform the NPC last jumped from, or -1; OnTriggerEnter2D ignores
    /// that platform, and VerticalCollisions passes through jump-throughs while it is set.
    /// </summary>
    private int lastPlat = -1;

    /// <summary>
    /// lastInput is the input Input last handed to Move, used for platform riding; playerInput and
    /// playerJump are only updated by real input, not by platform-driven Move calls.
    /// </summary>
    private Vector2 lastInput = Vector2.zero;
    private Vector2 playerInput = Vector2.zero;
    private bool playerJump = false;
    private bool m_SpawnedSouls = false;
    /// <summary>
    /// Set by kill-zone triggers; characterUpdate drops HP to zero each frame while it holds.
    /// </summary>
    private bool m_inKillZone = false;
    private bool m_instantKillZone = false;
    /// <summary>
    /// When true, the NPC sleeps while its sprite is off screen and it is at least m_SleepDistance
    /// away from the player on either axis.
    /// </summary>
    [SerializeField] private bool m_SleepAwayFromMaddi = true;
    [SerializeField] private Vector2 m_SleepDistance = new Vector2(100f,100f);
    /// <summary>
    /// While true, Move, Input, characterUpdate and characterMove do nothing, so a sleeping NPC
    /// freezes in place.
    /// </summary>
    private bool isSleep = true;
    /// <summary>
    /// Seconds of air time before the Ground animator bool turns false, so short drops such as
    /// stepping down a stair do not start the fall animation; fallTransTime counts it down.
    /// </summary>
    [SerializeField] private float m_FallTransitionTime = 0.2f;
    private float fallTransTime = 0;
    private bool m_wasFall = false;
    private bool m_wasJump = false;
    [SerializeField] private bool m_CanClimbLadder;

    private bool m_Shattered = false;
    /// <summary>
    /// Pushed to both animators as the MaddiAnimFrame integer, truncated toward zero.
    /// </summary>
    [SerializeField] private float m_FrameNum = 0;

    /// <summary>
    /// When true, characterStart looks up the Cape child's sprite, animator and CapeDiem script,
    /// and characterUpdate runs capeUpdate every frame.
    /// </summary>
    [SerializeField] private bool hasCape = false;
	private Transform m_Cape;
	private CapeDiem m_CapeScript;

    /// <summary>
    /// Makes OnNPCDie fire once per death; cleared whenever the NPC is alive and not knocked back.
    /// </summary>
    private bool playedDieSound = false;

    /// <summary>
    /// Moving-platform trigger transform and its parent's PlatformController, cached while standing
    /// on it and cleared on trigger exit.
    /// </summary>
    private Transform movPlat;
    private PlatformController platCtrl;
    /// <summary>
    /// Player transform fetched from the GameMaster once one is found; used for the sleep distance.
    /// </summary>
    private Transform maddiTrans;

    /// <summary>
    /// Captures inspector HP and death time before anything changes them, so OnEnable has clean
    /// values to restore.
    /// </summary>
    public override void Awake()
    {
        m_StartHP = m_HP;
        m_StartDeathTime = m_DeathTime;
        playedDieSound = false;
        base.Awake();
    }

    private void OnEnable()
    {
        // If we change any values in Update() or others,
        // we need to reset them here since this is run
        // when the object is popped out of pooling.
        m_PlayerDmg = 1;
        m_SpawnedSouls = false;
        m_inKillZone = false;
        accVelocity = new Vector3(0, 0, 0);
        velocity = new Vector3(0, 0, 0);
        lastJumpThroughID = -1;
        jumpVelX = 0;
        m_overlapBad = false;
        m_Knocked_Back = false;
        m_HP = m_StartHP;
        m_SpawnedSouls = false;
        m_DeathTime = m_StartDeathTime;
		m_Shattered = false;
        wasThrown = false;
        lastWeaponHitMe = null;
        projDamage = 1;
        lastProjectileHitMe = null;
        haveThrown = false;
        collisions.Reset();
        m_Ignore_Controls = m_Ignore_Controls_On_Start;

        // On the first enable animLoaded is still false because Start has not run yet, so the
        // animator, sprite and hit zone are only touched on later enables.
        if(animLoaded)
        {
            if (m_Anim.isInitialized)
            {
                // The NPC comes back untagged and with alpha 0; characterUpdate clears Reset when
                // the animator reaches Idle and marks flashHidden, which lets the flash logic
                // restore full alpha.
                m_HitZone.gameObject.tag = "Untagged";
                m_Anim.SetBool("Reset", true);
                m_Anim.SetBool("GoToDeath", false);
                m_Anim.SetBool("BackToIdle", false);
                m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 0f);
            }
        }
    }


    public override void Start()
    {
        gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2); // Found from kinematic equation.
        maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex; // Jump velocity immediately after jumping.
        characterStart(); // Initializes NPC components along with their flip directions.
        base.Start();
        // Start facing right for the horizontal rays, matching m_FacingRight's starting value.
        collisions.faceDir = 1;

    }

    /// <summary>
    /// Platform-style entry: passes zero input, so playerInput and playerJump keep their last real
    /// values when standingOnPlatform is true.
    /// </summary>
    public void Move(Vector3 vel, bool standingOnPlatform)
    {
        Move(vel, Vector2.zero, standingOnPlatform, false, false, false, false, 0f);
    }

    /// <summary>
    /// Resolves one frame of movement: starts accVelocity from zero, adds vel after applying
    /// platform riding, ignore-controls and knockback, runs the slope and collision passes that
    /// shrink it to what fits, then lets characterMove adjust it and translates the transform.
    /// targX is a speed in units per second, scaled here for no-air-control jumps.
    /// </summary>
    public void Move(Vector3 vel, Vector2 input, bool standingOnPlatform = false, bool jump = false, bool up = false, bool down = false, bool attack = false, float targX = 0f)
    {
        if(!isSleep)
        {
            // Clearing this each call makes accVelocity this frame's displacement only; velocity
            // carries momentum between frames.
            accVelocity = new Vector3(0,0,0);
            if (!standingOnPlatform)
            {
                playerInput = input;
                playerJump = jump;
            }

            collisions.velocityOld = vel;
            logicInput = input; // input determines facing dir, logicInput sets character anim.

            // On a ladder or in a climb transition the collision passes are skipped and horizontal
            // motion is zeroed; characterMove then sets the climb displacement.
            if (!onLadder && !m_Anim.GetBool("ClimbTransition"))
            {
                // Read before collisions.Reset so later steps know whether the previous frame
                // ended on the ground.
                bool wasGrounded = collisions.below;

                UpdateRaycastOrigins(); // Getting raycast positions based on where collider is.
                collisions.Reset(); // Gotta reset normal collision checks.

                // Riding: the NPC is shifted by the platform's last x step and its y is set to the
                // platform trigger's y; for a platform that moved from x 3.0 to 3.1, the NPC moves
                // +0.1.
                if (collisions.movingPlatforms && movPlat != null && m_Knocked_Back == false)
                {
                    collisions.below = true;
					collisions.jumpthrough = true;

                    if (platCtrl == null)
                        platCtrl = movPlat.parent.gameObject.GetComponent<PlatformController>();

                    float platXDiff = platCtrl.getCurrPos().x - platCtrl.getLastPos().x;

                    transform.position = new Vector3 (transform.position.x + platXDiff, movPlat.position.y, transform.position.z);
                }

                // Keeps vertical motion so gravity and knockback still apply, but removes every
                // steering input.
                if(m_Ignore_Controls && !standingOnPlatform)
                {
                    vel = new Vector3(0,vel.y,0);
                    input = new Vector2(0,0);
                    logicInput = input;
                    jump = false;
                    up = false;
                    down = false;
                    attack = false;
                    targX = 0f;
                }

                // Knockback pushes against the facing direction: -1 when facing right, +1 when
                // facing left.
                if (m_Knocked_Back)
                {
                    float knockbackVel = 1f;
                    if (m_FacingRight)
                        knockbackVel = -1f;

                    // The upward launch is set only once per hit; m_KnockBack_Launched is cleared
                    // when the next hit registers.
                    if(m_KnockBack_Launched == false)
                    {
                        if(m_HP > 0 || m_Knockback_When_Die)
                            knockedUp = maxJumpVelocity + m_Knockback_Extra_Y;

                        m_KnockBack_Launched = true;
                    }

                    if (m_Ignore_Controls == true)
                    {
                        if(m_HP > 0 || m_Knockback_When_Die)
                        {
                            // Example: knockedUp 20 and a frame delta of 0.02 give 0.4 upward this
                            // frame, and with gravity -50 knockedUp drops to 19 for the next.
                            vel = new Vector3(knockbackVel * (moveSpeed + m_Knockback_Extra_X) * EZObjectPool.getObjDelta(), knockedUp * EZObjectPool.getObjDelta(), 0);
                            knockedUp += gravity * EZObjectPool.getObjDelta();
                        }
                    }
                    // A death without knockback freezes movement for the frame.
                    if(m_HP <= 0 && !m_Knockback_When_Die)
                    {
                        accVelocity.x = 0;
                        accVelocity.y = 0;
                        vel.x = 0;
                        vel.y = 0;
                    }
                }
                else if (down && wasGrounded)
                {
                    // Holding down on the ground stops sideways movement.
                    vel.x = 0;
                }

                accVelocity += vel;

                // Limits the per-frame fall displacement to m_Max_Fall_Speed.
                if(accVelocity.y < -1 * m_Max_Fall_Speed)
                    accVelocity.y = -1 * m_Max_Fall_Speed;

                // faceDir keeps its last sign when there is no horizontal movement, so the rays
                // keep looking the same way.
                if (accVelocity.x != 0f)
                    collisions.faceDir = (int)Mathf.Sign(accVelocity.x);

				if(wasGrounded)
				{
					// Always refresh jumpVelX when on ground.
					jumpVelX = 0f;
					if(down)
					{
						accVelocity.x = 0f;
					}
				}

				// Without air control, the jump's horizontal speed is stored at takeoff and then
				// decays every frame.
				if (!m_AirControl)
				{
					if(jump)
					{
						// Save movement velocity at start of jump.
						jumpVelX = targX * EZObjectPool.getObjDelta();
					}
					else
					{
						// Decrease movement velocity while jumping.
						jumpVelX = Mathf.Sign(jumpVelX) * (Mathf.Max(Mathf.Abs(jumpVelX) - (skinWidth * EZObjectPool.getObjDelta()), 0f));
					}
				}

                // Slope snapping only runs when falling, so a jump off a downward slope is not
                // pulled back onto it.
                if (accVelocity.y < 0)
                {
                    DescendSlope(ref accVelocity);
                }

                // Move character.
                HorizontalCollisions(ref accVelocity, jump, down, up);

                // After landing, the horizontal pass runs again with the vertical result so slope
                // and wall checks use where the NPC ends up.
                if (accVelocity.y != 0)
                {
                    VerticalCollisions(ref accVelocity, jump, down);
                    if (collisions.below)
                    {
                        HorizontalCollisions(ref accVelocity, jump, down, up);
                    }
                }

                // Cancel controlled movement from jump velocity if player
                // hits ground, hits ceiling, or ceases movement.
                if(!m_AirControl && !wasGrounded && !collisions.below)
                {
                    // Airborne frames without air control get the stored jump momentum added on
                    // top of whatever the passes left.
                    accVelocity.x += jumpVelX;
                }

                // Platform-driven calls count as grounded; horizontal speed is kept only if the
                // last real input was moving, and that input then drives the animation.
                if (standingOnPlatform)
                {
                    collisions.below = true;

                    if (m_Ignore_Controls)
                    { 
                        vel.x = 0f;
                    }
                    else
                    { 
                        if (lastInput.x == 0f)
                            vel.x = 0f;
                        else
                            logicInput = lastInput;
                    }
                }
            }
            else
            {
                // On a ladder the caller's horizontal speed is ignored.
                vel.x = 0;
            }

            m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
            // During climb animations all horizontal motion is removed, including anything already
            // accumulated.
            if (m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition") || m_A.IsName("startclimb"))
            {
                vel.x = 0;
				accVelocity.x = 0;
            }

            // characterMove must run before Translate because ladder logic can replace or zero
            // accVelocity for this frame.
            characterMove(vel.x, jump, up, down, attack);
            transform.Translate(accVelocity);

            // Failsafe:
            if (!collisions.below && m_JumpsTaken <= 0)
            {
                // Walking off a ledge counts as the first jump, so with m_NumJumps 2 only one air
                // jump remains.
                m_JumpsTaken = 1;
            }
            // Copied here so the next Input call sees this frame's control state.
            collisions.ignorecontrols = m_Ignore_Controls;
            collisions.aircontrol = m_AirControl;
        }
    }

    /// <summary>
    /// Entry for control each frame: builds velocity from input, wall contact, jumps and gravity,
    /// calls Move with it scaled by the frame delta, then resets jump counts and vertical speed
    /// from the contacts Move found.
    /// </summary>
    public void Input(Vector2 input, bool jump = false, bool attack = false)
    {
        if(!isSleep)
        {
            bool up = false;
            bool down = false;

            Vector2 rawInput = new Vector2(input.x, input.y);

            // A copy of the smoothing state is used so this preview speed does not disturb the
            // real damping; it becomes the air-jump speed when air control is off.
            float targetVelocityXSmoothing = velocityXSmoothing;
            float targetVelocityX = Mathf.SmoothDamp(velocity.x, input.x * moveSpeed, ref targetVelocityXSmoothing, accelerationTimeAirborne);
            // -1 for a wall on the left, otherwise 1, even with no wall.
            int wallDirX = (collisions.left) ? -1 : 1; // Collisions (left and right) passed to the controller through move() are false for these checks.

            // up uses skinWidth as its threshold and down uses -0.1, so a small downward tilt does
            // not count.
            if (input.y > skinWidth) // ladders
                up = true;
            if (input.y < -0.1f) // ladders
                down = true;

            // Resetting input controls if NPC is set to ignore control.
            if (collisions.ignorecontrols || (!collisions.aircontrol && !collisions.below))
                input = new Vector2(0, 0);

            float targetVelocityXY = input.x * moveSpeed;
            // Example: from rest toward 8 with a 0.1 second grounded time, SmoothDamp eases
            // velocity.x up over roughly that time rather than jumping straight to 8.
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityXY, ref velocityXSmoothing, (collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);

            // Landing clears any remaining wall-stick time.
            if (collisions.below && timeToWallUnstick > 0f)
            {
                timeToWallUnstick = 0;
            }

            bool wallSliding = false;
            if (collisions.left || collisions.right) // Walls
            {
                // Sliding needs a wall contact, air time, a fall and m_CanWallSlide.
                if (!collisions.below && velocity.y < 0f && m_CanWallSlide)
                {
                    wallSliding = true;

					// Setting wall slide down speed.
                    if (velocity.y < -wallSlideSpeedMax)
                    {
                        velocity.y = -wallSlideSpeedMax;
                    }

                    // While sticking, holding away from the wall drains the timer, and holding
                    // toward it or letting go refills it to wallStickTime; only once it reaches
                    // zero does the input pull the NPC off.
                    if (timeToWallUnstick > 0)
                    {
                        velocityXSmoothing = 0f;
                        velocity.x = 0;
                        accVelocity.x = 0;

                        if (input.x != wallDirX && input.x != 0)
                        {
                            timeToWallUnstick -= EZObjectPool.getObjDelta(); // Time spent away from wall (holding away)
                        }
                        else
                        {
                            timeToWallUnstick = wallStickTime; // If moving towards wall, just reset stick time
                        }
                    }
                    else
                    {
                        timeToWallUnstick = wallStickTime;
                    }
                }
            }

            // Prevent duck-down during shooting animation.
            if (jump)
            {
                // Jumps are cancelled while shooting from a crouch, while attacking in Crouch,
                // while attacking with down on the ground, or while shootducked holds.
                if(m_A.IsName("shootDuck"))
                    jump = false;

                if(attack && m_A.IsName("Crouch"))
                    jump = false;

                if(down && attack && collisions.below)
                    jump = false;

                if(shootducked)
                    jump = false;
            }

            if (jump && m_NumJumps > 0)
            {
				// A wall jump needs a slide, a WallJumpable wall, m_CanWallJump and control.
				if (wallSliding && collisions.walljump && m_CanWallJump && !collisions.ignorecontrols)
                { // WALL JUMP
                    // Example: wall on the left (wallDirX -1) and input.x -1 pick wallJumpClimb
                    // with velocity.x = +wallJumpClimb.x, away from the wall.
                    if (wallDirX == input.x)
                    {
                        velocity.x = -wallDirX * wallJumpClimb.x;
                        velocity.y = wallJumpClimb.y;
                    }
                    else if (input.x == 0)
                    {
                        velocity.x = -wallDirX * wallJumpOff.x;
                        velocity.y = wallJumpOff.y;
                    }
                    else
                    {
                        velocity.x = -wallDirX * wallLeap.x;
                        velocity.y = wallLeap.y;
                    }
                    // Setting 1 here also meets the next check when m_NumJumps is above 1, so the
                    // same call then sets velocity.y to maxJumpVelocity and raises the count to 2.
                    m_JumpsTaken = 1; // Set jump count to the very first jump
                    AppMaster.OnNPCJump(gameObject.name, m_JumpsTaken);
                }
				// Example with m_NumJumps 2: a ground jump takes the count from 0 to 1, an air
				// jump from 1 to 2, and a third press fails because 2 is not below 2.
				if (collisions.below || (m_JumpsTaken > 0 && (m_JumpsTaken < m_NumJumps)))
				{
					if(!collisions.ignorecontrols)
					{
	                    // Down plus jump on a jump-through or moving platform leaves velocity.y
	                    // alone, so the NPC drops instead of rising.
	                    if(!( (collisions.movingPlatforms || collisions.jumpthrough) && down)) // normal jump or up platform jump.
						    velocity.y = maxJumpVelocity;

						// The count is 1 before the second jump, so DoFlip marks that one.
						if (m_JumpsTaken == 1)
						{
							m_Anim.SetBool("DoFlip", true);
						}

						// An air jump without air control takes the preview speed so the stored
						// momentum is replaced rather than added to.
						if(!collisions.aircontrol && !collisions.below)
						{
							velocity.x = targetVelocityX; // Prevents acc +=
						}

						collisions.jumpthrough = false; // Failsafe if maddi is above platform and prev. frame's down ray says "current collider" and up is false.
                        collisions.movingPlatforms = false;

                        // Remembered so OnTriggerEnter2D does not reattach to the platform just
                        // jumped from.
                        if(movPlat != null)
                            lastPlat = movPlat.gameObject.GetInstanceID();

						m_JumpsTaken++; // Change jump count depending on another jump executed.
	                    AppMaster.OnNPCJump(gameObject.name, m_JumpsTaken);
					}
                }
            }

            // Failsafe ladder jump:
            if(collisions.ladderjump)
            {
                velocity.y = maxJumpVelocity;
                collisions.ladderjump = false;
                m_JumpsTaken = 1;
                AppMaster.OnNPCJump(gameObject.name, m_JumpsTaken);
            }

            // Example: with gravity -50 and a delta of 0.02, velocity.y loses 1 unit per second
            // each frame.
            velocity.y += gravity * EZObjectPool.getObjDelta();

            if(velocity.y < -1 * m_Max_Fall_Speed)
                velocity.y = -1 * m_Max_Fall_Speed;

            // Without air control in the air, the raw input goes to Move so facing and animation
            // still follow the stick.
            if(!collisions.aircontrol && !collisions.below)
            {
                input = rawInput; // So there is no movement during the animation, but actual jump dir is executed when landing.
            }
            lastInput = new Vector2(input.x, input.y);

            // targetVelocityXY is passed in units per second; Move scales it when saving jump
            // momentum.
            Move(velocity * EZObjectPool.getObjDelta(), input, false, jump, up, down, attack, targetVelocityXY);

			// Resetting jump count on landing.
            if (collisions.below && velocity.y <= 0.05f)
            {
                // The land event fires only when a jump count was in use and the fall transition
                // was active.
                if(m_JumpsTaken > 0 && m_wasFall)
                {
                    AppMaster.OnNPCLand(gameObject.name);
                }

                m_JumpsTaken = 0;
                m_Anim.SetBool("DoFlip", false);
            }
            // Any head or ground contact zeroes vertical speed, which also ends a knockback
            // launch.
            if (collisions.above || collisions.below)
            {
                knockedUp = 0;
                // Stop knockback on hitting ground
                velocity.y = 0;
                accVelocity.y = 0;
                m_Anim.SetBool("DoFlip", false);
            }
            if (collisions.below)
            {
                m_JumpsTaken = 0;
                m_Anim.SetBool("DoFlip", false);
                m_Grounded = true;
            }
        }
    }



    /// <summary>
    /// Keeps the shared delta fed on physics steps too, and pushes the bridge piece underfoot down
    /// so the bridge sags under the NPC.
    /// </summary>
    private void FixedUpdate()
    {
        EZObjectPool.UpdateDeltas(Time.deltaTime);

		// Fix bridge jumping:
		if(bridgePiece != null)
		{
			bridgePiece.AddForce(Vector2.down * bridgePushForce);
		}
    }


    /// <summary>
    /// Finds the GameMaster and player transform lazily, decides sleep, and runs the per-frame
    /// state machine in characterUpdate.
    /// </summary>
    private void Update() {

        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // The tag search repeats every frame until an object is found.
        if (gameMaster == null)
        {
            gameMaster = GameObject.FindWithTag("GameMaster");
            if (gameMaster == null)
            {
                Debug.Log("No GameMaster tagged object detected! Has Maddi's character created it in Start() ?");
            }
            else
            {
                masterScript = gameMaster.GetComponent<GameMaster>();
            }
        }

        if (maddiTrans == null && masterScript != null)
            maddiTrans = masterScript.getPlayerTransform();

        // && binds tighter than ||, so the two distance tests are grouped; example: sprite off
        // screen with the player 50 units away on x and 120 on y leaves the NPC asleep, since 120
        // is not below 100.
        if (m_Sprite.isVisible || m_SleepAwayFromMaddi == false || 
            maddiTrans != null && Mathf.Abs(transform.position.x - maddiTrans.position.x) < m_SleepDistance.x &&
            Mathf.Abs(transform.position.y - maddiTrans.position.y) < m_SleepDistance.y)
        {
            isSleep = false;
        }
        else
        {
            isSleep = true;
        }
		// Copied before characterUpdate so the collision state reflects whether the NPC is on a
		// ladder.
		collisions.onladder = onLadder;
        characterUpdate();

		collisions.ignorecontrols = m_Ignore_Controls;
		collisions.aircontrol = m_AirControl;
    }

	/// <summary>
	/// Casts horizontalRayCount rays in the facing direction from bottom to top, shortening vel.x
	/// to the nearest blocking hit and starting slope climbs from the lowest ray; the stair probe
	/// first lifts the NPC onto bridge pieces ahead.
	/// </summary>
	void HorizontalCollisions(ref Vector3 vel, bool jmp = false, bool dwn = false, bool up = false)
    {
        float directionX = collisions.faceDir;
        // Rays reach this frame's movement plus the skin; when moving less than skinWidth they use
        // 0.2 so walls are still detected while standing.
        float rayLength = Mathf.Abs(vel.x) + skinWidth;

        if (Mathf.Abs(vel.x) < skinWidth)
        {
            rayLength = 0.2f;
        }

        // Getting rid of friction when just sticking to bridges:
        if (vel.y <= 0)
        {
            // stair pieces
            Vector2 stairRayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            // Distance from the transform to the collider bottom, used to place the NPC back on a
            // stair.
            float maddiBottom = Mathf.Abs(transform.position.y - stairRayOrigin.y); // Maddi collider bottom is at transform.position.y

            // The probe starts stairClimbY above the bottom corner at the spot the NPC will reach
            // this frame and looks down past the collider bottom by the fall distance plus the
            // skin.
            float raySize = Mathf.Abs(vel.y) + skinWidth + stairClimbY;
            stairRayOrigin += Vector2.up * stairClimbY;
            if (directionX == 1)
            {
                stairRayOrigin += Vector2.right * vel.x;
            }
            else
            {
                stairRayOrigin += Vector2.left * Mathf.Abs(vel.x);
            }

            RaycastHit2D stairHit = Physics2D.Raycast(stairRayOrigin, Vector2.down, raySize, bridgeMask);
            Debug.DrawRay(stairRayOrigin, Vector2.down * raySize, Color.magenta);
            if (stairHit)
            {
                if (stairHit.collider.tag == "Bridge")
                {
                    // Only lifts the NPC; if it is already at or above the step, nothing changes.
                    if (transform.position.y < stairHit.point.y + maddiBottom)
                    {
                        transform.position = new Vector3(transform.position.x,
                            stairHit.point.y + maddiBottom, transform.position.z);
                        collisions.below = true;
                        m_JumpsTaken = 0;
                        m_Anim.SetBool("DoFlip", false);
                    }
                }
            }
        }

        // Each ray sits horizontalRaySpacing above the previous one; rayLength shrinks on every
        // block, so later rays only report nearer hits.
        for (int i = 0; i < horizontalRayCount; i ++)
        {
            Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            rayOrigin += Vector2.up * (horizontalRaySpacing * i);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);
            Debug.DrawRay(rayOrigin, Vector2.right * directionX * rayLength, Color.red);
            if (collisions.climbingSlope)
            {
                // While climbing, x is recomputed from y so the step stays on the slope line.
                vel.x = vel.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(vel.x);
            }
            if (hit)
            {
                // A ray starting inside a collider reports distance 0 and is skipped.
                if (hit.distance == 0)
                    continue;

                // Bridge collision is handled in VerticalCollisions()
                if (hit.collider.tag == "Bridge")
                    continue;

                // Only the lowest ray can be stopped by a jump-through; higher rays pass it.
                if (hit.collider.tag == "JumpThrough")
                {
                    if (i == 0)
                    {
                        collisions.jumpthrough = true;
                        // On a slope trigger, the lowest ray also passes a jump-through while
                        // grounded, moving down and not pressing up, or when moving against
                        // m_SlopeDir.
                        if (((up == false && m_Grounded && Mathf.Sign(vel.y) == -1) || (directionX != m_SlopeDir)) && m_GroundTouchSlope)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }

                // Recorded per hit, so the last ray that blocks decides whether a wall jump is
                // allowed.
                if (hit.collider.tag == "WallJumpable")
                {
					collisions.walljump = true;
				} else {
					collisions.walljump = false;
                }

                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                if (i == 0 && slopeAngle <= maxClimbAngle)
                {
                    // Meeting a climbable slope while descending another restores the frame's
                    // original velocity before climbing.
                    if (collisions.descendingSlope)
                    {
                        collisions.descendingSlope = false;
                        vel = collisions.velocityOld;
                    }
                    // Example: a new slope 0.3 ahead with a skin of s and vel.x 0.5 right removes
                    // 0.3 - s before climbing and adds it back afterwards, so only the rest of the
                    // step goes up the slope.
                    float distanceToSlopeStart = 0;
                    if (slopeAngle != collisions.slopeAngleOld)
                    {
                        distanceToSlopeStart = hit.distance - skinWidth;
                        vel.x -= distanceToSlopeStart * directionX;
                    }

					bool dropthrough = false;
					// Jump plus down lets ClimbSlope start a drop through the jump-through being
					// stood on.
					if(jmp && dwn)
						dropthrough = true;

                    ClimbSlope(ref vel, slopeAngle, dropthrough);
                    vel.x += distanceToSlopeStart * directionX;
                }

                // Too steep or not climbing: the ray is blocked, x is clamped to the gap and,
                // mid-climb, y is recomputed to stay on the slope.
                if (!collisions.climbingSlope || slopeAngle > maxClimbAngle)
                {
                    vel.x = (hit.distance - skinWidth) * directionX;
                    rayLength = hit.distance;
                    if (collisions.climbingSlope)
                    {
                        vel.y = Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(vel.x);
                    }
                    collisions.left = directionX == -1;
                    collisions.right = directionX == 1;
                }
            }
        }
    }

    /// <summary>
    /// Casts verticalRayCount rays up or down from the corner where the NPC will be after this
    /// frame's x move, clamping vel.y to the nearest hit; jump-throughs only block falls, and the
    /// bridge piece underfoot is recorded.
    /// </summary>
    void VerticalCollisions(ref Vector3 vel, bool jmp = false, bool dwn = false)
    {
        float directionY = Mathf.Sign(vel.y);
        float rayLength = Mathf.Abs(vel.y) + skinWidth;
		bool bridgeSet = false;

        for (int i = 0; i < verticalRayCount; i++)
        {
            Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
            rayOrigin += Vector2.right * (verticalRaySpacing * i + vel.x);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, collisionMask);
            Debug.DrawRay(rayOrigin, Vector2.up * directionY * rayLength, Color.red);

            if (hit)
            {
				// Bridge.
                if (i == 0 && hit.transform.gameObject.layer == LayerMask.NameToLayer("Bridge") && bridgeSet == false)
                {
					var piece = hit.collider.gameObject;
                    bridgePiece = piece.GetComponent<Rigidbody2D>();
                    bridgeSet = true;
                }


				// Jumpthrough.
                if (hit.collider.tag == "JumpThrough")
                {
					// Rising through a platform, or starting inside one, passes through it.
					if (directionY == 1 || hit.distance == 0)
					{
						lastJumpThroughID = -1; // Reset to differentiate between multiple platforms on same level line.
						continue;
					}


                    collisions.jumpthrough = (directionY == -1);
                    // While dropping or right after leaving a moving platform, jump-throughs do
                    // not catch the NPC.
                    if (collisions.fallingThroughPlatform == true || lastPlat != -1) // lastPlat = last movingPlatform you stood on
					{
                        lastJumpThroughID = -1; // So you can still fall through this platform.
                        continue;
                    }
                    // Jump plus down starts a half-second drop-through;
                    // ResetFallingThroughPlatform ends it.
                    if (jmp && dwn)
					{ // Droping through platform
                        lastJumpThroughID = -1;
                        collisions.fallingThroughPlatform = true;
                        Invoke("ResetFallingThroughPlatform", .5f);

                        if (m_NumJumps == 0)
                        {
                            m_NumJumps = 1;
                        }
                        continue;
                    }
					else
					{ // Not dropping through or currently falling through platform. Or you jumped up & just hit the bottom of a platform
						// The platform stood on is remembered so slope rays treat it as solid.
						lastJumpThroughID = hit.collider.gameObject.GetInstanceID();
					}
                }
				else if (lastJumpThroughID != -1)
				{
					// Landing on solid ground, a wall or a bridge forgets the stored platform.
					int objLayer = hit.transform.gameObject.layer;
					if(objLayer == LayerMask.NameToLayer("AnyGrounds") ||
						objLayer == LayerMask.NameToLayer("Walls") ||
						objLayer == LayerMask.NameToLayer("Bridge")) // In other words, not platform
					{
						lastJumpThroughID = -1; // So we can fall on triggers on walls with clip = true.
					}
				}

                // Example: a floor 0.4 below with a skin of s clamps vel.y to -(0.4 - s), leaving
                // the collider one skin width above it.
                vel.y = (hit.distance - skinWidth) * directionY;
                rayLength = hit.distance;

                if (collisions.climbingSlope)
                {
                    vel.x = vel.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(vel.x);
                }

                // below and above reflect the direction of the last blocking ray.
                collisions.below = directionY == -1;
                collisions.above = directionY == 1;

            }
        }

        // Leaving a bridge clears the piece, so FixedUpdate stops pushing it.
        if (!bridgeSet)
        {
            bridgePiece = null;
        }

        // While climbing, a ray from the new height checks for a slope change ahead and shortens x
        // to reach it.
        if (collisions.climbingSlope)
        {
            float directionX = Mathf.Sign(vel.x);
            rayLength = Mathf.Abs(vel.x) + skinWidth;
            Vector2 rayOrigin = ((directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight) + Vector2.up * vel.y;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

            if (hit)
            {
                if (hit.collider.tag != "JumpThrough" || lastJumpThroughID == hit.collider.gameObject.GetInstanceID())
                {
                    float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                    if (slopeAngle != collisions.slopeAngle)
                    {
                        vel.x = (hit.distance - skinWidth) * directionX;
                        collisions.slopeAngle = slopeAngle;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts horizontal movement into movement along the slope; example: vel.x 0.1 at 45 degrees
    /// gives y = sin*0.1 = 0.0707 and x = cos*0.1 = 0.0707.
    /// </summary>
    void ClimbSlope(ref Vector3 vel, float slopeAngle, bool dropthrough = false)
    {
        float moveDis = Mathf.Abs(vel.x);
        float climbVelocityY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDis;

        // A jump whose y already exceeds the climb height keeps it, and climbing is skipped while
        // dropping through a platform.
        if (vel.y <= climbVelocityY && collisions.fallingThroughPlatform == false)
        {
            vel.y = climbVelocityY;
            vel.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDis * Mathf.Sign(vel.x);
            collisions.below = true;
            collisions.climbingSlope = true;
            collisions.slopeAngle = slopeAngle;
        }

		// Jump plus down while standing on a remembered jump-through starts the same half-second
		// drop as in VerticalCollisions.
		if (lastJumpThroughID != -1 && dropthrough)
		{
            lastJumpThroughID = -1;
            collisions.fallingThroughPlatform = true;
            Invoke("ResetFallingThroughPlatform", .5f);
			
			// Used when you jump up jumpthroughs.
			if(m_NumJumps == 0)
			{
				m_NumJumps = 1;
			}
		}
    }

    /// <summary>
    /// Keeps a walking NPC on a downward slope: an unlimited ray down from the trailing corner
    /// finds the surface, and if it slopes down in the move direction within reach, the step is
    /// bent along it.
    /// </summary>
    void DescendSlope(ref Vector3 vel)
    {
        float directionX = Mathf.Sign(vel.x);
        Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, -Vector2.up, Mathf.Infinity, collisionMask);

        if (hit)
        {
            if (hit.collider.tag != "JumpThrough" || lastJumpThroughID == hit.collider.gameObject.GetInstanceID())
		    {
	            float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
	            if (slopeAngle != 0 && slopeAngle <= maxDescendAngle)
	            {
	                if (Mathf.Sign(hit.normal.x) == directionX)
	                {
	                    // Snaps only if the gap is no more than the drop the slope gives this
	                    // frame; example: 30 degrees and vel.x 0.1 allow about 0.0577, and then x
	                    // becomes 0.0866 and y falls by 0.05.
	                    if (hit.distance - skinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(vel.x))
	                    {
	                        float moveDis = Mathf.Abs(vel.x);
	                        float descendVelocityY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDis;
	                        vel.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDis * Mathf.Sign(vel.x);
	                        vel.y -= descendVelocityY;

	                        collisions.slopeAngle = slopeAngle;
	                        collisions.descendingSlope = true;
	                        collisions.below = true;
	                    }
	                }
	            }
			}
        }
    }

    /// <summary>
    /// Called by Invoke half a second after a drop-through starts, so platforms can catch the NPC
    /// again.
    /// </summary>
    void ResetFallingThroughPlatform()
    {
        collisions.fallingThroughPlatform = false;
    }

    /// <summary>
    /// Mirrors only the Character child's x scale.
    /// </summary>
    private void Flip()
    {
        // Switch the way the player is labelled as facing.
        m_FacingRight = !m_FacingRight;

        // Multiply the player's x local scale by -1.
        Vector3 theScale = m_Character.transform.localScale;
        theScale.x *= -1;
        m_Character.transform.localScale = theScale;
    }

    /// <summary>
    /// Looks up child objects by fixed paths; the Character child and its sprite are needed by most
    /// later methods.
    /// </summary>
    private void characterStart()
    {
		m_Character = transform.Find("Character");
		m_GroundCheck = transform.Find("Character/GroundCheck");
		m_CeilingCheck = transform.Find("Character/CeilingCheck");
		m_Hand = transform.Find("Character/Hand");
        m_HitZone = transform.Find("Character/NPCHitZone");

        m_Anim = GetComponent<Animator>();
        m_Rigidbody2D = GetComponent<Rigidbody2D>();

		m_Sprite = m_Character.GetComponent<SpriteRenderer>();

		if(hasCape)
		{
			m_Cape = transform.Find("Character/Cape");
			m_CapeSprite = m_Cape.GetComponent<SpriteRenderer>();
			m_CapeAnim = m_Cape.GetComponent<Animator>();
			m_CapeScript = m_Cape.GetComponent<CapeDiem>();
		}

        animLoaded = true;

        transform.gameObject.layer = m_Layer;
        m_Ignore_Controls = m_Ignore_Controls_On_Start;

        flashHidden = false;
    }


    /// <summary>
    /// Runs the animator and health state machine each update while awake: fall transition, attack
    /// spawning, climb transition clean-up, knockback flashing, hit registration, kill zones and
    /// death.
    /// </summary>
    private void characterUpdate()
    {
        if(!isSleep)
        {
            if(hasCape)
                capeUpdate();

			// Getting anim stuff:
			m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
            // Second half of the re-enable handshake started in OnEnable.
            if (m_A.IsName("Idle") && m_Anim.GetBool("Reset") == true)
            {
                m_Anim.SetBool("Reset", false);
                flashHidden = true;
            }

	        m_Grounded = collisions.below;


			if(m_Grounded)
				wasOnLadder = false;

			// Ground stays true until the NPC has been airborne for m_FallTransitionTime; with 0.2
			// seconds, a 0.1 second step-down never shows a fall.
			if (m_Grounded == true && (m_wasFall == true || m_Knocked_Back == true || m_wasJump == true))
            {
                m_wasFall = false;
                m_Anim.SetBool("Ground", m_Grounded);
	            m_JumpsTaken = 0;
                m_Anim.SetBool("DoFlip", false);
            }
            else if (m_wasFall)
            {
                if (fallTransTime <= 0)
                {
                    m_Anim.SetBool("Ground", false);
					collisions.movingPlatforms = false;
                }
                else
                {
                    fallTransTime -= 1f * EZObjectPool.getObjDelta();
                }
            }
            else
            {
				m_Anim.SetBool("Ground", true);
                fallTransTime = m_FallTransitionTime;
                m_wasFall = true;
            }

            m_Anim.SetInteger("MaddiAnimFrame", (int)m_FrameNum);

			m_Anim.SetFloat("vSpeed", accVelocity.y);

            // Fires once per attack animation: haveThrown is cleared when characterMove starts the
            // attack and set here.
            if (m_A.IsTag("atk") && onLadder == false)
            {
                if (m_Can_Throw && haveThrown == false)
                {
					bool spawned = true;
                    if (m_Atk_Spawn_Weapon)
                    {
                        // Spawned from the Resources path in m_Weapon at the hand position.
                        GameObject arrow = Instantiate(Resources.Load(m_Weapon), m_Hand.position, Quaternion.identity) as GameObject;
                		EnemyProjectile projectile = arrow.GetComponent<EnemyProjectile>();

						if(arrow != null)
						{
	                        // Direction codes passed to SetupProjectile: 0 facing right and 1
	                        // facing left for regular and ducking shots, 2 for up, 3 for down, and
	                        // down only in the air.
	                        if (m_A.IsName("shootRegular"))
	                        {
	                            if (m_FacingRight)
	                                projectile.SetupProjectile(0, true);
	                            else
	                                projectile.SetupProjectile(1, true);
	                        }
	                        if (m_A.IsName("shootDuck"))
	                        {
	                            if (m_FacingRight)
	                                projectile.SetupProjectile(0, true);
	                            else
	                                projectile.SetupProjectile(1, true);
	                        }
	                        if (m_A.IsName("shootUp"))
	                        {
								projectile.SetupProjectile(2, false);
	                        }
	                        if (m_A.IsName("shootDown") && !m_Grounded)
	                        {
								projectile.SetupProjectile(3, false);
	                        }
                        }
						else
							spawned = false;
                    }
					if(spawned == true)
						AppMaster.OnNPCAttack(gameObject.name);
                    haveThrown = true;
                }
                // Clears the transition flag once the attack state is entered, which lets the
                // Attack flag clear later.
                if (m_Anim.GetBool("AttackTransition"))
                {
                    m_Anim.SetBool("AttackTransition", false);
                }
            }

            // Back in a jump, idle, crouch or run state, a finished attack is cleared.
            if (m_A.IsTag("jmp") || m_A.IsName("Idle") || m_A.IsName("Crouch") || m_A.IsName("Run"))
            {
                if (m_Anim.GetBool("Attack") && !m_Anim.GetBool("AttackTransition"))
                {
                    m_Anim.SetBool("Attack", false);
                }
            }

            // When the climb-out animation has finished with up held, the NPC is placed at the
            // ladder top.
            if (m_Anim.GetBool("ClimbTransition") && m_A.IsName("endClimb") && ladderHopUp == false && m_Anim.GetBool("Up") && m_Anim_Finished == true)
            {
                transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Up, transform.position.z);
                ladderHopUp = true;
            }

            // Leaving the climb states ends the transition, resets climb and mantle speeds and the
            // layer, and does the hop-up if still pending.
            if (m_Anim.GetBool("ClimbTransition") && !(m_A.IsName("endClimb") || m_A.IsName("climb")))
            {
                m_Anim.SetBool("CanClimb", false);
                m_Anim.SetBool("ClimbTransition", false);
                m_Anim.SetFloat("ClimbSpeed", 0.0f);
                m_Anim.SetFloat("MantleSpeed", 0.0f);
                ladderRewind = 0f;

                m_Anim.SetBool("Ground", false);

                if (m_Anim.GetBool("Up") && ladderHopUp == false)
                {
                    transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Up, transform.position.z);
                    ladderHopUp = true;
                }
                transform.gameObject.layer = m_Layer;
            }

			m_Anim.SetBool("wasOnLadder", wasOnLadder);
            m_Anim.SetBool("AnimFinished", m_Anim_Finished);

			// Reset if we respawned
			if(m_Knocked_Back == false && m_HP > 0)
				playedDieSound = false;

			// Deal with flashing
            if (knockbackTime > 0 && m_Knocked_Back)
            {
                // Using timer so it doesn't matter what the FPS is on button mash.
                flashTimePassed += EZObjectPool.getObjDelta();
                // Example: with m_FlashDelay 0.15, alpha toggles each time 0.15 seconds have built
                // up.
                if (flashTimePassed >=  m_FlashDelay)
                {
                    if(flashHidden == true)
                    {
                        m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1);
                        flashHidden = false;
                    }
                    else
                    {
                        m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 0);
                        flashHidden = true;
                    }
                    flashTimePassed = 0;
                }
            }
            else
            {
                // Outside knockback the sprite is always shown.
                if(flashHidden == true)
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1);
                    flashHidden = false;
                }
            }
            
            // Landing after the knockback arc gives control back before the flash timer ends.
            if(m_Knocked_Back == true && accVelocity.y <= 0.1 && m_Grounded == true && m_HP > 0)
            {
                m_Ignore_Controls = false;
                m_Anim.SetBool("Knockback", false);
            }

            // The timer's end finishes knockback and, unless m_HurtPlayer_WhileFlash, retags the
            // hit zone as "Weapon".
            if (m_Knocked_Back == true && knockbackTime <= 0f && m_HP > 0)
            {
                m_Knocked_Back = false;
                m_Ignore_Controls = false;
                m_Anim.SetBool("Knockback", false);
                if (m_HurtPlayer_WhileFlash == false)
                {
                    m_HitZone.gameObject.tag = "Weapon";
                }
            }

            if(m_inKillZone == true)
            {
                m_HP = 0;
            }

            // Invincibility cancels knockback, keeps HP at least 1 and lifts the NPC 10 units
            // while in a kill zone.
            if(m_Invincible == true)
            {
                m_Knocked_Back = false;
                m_Anim.SetBool("Knockback", false);
                if (m_HP <= 0)
                    m_HP = 1;
                if(m_inKillZone == true)
                    transform.position = new Vector3(transform.position.x, transform.position.y + 10f, transform.position.z);
            }
            else if (m_Knocked_Back == false && m_overlapBad == true && m_HP > 0)
            {
				// A pending hit applies only while alive and not already knocked back; contacts
				// are cleared so Input does not zero the launch.
				collisions.below = false; // So knockback vel doesn't get overridden.
				collisions.above = false; // So knockback vel doesn't get overridden.

                // Hit
                if(lastProjectileHitMe != null)
                {
                    // Projectile hits use their own damage, other hits cost 1; example: a 3-damage
                    // projectile on 2 HP leaves -1, and the death branch floors it at 0.
                    m_HP -= projDamage;
                }
                else
                {
                    m_HP -= 1;
                }
                knockbackTime = m_Flash_Time;
                m_Ignore_Controls = true;
                m_Knocked_Back = true;
                m_KnockBack_Launched = false;
                if (m_HP > 0)
                {
	                AppMaster.OnNPCHurt(gameObject.name);
                }
                if (m_HurtPlayer_WhileFlash == false)
                {
                    m_HitZone.gameObject.tag = "Untagged";
                }
                m_Anim.SetBool("Knockback", true);

                // The object that hit is deactivated so it cannot register again.
                if (wasThrown == true && lastWeaponHitMe != null)
                {
                    lastWeaponHitMe.SetActive(false);
                    m_overlapBad = false;
                    wasThrown = false;
                    lastWeaponHitMe = null;
                }
				if(lastProjectileHitMe != null)
				{
					lastProjectileHitMe.SetActive(false);
					projDamage = 1;
					lastProjectileHitMe = null;
				}
            }

            // Runs every update, so knockback time keeps falling even during flashing.
            knockbackTime = Mathf.Max(0, knockbackTime - 1f * EZObjectPool.getObjDelta());


            // Death: full alpha, no control, Dead animation, untagged hit zone, one death event,
            // then a countdown before deactivation.
            if (m_HP <= 0 && !m_Invincible)
            {
                // Failsafe for death flash fix
                if(flashHidden == true)
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1);
                    flashHidden = false;
                }

                m_HP = 0;
                m_Ignore_Controls = true;
                m_Anim.SetBool("Dead", true);

                m_HitZone.gameObject.tag = "Untagged";

                if(playedDieSound == false)
                {
                    AppMaster.OnNPCDie(gameObject.name);
                    playedDieSound = true;
                }

                m_DeathTime = Mathf.Max(0, m_DeathTime - 1f * EZObjectPool.getObjDelta());
                if(m_DeathTime <= 0f)
                {
                    // Souls and treasure are requested once, then the object deactivates and
                    // OnEnable restores it on reuse.
                    if(m_SpawnedSouls == false)
                    {
                        if (gameMaster != null)
                        {
                            masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position, false, 0.5f);
                            masterScript.treasureRoll(transform.position);
                        }

                        m_SpawnedSouls = true;
                    }
                    gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Per-frame animation and ladder control called from Move: sets direction flags, decides
    /// ladder entry and exit, and off the ladder handles facing, crouch, jump and attack flags; on
    /// the ladder it sets accVelocity for climbing.
    /// </summary>
    private void characterMove(float move, bool jump, bool up, bool down, bool attack)
    {
        if(!isSleep)
        {
            bool crouch = false;

			// Determine animation instruction off of logicInput, since input.x < 0f only useful for logic.
			if (logicInput.x < 0f)
			{
				m_Anim.SetBool("Left", true);
				m_Anim.SetBool("Right", false);
			}
			if (logicInput.x > 0f)
			{
				m_Anim.SetBool("Left", false);
				m_Anim.SetBool("Right", true);
			}
            if (Mathf.Abs(logicInput.x) >= k_CeilingRadius)
            {
                m_Anim.SetBool("LeftOrRight", true);
            }
            else
            {
                m_Anim.SetBool("LeftOrRight", false);
				m_Anim.SetBool("Left", false);
				m_Anim.SetBool("Right", false);
            }

            // Crouching while attacking keeps whatever shootducked was.
            m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
            if(m_A.IsName("shootDuck"))
            {
                shootducked = true;
            }
            else if(m_A.IsName("Crouch") && attack)
            {
            }
            else
            {
                shootducked = false;
            }

            // NPCs that cannot climb are kept off ladders whenever they touch one.
            if (m_CanClimbLadder == false)
            {
                if (touchLadderTop == true || touchLadderBottom == true)
                {
                    onLadder = false;
                    m_Anim.SetBool("IsClimb", false);
                    m_Anim.SetBool("Down", false);
                    m_Anim.SetBool("Up", false);
                }
            }

            // Running or idling at a ladder end, or pressing sideways there, cancels climbing
            // flags.
            if (touchLadderTop == true && m_A.IsName("Run") && !m_A.IsTag("atk"))
            {
                onLadder = false;
                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Down", false);
                m_Anim.SetBool("Up", false);
            }
            if (touchLadderBottom == true && m_A.IsName("Run") && !m_A.IsTag("atk"))
            {
                onLadder = false;
                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Ground", true);
                m_Anim.SetBool("Down", false);
                m_Anim.SetBool("Up", false);
            }
            if (touchLadderTop == true && m_A.IsName("Idle") && !m_A.IsTag("atk"))
            {
                onLadder = false;
                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Down", false);
                m_Anim.SetBool("Up", false);
            }
            if (touchLadderBottom == true && m_A.IsName("Idle") && !m_A.IsTag("atk"))
            {
                onLadder = false;
                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Ground", true);
                m_Anim.SetBool("Down", false);
                m_Anim.SetBool("Up", false);
            }
			if(touchLadderBottom == true || touchLadderTop == true)
			{
				if (playerInput.x != 0f)
				{
					if (m_A.IsName("Idle") || m_A.IsName("Run"))
					{
						onLadder = false;
						m_Anim.SetBool("IsClimb", false);
						m_Anim.SetBool("Ground", true);
						m_Anim.SetBool("Down", false);
						m_Anim.SetBool("Up", false);
					}
				}
			}

            // Entering from the top needs ground contact, no jump or attack state, down only and
            // no sideways input.
            if (touchLadderTop == true && m_Grounded && !m_A.IsTag("jmp") && !m_A.IsTag("atk") && m_CanClimbLadder == true)
            {
                if (down && !up && !jump && !onLadder && !m_Anim.GetBool("ClimbTransition") && playerInput.x == 0f)
                {
                    // && binds tighter than ||, so this passes when grounded outside a jump state,
                    // or when falling at or above the drop point.
                    if ( m_Grounded && !m_A.IsTag("jmp") || accVelocity.y <= 0f && transform.position.y >= ladderY + m_Ladder_Drop_Down)
                    {
						onLadder = true;
						m_Anim.SetBool("Ground", false);
						m_Anim.SetBool("CanClimb", true);
						m_Anim.SetBool("IsClimb", true);
						m_Anim.SetBool("Down", true);
						m_Anim.SetBool("Up", false);
						accVelocity = new Vector3(0, 0, 0);
						transform.gameObject.layer = ladder_Layer;
						// The NPC snaps to the ladder's x and the drop-down height and switches to
						// ladder_Layer.
						transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, transform.position.z);
					}
					else
					{
						m_Anim.SetBool("CanClimb", false);
					}
                }
                else
                {
                    m_Anim.SetBool("CanClimb", false);
                }

                // On moving elevator, you need this or you cannot go down the ladder.
                if (m_Anim.GetBool("Ground") && m_Anim.GetBool("IsClimb") && m_Anim.GetBool("Down"))
                {
					// Same entry as above, for when the animator flags are already set while
					// grounded.
					onLadder = true;
					m_Anim.SetBool("Ground", false);
					m_Anim.SetBool("CanClimb", true);
					m_Anim.SetBool("IsClimb", true);
					m_Anim.SetBool("Down", true);
					m_Anim.SetBool("Up", false);
					accVelocity = new Vector3(0, 0, 0);
					transform.gameObject.layer = ladder_Layer;
					transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, transform.position.z);
				}
            }

            // Entering from the bottom needs ground contact, up only, no sideways input and no
            // jump or attack state.
            if (touchLadderBottom == true && m_CanClimbLadder == true)
            {
				if (up && !down && !jump && !onLadder && m_Grounded && !m_Anim.GetBool("ClimbTransition") && !m_A.IsTag("jmp") && !m_A.IsTag("atk") && playerInput.x == 0f)
				{
					transform.gameObject.layer = ladder_Layer;
					onLadder = true;
					m_Anim.SetBool("Ground", false);
					m_Anim.SetBool("CanClimb", true);
					m_Anim.SetBool("IsClimb", true);
					m_Anim.SetBool("Down", false);
					m_Anim.SetBool("Up", true);
					accVelocity = new Vector3(0, 0, 0);
					
	            	m_Anim.SetBool("ForceClimb", true);
				}
				else
				{
					m_Anim.SetBool("CanClimb", false);
				}
			}

            if (!onLadder)
            {
                if (m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition") == true)
                {
                    move = 0;
                }
                // Mantling: up plays the climb-out forward and adds to ladderRewind, and down
                // plays it backward; example with m_MantleSpeed 1: three frames up give 3, three
                // frames down return to 0, and a fourth down puts the NPC back on the ladder.
                if (m_A.IsName("endClimb"))
                {
                    if(up == true)
                    {
                        m_Anim.SetFloat("MantleSpeed", m_MantleSpeed);
                        ladderRewind += m_MantleSpeed;
                    }
                    else
                    {
                        m_Anim.SetFloat("MantleSpeed", 0.0f);
                    }
                    if(down == true)
                    {
                        if (ladderRewind >= m_MantleSpeed)
                        {
                            m_Anim.SetFloat("MantleSpeed", -1 * m_MantleSpeed);
                            ladderRewind -= m_MantleSpeed;
                        }
                        else
                        { // When you hold down the entire time during endClimb and jump up to try to get back on ladder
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
                // Normal movement only when no climb transition is active.
                if (m_Anim.GetBool("ClimbTransition") == false && !onLadder)
                {
                    m_Anim.SetBool("Up", up);
                    m_Anim.SetBool("Down", down);


                    // Interruptible attacks still turn toward the input.
                    if (m_A.IsTag("atk") && m_Can_Interrupt_Attack)
                    {
                        if(logicInput.x > 0f && m_FacingRight == false)
                        {
                            Flip();
                        }
                        else if(logicInput.x < 0f && m_FacingRight == true)
                        {
                            Flip();
                        }
                    }
                    // If down button is pressed when grounded, toggle ducking.
                    if (down == true && m_Grounded)
                    {
                        // Crouching turns toward the input and stops horizontal movement unless an
                        // attack that cannot be interrupted is playing.
                        crouch = true;
						if (!m_A.IsTag("atk") || m_Can_Interrupt_Attack)
						{
	                        if(logicInput.x > 0f && m_FacingRight == false)
	                        {
	                            Flip();
	                        }
	                        else if(logicInput.x < 0f && m_FacingRight == true)
	                        {
	                            Flip();
	                        }
	                        move = 0; // Crouch now restricts movement
						}
                    }

                    // Real upward input also raises the Up animator flag.
                    if (playerInput.y > 0f)
                    {
                        up = true;
                        m_Anim.SetBool("Up", true);
                    }

                    m_Anim.SetBool("Crouch", crouch);

                    // Face the direction of movement when not attacking.
                    if (logicInput.x > 0f && m_FacingRight == false && !m_A.IsTag("atk"))
                    {
                        Flip();
                    }
                    else if (logicInput.x < 0f && m_FacingRight == true && !m_A.IsTag("atk"))
                    {
                        Flip();
                    }

                    // Crouching or a fixed attack on the ground zeroes horizontal displacement
                    // this frame.
                    if (m_Grounded || m_AirControl)
                    {
                        if (crouch && m_Grounded)
                        {
                            move = 0;
                            accVelocity.x = 0;
                        }
                        if (!m_Attack_While_Move && m_Grounded && m_Anim.GetBool("Attack"))
                        {
                            move = 0;
                            accVelocity.x = 0;
                        }
                        m_Anim.SetFloat("Speed", Mathf.Abs(logicInput.x));
                    }

                    // If the player should jump...
                    if (jump)
                    {
                        // m_wasJump is set for a normal ground jump and for a drop through a
                        // jump-through away from ladder triggers.
                        if (m_Grounded && m_Anim.GetBool("Ground"))
                        {
							if(!(down && collisions.jumpthrough))
							{
								m_wasJump = true; // Will execute after script-side checking is done for jump frame.
							}
                        }
                        if (m_Grounded && m_Anim.GetBool("Ground") && down && collisions.jumpthrough && touchLadderTop == false && touchLadderBottom == false)
                        {
                            m_wasJump = true;
                            // Don't play jump animation. Just fall through.
                        }
                        // Jumps during climb animations do not count.
                        if (m_A.IsName("startclimb") || m_A.IsName("endClimb") || m_Anim.GetBool("ClimbTransition") == true)
                        {
                            m_wasJump = false;
                        }

                        if (m_wasJump)
                            wasOnLadder = false;
                        
                        m_Anim.SetFloat("Speed", Mathf.Abs(logicInput.x));
                    }

                    // If player is not attacking and attack button is pressed; Player is now attacking, do attack animation.
                    if (attack)
                    {
                        if(m_A.IsName("Crouch"))
                        {
                            shootducked = true;
                        }

						// You cannot throw more than the max weaps you've set.
                        if (EZObjectPool.GetNumByPoolTag("projectile") < m_MaxWeaps)
                        {
                            // A new attack starts only under the projectile limit and when no
                            // attack is playing, unless interrupting is allowed.
                            if (!m_Anim.GetBool("Attack") || m_Can_Interrupt_Attack)
                            {
                                m_Anim.SetBool("AttackTransition", true);
                                m_Anim.SetBool("Attack", true);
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
            else
            {
                // On the ladder the NPC always faces right and is locked to the ladder's x.
                if (!m_FacingRight)
                    Flip();

                transform.position = new Vector3(ladderX, transform.position.y, transform.position.z);
				
				float climbSpeed = 0f;
                if (up)
                    climbSpeed = m_ClimbSpeed;
                if (down)
                    climbSpeed = -1 * m_ClimbSpeed;

	            // Climb motion applies only in the climb state; example: 10 units per second at a
	            // delta of 0.02 moves 0.2 per frame.
	            if (m_A.IsName("climb"))
	            {
	                accVelocity = new Vector3(0, climbSpeed * EZObjectPool.getObjDelta(), 0);
	            }

				m_Anim.SetFloat("ClimbSpeed", climbSpeed);

                // Up at the top ends climbing and starts the climb-out transition from the
                // drop-down height.
                if (touchLadderTop == true && up == true && jump == false && onLadder == true)
                {
                    onLadder = false;
                    accVelocity = new Vector3(0, 0, 0);
                    transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, transform.position.z);
                    m_Anim.SetBool("IsClimb", false);
                    m_Anim.SetBool("Up", true);
                    m_Anim.SetBool("ClimbTransition", true);
                }
                // Down at the bottom ends climbing and places the NPC at the hop-off height.
                if (touchLadderBottom == true && down == true && jump == false && onLadder == true)
                {
                    onLadder = false;
                    accVelocity = new Vector3(0, 0, 0);
                    transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Off, transform.position.z);
                    m_Anim.SetBool("IsClimb", false);
                    m_Anim.SetBool("Down", true);
                    m_Anim.SetBool("ClimbTransition", true);
                }

                // Ladder jump:
                if (jump == true && down == false)
                {
					// Jumping off restores the normal layer and hands the jump to Input through
					// collisions.ladderjump.
					m_Anim.SetBool("Ground", false);
                    onLadder = false;
                    transform.gameObject.layer = m_Layer;
                    m_Anim.SetBool("IsClimb", false);
                    collisions.ladderjump = true;
                    m_Anim.SetFloat("Speed", Mathf.Abs(move));
                }
                if (onLadder)
                {
					wasOnLadder = true;

                    m_Anim.SetBool("IsClimb", true);
                    if (m_A.IsName("startclimb") || m_A.IsName("climb"))
                    {
                        ladderHopUp = false;
                        m_Anim.SetBool("Up", false);
                        m_Anim.SetBool("Down", false);
                        m_Anim.SetBool("Attack", false);
                        m_Anim.SetBool("Crouch", false);
                        // Climb start mirrors mantling: down plays it forward and up rewinds it
                        // while more than one step remains.
                        if (m_A.IsName("startclimb"))
                        {
                            if (down == true)
                            {
                                m_Anim.SetFloat("MantleSpeed", m_MantleSpeed);
                                ladderRewind += m_MantleSpeed;
                            }
                            else
                            {
                                m_Anim.SetFloat("MantleSpeed", 0.0f);
                            }

                            if (up == true && ladderRewind > m_MantleSpeed)
                            {
                                m_Anim.SetFloat("MantleSpeed", -1 * m_MantleSpeed);
                                ladderRewind -= m_MantleSpeed;
                            }

                            // Once the start animation finishes, the NPC is placed below the
                            // ladder top trigger by m_Get_On_Ladder.
                            if (m_Anim_Finished)
                            {
                                transform.position = new Vector3(ladderX, ladderY - m_Get_On_Ladder, transform.position.z);
                            }
                        }
                        else
                        {
                            ladderRewind = 0f;
                        }
                    }
                }
            }
        }
	}


    /// <summary>
    /// Clears the flags set by OnTriggerEnter2D for each trigger tag the NPC leaves.
    /// </summary>
    void OnTriggerExit2D(Collider2D collision)
    {
		// Ladder top/bot
		if (collision.tag == "LadderTop")
		{
			touchLadderTop = false;
		}
		if (collision.tag == "LadderBottom")
		{
			touchLadderBottom = false;
		}

		// For sloped jump throughs
		if (collision.tag == "SlopeMeetsGround")
		{
			m_GroundTouchSlope = false;
		}

        // For lava-like traps
        if (collision.tag == "NPCKillZone")
        {
            m_inKillZone = true;
            m_instantKillZone = false;
        }
        if (collision.tag == "NPCKillZone" || collision.tag == "InstantKillZone")
        {
            m_inKillZone = false;
        }

		// Unsafe ground strictly for movement restriction.
		if (collision.tag == "UnsafeGround")
		{
			m_UnsafeGround = false;
		}

		// For platforms that trigger jump.
		if (collision.tag == "NPCJump")
        {
            m_NPCJump = false;
		}

		// Platform attached to NPC.
		if (collision.tag == "movingPlatforms")
		{
			// Leaving the moving platform also forgets lastPlat, so it can be ridden again.
			movPlat = null;
            platCtrl = null;
            collisions.movingPlatforms = false;
            lastPlat = -1;
		}
    }

    /// <summary>
    /// Records ladder ends and their position, pending projectile hits, slope direction, kill
    /// zones, flag zones and moving platforms.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
		// Ladder top/bot: 2d box.
		if (collision.tag == "LadderTop")
		{
			touchLadderTop = true;
			// Both ladder ends overwrite the same coordinates, so the last trigger entered decides
			// ladderX and ladderY.
			ladderX = collision.transform.position.x;
			ladderY = collision.transform.position.y;
		}
		if (collision.tag == "LadderBottom")
		{
			touchLadderBottom = true;
			ladderX = collision.transform.position.x;
			ladderY = collision.transform.position.y;
		}

        // Only enemy projectiles register, and only one hit is pending at a time.
        if(collision.tag == "Projectile" && m_overlapBad == false)
        {
            var projectile = collision.gameObject.GetComponent<Projectile>();

            if(projectile != null)
            {
                if(projectile.isEnemy() == true)
                {
                    projDamage = projectile.getDmg();
                    m_overlapBad = true; // Goes hit if statements
                    lastProjectileHitMe = collision.gameObject;
                }
            }
        }

		// For sloped jump throughs
		if (collision.tag == "SlopeMeetsGround")
		{
			m_GroundTouchSlope = true;

			// Example: a trigger at z rotation 0 gives m_SlopeDir 1; one at 180 gives -1.
			int slopeZ = Mathf.RoundToInt(collision.transform.eulerAngles.z);
            if (slopeZ == 0)
                m_SlopeDir = 1;
            else
                m_SlopeDir = -1;
        }

		// For lava-like traps
        if (collision.tag == "NPCKillZone")
        {
            m_inKillZone = true;
            m_instantKillZone = false;
        }
        if (collision.tag == "InstantKillZone")
        {
            m_inKillZone = true;
            m_instantKillZone = true;
        }


		// Unsafe ground strictly for movement restriction.
		if (collision.tag == "UnsafeGround")
        {
            m_UnsafeGround = true;
        }


		// For platforms that trigger jump.
        if (collision.tag == "NPCJump")
        {
			m_NPCJump = true;
        }

		// Platform attached to NPC.
		if (collision.tag == "movingPlatforms" && accVelocity.y <= 0f && !collisions.below)
		{
            // Attaching only while not rising and not grounded, and never to the platform just
            // jumped from.
            if (collision.gameObject.GetInstanceID() != lastPlat || lastPlat == -1)
            {
                movPlat = collision.transform;
                collisions.movingPlatforms = true;
            }
		}
    }

    public bool isGrounded()
    {
        return m_Grounded;
    }

    // Anim bool getters:
    public bool checkAnimTag(string tag)
    {
        // Reads the state cached at the last refresh, unlike isAnimTag, which queries the animator
        // first.
        return m_A.IsTag(tag);
    }
    public bool checkAnimName(string name)
    {
        return m_A.IsName(name);
    }

    public bool onJumpThrough()
    {
		return collisions.jumpthrough;
	}

	// Methods for commands:

	// Animation methods:
	public bool isAnimName(string name) // "Compare this animation name:" (Attack, Run, Flip, Climb)...
    {
		// Refreshes m_A, so later cached checks also see this state.
		m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
        return m_A.IsName(name);
    }
	public bool isAnimTag(string tag) // "If this animation has tag:" (atk, jmp)
    {
		m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
        return m_A.IsTag(tag);
	}
	public bool isAnimBool(string name) // "If this animation bool of name is true:"
	{
		return m_Anim.GetBool(name);
	}
	public void setAnimBool(string name, bool val) // "Set this animBool of name to boolean:"
	{
		m_Anim.SetBool(name, val);
	}
	public void setAnimFloat(string name, float val) // "Set this animFloat of name to float:"
	{
		m_Anim.SetFloat(name, val);
	}
	public void setAnimInt(string name, int val) // "Set this animInt of name to int:"
	{
		m_Anim.SetInteger(name, val);
    }
    public bool isAnimFinished()
    {
        return m_Anim_Finished;
    }
	// Is dead?
    public bool isDead()
    {
        // Invincible NPCs never report dead, even at zero HP.
        if (m_HP <= 0 && !m_Invincible)
        {
            return true;
        }
        return false;
    }
    public void setDamage(int playerDmg)
    {
        // Stored only; OnEnable resets it to 1.
        m_PlayerDmg = playerDmg;
    }
    public bool onUnsafeGround()
	{
		// Reports trigger zone state to callers outside this class.
		return m_UnsafeGround;
	}
    public bool onNPCJumpBlock()
    {
        return m_NPCJump;
    }
	/// <summary>
	/// Returns this frame's displacement, not a speed per second.
	/// </summary>
	public float getYVel()
	{
		return accVelocity.y;
	}

    /// <summary>
    /// Mirrors the body animator's current state and the frame's movement into the cape animator's
    /// parameters.
    /// </summary>
    private void capeUpdate()
    {
		m_CA = m_CapeAnim.GetCurrentAnimatorStateInfo(0);
		m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
		m_CapeAnim.SetFloat("YSpeed", accVelocity.y);
		m_CapeAnim.SetFloat("XSpeed", accVelocity.x);

		if(m_CA.IsName("CapeIsRun"))
		{
			m_CapeAnim.SetBool("isCapeRunPlaying", true);
		}
		else
		{
			m_CapeAnim.SetBool("isCapeRunPlaying", false);
		}

		if(m_CA.IsName("CapeIsDuck"))
		{
			m_CapeAnim.SetBool("isCapeDuckPlaying", true);
		}
		else
		{
			m_CapeAnim.SetBool("isCapeDuckPlaying", false);
		}

		if(m_A.IsName("Idle"))
		{
			m_CapeAnim.SetBool("isMaddiStanding", true);
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiStanding", false);
		}

		if(m_A.IsName("Run"))
		{
			m_CapeAnim.SetBool("isMaddiRunningLeftRight", true);
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiRunningLeftRight", false);
		}

		
		if(m_A.IsName("shootRegular"))
		{
			m_CapeAnim.SetBool("isMaddiShootingLeftRight", true);
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiShootingLeftRight", false);
		}

		if(m_A.IsName("Crouch"))
		{
			m_CapeAnim.SetBool("isMaddiDucking", true);
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiDucking", false);
		}

		if(m_A.IsName("shootDuck"))
		{
			m_CapeAnim.SetBool("isMaddiShootingAndDucking", true);
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiShootingAndDucking", false);
		}

		if(m_A.IsName("shootUp"))
		{
			m_CapeAnim.SetBool("isMaddiShootingUpwards", true);
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiShootingUpwards", false);
		}

		if(m_A.IsName("Jumping Up"))
		{
			if(accVelocity.y > 0f)
			{
				m_CapeAnim.SetBool("isMaddiJumpingStraightUp", true);
				m_CapeAnim.SetBool("isMaddiFallingStraightDown", false);
			}
			else
			{
				m_CapeAnim.SetBool("isMaddiJumpingStraightUp", false);
				m_CapeAnim.SetBool("isMaddiFallingStraightDown", true);
			}
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiJumpingStraightUp", false);
			m_CapeAnim.SetBool("isMaddiFallingStraightDown", false);
		}

		if(m_A.IsName("Jumping Side"))
		{
			if(accVelocity.y > 0f)
			{
				m_CapeAnim.SetBool("isMaddiJumpingLeftRight", true);
				m_CapeAnim.SetBool("isMaddiFallingDownLeftRight", false);
			}
			else
			{
				m_CapeAnim.SetBool("isMaddiJumpingLeftRight", false);
				m_CapeAnim.SetBool("isMaddiFallingDownLeftRight", true);
			}
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiJumpingLeftRight", false);
			m_CapeAnim.SetBool("isMaddiFallingDownLeftRight", false);
		}

		if(m_A.IsName("climb") || m_A.IsName("startclimb") || m_A.IsName("endClimb"))
		{
			m_CapeAnim.SetBool("isMaddiClimbing", true);
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiClimbing", false);
		}

		if(collisions.below)
		{
			m_CapeAnim.SetBool("isMaddiOnGround", true);
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiOnGround", false);
		}

		if(m_A.IsName("flip"))
		{
			m_CapeAnim.SetBool("isMaddiFlipping", true);
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiFlipping", false);
		}

		if(m_A.IsName("armorOn"))
		{
			m_CapeAnim.SetBool("isMaddiArmorOn", true);
		}
		else
		{
			m_CapeAnim.SetBool("isMaddiArmorOn", false);
		}

        m_CapeAnim.SetInteger("MaddiAnimFrame", (int)m_FrameNum);

        // The cape draws in front of the body while climbing and behind it otherwise.
        if(onLadder || m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition") || m_A.IsName("startclimb"))
        {
            m_CapeScript.setNewSortOrder(m_Sprite.sortingOrder + 1);
        }
        else
        {
            m_CapeScript.setNewSortOrder(m_Sprite.sortingOrder - 1);
        }
        
        m_CapeAnim.SetInteger("MaddiAnimFrame", (int)m_FrameNum);
	}

    public int getHP()
    {
        return m_HP;
    }
    public int getSortOrder()
    {
        return m_Sprite.sortingOrder;
    }

	public string getSortLayer()
	{
		return m_Sprite.sortingLayerName;
	}
    /// <summary>
    /// The cape is kept one sorting order below the body.
    /// </summary>
    public void setSortOrder(int sort)
    {
        m_Sprite.sortingOrder = sort;
        if(hasCape)
            m_CapeScript.setNewSortOrder(sort - 1);
    }
    public void setSortLayer(string layer)
    {
        m_Sprite.sortingLayerName = layer;
        if(hasCape)
            m_CapeScript.setNewSortLayer(layer);

    }
    public float getGravity()
    {
        return gravity;
    }
    /// <summary>
    /// maxJumpVelocity is not recomputed, so jump height changes; example: gravity -25 with jump
    /// speed 20 reaches 400/50 = 8 units instead of 4.
    /// </summary>
    public void setGravity(float grav)
    {
        gravity = grav;
    }

    public bool isInKillZone()
    {
        return m_inKillZone;
    }


    /// <summary>
    /// Contact and movement state kept between frames; Reset clears per-frame contacts, while
    /// faceDir, velocityOld, movingPlatforms, fallingThroughPlatform and the control flags persist.
    /// </summary>
    public struct CollisionInfo {
		public bool above, below;
		public bool left, right;

		public bool jumpthrough;
		public bool walljump;
		public bool ladderjump;
		public bool ignorecontrols;
		public bool aircontrol;
		public bool onladder;
        public bool movingPlatforms;

		public bool climbingSlope;
		public bool descendingSlope;
		public float slopeAngle, slopeAngleOld;
		public Vector3 velocityOld;
		public int faceDir;
		public bool fallingThroughPlatform;

		public void Reset() {
			above = below = false;
			left = right = false;
			climbingSlope = false;
			descendingSlope = false;

			jumpthrough = false;
			walljump = false;
			
			// The previous angle is kept so HorizontalCollisions can tell a new slope from the one
			// already being climbed.
			slopeAngleOld = slopeAngle;
			slopeAngle = 0f;
		}
	}
}
