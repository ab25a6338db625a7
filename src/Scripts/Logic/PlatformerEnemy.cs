/*
 * Moves and runs a 2D platformer enemy whose movement is worked out by raycasts, not by the
 * physics engine. Input turns a wanted direction, jump and attack into a velocity per second, with
 * gravity, smoothing, wall slides and several jumps, then scales it by the frame delta and hands
 * it to Move. Move clamps the fall, runs the slope, horizontal and vertical collision passes,
 * calls characterMove for facing, crouching, attacks and ladders, and then translates the
 * transform once by accVelocity. Update refreshes the shared delta, decides whether the enemy
 * sleeps and runs characterUpdate, which handles animation flags, thrown projectiles, hit
 * flashing, knockback, damage and the death sequence. Trigger callbacks store ladders, slopes,
 * kill zones, moving platforms and incoming hits in fields that the next characterUpdate reads,
 * and OnEnable clears per-life state so a disabled object can be enabled again with full HP.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using EZObjectPools;

/// <summary>
/// The collision passes read raycastOrigins, skinWidth, horizontalRayCount, verticalRayCount, their
/// spacings and collisionMask from RaycastController. Awake and Start are overrides that must call
/// the base versions so that those values are set up.
/// </summary>
public class PlatformerEnemy : RaycastController
{
    private const float k_GroundedRadius = .5f;

    /// <summary>
    /// characterMove compares the absolute value of logicInput.x against this value to decide
    /// whether the Left, Right and LeftOrRight animator flags are cleared.
    /// </summary>
    private const float k_CeilingRadius = .01f; // Minimum horizontal input that counts as moving left or right

    /// <summary>
    /// Assigned through setShatterPool; characterUpdate takes one object from it at the enemy's
    /// position on the first dead frame, guarded by m_Shattered.
    /// </summary>
    private EZObjectPool shatterPool = null;
    /// <summary>
    /// Filled on demand in Update by looking up the shared pool named m_Weapon, and only when
    /// m_Atk_Spawn_Weapon is set; characterUpdate takes the thrown projectile from it.
    /// </summary>
    private EZObjectPool wepPool = null;
    /// <summary>
    /// The three wall jump vectors are used by Input while wall sliding: Climb when the input
    /// points into the wall, Off when there is no horizontal input, Leap otherwise. Each x is
    /// multiplied by -wallDirX, so it always pushes away from the wall.
    /// </summary>
    public Vector2 wallJumpClimb;
    public Vector2 wallJumpOff;
    public Vector2 wallLeap;
    /// <summary>
    /// Countdown in seconds that keeps a wall-sliding enemy held to the wall. It only decreases
    /// while the input points away from the wall, and landing sets it to zero.
    /// </summary>
    private float timeToWallUnstick;
    /// <summary>
    /// Derived in Start from maxJumpHeight and timeToJumpApex, and can be replaced through
    /// setGravity. It is negative, and Input adds it to velocity.y each frame, scaled by the delta.
    /// </summary>
    private float gravity;
    private float maxJumpVelocity;
    public float maxJumpHeight = 4;
    public float minJumpHeight = 1;
    public float timeToJumpApex = .4f;
    /// <summary>
    /// Smoothing times for Mathf.SmoothDamp in Input: the grounded value applies when
    /// collisions.below is true, the airborne value otherwise.
    /// </summary>
    public float accelerationTimeAirborne = .2f;
    public float accelerationTimeGrounded = .1f;
    [SerializeField] protected float moveSpeed = 8;
    /// <summary>
    /// Upper limit, in units per second, on downward speed while wall sliding. For example, with 3
    /// a velocity.y of -10 is raised to -3.
    /// </summary>
    public float wallSlideSpeedMax = 3;
    public float wallStickTime = .25f;

    /// <summary>
    /// Velocity in units per second, kept between Input calls. Input multiplies it by the frame
    /// delta before passing it to Move, so accVelocity holds a displacement for one frame, not a
    /// speed.
    /// </summary>
    private Vector3 velocity;
    /// <summary>
    /// State for SmoothDamp on velocity.x. The wall stick code zeroes it so the enemy does not
    /// drift off the wall.
    /// </summary>
    private float velocityXSmoothing;

    /// <summary>
    /// Input allows a jump while grounded, or while 0 &lt; m_JumpsTaken &lt; m_NumJumps. With 2, a
    /// ground jump sets m_JumpsTaken to 1, one air jump raises it to 2, and then no more jumps are
    /// allowed. A value of 0 blocks jumping, but a drop-through raises it to 1.
    /// </summary>
    [SerializeField] private int m_NumJumps = 2;            // Amount of jumps, not including ground
    /// <summary>
    /// Reset to 0 on landing. Move sets it to 1 when the enemy is airborne with no jump counted, so
    /// walking off a ledge uses up the ground jump.
    /// </summary>
    private int m_JumpsTaken = 0;

    /// <summary>
    /// Assigned to the GameObject layer in characterStart, and restored when the enemy leaves a
    /// ladder; ladder_Layer replaces it while climbing.
    /// </summary>
    [SerializeField] private int m_Layer = 18;              // Which layer to use (normally 18-Character)
    [SerializeField] private bool m_CanWallJump = false;
    [SerializeField] private bool m_CanWallSlide = false;
    [SerializeField] private bool m_AirControl = true;
    [SerializeField] private bool m_Attack_While_Move = false;
    [SerializeField] private bool m_Can_Throw = false;

    [SerializeField] private bool m_Can_Interrupt_Attack = false;
    [SerializeField] private bool m_Anim_Finished = false;
    [SerializeField] private float m_ClimbSpeed = 10;
    [SerializeField] private float m_MantleSpeed = 1;
    [SerializeField] private int ladder_Layer = 11;
    /// <summary>
    /// The four ladder offsets are added to ladderY, the position of the LadderTop or LadderBottom
    /// trigger touched most recently, when the enemy is snapped onto or off a ladder.
    /// </summary>
    [SerializeField] private float m_Ladder_Hop_Up = 2.5f;
    [SerializeField] private float m_Ladder_Drop_Down = .558f;
    [SerializeField] private float m_Ladder_Hop_Off = 1.4f;
    [SerializeField] private float m_Get_On_Ladder = 1.558f;
    /// <summary>
    /// characterMove starts an attack only while the shared pool count for the "projectile" tag is
    /// below this value. With 50 and 50 projectiles active, the attack input is dropped.
    /// </summary>
    [SerializeField] private int m_MaxWeaps = 50;

    // HP Stuff
    [SerializeField] private int m_HP = 1;
    /// <summary>
    /// While set, characterUpdate cancels knockback, raises HP to at least 1, deactivates any
    /// weapon or projectile that hit, and lifts the enemy 10 units when it is inside a kill zone.
    /// </summary>
    [SerializeField] private bool m_Invincible = false;
    /// <summary>
    /// knockbackTime is set to this value on each hit. Knockback and the flashing both end once it
    /// has counted down to zero.
    /// </summary>
    [SerializeField] private float m_Flash_Time = 2f;
    /// <summary>
    /// Seconds between alpha toggles while flashing. With m_Flash_Time 2 and a delay of .15, the
    /// sprite switches visibility about 13 times during one knockback.
    /// </summary>
    [SerializeField] private float m_FlashDelay = .15f;
    /// <summary>
    /// Applied as a negative limit both to velocity.y in Input, which is per second, and to
    /// accVelocity.y in Move, which is per frame.
    /// </summary>
    [SerializeField] private float m_Max_Fall_Speed = 20f;
    /// <summary>
    /// Both extras apply only to launched knockback: X is added to moveSpeed for the sideways push,
    /// and Y is added to maxJumpVelocity for the upward start speed.
    /// </summary>
    [SerializeField] private float m_Knockback_Extra_X = 0f;
    [SerializeField] private float m_Knockback_Extra_Y = 0f;
    /// <summary>
    /// When set, Move keeps only vertical velocity and clears jump, up, down, attack and targX, and
    /// Input zeroes horizontal input. Knockback, being held and death set it; landing or the end of
    /// knockback clears it.
    /// </summary>
    [SerializeField] private bool m_Ignore_Controls = false;
    [SerializeField] private bool m_Ignore_Controls_On_Start = false;
    /// <summary>
    /// Seconds the enemy stays dead before it is deactivated. It counts down only while HP is 0,
    /// and OnEnable restores it from m_StartDeathTime.
    /// </summary>
    [SerializeField] private float m_DeathTime = 0f;
    /// <summary>
    /// When false, the hit zone is retagged "Untagged" for the length of a knockback, and "Enemy"
    /// is restored when the knockback ends.
    /// </summary>
    [SerializeField] private bool m_HurtPlayer_WhileFlash = false;
    [SerializeField] private bool m_Knockback_When_Die = false;
    /// <summary>
    /// Overrides the facing-based direction: the push goes away from maddiTrans along x. This needs
    /// maddiTrans to be found before the first hit.
    /// </summary>
    [SerializeField] private bool m_Knockback_Away_From_Maddi = true;
    /// <summary>
    /// Only when set does Move replace the velocity during knockback with a sideways push plus an
    /// upward launch that decays under gravity.
    /// </summary>
    [SerializeField] private bool m_Knockback_Launch = false;
    /// <summary>
    /// True from the frame damage is applied until knockbackTime runs out. While it is true, no new
    /// damage is applied and Move uses the knockback branch.
    /// </summary>
    private bool m_Knocked_Back = false;
    /// <summary>
    /// Cleared on each hit so that Move sets knockedUp once per knockback instead of every frame.
    /// </summary>
    private bool m_KnockBack_Launched = false;
    /// <summary>
    /// Upward knockback speed in units per second. Move decreases it by gravity each frame, and
    /// Input sets it to 0 on any ceiling or floor contact.
    /// </summary>
    private float knockedUp = 0f;


    public float maxClimbAngle = 80;
    public float maxDescendAngle = 80;

    /// <summary>
    /// Set while the animator is in "shootDuck", or when attacking from "Crouch". Input cancels
    /// jumps while it is true, so a crouching attack cannot turn into a jump.
    /// </summary>
    private bool shootducked = false;

    private Transform m_Character;      // Character Transform
    private Transform m_GroundCheck;    // A position marking where to check if the player is grounded.
    private bool m_Grounded;            // Whether or not the player is grounded. (used to be public)
    private Transform m_CeilingCheck;   // A position marking where to check for ceilings
    private Animator m_Anim;            // Our Enemy's Animator
    private Animator m_CapeAnim;        // Our Enemy's Cape Animator
    private SpriteRenderer m_CapeSprite;
    private Rigidbody2D m_Rigidbody2D;
    protected bool m_FacingRight = false; // For determining which way the player is currently facing.
    /// <summary>
    /// While true, Move skips all collision passes and characterMove drives vertical motion from
    /// m_ClimbSpeed instead.
    /// </summary>
    private bool onLadder = false;  // Whether or not we are on the ladder.
    private bool wasOnLadder = false;
    /// <summary>
    /// Set and cleared by the LadderBottom and LadderTop triggers. The two flags decide whether the
    /// enemy may climb on, hop off, or is forced off a ladder when it runs or idles.
    /// </summary>
    private bool touchLadderBottom = false;     // Whether or not we are touching the bottom of a ladder.
    private bool touchLadderTop = false;        // Whether or not we are touching the top of a ladder.
    /// <summary>
    /// Copied from the ladder trigger's position on entry. These values stay in place after the
    /// trigger is left, so the snaps use the last ladder touched.
    /// </summary>
    private float ladderX = 0.0f;   // Our current ladder's X position
    private float ladderY = 0.0f;   // Our current ladder's Y position
    private float prevGrav = 0.0f;  // Our "regular" gravity (private because can't edit at runtime - need to change while on ladder)
    /// <summary>
    /// Running total of mantle animation advanced forward. Playing the mantle backwards takes
    /// m_MantleSpeed off it, which stops the rewind from going past the start of the animation.
    /// </summary>
    private float ladderRewind = 0.0f;
    /// <summary>
    /// Ensures the hop up to ladderY + m_Ladder_Hop_Up happens once per climb; it is cleared again
    /// while the enemy is in "climb" or "startclimb".
    /// </summary>
    private bool ladderHopUp = false;
    /// <summary>
    /// Set at the end of characterStart. Unity calls OnEnable before Start on first activation, so
    /// this flag keeps OnEnable from touching m_HitZone and m_Sprite before they are found.
    /// </summary>
    private bool animLoaded = false;
    /// <summary>
    /// Cached animator state for layer 0. It is refreshed in Move, characterUpdate, characterMove
    /// and capeUpdate; checkAnimName and checkAnimTag read this cached copy, while isAnimName and
    /// isAnimTag refresh it first.
    /// </summary>
    private AnimatorStateInfo m_A; // Animator State
    private AnimatorStateInfo m_CA;  // Cape Animator State
    private Transform m_Hand;
    private Transform m_HitZone = null;
    private bool haveThrown = false;
    /// <summary>
    /// Set by a trigger hit that was not blocked. The next characterUpdate turns it into damage and
    /// knockback unless the enemy is invincible, already knocked back or still hurt.
    /// </summary>
    private bool m_overlapBad = false;
    /// <summary>
    /// Counts down by the object delta in characterUpdate, clamped at 0. Flashing lasts while it is
    /// positive and m_Knocked_Back is true.
    /// </summary>
    private float knockbackTime = 0.0f;
    /// <summary>
    /// Time since the last alpha toggle; it is reset to 0 at each toggle.
    /// </summary>
    private float flashTimePassed = 0.0f;
    /// <summary>
    /// True while the sprite alpha is 0. Whenever the enemy is not flashing, or when it dies, a
    /// true value makes characterUpdate restore alpha 1.
    /// </summary>
    private bool flashHidden = false;
    private GameObject gameMaster = null;
    private GameMaster masterScript = null;
    private SpriteRenderer m_Sprite;    // Our Enemy's Sprite

    /// <summary>
    /// True when the last Weapon trigger was tagged "WeaponThrown". The object is kept in
    /// lastWeaponHitMe so it can be deactivated when it hits, is blocked or is not magic.
    /// </summary>
    private bool wasThrown = false;
    private GameObject lastWeaponHitMe = null;
    /// <summary>
    /// Projectile that touched the enemy most recently. When it is set, damage uses projDamage
    /// instead of m_PlayerDmg, and the projectile is deactivated once it has been handled.
    /// </summary>
    private GameObject lastProjectileHitMe = null;
    private int projDamage = 1;
    /// <summary>
    /// m_StartHP and m_StartDeathTime are captured in Awake, before any damage, so OnEnable can
    /// restore HP and the death timer on every re-enable.
    /// </summary>
    private int m_StartHP;
    private float m_StartDeathTime;

    /// <summary>
    /// Contact state shared by Move, the collision passes and Input. Input reads the values left by
    /// the previous Move (below, left, right, walljump, aircontrol, ignorecontrols) before it calls
    /// Move again.
    /// </summary>
    public CollisionInfo collisions;
    [HideInInspector]
    public Vector2 logicInput;
    /// <summary>
    /// Displacement for the current frame, in world units. Move builds it from zero each call, the
    /// collision passes shorten it, and a single transform.Translate applies it.
    /// </summary>
    private Vector3 accVelocity;
    /// <summary>
    /// Horizontal momentum per frame, used only without air control. A jump stores targX times the
    /// delta, and each later frame takes skinWidth times the delta off its size until it reaches 0;
    /// Move adds it after the collision passes while airborne.
    /// </summary>
    private float jumpVelX = 0f;

    /// <summary>
    /// Layers probed by the downward stair ray in HorizontalCollisions; only hits tagged "Bridge"
    /// lift the enemy.
    /// </summary>
    [SerializeField] private LayerMask bridgeMask = new LayerMask();
    /// <summary>
    /// Instance ID of the jump-through platform the enemy stands on, or -1 for none. DescendSlope
    /// and the slope check in VerticalCollisions count a JumpThrough hit only when it matches this
    /// ID.
    /// </summary>
    private int lastJumpThroughID = -1;
    /// <summary>
    /// Rigidbody of the bridge piece under the first vertical ray. It is cleared when no bridge was
    /// hit in a vertical pass, and FixedUpdate pushes it down.
    /// </summary>
    private Rigidbody2D bridgePiece;    // The bridge piece Maddi is standing on.
    /// <summary>
    /// Force applied each physics step to the current bridge piece.
    /// </summary>
    [SerializeField]private float bridgePushForce = 30f;    // Used to keep bridge pieces near the bottom.

    /// <summary>
    /// m_GroundTouchSlope and m_SlopeDir come from a "SlopeMeetsGround" trigger. They let the enemy
    /// ignore a JumpThrough edge at the foot of a slope, depending on the enemy's direction
    /// compared with the slope.
    /// </summary>
    private bool m_GroundTouchSlope = false;    // Have we touched the ground on a slope?
    private int m_SlopeDir = 1;                 // 1 for right slope, -1 for left slope
    /// <summary>
    /// Height above the bottom corner from which the stair ray is cast downward, and extra reach
    /// added to that ray. Steps up to about this height lift the enemy instead of blocking it.
    /// </summary>
    [SerializeField] private float stairClimbY = 0.2f;

    /// <summary>
    /// Name of the shared pool used for thrown projectiles when m_Atk_Spawn_Weapon is set.
    /// </summary>
    [SerializeField] private string m_Weapon = string.Empty;
    [SerializeField] private bool m_Atk_Spawn_Weapon = false;

    /// <summary>
    /// Damage taken from non-projectile hits and from a pogo, changed by setDamage. OnEnable resets
    /// it to 1.
    /// </summary>
    private int m_PlayerDmg = 1;

    /// <summary>
    /// Only when m_Can_Throw is false does this flag reset haveThrown during an attack state.
    /// </summary>
    [SerializeField] private bool m_MultiThrow = false;

    /// <summary>
    /// Input as it was when last passed to Move. When the enemy stands on a platform, Move uses it
    /// to keep the walk animation going without new input.
    /// </summary>
    private Vector2 lastInput;
    /// <summary>
    /// playerInput and playerJump are updated only on Move calls that are not platform-driven, so a
    /// platform call with zero input does not overwrite them. Input and characterMove read
    /// playerInput.y and playerInput.x for ladder and up checks.
    /// </summary>
    private Vector2 playerInput;
    private bool playerJump;

    /// <summary>
    /// Delay before ResetFallingThroughPlatform clears fallingThroughPlatform after a drop-through.
    /// This gives the enemy time to fall clear of the platform.
    /// </summary>
    [SerializeField] private float m_JumpthroughResetTime = 0.1f;

    /// <summary>
    /// Score added through the game master once, when the death timer runs out.
    /// </summary>
    [SerializeField] private int m_DeathScore = 100;
    /// <summary>
    /// m_ExplodesOnDeath, m_DeathExplodeTimer and the death sizes control repeated explosions while
    /// dead. The sizes are overwritten with the sprite bounds on the first dead frame.
    /// </summary>
    [SerializeField] private bool m_ExplodesOnDeath = true;
    [SerializeField] private float m_DeathExplodeTimer = 1f;
    [SerializeField] private float m_DeathSizeX = 1f;
    [SerializeField] private float m_DeathSizeY = 1f;
    /// <summary>
    /// Ensures souls, treasure and score are granted only once when the death timer ends.
    /// </summary>
    private bool m_SpawnedSouls = false;
    /// <summary>
    /// Set by any of the three kill zone tags and cleared on exit. While it is set, characterUpdate
    /// forces HP to 0, unless the enemy is invincible.
    /// </summary>
    private bool m_inKillZone = false;
    private bool m_instantKillZone = false;
    /// <summary>
    /// Seconds the "Ground" animator flag stays true after the enemy leaves the ground.
    /// fallTransTime holds the running countdown.
    /// </summary>
    [SerializeField] private float m_FallTransitionTime = 0f;
    [SerializeField] private bool m_CanClimbLadder = true;
    private float fallTransTime = 0.0f;
    /// <summary>
    /// m_wasFall and m_wasJump feed the landing logic in characterUpdate. m_wasJump is set by
    /// characterMove when a grounded jump starts.
    /// </summary>
    private bool m_wasFall = false;
    private bool m_wasJump = false;
    /// <summary>
    /// Sent to both the body and cape animators as the integer "MaddiAnimFrame"; the fractional
    /// part is dropped.
    /// </summary>
    [SerializeField] private float m_FrameNum = 0f; // Animation frame number passed on to the animators.

    [SerializeField] private bool m_HasCape = false;
    [SerializeField] private Transform m_Cape;
    private CapeDiem m_CapeScript;
    /// <summary>
    /// Guards the single shatter effect taken from shatterPool at death.
    /// </summary>
    private bool m_Shattered = false;
    /// <summary>
    /// Object from setSpawnShell, deactivated by killSpawnShell just before this enemy disables
    /// itself.
    /// </summary>
    private GameObject m_SpawnShell = null;
    /// <summary>
    /// Optional component that reports being held, chomped and pogoed. characterUpdate polls it
    /// each frame for control lock and damage.
    /// </summary>
    private DamageStatus m_Status;
    /// <summary>
    /// Records that this script set m_Ignore_Controls because of a hold, so release restores
    /// control only in that case.
    /// </summary>
    private bool heldByDog = false;
    /// <summary>
    /// Countdown between death explosions. It starts at 0, so the first explosion happens on the
    /// first dead frame, and then again every m_DeathExplodeTimer seconds.
    /// </summary>
    private float dethSplodeTime = 0f;
    /// <summary>
    /// Ensures the death size capture and the dying notification happen once per life; OnEnable
    /// clears it.
    /// </summary>
    private bool m_SetupDeathValues = false;
    /// <summary>
    /// When set, the sprite also flashes while hurtTime is positive, not only during knockback.
    /// </summary>
    [SerializeField] private bool m_FlashWhileHurt = false;
    /// <summary>
    /// hurtTime is set to this value on each hit. While it is positive, new hits are discarded and,
    /// with m_StunWhileHurt, Input zeroes the movement input.
    /// </summary>
    [SerializeField] private float m_HurtTime = 0.5f;
    [SerializeField] private bool m_StunWhileHurt = true;
    private float hurtTime = 0f;
    /// <summary>
    /// When set, only weapons whose name contains "Magic" or projectiles that report isMagic hurt.
    /// Other hits are deactivated in characterUpdate without dealing damage.
    /// </summary>
    [SerializeField] private bool m_OnlyMagicHurts = false;
    private bool wasHitByMagic = false;
    /// <summary>
    /// Blocking flags and tolerances are read in OnTriggerEnter2D. A hitter more than the tolerance
    /// away on the blocking side counts as blocked rather than as damage.
    /// </summary>
    [SerializeField] private bool m_BlocksFromFront = false;
    [SerializeField] private bool m_BlocksFromBack = false;
    [SerializeField] private float m_FrontTolerance = 0.2f;
    [SerializeField] private float m_BackTolerance = 0.2f;
    /// <summary>
    /// Set by a blocked hit. characterUpdate then deactivates the blocking weapon or projectile and
    /// clears the flag.
    /// </summary>
    private bool wasBlocked = false;
    /// <summary>
    /// With m_SpawnOnDie, the pool named m_DeadSpawnPoolName supplies one object at the enemy's
    /// position on death. If the pool is missing, it is created from Resources under "Enemies/" or
    /// "Enemies/Spawners/", chosen by the two type flags.
    /// </summary>
    [SerializeField] private bool m_SpawnOnDie = false;
    [SerializeField] private string m_DeadSpawnPoolName = string.Empty;
    [SerializeField] private bool m_IsSpawnEnemyType = false;
    [SerializeField] private bool m_IsSpawnSpawnerType = false;
    /// <summary>
    /// Looked up each awake frame until found. A pool created in characterUpdate is not assigned
    /// here, so the lookup runs again on the next frame.
    /// </summary>
    private EZObjectPool deadSpawnPool = null;
    private bool didSpawnOnDead = false;

    /// <summary>
    /// When set, Update keeps the enemy asleep while its sprite is not visible and the player is
    /// outside m_SleepDistance on either axis. Move, Input, characterUpdate and characterMove do
    /// nothing while asleep.
    /// </summary>
    [SerializeField] private bool m_SleepAwayFromMaddi = true;
    [SerializeField] private Vector2 m_SleepDistance = new Vector2(100f, 100f);
    /// <summary>
    /// Starts true, so nothing moves until the first Update has checked visibility and distance.
    /// </summary>
    private bool isSleep = true;

    /// <summary>
    /// Trigger of the moving platform the enemy has landed on, and its PlatformController found
    /// through the trigger's parent. Both are cleared on trigger exit.
    /// </summary>
    private Transform movPlat;
    private PlatformController platCtrl;
    /// <summary>
    /// Player transform taken from the game master once and kept, used for the sleep distance and
    /// for knockback away from the player.
    /// </summary>
    private Transform maddiTrans;
    /// <summary>
    /// Instance ID of the platform the enemy jumped from. It blocks landing on the same platform
    /// again until its trigger is exited, and while set it makes JumpThrough hits pass through.
    /// </summary>
    private int lastPlat = -1;  // ID of last platform touched.



    /// <summary>
    /// Start values are captured before base.Awake, while the serialized values are still the ones
    /// set in the inspector.
    /// </summary>
    public override void Awake() {
        m_StartHP = m_HP;
        m_StartDeathTime = m_DeathTime;
        base.Awake();
    }

    /// <summary>
    /// Clears per-life state so a deactivated enemy, for example one that has died, comes back with
    /// full HP, no knockback, no pending hits and a reset death timer. The animator is fetched and
    /// rebound here, because on first activation this runs before Start.
    /// </summary>
    void OnEnable(){
        hurtTime = 0f;
        m_PlayerDmg = 1;

        m_SpawnedSouls = false;
        m_inKillZone = false;
        m_instantKillZone = false;
        accVelocity = new Vector3(0f, 0f, 0f);
        velocity = new Vector3(0f, 0f, 0f);
        lastJumpThroughID = -1;
        jumpVelX = 0f;

        m_overlapBad = false;

        m_Knocked_Back = false;

        m_HP = m_StartHP;
        m_DeathTime = m_StartDeathTime;

        didSpawnOnDead = false;
        heldByDog = false;

        m_Shattered = false;
        
        wasThrown = false;
        lastWeaponHitMe = null;
        projDamage = 1;
        lastProjectileHitMe = null;

        haveThrown = false;

        m_SetupDeathValues = false;

        // Clears contacts left over from the previous life; the flags that Reset leaves alone,
        // such as movingPlatforms and fallingThroughPlatform, keep their old values.
        collisions.Reset();

        m_Ignore_Controls = m_Ignore_Controls_On_Start;
        if (m_Anim == null)
        {
            m_Anim = GetComponent<Animator>();
        }
        if (m_Anim != null && !m_Anim.isInitialized)
        {
            m_Anim.Rebind();
        }

        // Only on re-enable: the hit zone is tagged as "Enemy" again, the animator is sent to its
        // Reset path and the sprite is hidden. characterUpdate clears Reset and shows the sprite
        // again once the animator reaches "Idle".
        if (animLoaded && m_Anim.isInitialized)
        {
            m_HitZone.gameObject.tag = "Enemy";
            m_Anim.SetBool("Reset", true);
            m_Anim.SetBool("GoToDeath", false);
            m_Anim.SetBool("BackToIdle", false);
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 0);
        }
    }

    // Use this for initialization
    public override void Start()
    {

        // Kinematic jump terms: gravity = -2h / t² and v = |g| · t. With a height of 4 and an apex
        // time of .4, gravity is -8 / .16 = -50, and the jump velocity is 50 × .4 = 20.
        gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
        maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;

        // References must be found before base.Start and before any Update, because Update reads
        // m_Sprite and Move reads m_Anim.
        characterStart();
        if (m_Anim != null && !m_Anim.isInitialized)
        {
            m_Anim.Rebind();
        }
        base.Start();

        // Gives HorizontalCollisions a direction on the first frame, before any horizontal
        // movement has set one.
        collisions.faceDir = 1;
    }

    /// <summary>
    /// Convenience overload that moves by a displacement with zero input and no jump, attack or
    /// ladder flags.
    /// </summary>
    public void Move(Vector3 vel, bool standingOnPlatform)
    {
        Move(vel, Vector2.zero, standingOnPlatform);
    }

    /// <summary>
    /// Moves the enemy by vel, a displacement for one frame, after collision resolution. Ladders
    /// and climb transitions skip collisions entirely. Otherwise the passes run in the order moving
    /// platform snap, control and knockback overrides, descend, horizontal, vertical, and a second
    /// horizontal pass after landing. characterMove then adjusts animation and ladder state, and
    /// one Translate applies the result.
    /// </summary>
    public void Move(Vector3 vel, Vector2 input, bool standingOnPlatform = false, bool jump = false, bool up = false,
        bool down = false, bool attack = false, float targX = 0)
    {
        // While asleep nothing is updated, including the collision flags, so Input's checks use
        // stale contacts until the enemy wakes.
        if (!isSleep)
        {
            // Added 10/19 - Accumulate velocity before moving, so we aren't splitting up Translate() calls
            accVelocity = new Vector3(0f, 0f, 0f);

            // A platform-driven call has zero input, so storing it would erase the last real input
            // read by Input and characterMove.
            if (!standingOnPlatform)
            {
                playerInput = input;
                playerJump = jump;
            }

            // Kept so that HorizontalCollisions can restore the unadjusted velocity when a climb
            // interrupts a slope descent.
            collisions.velocityOld = vel;
            logicInput = input;

            // On a ladder, or during the climb transition, the enemy ignores geometry and only
            // characterMove's ladder code moves it.
            if (!onLadder && !m_Anim.GetBool("ClimbTransition"))
            {

                // Ground contact from the previous pass, saved before Reset wipes it. It drives
                // the duck stop and the jump momentum rules below.
                bool wasGround = collisions.below;

                UpdateRaycastOrigins();
                collisions.Reset();

                //When standing on moving platforms, we don't want the RayCast detection to take over.
                if (collisions.movingPlatforms && movPlat != null && !m_Knocked_Back)
                {
                    // On a moving platform the raycasts are replaced: the enemy is marked
                    // grounded, moved by the platform's x change since its last position and
                    // snapped to the platform's y. For example, a platform that went from x 3.0 to
                    // 3.2 carries the enemy 0.2 to the right.
                    collisions.below = true;
                    collisions.jumpthrough = true;

                    if (platCtrl == null)
                    {
                        // Looked up once per platform; OnTriggerExit2D clears it so the next
                        // platform gets its own controller.
                        platCtrl = movPlat.parent.gameObject.GetComponent<PlatformController>();
                    }

                    float xDif = platCtrl.getCurrPos().x - platCtrl.getLastPos().x;

                    transform.position = new Vector3(transform.position.x + xDif, movPlat.position.y, transform.position.z);

                }

                // Only the vertical part of vel is kept, so gravity and falling still apply while
                // the enemy is held, knocked back or dead.
                if (m_Ignore_Controls && !standingOnPlatform)
                {
                    vel = new Vector3(0f, vel.y, 0f);
                    input = new Vector2(0f, 0f);
                    logicInput = input;
                    jump = false;
                    up = false;
                    down = false;
                    attack = false;
                    targX = 0f;
                }
                // Direction starts at +1, is flipped to -1 when facing right so the push goes
                // backwards, and is replaced by the side away from maddiTrans when
                // m_Knockback_Away_From_Maddi is set.
                if (m_Knocked_Back)
                {
                    float knock_Dir_Mod = 1f;

                    if (m_FacingRight)
                    {
                        knock_Dir_Mod = -1.0f;  // Knock BACK, so have to mod against the faceDir
                    }

                    if (m_Knockback_Away_From_Maddi)
                    {
                        if (transform.position.x < maddiTrans.position.x)
                        {
                            knock_Dir_Mod = -1.0f;
                        }
                        else
                        {
                            knock_Dir_Mod = 1.0f;
                        }


                    }



                    // Runs once per knockback, because damage clears m_KnockBack_Launched. The
                    // upward speed is maxJumpVelocity plus the Y extra if the hit was survived or
                    // m_Knockback_When_Die allows it, otherwise 0.
                    if (!m_KnockBack_Launched)
                    {
                        if (m_Knockback_Launch)
                        {
                            if (m_HP > 0 || m_Knockback_When_Die)
                            {
                                knockedUp = maxJumpVelocity + m_Knockback_Extra_Y;
                            }
                            else
                            {
                                knockedUp = 0f;
                            }

                        }
                        else
                        {
                            knockedUp = 0f;
                        }

                        m_KnockBack_Launched = true;
                    }



                    if (m_Ignore_Controls)
                    {
                        if (m_HP > 0 || m_Knockback_When_Die)
                        {
                            if (m_Knockback_Launch)
                            {

                                // The launch replaces vel entirely. With moveSpeed 8, extras 0 and
                                // a delta of .02, x is ±0.16 per frame, and y starts at 20 × .02 =
                                // 0.4 with the defaults, then falls as gravity lowers knockedUp by
                                // 1 each frame.
                                vel = new Vector3(knock_Dir_Mod * (moveSpeed + m_Knockback_Extra_X) * EZObjectPool.getObjDelta(),
                                    knockedUp * EZObjectPool.getObjDelta(), 0f);
                                knockedUp += gravity * EZObjectPool.getObjDelta();
                            }
                        }
                    }
                    // A dead enemy without m_Knockback_When_Die stops moving. accVelocity is also
                    // zeroed, though vel is added to it just after.
                    if (m_HP <= 0 && !m_Knockback_When_Die)
                    {
                        accVelocity.x = 0f;
                        accVelocity.y = 0f;
                        vel.x = 0f;
                        vel.y = 0f;
                    }
                }
                else
                {
                    // Holding down on the ground stops horizontal movement so the enemy crouches
                    // in place.
                    if (down)
                    {
                        if (wasGround)
                        {
                            vel.x = 0f;
                        }
                    }
                    
                }

                // All movement for this frame is collected here so that the collision passes and
                // Translate see a single displacement.
                accVelocity += vel;

                // Fall clamp on this frame's displacement, using the same limit as the velocity
                // clamp in Input.
                if (accVelocity.y < -1f * m_Max_Fall_Speed)
                {
                    accVelocity.y = -1f * m_Max_Fall_Speed;
                }



                // Facing for the horizontal rays follows the last nonzero horizontal movement and
                // is kept while standing still.
                if (accVelocity.x != 0){
                    collisions.faceDir = (int)Mathf.Sign(accVelocity.x);
                }
                

                if (wasGround)
                {
                    jumpVelX = 0f;
                    if (down)
                    {
                        accVelocity.x = 0f;
                    }
                }

                // Without air control the horizontal movement in the air comes from jumpVelX. It
                // is captured from targX at the jump and then shrunk by skinWidth times the delta
                // each frame, keeping its sign. For example, 0.16 with a skinWidth of .015 and a
                // delta of .02 becomes 0.1597.
                if (!m_AirControl)
                {
                    if (jump)
                    {
                        jumpVelX = targX * EZObjectPool.getObjDelta();
                    }
                    else
                    {
                        jumpVelX = Mathf.Sign(jumpVelX) * Mathf.Max(Mathf.Abs(jumpVelX) - skinWidth * EZObjectPool.getObjDelta(), 0f);
                    }
                }


               // The slope descent check runs only when moving down; it may set below and bend the
               // displacement along the slope.
               if (accVelocity.y < 0)
                {
                    DescendSlope(ref accVelocity);
                }

                // Horizontal runs first so that slope climbing can set vel.y before the vertical
                // pass measures it.
                HorizontalCollisions(ref accVelocity, jump, down, up);


                // A second horizontal pass after landing rechecks walls with the x that the
                // vertical slope code may have changed.
                if (accVelocity.y != 0)
                {
                    VerticalCollisions(ref accVelocity, jump, down, up);
                    if (collisions.below)
                    {
                        HorizontalCollisions(ref accVelocity, jump, down, up);
                    }
                }

                // Stored jump momentum is added only while airborne both before and after this
                // frame's collision passes, and after those passes have run.
                if (!m_AirControl && !wasGround && !collisions.below)
                {
                    accVelocity.x += jumpVelX;

                }

                // A platform-driven call keeps the enemy grounded. It replays lastInput into
                // logicInput so the walk animation continues, unless the enemy had no horizontal
                // input or is ignoring controls.
                if (standingOnPlatform)
                {
                    collisions.below = true;
                    if (m_Ignore_Controls || lastInput.x == 0f)
                    {
                        vel.x = 0f;
                    }
                    else
                    {
                        logicInput = lastInput;
                    }
                }

            }
            else
            {
                // The ladder path passes zero horizontal movement to characterMove; climbing
                // displacement is set there instead.
                vel.x = 0f;
            }

            // During climb states the horizontal movement is cancelled after collisions as well,
            // so the enemy stays on the ladder column.
            m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
            if (m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition") || m_A.IsName("startclimb"))
            {
                vel.x = 0f;
                accVelocity.x = 0f;
            }




            // characterMove can overwrite accVelocity (ladder snaps and crouch or attack stops),
            // so it must run before Translate.
            characterMove(vel.x, jump, up, down, attack);



            // Translate uses local space by default. The character art is flipped on the child
            // "Character", not on this transform.
            transform.Translate(accVelocity);

            // Walking off a ledge counts as having used the ground jump, so only the air jumps are
            // left.
            if (!collisions.below && m_JumpsTaken <= 0)
            {
                m_JumpsTaken = 1;
            }

            // Copied into collisions so that Input, which runs before the next Move, can read
            // these flags.
            collisions.ignorecontrols = m_Ignore_Controls;
            collisions.aircontrol = m_AirControl;


        }
    }

    /// <summary>
    /// Turns a wanted direction into velocity and calls Move with it scaled by the frame delta. It
    /// relies on the collision flags from the previous Move for grounding, walls and jump rules,
    /// then uses the new contacts to reset jumps and zero vertical speed. It does nothing while the
    /// enemy sleeps.
    /// </summary>
    public void Input(Vector2 input, bool jump = false, bool attack = false)
    {
        if (!isSleep)
        {
            bool up = false;
            bool down = false;

            // A copy of the raw input, restored before Move when there is no air control and the
            // enemy is airborne, so the animation still sees it even though movement ignores it.
            Vector2 fixedInput = new Vector2(input.x, input.y);
            // While hurt and stunned, both the raw input and the copy are zeroed, so the enemy
            // neither moves nor turns.
            if (m_StunWhileHurt && hurtTime > 0f)
            {
                fixedInput = new Vector2(0f, 0f);
                input.x = 0f;
                input.y = 0f;
            }

            // Works on a copy of the smoothing state so this preview does not advance the real
            // SmoothDamp. The result is used only for an airborne jump without air control.
            float targetVelocityXSmoothing = velocityXSmoothing;
            float targetVelocityX = Mathf.SmoothDamp(velocity.x, input.x * moveSpeed, ref targetVelocityXSmoothing, accelerationTimeAirborne);
            // -1 for a wall on the left and 1 otherwise, which includes having no wall at all.
            int wallDirX = (collisions.left) ? -1 : 1;
            // Vertical input above skinWidth, or a stored upward playerInput, counts as up, while
            // down needs -0.1 or lower. Small stick noise sets neither.
            if (input.y > skinWidth || playerInput.y > skinWidth) // Moving UP... if so, don't want to do some things below
            {
                up = true;
            }
            if (input.y < -.1f)
            {
                down = true;
            }

            // Don't let Maddi move while ignore_controls
            if (collisions.ignorecontrols || (!collisions.aircontrol && !collisions.below))
            {
                // If Maddi isn't really controlling, just ignore all controls.
                input = new Vector2(0f, 0f);
            }

            // Also sent to Move as targX, where a jump without air control turns it into the
            // stored horizontal momentum.
            float targetVelocityXInput = input.x * moveSpeed;
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityXInput, ref velocityXSmoothing,
                (collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);

            // Landing ends any wall stick countdown.
            if (collisions.below && timeToWallUnstick > 0)
            {
                timeToWallUnstick = 0f;
            }
            
            // A slide needs a side contact, no ground, downward speed and m_CanWallSlide. The
            // downward speed is capped at wallSlideSpeedMax.
            bool wallSliding = false;
            if (collisions.left || collisions.right)
            {
                if (!collisions.below && velocity.y < 0 && m_CanWallSlide)
                {
                    wallSliding = true;

                    if (velocity.y < -wallSlideSpeedMax)
                    {
                        velocity.y = -wallSlideSpeedMax;
                    }

                    // While the countdown is positive, horizontal motion is zeroed, and only
                    // pressing away from the wall uses it up. With the wall on the left (wallDirX
                    // -1), input.x 1 counts down, while input.x -1 or 0 refills it to
                    // wallStickTime.
                    if (timeToWallUnstick > 0)
                    {
                        velocityXSmoothing = 0f;
                        velocity.x = 0f;
                        accVelocity.x = 0f;

                        if (input.x != wallDirX && input.x != 0)
                        {
                            timeToWallUnstick -= EZObjectPool.getObjDelta();
                        }
                        else
                        {
                            timeToWallUnstick = wallStickTime;
                        }
                    }
                    else
                    {
                        timeToWallUnstick = wallStickTime;
                    }
                }
            }

            /**
             * If we press shoot or anything, we want to prevent jumping if...
             * Maddi is shooting and ducking (remember we are not currently touching ground in this part of code)
             * or if Maddi is ducking and we are shooting.
             */
            if (jump)
            {
                // A jump press is cancelled in any of these cases: while duck shooting, when
                // attacking from a crouch, when attacking with down on the ground, after a crouch
                // shot, or while at the top of a ladder, where up and jump are used to mount the
                // ladder instead.
                if (m_A.IsName("shootDuck"))
                {
                    
                    jump = false;
                }

                if (attack && m_A.IsName("Crouch"))
                {
                    jump = false;
                }

                if (down && attack && collisions.below) // So we can jump when standing
                {
                    jump = false;
                }

                if (shootducked)
                {
                    jump = false;
                }

                if (touchLadderTop)
                {
                    jump = false;
                }
            }

            //Jump
            if (jump && m_NumJumps > 0)
            {
                // Wall jumps need the slide, a surface tagged "WallJumpable", m_CanWallJump and
                // control. They count as the first jump, so the normal jump check below can then
                // add one more if m_NumJumps is larger.
                if (wallSliding && collisions.walljump && m_CanWallJump && !collisions.ignorecontrols)
                {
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
                    m_JumpsTaken = 1;
                }

                // Ground jumps are always allowed; air jumps need at least one jump already taken
                // and fewer than m_NumJumps.
                if (collisions.below || (m_JumpsTaken > 0 && m_JumpsTaken < m_NumJumps))
                {
                    if (!collisions.ignorecontrols)
                    {
                        // Holding down on a jump-through or moving platform skips the upward
                        // velocity, so the press becomes a drop-through that VerticalCollisions
                        // carries out.
                        if (!(collisions.movingPlatforms || collisions.jumpthrough) || !down)
                        {
                            velocity.y = maxJumpVelocity;
                        }

                        // Without air control an airborne jump takes the previewed smoothed speed,
                        // so the direction can change only at a jump.
                        if (!collisions.aircontrol && !collisions.below)
                        {
                            velocity.x = targetVelocityX;
                        }
   

                        // Leaving the platform: the IDs and flags are cleared, and lastPlat stops
                        // the enemy from landing straight back on the platform it just left.
                        collisions.jumpthrough = false;
                        collisions.movingPlatforms = false;
                        if (movPlat != null)
                        {
                            lastPlat = movPlat.gameObject.GetInstanceID();
                        }
                        
                        m_JumpsTaken++;
                    }
                }
            }
            // If we are JUMPING from ladder...
            if (collisions.ladderjump)
            {
                // characterMove sets ladderjump when jumping off a ladder; it is handled here once
                // and counts as the ground jump.
                velocity.y = maxJumpVelocity;
                collisions.ladderjump = false;
                m_JumpsTaken = 1;
            }

            // Gravity is applied after the jump speed so the first frame already arcs; fall speed
            // is then clamped in units per second.
            velocity.y += gravity * EZObjectPool.getObjDelta();
            if (velocity.y < -1f * m_Max_Fall_Speed)
            {
                velocity.y = -1f * m_Max_Fall_Speed;
            }

            if (!collisions.aircontrol && !collisions.below)
            {
                input = fixedInput;
            }



            // Stored after the filters above, so platform-driven moves replay the input the enemy
            // actually used.
            lastInput = new Vector2(input.x, input.y);
            Move(velocity * EZObjectPool.getObjDelta(), input, false, jump, up, down, attack, targetVelocityXInput);

            // Jumps reset only when landing with no upward speed, so the jump frame itself does
            // not reset the counter.
            if (collisions.below && velocity.y <= 0)
            {
                m_JumpsTaken = 0;
            }

            // A hit ceiling or floor stops vertical speed, including the knockback launch, so the
            // enemy does not keep pushing into the surface.
            if (collisions.above || collisions.below)
            {
                knockedUp = 0f;
                velocity.y = 0f;
                accVelocity.y = 0f;
            }
        }


    }

    /// <summary>
    /// In FixedUpdate, Time.deltaTime returns the fixed timestep, so the shared delta is set to the
    /// physics step here and back to the frame time in Update.
    /// </summary>
    private void FixedUpdate()
    {

        EZObjectPool.UpdateDeltas(Time.deltaTime);


        // Runs every physics step while the last vertical pass found a bridge piece under the
        // first ray.
        if (bridgePiece != null)
        {
            bridgePiece.AddForce(Vector2.down * bridgePushForce);   // This way, bridges don't float to the top of screen
        }

    }

    /// <summary>
    /// Each frame: refresh the shared delta, find the game master, the weapon pool and the player
    /// once, decide whether to sleep, then run characterUpdate. The collision flags are copied at
    /// the end so the next Input sees the values set during this frame.
    /// </summary>
    private void Update()
    {
        EZObjectPool.UpdateDeltas(Time.deltaTime);
        
        // The lookup by tag is repeated each frame until an object tagged "GameMaster" exists;
        // masterScript is set only when it does.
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

        if (m_Atk_Spawn_Weapon)
        {
            if (wepPool == null)
            {
                wepPool = EZObjectPool.GetSharedPool(m_Weapon);
            }
        }

        if (maddiTrans == null && masterScript != null)
        { //  We store this so that we don't indefinitely call the FindMaddi() method.
            maddiTrans = masterScript.getPlayerTransform();
        }

        // Awake if visible or never allowed to sleep. Otherwise the enemy is awake only inside the
        // distance box. With a 100 × 100 box, a player 80 units away sideways and 20 vertically
        // wakes it, while 120 sideways does not.
        if (m_Sprite.isVisible || !m_SleepAwayFromMaddi)
        {
            isSleep = false;
        }
        else
        {
            if (maddiTrans != null && Mathf.Abs(transform.position.x - maddiTrans.position.x) < m_SleepDistance.x && Mathf.Abs(transform.position.y - maddiTrans.position.y) < m_SleepDistance.y)
            {
                isSleep = false;
            }
            else
            {
                isSleep = true;
            }
            
        }

        // Copied before characterUpdate so the collision state shows whether the enemy is on a
        // ladder this frame.
        collisions.onladder = onLadder;


        characterUpdate();


        collisions.ignorecontrols = m_Ignore_Controls;
        collisions.aircontrol = m_AirControl;


    }

    /// <summary>
    /// Resolves horizontal movement. When moving down or level, a downward stair ray can first lift
    /// the enemy onto a bridge step. Then rays from the bottom corner on the facing side upward
    /// shorten vel.x at walls, start slope climbs from the bottom ray, and let jump-through sides
    /// and bridges pass. Each hit shortens later rays, so the nearest obstacle wins.
    /// </summary>
    void HorizontalCollisions(ref Vector3 vel, bool jmp = false, bool dwn = false, bool up = false)
    {


        // Direction comes from collisions.faceDir, not from vel.x, so a still enemy still probes
        // the side it faces.
        float _faceDir = collisions.faceDir;
        float _rayLength = Mathf.Abs(vel.x) + skinWidth;

        // When the movement is smaller than the skin, the rays still reach 0.2, so walls next to
        // the enemy are found and the left and right contacts stay set.
        if (Mathf.Abs(vel.x) < skinWidth)
        {
            _rayLength = 0.2f;
        }

        // The stair probe runs only when not rising, so a jump can pass up through bridge pieces.
        if (vel.y <= 0)
        {
            Vector2 HorizontalOrigin = (_faceDir == -1) ? raycastOrigins.bottomLeft :
                raycastOrigins.bottomRight;

            // Distance from the pivot to the bottom corner. For example, a pivot at y 5 with the
            // bottom at 4 gives 1, so a step top at 4.1 puts the pivot at 5.1.
            float playerYBottomBound = Mathf.Abs(transform.position.y - HorizontalOrigin.y);

            // The ray starts stairClimbY above the feet, at the spot the enemy will reach this
            // frame, and reaches that height plus this frame's fall and the skin, so it finds step
            // tops between the feet and that height.
            float stairRayLength = Mathf.Abs(vel.y) + skinWidth + stairClimbY;

            HorizontalOrigin += Vector2.up * stairClimbY;
            if (_faceDir == 1)
            {

                HorizontalOrigin += Vector2.right * vel.x;
            }
            else
            {
                HorizontalOrigin += Vector2.left * Mathf.Abs(vel.x);
            }

            // FIRE RAY
            RaycastHit2D _stairHit = Physics2D.Raycast(HorizontalOrigin, Vector2.down, stairRayLength, bridgeMask);
            Debug.DrawRay(HorizontalOrigin, Vector2.down * stairRayLength, Color.magenta);
            if (_stairHit)
            {


                // Only colliders tagged "Bridge" lift the enemy, and only upward: an enemy already
                // above the step top is left where it is.
                if (_stairHit.collider.tag == "Bridge")
                {
                    if (transform.position.y < _stairHit.point.y + playerYBottomBound)
                    {

                        transform.position = new Vector3(transform.position.x, _stairHit.point.y + playerYBottomBound, transform.position.z);
                        collisions.below = true;
                    }
                }

            }

        }







        // Rays are spaced horizontalRaySpacing apart from the bottom corner upward; i == 0 is the
        // foot ray that handles slopes and jump-through tops.
        for (int i = 0; i < horizontalRayCount; i++)
        {
            Vector2 rayOrigin = (_faceDir == -1) ? raycastOrigins.bottomLeft :
                raycastOrigins.bottomRight;

            rayOrigin += Vector2.up * (horizontalRaySpacing * i);

            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * _faceDir, _rayLength, collisionMask);


            Debug.DrawRay(rayOrigin, Vector2.right * _faceDir * _rayLength, Color.red);

            // While already climbing, x is recomputed from the climb height: x = y / tan(angle).
            // On a 45° slope with vel.y 0.1 that is 0.1 in the direction of movement.
            if (collisions.climbingSlope)
            {
                vel.x = vel.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(vel.x);
            }

            if (hit)
            {
                // Added 10/19: Distance 0 means we are overlapping into something.
                // Must have been a platform... and we want to overlap as we go up.
                if (hit.distance == 0)
                {
                    // A zero-distance hit means the enemy already overlaps the collider, so the
                    // enemy keeps moving through it instead of being pushed out.
                    continue;
                }

                // Bridges never block sideways; the stair probe above handles them.
                if (hit.collider.tag == "Bridge")
                { // If we're ignoring bridges, then move along!
                    continue;
                }

                // An "EnemyNoDrop" surface clears jumpthrough so Input does not treat holding down
                // there as a drop-through.
                if (hit.collider.tag == "EnemyNoDrop") {
                    collisions.jumpthrough = false;
                }

                if (hit.collider.tag == "JumpThrough")
                {
                    // Only the foot ray uses a jump-through platform, and only to mark standing on
                    // it. Its upper rays pass through, so the enemy can walk through the
                    // platform's sides.
                    if (i == 0)
                    {
                        collisions.jumpthrough = true;
                        // The && binds tighter than ||: at a slope foot the hit is skipped either
                        // when descending on the ground without up, or when facing away from the
                        // slope direction.
                        if ((!up && m_Grounded && vel.y < 0 || _faceDir != m_SlopeDir) && m_GroundTouchSlope)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }

                }

                // Set again on every blocking hit, so the value comes from the last ray that
                // reached this point.
                if (hit.collider.tag == "WallJumpable")
                {
                    collisions.walljump = true;
                }
                else
                {
                    collisions.walljump = false;
                }

                // Angle between the surface normal and world up: 0 for flat ground, 90 for a
                // vertical wall.
                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);

                if (i == 0 && slopeAngle <= maxClimbAngle)
                {

                    // A climb that interrupts a descent restores the original velocity, because
                    // DescendSlope has already bent it.
                    if (collisions.descendingSlope)
                    {
                        collisions.descendingSlope = false;
                        vel = collisions.velocityOld;
                    }
                    float distanceToSlopeStart = 0;
                    // On a new slope, the gap before it is removed so the climb starts at the
                    // slope, and it is added back after. With distance .3, skin .015 and vel.x .5,
                    // the climb uses .215 and .285 is then added on flat.
                    if (slopeAngle != collisions.slopeAngleOld)
                    {
                        distanceToSlopeStart = hit.distance - skinWidth;
                        vel.x -= distanceToSlopeStart * _faceDir;
                    }


                    bool dropthrough = false;
                    if (jmp && dwn)
                    {
                        dropthrough = true;
                    }

                    // If we are on a platform still, then don't fall through.
                    if (lastPlat != -1)
                    {
                        // Standing on a platform that was just jumped from also counts as dropping
                        // through, so ClimbSlope can clear a held jump-through ID.
                        dropthrough = true;
                    }

                    ClimbSlope(ref vel, slopeAngle, dropthrough);
                    vel.x += distanceToSlopeStart * _faceDir;

                }

                // Walls, and slopes steeper than maxClimbAngle, block: x is cut to the hit
                // distance minus the skin, and the ray is shortened so later rays only catch
                // closer walls. While climbing, y is rescaled to the shorter x so the step stays
                // on the slope.
                if (!collisions.climbingSlope || slopeAngle > maxClimbAngle)
                {
                    vel.x = (hit.distance - skinWidth) * _faceDir;
                    _rayLength = hit.distance;

                    if (collisions.climbingSlope)
                    {
                        vel.y = Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(vel.x);
                    }

                    collisions.left = _faceDir == -1;
                    collisions.right = _faceDir == 1;
                }
            }
        }
    }

    /// <summary>
    /// Resolves vertical movement with rays from the bottom or top edge, shifted by vel.x. It stops
    /// at floors and ceilings, records bridge pieces and jump-through IDs, starts drop-throughs,
    /// and lets platforms be passed from below. When climbing, a final side ray catches a change of
    /// slope within this frame.
    /// </summary>
    void VerticalCollisions(ref Vector3 vel, bool jmp = false, bool dwn = false, bool up = false)
    {

        // The sign of vel.x; Mathf.Sign of 0 is 1 in Unity, so a still enemy counts as moving
        // right here.
        float _faceDir = Mathf.Sign(vel.x);
        float _faceVertical = Mathf.Sign(vel.y);
        float _rayLength = Mathf.Abs(vel.y) + skinWidth;
        // Tracks whether any bridge was met this pass; when none was, bridgePiece is cleared after
        // the loop.
        bool doAddBridge = false;

        for (int i = 0; i < verticalRayCount; ++i)
        {
            Vector2 rayOrigin = (_faceVertical == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;

            // Shifted by vel.x so the rays test where the body will be after the horizontal move
            // already allowed for this frame.
            rayOrigin += Vector2.right * (verticalRaySpacing * i + vel.x);

            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * _faceVertical, _rayLength, collisionMask);

            Debug.DrawRay(rayOrigin, (Vector2.up * _faceVertical) * _rayLength, Color.red);
            if (hit)
            {
                if (i == 0 && hit.transform.gameObject.layer == LayerMask.NameToLayer("Bridge"))
                {
                    // If we hit a bridge, and it's on the first ray, make this our bridge.  Only DO WITH FIRST Ray, because we don't
                    // want to get bridges that we're kind of touching but not wanting to.
                    if (!doAddBridge)
                    {
                        Transform objHit = hit.collider.gameObject.transform;


                        bridgePiece = objHit.GetComponent<Rigidbody2D>();


                        doAddBridge = true;
                    }
                }

                // A no-drop surface on a solid layer ends any jump-through standing state.
                if (hit.collider.tag == "EnemyNoDrop")
                {
                    int lay = hit.transform.gameObject.layer;
                    if (lay == LayerMask.NameToLayer("AnyGrounds") || 
                        lay == LayerMask.NameToLayer("Walls") ||
                        lay == LayerMask.NameToLayer("Bridge"))
                    {
                        lastJumpThroughID = -1;
                    }
                }
                else if (hit.collider.tag == "JumpThrough")
                {

                    // Jump-through platforms are one-way: rays going up, or starting inside the
                    // platform, ignore them and clear the stored ID.
                    if (_faceVertical == 1 || hit.distance == 0)
                    {
                        lastJumpThroughID = -1;
                        continue;
                    }


                    // Reached only by downward rays, so this is always true here; the same
                    // precedence as in HorizontalCollisions applies to the next check.
                    collisions.jumpthrough = (_faceVertical == -1);


                    if ((!up && vel.y < 0 || _faceDir != m_SlopeDir) && (vel.x >= 0.1 || vel.x <= -0.1) && m_GroundTouchSlope)
                    {
                        continue;
                    }

                    // While falling through, or just after jumping from a platform, downward hits
                    // on jump-throughs are ignored so the enemy keeps falling.
                    if (collisions.fallingThroughPlatform || lastPlat != -1)
                    {
                        // Added 06/21/2017
                        // Allows us to "dropthrough" top of platforms while on ladders.
                        // In addition, if we are on a platform, we don't want to allow the player to escape his destiny.
                        lastJumpThroughID = -1;
                        continue;
                    }

                    // Jump with down starts a drop-through. A delayed Invoke clears the flag after
                    // m_JumpthroughResetTime, and an enemy with no jumps gets one.
                    if (jmp && dwn)
                    {
                        lastJumpThroughID = -1;
                        collisions.fallingThroughPlatform = true;

                        Invoke("ResetFallingThroughPlatform", m_JumpthroughResetTime);
                        if (m_NumJumps == 0)
                            m_NumJumps = 1;
                        continue;
                    }


                    // Remembered so that slope checks accept this jump-through as ground while the
                    // enemy stands on it.
                    lastJumpThroughID = hit.collider.gameObject.GetInstanceID();

                }
                else
                {
                    // Landing on solid ground, a wall or a bridge ends jump-through standing.
                    if (lastJumpThroughID != -1)
                    {
                        int lay = hit.transform.gameObject.layer;
                        if (lay == LayerMask.NameToLayer("AnyGrounds") || 
                            lay == LayerMask.NameToLayer("Walls") ||
                            lay == LayerMask.NameToLayer("Bridge"))
                        {
                            lastJumpThroughID = -1;
                        }
                    }
                }

                // Cut to the surface, minus the skin, and the ray is shortened so later rays only
                // report nearer surfaces.
                vel.y = (hit.distance - skinWidth) * _faceVertical;
                _rayLength = hit.distance;

                // Keeps x consistent with the reduced y while on a slope, using the same x = y /
                // tan(angle) rule as the horizontal pass.
                if (collisions.climbingSlope)
                {
                    vel.x = vel.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(vel.x);
                }

                collisions.below = _faceVertical == -1;
                collisions.above = _faceVertical == 1;



            }

        }
        if (!doAddBridge)
        {
            bridgePiece = null;
        }

        // Casts sideways from the height the body will reach. If the slope angle changes within
        // this move, x is cut at the new slope's start and the new angle is kept, so the next
        // frame climbs at the right angle.
        if (collisions.climbingSlope)
        {
            _faceDir = Mathf.Sign(vel.x);
            _rayLength = Mathf.Abs(vel.x) + skinWidth;


            Vector2 rayOrigin = ((_faceDir == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight) + Vector2.up * vel.y;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * _faceDir, _rayLength, collisionMask);

            if (hit)
            {
                // A jump-through only counts as slope ground if it is the one being stood on.
                if (hit.collider.tag != "JumpThrough" || lastJumpThroughID == hit.collider.gameObject.GetInstanceID())
                {
                    float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                    if (slopeAngle != collisions.slopeAngle)
                    {
                        vel.x = (hit.distance - skinWidth) * _faceDir;
                        collisions.slopeAngle = slopeAngle;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns horizontal distance into movement along a slope of the given angle, keeping the total
    /// length. At 30° and |vel.x| 0.2, y = sin 30° × 0.2 = 0.1 and x = cos 30° × 0.2 ≈ 0.173. The
    /// climb is skipped when the enemy is already rising faster than the slope, or is falling
    /// through a platform.
    /// </summary>
    void ClimbSlope(ref Vector3 vel, float slopeAngle, bool dropthrough = false)
    {

        float delta = Mathf.Abs(vel.x);
        float moveDistance = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * delta;

        if (vel.y <= moveDistance && !collisions.fallingThroughPlatform)
        {
            vel.y = moveDistance;
            vel.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * delta * Mathf.Sign(vel.x);
            collisions.below = true;
            collisions.climbingSlope = true;
            collisions.slopeAngle = slopeAngle;

        }
        // If we are back on slope and a jumpthrough moves into us, we need to reset JumpThrough to avoid
        // weird jitters.  However, if we want to pass down that jumpthrough AND we are on a slope, then
        // we need to force them off!  Added September 24, 2016
        if (lastJumpThroughID != -1 && dropthrough && !touchLadderTop)
        {
            // At a slope, a drop-through request with a stored jump-through starts the same timed
            // fall-through as VerticalCollisions, except at a ladder top.
            lastJumpThroughID = -1;
            collisions.fallingThroughPlatform = true;

            Invoke("ResetFallingThroughPlatform", m_JumpthroughResetTime);
            if (m_NumJumps == 0)
                m_NumJumps = 1;
        }

    }

    /// <summary>
    /// Keeps a downhill-walking enemy on the slope instead of stepping off into the air. It casts
    /// straight down from the trailing bottom corner and, when the slope falls away in the
    /// direction of movement and the ground is close enough, bends the move along the slope and
    /// marks the enemy grounded.
    /// </summary>
    void DescendSlope(ref Vector3 vel)
    {
        float _faceSide = Mathf.Sign(vel.x);

        // The corner behind the movement: bottom right when moving left, bottom left otherwise.
        Vector2 rayOrigin = (_faceSide == -1) ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, -Vector2.up, Mathf.Infinity, collisionMask);

        if (hit)
        {
            if (hit.collider.tag != "JumpThrough" || lastJumpThroughID == hit.collider.gameObject.GetInstanceID())
            {

                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                // Flat ground, and slopes steeper than maxDescendAngle, are not descended.
                if (slopeAngle != 0 && slopeAngle <= maxDescendAngle)
                {
                    // The normal's x having the same sign as the movement means the surface falls
                    // away in that direction.
                    if (Mathf.Sign(hit.normal.x) == _faceSide)
                    {
                        // The ground must be within the drop that this step's slope would cause.
                        // At 30° with |vel.x| 0.2 that is tan 30° × 0.2 ≈ 0.115; then y is lowered
                        // by 0.1 and x becomes about 0.173.
                        if (hit.distance - skinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(vel.x))
                        {
                            float moveDistance = Mathf.Abs(vel.x);
                            float descendVelocityY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance;
                            vel.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * Mathf.Sign(vel.x);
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
    /// Called by name through Invoke from ClimbSlope and VerticalCollisions, m_JumpthroughResetTime
    /// seconds after a drop-through starts.
    /// </summary>
    void ResetFallingThroughPlatform()
    {
        collisions.fallingThroughPlatform = false;
    }

    /// <summary>
    /// Mirrors only the child "Character" by negating its scale x. The root transform and
    /// collisions.faceDir are left unchanged.
    /// </summary>
    protected void Flip()
    {
        m_FacingRight = !m_FacingRight;

        Vector3 theScale = m_Character.transform.localScale;
        theScale.x *= -1;
        m_Character.transform.localScale = theScale;


    }

    private void characterStart()
    {
        // Setting up references.
        m_Character = transform.Find("Character");
        // Paths are relative to this object, so the prefab must have a child "Character" with
        // these children. Otherwise the references are null and later calls such as
        // m_Sprite.isVisible or the hit zone retagging fail.
        m_GroundCheck = transform.Find("Character/GroundCheck");
        m_CeilingCheck = transform.Find("Character/CeilingCheck");
        m_Hand = transform.Find("Character/Hand");
        m_HitZone = transform.Find("Character/EnemyHitZone");
        m_Anim = GetComponent<Animator>();
        m_Rigidbody2D = GetComponent<Rigidbody2D>();
        m_Sprite = m_Character.GetComponent<SpriteRenderer>();
        // With a cape, m_Cape can be given in the inspector or found at "Character/Cape", and it
        // must have SpriteRenderer, Animator and CapeDiem components.
        if (m_HasCape)
        {
            if (m_Cape == null)
            {
                m_Cape = transform.Find("Character/Cape"); // Setting up cape reference
            }
            m_CapeSprite = m_Cape.GetComponent<SpriteRenderer>();
            m_CapeAnim = m_Cape.GetComponent<Animator>();
            m_CapeScript = m_Cape.GetComponent<CapeDiem>();
        }

        // Tells OnEnable that the references exist from now on.
        animLoaded = true;

        transform.gameObject.layer = m_Layer;


        m_Ignore_Controls = m_Ignore_Controls_On_Start;

        flashHidden = false;

        // Optional: when absent, holding, chomping and pogo damage are skipped.
        m_Status = GetComponent<DamageStatus>();
    }

    /// <summary>
    /// Per-frame logic, run only while awake and in this order: cape sync, death-spawn pool setup,
    /// animator bookkeeping, throwing, climb transitions, rejected hits, flashing, knockback end,
    /// kill zones and DamageStatus, damage from the latest hit, timer decay, and finally the death
    /// sequence, which can deactivate the object.
    /// </summary>
    private void characterUpdate()
    {
        if (!isSleep)
        {

            capeUpdate();

            if (m_SpawnOnDie && deadSpawnPool == null)
            {
                // An empty pool name turns off spawning on death.
                if (m_DeadSpawnPoolName != string.Empty)
                {
                    deadSpawnPool = EZObjectPool.GetSharedPool(m_DeadSpawnPoolName);
                    if (deadSpawnPool == null)
                    {
                        // Both type flags set are treated as an error: both are cleared, which
                        // then turns off spawning.
                        if (m_IsSpawnEnemyType && m_IsSpawnSpawnerType)
                        {
                            Debug.Log("OBJECT CAN'T BE A SPAWNER AND AN ENEMY TYPE AT SAME TIME!");
                            m_IsSpawnEnemyType = false;
                            m_IsSpawnSpawnerType = false;
                        }
                        if (m_IsSpawnEnemyType)
                        {
                            // Creates a pool of 24 from the prefab at the Resources path; the
                            // meaning of the three flags is defined by EZObjectPool.
                            EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/" + m_DeadSpawnPoolName),
                                m_DeadSpawnPoolName, 24, false, true, true);
                        }
                        else if (m_IsSpawnSpawnerType)
                        {
                            EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/Spawners/" + m_DeadSpawnPoolName),
                                m_DeadSpawnPoolName, 24, false, true, true);
                        }
                        else
                        {
                            m_SpawnOnDie = false;
                        }
                    }
                }
                else
                {
                    m_SpawnOnDie = false;
                }
            }

            m_A = m_Anim.GetCurrentAnimatorStateInfo(0); // Refresh animator state info


            // Completes the re-enable started in OnEnable: once "Idle" is reached, Reset is
            // dropped, and marking the sprite as hidden lets the flash code below restore alpha 1.
            if (m_A.IsName("Idle") && m_Anim.GetBool("Reset"))
            {
                m_Anim.SetBool("Reset", false);
                flashHidden = true;
            }


            // Grounding comes from the last collision pass.
            m_Grounded = collisions.below;
            if (m_Grounded)
            {
                wasOnLadder = false;
            }

            /** This is for when Enemies are knocked back SO MUCH that they are off the ground.**/
            if (m_Grounded && (m_wasFall || m_Knocked_Back || m_wasJump))
            {
                // A landing after a fall, jump or knockback sets "Ground" and resets jumps.
                // Otherwise, once m_wasFall is set, "Ground" turns false after fallTransTime runs
                // out. With m_FallTransitionTime 0.1 and a delta of .02, that takes about five
                // airborne frames.
                m_wasFall = false;

                m_Anim.SetBool("Ground", m_Grounded);

                m_JumpsTaken = 0;

                m_Anim.SetBool("DoFlip", false);
            }
            else
            {
                if (m_wasFall)
                {
                    if (fallTransTime <= 0)
                    {
                        m_Anim.SetBool("Ground", false);
                        collisions.movingPlatforms = false;
                    }
                    else
                    {
                        fallTransTime -= 1f * EZObjectPool.getMaddiDelta();
                    }

                }
                else
                {
                    // Not yet counting a fall: "Ground" is kept, the countdown is armed and
                    // m_wasFall is set, so the branch above runs from the next frame.
                    m_Anim.SetBool("Ground", true);

                    fallTransTime = m_FallTransitionTime;
                    m_wasFall = true;

                    // Allows animation to play, and then Maddi can start attacking again
                    m_JumpsTaken = 0;


                    m_Anim.SetBool("DoFlip", false);
                }
            }

            m_Anim.SetInteger("MaddiAnimFrame", (int)m_FrameNum);


            // Per-frame vertical displacement; its sign tells the animator whether the enemy is
            // rising or falling.
            m_Anim.SetFloat("vSpeed", accVelocity.y); // This helps set which anim plays when jumping / falling

            // The first frame of an attack state throws once; haveThrown blocks repeats until
            // characterMove starts a new attack.
            if (m_A.IsTag("atk") && !onLadder)
            {
                if (m_Can_Throw && !haveThrown)
                {
                    
                    bool shotFired = false;

                    // Without a spawn pool the throw still counts, so the shoot notification is
                    // sent even for enemies whose attack spawns nothing.
                    if (m_Atk_Spawn_Weapon && wepPool != null)
                    {
                        GameObject newWeapon = null;
                        // If the pool has no free object, newWeapon stays null and nothing is
                        // fired, but haveThrown is still set.
                        wepPool.TryGetNextObject(m_Hand.position, Quaternion.identity, out newWeapon);
                        if (newWeapon != null)
                        {
                            EnemyProjectile instWeapon = newWeapon.GetComponent<EnemyProjectile>();
                            // Direction follows the animator state: horizontal shots use facing,
                            // "shootUp" goes up, and "shootDown" goes down only when airborne. A
                            // pooled projectile is not set up in any other state.
                            if (m_A.IsName("shootRegular"))
                            {
                                if (m_FacingRight)
                                {
                                    instWeapon.SetupProjectile(EnemyProjectile.eWepDir.Right, true, 0f);
                                }
                                else
                                {
                                    instWeapon.SetupProjectile(EnemyProjectile.eWepDir.Left, true, 0f);
                                }
                            }
                            if (m_A.IsName("shootDuck"))
                            {
                                if (m_FacingRight)
                                {
                                    instWeapon.SetupProjectile(EnemyProjectile.eWepDir.Right, true, 0f);
                                }
                                else
                                {
                                    instWeapon.SetupProjectile(EnemyProjectile.eWepDir.Left, true, 0f);
                                }
                            }
                            if (m_A.IsName("shootUp"))
                            {
                                instWeapon.SetupProjectile(EnemyProjectile.eWepDir.Up, false, 0f);
                            }
                            if (m_A.IsName("shootDown") && !m_Grounded)
                            {
                                instWeapon.SetupProjectile(EnemyProjectile.eWepDir.Down, false, 0f);
                            }
                            shotFired = true;
                        }
                    }
                    else
                    {
                        shotFired = true;
                    }

                    if (shotFired)
                    {
                        AppMaster.OnEnemyShoot(gameObject.name);
                    }

                    haveThrown = true;
                }
                if (!m_Can_Throw && m_MultiThrow)
                {
                    haveThrown = false;
                }
                // Once an attack state is reached, the transition request is dropped so the
                // animator does not enter the attack again.
                if (m_Anim.GetBool("AttackTransition"))
                {
                    m_Anim.SetBool("AttackTransition", false);
                }

            }
            // Back in a movement state, the finished attack is cleared unless a new transition is
            // pending.
            if (m_A.IsTag("jmp") || m_A.IsName("Idle") || m_A.IsName("Crouch") || m_A.IsName("Run"))
            {
                if (m_Anim.GetBool("Attack") && !m_Anim.GetBool("AttackTransition"))
                {
                    m_Anim.SetBool("Attack", false);
                }
            }

            // At the end of the mantle, when climbing up and the animation has finished, the enemy
            // is placed on top of the ladder once.
            if (m_Anim.GetBool("ClimbTransition") && m_A.IsName("endClimb")
                && !ladderHopUp && m_Anim.GetBool("Up") && m_Anim_Finished)
            {
                transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Up, transform.position.z);
                ladderHopUp = true;
            }

            // Leaving the climb states during a transition, for example by jumping out, resets
            // climb parameters, clears Ground so no ladder push-off plays, does the hop up if it
            // is still owed, and restores the normal layer.
            if (m_Anim.GetBool("ClimbTransition") && !m_A.IsName("endClimb") && !m_A.IsName("climb"))
            {
                m_Anim.SetBool("CanClimb", false);
                m_Anim.SetBool("ClimbTransition", false);
                m_Anim.SetFloat("ClimbSpeed", 0f);
                m_Anim.SetFloat("MantleSpeed", 0f);
                ladderRewind = 0f;

                // This is for when the player "Clip" the ladder transition by jump -
                // so that we don't trigger the "push off from ladder"
                m_Anim.SetBool("Ground", false);
                if (m_Anim.GetBool("Up") && !ladderHopUp)
                {
                    transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Up, transform.position.z);
                    ladderHopUp = true;
                }

                transform.gameObject.layer = m_Layer;
            }

            m_Anim.SetBool("wasOnLadder", wasOnLadder);


            m_Anim.SetBool("AnimFinished", m_Anim_Finished);


            // Hits that were blocked, or were not magic for a magic-only enemy, deactivate the
            // weapon or projectile without damage.
            if (wasThrown && lastWeaponHitMe != null)
            {
                if ((!wasHitByMagic && m_OnlyMagicHurts) || wasBlocked)
                {
                    lastWeaponHitMe.SetActive(false);
                    wasThrown = false;
                    lastWeaponHitMe = null;
                    wasHitByMagic = false;
                    wasBlocked = false;
                }
            }
            if (lastProjectileHitMe != null)
            {
                if ((!wasHitByMagic && m_OnlyMagicHurts) || wasBlocked)
                {
                    lastProjectileHitMe.SetActive(false);
                    projDamage = 1;
                    lastProjectileHitMe = null;
                    wasHitByMagic = false;
                    wasBlocked = false;
                }
            }






            // Flashing lasts while knocked back with time left, or while hurt with
            // m_FlashWhileHurt. Otherwise a hidden sprite is made visible again.
            if (knockbackTime > 0f && m_Knocked_Back || (hurtTime > 0 && m_FlashWhileHurt))
            {
                flashTimePassed += EZObjectPool.getObjDelta();
                if (flashTimePassed >= m_FlashDelay)
                {
                    if (flashHidden)
                    {
                        m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1);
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
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1);
                    flashHidden = false;
                }

            }

            // Control comes back on landing from a survived knockback, even before knockbackTime
            // runs out. The knocked-back state itself lasts until the timer ends.
            if (m_Knocked_Back && accVelocity.y <= 0.1 && m_Grounded && m_HP > 0)
            {
                m_Ignore_Controls = false;
                m_Anim.SetBool("Knockback", false);
            }

            // When the knockback timer ends the enemy can be hit again, and its hit zone is
            // retagged as "Enemy" if it was cleared.
            if (m_Knocked_Back && knockbackTime <= 0 && m_HP > 0)
            {
                m_Knocked_Back = false;
                m_Ignore_Controls = false;
                m_Anim.SetBool("Knockback", false);

                if (!m_HurtPlayer_WhileFlash)
                {
                    m_HitZone.gameObject.tag = "Enemy";
                }
            }

            // Any kill zone empties HP; the death check below then runs unless the enemy is
            // invincible.
            if (m_inKillZone)
            {
                m_HP = 0;
            }

            /***If we are grabbed by a dog, we want to ignore controls! */
            if (m_Status != null)
            {
                // Being held locks control; release gives control back only if this lock set it,
                // so a knockback lock is not lifted early.
                if (m_Status.getHeld())
                {
                    m_Ignore_Controls = true;
                    heldByDog = true;
                }
                else
                {
                    if (heldByDog)
                    {
                        m_Ignore_Controls = false;
                        heldByDog = false;
                    }

                }
                // Chomp damage is applied each frame getChomped reports true. A hit that leaves HP
                // above 0 sends a hit notification, and HP is clamped at 0.
                if (m_Status.getChomped())
                {
                    m_HP -= m_Status.getChompDmg();
                    if (m_HP <= 0)
                    {
                        m_HP = 0;
                    }
                    else
                    {
                        AppMaster.OnEnemyHit(gameObject.name);
                    }
                }
                // A pogo deals m_PlayerDmg, clamped at 0, without a hit notification.
                if (m_Status.getPogod())
                {
                    m_HP -= m_PlayerDmg;
                    if (m_HP < 0)
                    {
                        m_HP = 0;
                    }
                }
            }

            // Invincibility undoes this frame's damage and knockback and discards pending hits. An
            // enemy inside a kill zone is moved up 10 units each frame until it leaves.
            if (m_Invincible)
            {

                m_Knocked_Back = false;
                m_Anim.SetBool("Knockback", false);

                if (m_HP <= 0)
                {
                    m_HP = 1;
                }

                if (wasThrown && lastWeaponHitMe != null)
                {
                    lastWeaponHitMe.SetActive(false);
                    wasThrown = false;
                    lastWeaponHitMe = null;
                    wasHitByMagic = false;
                }
                if (lastProjectileHitMe != null)
                {
                    lastProjectileHitMe.SetActive(false);
                    projDamage = 1;
                    lastProjectileHitMe = null;
                    wasHitByMagic = false;
                }

                m_overlapBad = false;


                if (m_inKillZone)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y + 10f, transform.position.z);
                }
            }
            else
            {
                // New damage is applied only when not already knocked back, still alive and not
                // hurt, so a hit during knockback or hurt time is dropped.
                if (!m_Knocked_Back)
                {
                    if (m_overlapBad)
                    {
                        if (m_HP > 0 && hurtTime <= 0f)
                        {
                            // Clearing contacts makes the enemy airborne for this frame's logic,
                            // so the knockback starts as a fall.
                            collisions.below = false;
                            collisions.above = false;

                            // A projectile hit deals that projectile's damage, and any other hit
                            // deals m_PlayerDmg. For example, HP 3 and a projectile of 2 leave 1.
                            if (lastProjectileHitMe != null)
                            {
                                m_HP -= projDamage;


                            }
                            else
                            {
                                m_HP -= m_PlayerDmg;
                            }

                            // Starts the knockback and hurt timers and locks control. Clearing
                            // m_KnockBack_Launched makes Move work out a new launch.
                            knockbackTime = m_Flash_Time;
                            m_Ignore_Controls = true;
                            m_Knocked_Back = true;
                            m_KnockBack_Launched = false;
                            hurtTime = m_HurtTime;

                            if (m_HP > 0)
                            {
                                AppMaster.OnEnemyHit(gameObject.name);
                            }

                            // The "Enemy" tag is removed from the hit zone while knocked back, so
                            // other code that checks that tag skips this enemy until the tag is
                            // restored.
                            if (!m_HurtPlayer_WhileFlash)
                            {
                                m_HitZone.gameObject.tag = "Untagged";
                            }

                            m_Anim.SetBool("Knockback", true);

                            if (wasThrown && lastWeaponHitMe != null)
                            {
                                lastWeaponHitMe.SetActive(false);
                                wasThrown = false;
                                lastWeaponHitMe = null;
                                wasHitByMagic = false;
                                wasBlocked = false;
                            }
                            if (lastProjectileHitMe != null)
                            {
                                lastProjectileHitMe.SetActive(false);
                                projDamage = 1;
                                lastProjectileHitMe = null;
                                wasHitByMagic = false;
                                wasBlocked = false;
                            }
                        }
                        
                    }
                }

                // While hurt, later overlaps and thrown weapons are discarded instead of being
                // kept for later.
                if (hurtTime > 0f)
                {
                    m_overlapBad = false;
                    wasThrown = false;
                    lastWeaponHitMe = null;
                }
            }
            // Both timers fall by the object delta and stop at 0.
            knockbackTime = Mathf.Max(0f, knockbackTime - 1f * EZObjectPool.getObjDelta());
            hurtTime = Mathf.Max(0f, hurtTime - 1f * EZObjectPool.getObjDelta());


            // Death sequence, repeated every frame until the death timer ends. It shows the
            // sprite, shatters once, captures the size and notifies once, explodes every
            // m_DeathExplodeTimer, spawns once, keeps control locked and untags the hit zone. Then
            // it grants souls, treasure and score once, notifies and deactivates the object.
            if (m_HP <= 0 && !m_Invincible)
            {


                if (flashHidden)
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1);
                    flashHidden = false;
                }

                if (!m_Shattered && shatterPool != null)
                {
                    shatterPool.TryGetNextObject(transform.position, Quaternion.identity);
                    m_Shattered = true;
                }

                

                if (!m_SetupDeathValues)
                {
                    m_DeathSizeX = m_Sprite.bounds.size.x;
                    m_DeathSizeY = m_Sprite.bounds.size.y;
                    AppMaster.OnEnemyDying(gameObject.name);
                    m_SetupDeathValues = true;
                }

                // With a death time of 1 and an explode timer of 0.5, explosions happen on the
                // first dead frame and again around 0.5 seconds, and possibly on the last frame.
                if (dethSplodeTime <= 0f)
                {
                    if (m_ExplodesOnDeath && gameMaster != null)
                    {
                        masterScript.spawnExplode1(m_DeathSizeX, m_DeathSizeY, transform.position);
                    }
                    // The dead-spawn object is taken once per life at the enemy's position,
                    // guarded by didSpawnOnDead.
                    if (m_SpawnOnDie && deadSpawnPool != null)
                    {
                        if (!didSpawnOnDead)
                        {
                            deadSpawnPool.TryGetNextObject(transform.position, Quaternion.identity);
                            didSpawnOnDead = true;
                        }
                    }

                    dethSplodeTime = m_DeathExplodeTimer;
                }
                dethSplodeTime = Mathf.Max(0f, dethSplodeTime - 1f * EZObjectPool.getObjDelta());

                // Keeps HP at exactly 0 so isDead stays true and the values do not go negative.
                m_HP = 0;

                m_Ignore_Controls = true;

                m_Anim.SetBool("Dead", true);
                m_HitZone.gameObject.tag = "Untagged";
                m_DeathTime = Mathf.Max(0f, m_DeathTime - 1f * EZObjectPool.getObjDelta());



                // The death timer is counted down above, so an m_DeathTime of 0 ends the sequence
                // on the first dead frame.
                if (m_DeathTime <= 0f)
                {
                    if (!m_SpawnedSouls)
                    {

                        // Rewards require the game master; m_SpawnedSouls is set either way.
                        if (gameMaster != null)
                        {
                            masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position, false, 0.5f);
                            masterScript.treasureRoll(transform.position);
                            masterScript.addPlayerScore(m_DeathScore);
                        }

                        m_SpawnedSouls = true;
                    }
                    AppMaster.OnEnemyDie(gameObject.name);
                    killSpawnShell();
                    // Deactivating calls OnEnable again when the object is next enabled, which
                    // restores the per-life fields.
                    gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Turns the resolved movement into animator parameters, facing and ladder state. Off a ladder
    /// it sets direction, crouch, speed, jump and attack flags. On a ladder it locks x to the
    /// ladder, drives climbing speed and handles hopping or jumping off. The move argument is only
    /// read for the "Speed" parameter when jumping off a ladder.
    /// </summary>
    private void characterMove(float move, bool jump, bool up, bool down, bool attack)
    {
        if (!isSleep)
        {
            bool crouch_Up = false;   // For when we need to force a crouching/down animation change
            if (logicInput.x < 0)
            {
                m_Anim.SetBool("Left", true);   // New = directional animation setter-upper
                m_Anim.SetBool("Right", false);
            }
            if (logicInput.x > 0)
            {
                m_Anim.SetBool("Left", false);   // New = directional animation setter-upper
                m_Anim.SetBool("Right", true);
            }



            // Input smaller than k_CeilingRadius in either direction clears all three horizontal
            // animator flags.
            if (Mathf.Abs(logicInput.x) < k_CeilingRadius)
            {
                m_Anim.SetBool("LeftOrRight", false);
                m_Anim.SetBool("Left", false);
                m_Anim.SetBool("Right", false);
            }
            else
            {
                m_Anim.SetBool("LeftOrRight", true);
            }

            m_A = m_Anim.GetCurrentAnimatorStateInfo(0);

            // A crouch shot stays recorded while the enemy is back in "Crouch" and still
            // attacking. Any other state clears it.
            if (m_A.IsName("shootDuck"))
            {
                shootducked = true;
            }
            else
            {
                if (m_A.IsName("Crouch"))
                {
                    if (!attack)
                    {
                        shootducked = false;
                    }
                }
                else
                {
                    shootducked = false;
                }
            }

            /**Determine if we hit top of ladder...*/
            if (touchLadderTop && (m_A.IsName("Run") && !m_A.IsTag("atk")))
            {
                // Running or idling at a ladder end means the enemy has left the ladder, so the
                // climb flags are cleared. Only the bottom case sets "Ground".
                onLadder = false;
                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Down", false);
                m_Anim.SetBool("Up", false);
            }

            if (touchLadderBottom && (m_A.IsName("Run") && !m_A.IsTag("atk")))
            {
                onLadder = false;
                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Ground", true);
                m_Anim.SetBool("Down", false);
                m_Anim.SetBool("Up", false);
            }

            if (touchLadderTop && (m_A.IsName("Idle") && !m_A.IsTag("atk")))
            {
                onLadder = false;
                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Down", false);
                m_Anim.SetBool("Up", false);
            }

            if (touchLadderBottom && (m_A.IsName("Idle") && !m_A.IsTag("atk")))
            {
                onLadder = false;
                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Ground", true);
                m_Anim.SetBool("Down", false);
                m_Anim.SetBool("Up", false);
            }

            // Horizontal input at a ladder end, while in Idle or Run, also leaves the ladder.
            if (touchLadderBottom || touchLadderTop)
            {
                if (playerInput.x < 0 || playerInput.x > 0f)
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

            /**If we are standing on top of ladder, we can climb down onto it.*/
            if (touchLadderTop && m_Grounded && !m_A.IsTag("jmp") && !m_A.IsTag("atk"))
            {
                // Climbing down from the top needs only down, no horizontal input, and the enemy
                // not yet on the ladder. It switches to the ladder layer, stops movement and snaps
                // to ladderX at ladderY + m_Ladder_Drop_Down.
                if (down && !up && !jump && !onLadder && !m_Anim.GetBool("ClimbTransition") && playerInput.x == 0)
                {
                    if ((m_Grounded && !m_A.IsTag("jmp")) || (accVelocity.y <= 0 && transform.position.y >= ladderY + m_Ladder_Drop_Down))
                    {
                        onLadder = true;
                        m_Anim.SetBool("Ground", false);
                        m_Anim.SetBool("CanClimb", true);
                        m_Anim.SetBool("IsClimb", true);
                        m_Anim.SetBool("Down", true);
                        m_Anim.SetBool("Up", false);
                        accVelocity = new Vector3(0f, 0f, 0f);
                        transform.gameObject.layer = ladder_Layer;

                        // This is for on-top climbing, we need to pop him up a level so he's not overlapping upon it.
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

                // The same entry runs when the animator already reports Ground, IsClimb and Down
                // together, for example after setAnimBool calls from other code.
                if (m_Anim.GetBool("Ground") && m_Anim.GetBool("IsClimb") && m_Anim.GetBool("Down"))
                {
                    onLadder = true;
                    m_Anim.SetBool("Ground", false);
                    m_Anim.SetBool("CanClimb", true);
                    m_Anim.SetBool("IsClimb", true);
                    m_Anim.SetBool("Down", true);
                    m_Anim.SetBool("Up", false);
                    accVelocity = new Vector3(0f, 0f, 0f);
                    transform.gameObject.layer = ladder_Layer;


                    // This is for on-top climbing, we need to pop him up a level so he's not overlapping upon it.
                    transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, transform.position.z);

                }
            }

            /***
             * If we're touching bottom ladder and NOT touching ground, and
             * pressing up while not already on ladder, then climb!
             */
            if (touchLadderBottom)
            {

                // Climbing up from the bottom needs up only, grounding, no horizontal input and no
                // jump or attack state. "ForceClimb" is set and the ladder layer is used, but the
                // position is not snapped until the climb animation runs.
                if (up && !down && !jump && !onLadder && m_Grounded && !m_Anim.GetBool("ClimbTransition")
                    && !m_A.IsTag("jmp") && !m_A.IsTag("atk") && playerInput.x == 0)
                {
                    transform.gameObject.layer = ladder_Layer;
                    onLadder = true;
                    m_Anim.SetBool("Ground", false);
                    m_Anim.SetBool("CanClimb", true);
                    m_Anim.SetBool("IsClimb", true);
                    m_Anim.SetBool("Down", false);
                    m_Anim.SetBool("Up", true);
                    accVelocity = new Vector3(0f, 0f, 0f);

                    m_Anim.SetBool("ForceClimb", true);
                }
                else
                {
                    m_Anim.SetBool("CanClimb", false);
                }
            }



            /**
             * If we are not on a ladder right now, proceed as normal...
            **/
            if (!onLadder)
            {
                // During the climb states or the transition, the move value is zeroed.
                if (m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition"))
                {
                    move = 0f; // Cancel movement if climbing
                }
                // In "endClimb", up plays the mantle forward and adds to ladderRewind. Down plays
                // it backward while enough rewind is left, and otherwise puts the enemy back onto
                // the ladder.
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
                    if (down) // Moving backwards
                    {
                        if (ladderRewind >= m_MantleSpeed)
                        {
                            m_Anim.SetFloat("MantleSpeed", -1f * m_MantleSpeed);
                            ladderRewind -= m_MantleSpeed;
                        }
                        else
                        {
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
                // Normal ground and air handling runs only when no climb transition is pending and
                // the enemy is not on the ladder.
                if (!m_Anim.GetBool("ClimbTransition") && !onLadder)
                {
                    m_Anim.SetBool("Up", up);
                    m_Anim.SetBool("Down", down);


                    // Interruptible attacks may turn to follow the input.
                    if (m_A.IsTag("atk") && m_Can_Interrupt_Attack)
                    {
                        if (logicInput.x > 0 && !m_FacingRight)
                        {
                            Flip();
                        }
                        else if (logicInput.x < 0 && m_FacingRight)
                        {
                            Flip();
                        }
                    }



                    // Ducking on the ground stops movement and turns to face the input, unless in
                    // an attack that cannot be interrupted.
                    if (down && m_Grounded)
                    {
                        crouch_Up = true;
                        if (!m_A.IsTag("atk") || m_Can_Interrupt_Attack)
                        {

                            if (logicInput.x > 0 && !m_FacingRight)
                            {
                                Flip();
                            }
                            else if (logicInput.x < 0 && m_FacingRight)
                            {
                                Flip();
                            }
                            move = 0;   // Cancel movement if player decides to duck
                        }
                    }

                    // An upward stored input also counts as up for the animator.
                    if (playerInput.y > 0)
                    {
                        up = true;
                        m_Anim.SetBool("Up", true);

                    }

                    m_Anim.SetBool("Crouch", crouch_Up);



                    // Making sure rotations are fine
                    if (logicInput.x > 0 && !m_FacingRight && !m_A.IsTag("atk"))
                    {
                        // Facing follows the input outside attacks.
                        Flip();
                    }
                    else if (logicInput.x < 0 && m_FacingRight && !m_A.IsTag("atk"))
                    {
                        Flip();
                    }



                    if ((m_Grounded || m_AirControl))
                    {
                        if (crouch_Up && m_Grounded)
                        {
                            move = 0;
                            accVelocity.x = 0f;
                        }

                        // Enemies that cannot attack while moving stop moving on the ground while
                        // "Attack" is set.
                        if (!m_Attack_While_Move && m_Grounded && m_Anim.GetBool("Attack"))
                        {
                            move = 0;
                            accVelocity.x = 0f;
                        }

                        m_Anim.SetFloat("Speed", Mathf.Abs(logicInput.x));
                    }

                    if (jump)
                    {
                        // A grounded jump is marked for the landing logic in characterUpdate. With
                        // down on a jump-through it counts only away from ladder ends, and any
                        // climb state cancels the mark.
                        if (m_Grounded && m_Anim.GetBool("Ground"))
                        {
                            if (!down || !collisions.jumpthrough)
                            {
                                m_wasJump = true;
                            }

                        }
                        if (m_Grounded && m_Anim.GetBool("Ground") && down && collisions.jumpthrough && !touchLadderTop && !touchLadderBottom)
                        {
                            m_wasJump = true;
                        }
                        if (m_A.IsName("startclimb") || m_A.IsName("endClimb") || m_Anim.GetBool("ClimbTransition"))
                        {
                            m_wasJump = false;
                        }

                        if (m_wasJump)
                        {
                            wasOnLadder = false;
                        }


                        m_Anim.SetFloat("Speed", Mathf.Abs(logicInput.x));
                    }

                    /**
                     * Deciding to attack.  We can only attack while fewer than the maximum
                     * number of projectiles are out.
                     */
                    if (attack)
                    {
                        // Attacking from a crouch marks a crouch shot, which blocks the next jump.
                        if (m_A.IsName("Crouch"))
                        {
                            shootducked = true;
                        }

                        // Counts every active pooled object tagged "projectile", not only this
                        // enemy's, so a full scene can stop all attacks.
                        int currWepTotal = EZObjectPool.GetNumByPoolTag("projectile");


                        if (currWepTotal < m_MaxWeaps)
                        {
                            // Starting an attack clears haveThrown so characterUpdate throws once
                            // when the attack state plays.
                            if (!m_Anim.GetBool("Attack") || m_Can_Interrupt_Attack)
                            {
                                // This animation bool helps interrupt the climb we're doing so we can attack.
                                m_Anim.SetBool("AttackTransition", true);

                                m_Anim.SetBool("Attack", true);

                                haveThrown = false;
                            }

                        }
                        else
                        {
                            // When the limit is reached the attack press is dropped.
                            attack = false;
                        }
                    }
                }
            }
            else
            {
                // NO MATTER WHAT, we are facing RIGHT.
                if (!m_FacingRight)
                {
                    // Climbing forces the art to face right and keeps the enemy on the ladder's x.
                    Flip();
                }
                transform.position = new Vector3(ladderX, transform.position.y, transform.position.z);


                /**
                 * Normal Maddi stuff has skipped above, so we're calculating what to
                 * do now that we are on a ladder!
                 */
                float targY = 0.0f; // Our vertical movement on ladder

                // Down takes priority when both up and down are held, because it is checked
                // second.
                if (up)
                {
                    targY = m_ClimbSpeed;
                }
                if (down)
                {
                    targY = -1.0f * m_ClimbSpeed;
                }

                // Vertical displacement is set only in the "climb" state. In "startclimb" the
                // enemy holds still while the animation plays.
                if (m_A.IsName("climb"))
                {
                    accVelocity = new Vector3(0f, targY * EZObjectPool.getObjDelta(), 0);
                }



                // The sign tells the animator whether to play the climb forward, backward or not
                // at all.
                m_Anim.SetFloat("ClimbSpeed", targY);

                //Hop off the ladder when trying to climb up while touching top of ladder
                if (touchLadderTop && up && !jump && onLadder)
                {
                    // Climbing up at the top hops off: the position snaps to ladderY +
                    // m_Ladder_Drop_Down and the end-climb transition starts.
                    onLadder = false;
                    accVelocity = new Vector3(0f, 0f, 0f);
                    transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, transform.position.z);
                    m_Anim.SetBool("IsClimb", false);
                    m_Anim.SetBool("Up", true);
                    m_Anim.SetBool("ClimbTransition", true);
                }

                //Hop off the ladder if pressing down while touching bottom
                if (touchLadderBottom && down && !jump && onLadder)
                {
                    // Climbing down at the bottom hops off to ladderY + m_Ladder_Hop_Off and
                    // starts the transition.
                    onLadder = false;
                    accVelocity = new Vector3(0f, 0f, 0f);
                    transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Off, transform.position.z);
                    m_Anim.SetBool("IsClimb", false);
                    m_Anim.SetBool("Down", true);
                    m_Anim.SetBool("ClimbTransition", true);
                }


                // A jump without down leaves the ladder and restores the normal layer. The
                // ladderjump flag makes the next Input give full jump velocity.
                if (jump && !down)
                {

                    m_Anim.SetBool("Ground", false);

                    onLadder = false;
                    transform.gameObject.layer = m_Layer;
                    m_Anim.SetBool("IsClimb", false);
                    collisions.ladderjump = true;
                    m_Anim.SetFloat("Speed", Mathf.Abs(move));
                }

                // Still on the ladder: the directional, attack and crouch flags are cleared and
                // the hop up is allowed again.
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
                        // In "startclimb", down plays the mantle forward and up plays it back
                        // while rewind is left. When the animation has finished, the enemy is
                        // placed m_Get_On_Ladder below ladderY.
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
                            if (up)
                            {
                                //Rewind the animation
                                if (ladderRewind > m_MantleSpeed)
                                {
                                    m_Anim.SetFloat("MantleSpeed", -1f * m_MantleSpeed);
                                    ladderRewind -= m_MantleSpeed;
                                }

                            }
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
    /// Clears the contact flags set in OnTriggerEnter2D. The ladder position is kept, and the
    /// instant-kill flag is left as it is.
    /// </summary>
    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "LadderTop")
        {
            touchLadderTop = false;
        }
        if (collision.tag == "LadderBottom")
        {
            touchLadderBottom = false;
        }

        if (collision.tag == "SlopeMeetsGround")
        {
            m_GroundTouchSlope = false;
        }

        if (collision.tag == "KillZone" || collision.tag == "InstantKillZone" || collision.tag == "EnemyKillZone")
        {
            m_inKillZone = false;
        }
        // Leaving a moving platform releases it and clears lastPlat, so the enemy may land on that
        // platform again and jump-through hits stop being skipped because of it.
        if (collision.tag == "movingPlatforms"){
            movPlat = null;
            platCtrl = null;
            collisions.movingPlatforms = false;
            lastPlat = -1;
        }

    }
    /// <summary>
    /// Records contacts and hits for later frames: ladder ends and their position, weapon and
    /// projectile hits with blocking, slope feet, kill zones and moving platforms. Damage is only
    /// flagged here; characterUpdate applies it.
    /// </summary>
    protected void OnTriggerEnter2D(Collider2D collision)
    {

        // Top and bottom triggers share ladderX and ladderY, so whichever was entered last sets
        // the snap position.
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

        // A magic-only enemy counts a weapon only when its name contains "Magic". Blocking is
        // worked out from the weapon's x compared with the enemy's, taking facing into account.
        if (collision.tag == "Weapon" || collision.tag == "WeaponThrown")
        {
            if ((m_OnlyMagicHurts && collision.name.Contains("Magic")) || !m_OnlyMagicHurts)
            {
                bool badHit = true;
                // Not facing right means facing left, so the front is the lower x. At x 10 with a
                // front tolerance of 0.2, a weapon at 9.8 or less is blocked from the front, and
                // with a back tolerance of 0.2, one at 10.2 or more is blocked from behind.
                if (!m_FacingRight)
                {
                    if (m_BlocksFromFront)
                    {
                        if (collision.transform.position.x <= transform.position.x - m_FrontTolerance) {
                            badHit = false;
                        }
                    }
                    if (m_BlocksFromBack)
                    {
                        if (collision.transform.position.x >= transform.position.x + m_BackTolerance)
                        {
                            badHit = false;
                        }
                    }
                }
                else
                {
                    if (m_BlocksFromFront)
                    {
                        if (collision.transform.position.x >= transform.position.x + m_FrontTolerance)
                        {
                            badHit = false;
                        }
                    }
                    if (m_BlocksFromBack)
                    {
                        if (collision.transform.position.x <= transform.position.x - m_BackTolerance)
                        {
                            badHit = false;
                        }
                    }
                }
                // Both unblocked hits and wasHitByMagic are set here. For a magic-only enemy, only
                // magic hits reach this point.
                if (badHit)
                {
                    m_overlapBad = true;
                    wasHitByMagic = true;
                }
                else
                {
                    wasBlocked = true;
                }
            }


            // The weapon object is stored only for thrown weapons, whether or not the hit was
            // blocked or filtered.
            if (collision.tag == "WeaponThrown")
            {
                wasThrown = true;
                lastWeaponHitMe = collision.gameObject;
            }
            else
            {
                wasThrown = false;
                lastWeaponHitMe = null;
            }
        }
        // Projectiles are skipped when a hit is already pending, and those reporting isEnemy are
        // ignored.
        if (collision.tag == "Projectile" && !m_overlapBad)
        {
            Projectile proj = collision.gameObject.GetComponent<Projectile>();
            if (proj != null && !proj.isEnemy())
            {
                // The damage is stored before the magic filter, and lastProjectileHitMe is set in
                // any case, so a filtered projectile is still deactivated by characterUpdate.
                projDamage = proj.getDmg();

                if ((m_OnlyMagicHurts && proj.isMagic()) || !m_OnlyMagicHurts)
                {
                    bool badHit = true;
                    if (!m_FacingRight)
                    {
                        if (m_BlocksFromFront)
                        {
                            if (collision.transform.position.x <= transform.position.x - m_FrontTolerance)
                            {
                                badHit = false;
                            }
                        }
                        if (m_BlocksFromBack)
                        {
                            if (collision.transform.position.x >= transform.position.x + m_BackTolerance)
                            {
                                badHit = false;
                            }
                        }
                    }
                    else
                    {
                        if (m_BlocksFromFront)
                        {
                            if (collision.transform.position.x >= transform.position.x + m_FrontTolerance)
                            {
                                badHit = false;
                            }
                        }
                        if (m_BlocksFromBack)
                        {
                            if (collision.transform.position.x <= transform.position.x - m_BackTolerance)
                            {
                                badHit = false;
                            }
                        }
                    }
                    if (badHit)
                    {
                        m_overlapBad = true;
                        wasHitByMagic = true;
                    }
                    else
                    {
                        wasBlocked = true;
                    }
                }
                lastProjectileHitMe = collision.gameObject;
            }


        }

        if (collision.tag == "SlopeMeetsGround")
        {

            m_GroundTouchSlope = true;

            // The trigger's z rotation picks the slope side: about 0° gives 1, and any other angle
            // gives -1. A trigger rotated 180° therefore marks a left slope.
            if (Mathf.RoundToInt(collision.transform.eulerAngles.z) == 0)
            {
                m_SlopeDir = 1;
            }
            else
            {
                m_SlopeDir = -1;
            }
        }

        if (collision.tag == "KillZone")
        {
            m_inKillZone = true;
            m_instantKillZone = false;
        }

        if (collision.tag == "InstantKillZone")
        {
            m_inKillZone = true;
            m_instantKillZone = true;
        }

        if (collision.tag == "EnemyKillZone")
        {
            m_inKillZone = true;
        }

        // A moving platform is taken only when the enemy is not rising, is above the platform's
        // pivot and is not already grounded. The platform it just jumped from stays excluded until
        // its trigger is exited.
        if (collision.tag == "movingPlatforms" && accVelocity.y <= 0f){
            if (transform.position.y > collision.transform.position.y && !collisions.below)
            {
                int platID = collision.gameObject.GetInstanceID();
                if (platID != lastPlat || lastPlat == -1)
                {
                    movPlat = collision.transform;
                    collisions.movingPlatforms = true;
                }  
            }
        }
    }

    /// <summary>
    /// Keeps the optional cape in step with the body: it passes the body's animator state, movement
    /// and frame number to the cape animator, and puts the cape in front of the body while climbing
    /// and behind it otherwise. Without a cape, any assigned cape object is deactivated.
    /// </summary>
    private void capeUpdate()
    {
        if (m_HasCape && m_Cape != null)
        {
            // The cape object and renderer are switched back on each frame when needed.
            if (!m_Cape.gameObject.activeInHierarchy)
            {
                m_Cape.gameObject.SetActive(true);
            }
            if (!m_CapeSprite.enabled)
            {
                m_CapeSprite.enabled = true;
            }
            /** Refresh the animator state for the cape */
            m_CA = m_CapeAnim.GetCurrentAnimatorStateInfo(0);
            // Refreshes the body state here as well, because capeUpdate runs before
            // characterUpdate refreshes m_A.
            m_A = m_Anim.GetCurrentAnimatorStateInfo(0);

            // Per-frame displacement from the latest Move, passed to the cape animator as its
            // speeds.
            m_CapeAnim.SetFloat("YSpeed", accVelocity.y);
            m_CapeAnim.SetFloat("XSpeed", accVelocity.x);

            // IS RUNNING LEFT TO RIGHT.
            if (m_CA.IsName("CapeIsRun"))
            {

                m_CapeAnim.SetBool("isCapeRunPlaying", true);

            }
            else
            {
                m_CapeAnim.SetBool("isCapeRunPlaying", false);
            }

            // IS CROUCHING
            if (m_CA.IsName("CapeIsDuck"))
            {

                m_CapeAnim.SetBool("isCapeDuckPlaying", true);

            }
            else
            {
                m_CapeAnim.SetBool("isCapeDuckPlaying", false);
            }


            /**If maddi isn't doing anything specific...*/
            if (m_A.IsName("Idle"))
            {
                m_CapeAnim.SetBool("isMaddiStanding", true);
            }
            else
            {
                m_CapeAnim.SetBool("isMaddiStanding", false);
            }

            /**If Maddi is RUNNING FORWARD....*/
            if (m_A.IsName("Run"))
            {
                m_CapeAnim.SetBool("isMaddiRunningLeftRight", true);
            }
            else
            {
                m_CapeAnim.SetBool("isMaddiRunningLeftRight", false);
            }

            /** If maddi is shooting forward */
            if (m_A.IsName("shootRegular"))
            {
                m_CapeAnim.SetBool("isMaddiShootingLeftRight", true);
            }
            else
            {
                m_CapeAnim.SetBool("isMaddiShootingLeftRight", false);
            }



            /** If maddi is ducking */
            if (m_A.IsName("Crouch"))
            {
                m_CapeAnim.SetBool("isMaddiDucking", true);
            }
            else
            {
                m_CapeAnim.SetBool("isMaddiDucking", false);
            }

            /** If maddi is shooting and ducking */
            if (m_A.IsName("shootDuck"))
            {
                m_CapeAnim.SetBool("isMaddiShootingAndDucking", true);
            }
            else
            {
                m_CapeAnim.SetBool("isMaddiShootingAndDucking", false);
            }

            /** If maddi shoot upwards */
            if (m_A.IsName("shootUp"))
            {
                m_CapeAnim.SetBool("isMaddiShootingUpwards", true);
            }
            else
            {
                m_CapeAnim.SetBool("isMaddiShootingUpwards", false);
            }

            /** If maddi is JUMPING straight up or FALLING straight downwards*/
            if (m_A.IsName("Jumping Up"))
            {
                if (accVelocity.y > 0)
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

            /* If maddi is jumping/falling side-to-side*/
            if (m_A.IsName("Jumping Side"))
            {
                if (accVelocity.y > 0)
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



            /* If Maddy is climbing */
            if (m_A.IsName("climb") || m_A.IsName("startclimb") || m_A.IsName("endClimb"))
            {
                m_CapeAnim.SetBool("isMaddiClimbing", true);
            }
            else
            {
                m_CapeAnim.SetBool("isMaddiClimbing", false);
            }



            // Ground contact comes from the collision flags, not from the body animator.
            if (collisions.below)
            {

                m_CapeAnim.SetBool("isMaddiOnGround", true);


            }
            else
            {

                m_CapeAnim.SetBool("isMaddiOnGround", false);

            }


            /**If maddi is flipping */
            if (m_A.IsName("flip"))
            {

                m_CapeAnim.SetBool("isMaddiFlipping", true);

            }
            else
            {

                m_CapeAnim.SetBool("isMaddiFlipping", false);

            }

            /**If maddi is transforming */
            if (m_A.IsName("armorOn"))
            {

                m_CapeAnim.SetBool("isMaddiArmorOn", true);

            }
            else
            {

                m_CapeAnim.SetBool("isMaddiArmorOn", false);

            }


            // Set the animation frame of Maddi for our Cape Anim Controller
            m_CapeAnim.SetInteger("MaddiAnimFrame", (int)m_FrameNum);

            // Drawn one order above the body while climbing, and one below otherwise.
            if (onLadder || m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition") || m_A.IsName("startclimb"))
            {
                m_CapeScript.setNewSortOrder(m_Sprite.sortingOrder + 1);
            }
            else
            {
                m_CapeScript.setNewSortOrder(m_Sprite.sortingOrder - 1);
            }
        }
        else
        {
            // When m_HasCape is false the cape stays hidden.
            if (m_Cape != null && m_Cape.gameObject.activeInHierarchy)
            {
                m_Cape.gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Grounding as of the last characterUpdate.
    /// </summary>
    public bool isGrounded()
    {
        return m_Grounded;
    }

    /// <summary>
    /// checkAnimTag and checkAnimName read the cached state from the latest refresh, which may be
    /// from earlier in the frame.
    /// </summary>
    public bool checkAnimTag(string tag)
    {
        return m_A.IsTag(tag);
    }

    public bool checkAnimName(string name)
    {
        return m_A.IsName(name);
    }

    /// <summary>
    /// Set when the current contact is a jump-through platform or a moving platform.
    /// </summary>
    public bool onJumpThrough()
    {
        return collisions.jumpthrough;
    }

    public bool isTouchLadderTop()
    {
        return touchLadderTop;
    }

    public bool isTouchLadderBottom()
    {
        return touchLadderBottom;
    }

    /// <summary>
    /// isAnimName and isAnimTag read the animator again before testing, and store the result in m_A
    /// for later calls.
    /// </summary>
    public bool isAnimName(string name)
    {
        m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
        return m_A.IsName(name);
    }

    public bool isAnimTag(string tag)
    {
        m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
        return m_A.IsTag(tag);
    }

    /// <summary>
    /// These animator helpers let other code drive parameters such as the ladder flags that
    /// characterMove reacts to.
    /// </summary>
    public bool isAnimBool(string name)
    {
        return m_Anim.GetBool(name);
    }

    public void setAnimBool(string name, bool val)
    {
        m_Anim.SetBool(name, val);
    }

    public void setAnimFloat(string name, float val)
    {
        m_Anim.SetFloat(name, val);
    }

    public void setAnimInt(string name, int val)
    {
        m_Anim.SetInteger(name, val);
    }

    /// <summary>
    /// Mirrors the serialized flag that gates the ladder hop up and the get-on snap.
    /// </summary>
    public bool isAnimFinished()
    {
        return m_Anim_Finished;
    }

    /// <summary>
    /// Dead means HP at 0 or below while not invincible, so an invincible enemy at 0 HP is not
    /// reported dead.
    /// </summary>
    public bool isDead()
    {
        if (m_HP <= 0 && !m_Invincible)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the damage used for non-projectile hits and pogo hits until OnEnable resets it to 1.
    /// </summary>
    public void setDamage(int playerDmg)
    {
        m_PlayerDmg = playerDmg;
    }


    /// <summary>
    /// Without a pool, death plays no shatter effect.
    /// </summary>
    public void setShatterPool(EZObjectPool thePool)
    {
        shatterPool = thePool;
    }

    public void setSpawnShell(GameObject obj)
    {
        m_SpawnShell = obj;
    }
    /// <summary>
    /// Deactivates and releases the linked shell. It is called at the end of death and does nothing
    /// when no shell is set.
    /// </summary>
    public void killSpawnShell()
    {
        if (m_SpawnShell != null)
        {
            m_SpawnShell.SetActive(false);
            m_SpawnShell = null;
        }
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
    /// Keeps the cape one sort order below the body. capeUpdate replaces this value each awake
    /// frame.
    /// </summary>
    public void setSortOrder(int sort)
    {
        m_Sprite.sortingOrder = sort;
        if (m_HasCape)
        {
            m_CapeScript.setNewSortOrder(sort - 1);
        }
    }

    /// <summary>
    /// The cape moves to the same sorting layer as the body.
    /// </summary>
    public void setSortLayer(string layer)
    {
        m_Sprite.sortingLayerName = layer;
        if (m_HasCape)
        {
            m_CapeScript.setNewSortLayer(layer);
        }
    }

    // Access to gravity - for "heart" type enemies
    public float getGravity()
    {
        return gravity;
    }

    /// <summary>
    /// Changes the gravity used by Input and by the knockback decay. maxJumpVelocity stays as Start
    /// computed it, so jump height changes with it.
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
    /// Reads wall contact from the last collision pass.
    /// </summary>
    public bool isTouchingWall()
    {
        if (collisions.left || collisions.right)
        {
            return true;
        }
        return false;
    }




    /// <summary>
    /// Collision state kept between frames; only the contact and slope fields are cleared by Reset
    /// at the start of each pass.
    /// </summary>
    public struct CollisionInfo
    {
        public bool above, below;
        public bool left, right;
        public bool jumpthrough;
        public bool walljump, ladderjump;
        public bool ignorecontrols;
        public bool aircontrol;
        public bool onladder;
        public bool movingPlatforms;

        public bool climbingSlope;
        public bool descendingSlope;
        public float slopeAngle, slopeAngleOld;
        /// <summary>
        /// Velocity given to the last Move, before any adjustment, so a slope climb can restore it
        /// after a descent.
        /// </summary>
        public Vector3 velocityOld;
        /// <summary>
        /// Horizontal ray direction: 1 right, -1 left, taken from the last nonzero movement.
        /// </summary>
        public int faceDir;

        /// <summary>
        /// Set during a timed drop-through and cleared by ResetFallingThroughPlatform. Reset leaves
        /// it alone so it lasts across frames.
        /// </summary>
        public bool fallingThroughPlatform;

        /// <summary>
        /// Clears the contact and slope flags for a new pass. movingPlatforms, ladderjump,
        /// fallingThroughPlatform, faceDir and the control mirrors are left unchanged.
        /// </summary>
        public void Reset()
        {
            above = below = false;
            left = right = false;
            climbingSlope = false;
            descendingSlope = false;

            jumpthrough = false;
            walljump = false;

            // The previous slope angle is kept so HorizontalCollisions can tell when the foot ray
            // meets a new slope.
            slopeAngleOld = slopeAngle;
            slopeAngle = 0;
        }
    }

}
