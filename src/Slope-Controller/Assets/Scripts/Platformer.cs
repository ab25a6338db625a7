/*
 * Runs a 2D platformer player with raycast-based kinematic movement. Input turns controller state
 * into a smoothed per-second velocity (gravity, multi-jumps, wall slides and jumps, ladder
 * hop-offs), then hands Move a per-frame displacement. Move runs the slope, horizontal and
 * vertical raycast passes that fill the shared CollisionInfo, calls characterMove for facing,
 * crouching, attacking and ladder entry and exit, and translates the transform. Update calls
 * characterUpdate, which drives animation parameters, the cape, weapon and armor swaps, pooled
 * projectile and thrown-weapon spawning, knockback, kill zones, death, respawn and level restart.
 * Trigger callbacks only set flags and cached positions that the next Move and characterUpdate
 * consume. Start computes gravity and jump speed, caches child objects, then either loads saved
 * stats from an existing GameMaster or creates one and saves these stats to it.
 */
using System.Collections.Generic;
using UnityEngine;
using EZObjectPools;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds on RaycastController, which supplies skinWidth, raycastOrigins, the ray counts and
/// spacings, collisionMask and UpdateRaycastOrigins used by the collision passes; the serialized
/// fields below are per-instance tuning values.
/// </summary>
public class Platformer : RaycastController {

	private const float k_GroundedRadius = .5f;
	private const float k_CeilingRadius = .01f;

	/// <summary>
	/// Used with timeToJumpApex in Start to derive gravity and maxJumpVelocity; changing it at
	/// runtime has no effect because the derived values are computed once.
	/// </summary>
	public float maxJumpHeight = 4;
	public float minJumpHeight = 1;
    /// <summary>
    /// Seconds to reach the top of a full jump; with maxJumpHeight 4 and this 0.4, gravity is -50
    /// and maxJumpVelocity 20 units per second.
    /// </summary>
    public float timeToJumpApex = .4f;
	/// <summary>
	/// SmoothDamp time for horizontal speed while airborne; Input also uses it for the jump-time
	/// target speed used when air control is off.
	/// </summary>
	public float accelerationTimeAirborne = .2f;
	/// <summary>
	/// SmoothDamp time for horizontal speed while collisions.below is set, so ground turns settle
	/// faster than air turns with the defaults.
	/// </summary>
	public float accelerationTimeGrounded = .1f;
    /// <summary>
    /// Target horizontal speed in units per second, reached when input.x is ±1; knockback also
    /// slides at this speed plus m_Knockback_Extra_X.
    /// </summary>
    [SerializeField] float moveSpeed = 8;
	/// <summary>
	/// Wall-jump velocity used when the stick points into the wall we're sliding on; its x is
	/// negated so we always push away from the wall.
	/// </summary>
	public Vector2 wallJumpClimb;
	/// <summary>
	/// Wall-jump velocity used when there is no horizontal input during the wall slide.
	/// </summary>
	public Vector2 wallJumpOff;
	/// <summary>
	/// Wall-jump velocity used when the stick points away from the wall.
	/// </summary>
	public Vector2 wallLeap;

	/// <summary>
	/// Cap on downward speed while wall sliding; velocity.y below -3 with the default is clamped
	/// back to -3.
	/// </summary>
	public float wallSlideSpeedMax = 3;
	/// <summary>
	/// Seconds the player stays stuck to a wall before pushing away releases them; reloaded
	/// whenever input isn't pushing away.
	/// </summary>
	public float wallStickTime = .25f;
	/// <summary>
	/// Countdown for wall stickiness; while above zero, horizontal velocity and smoothing are
	/// zeroed each Input call, and landing resets it to 0.
	/// </summary>
	float timeToWallUnstick;

	/// <summary>
	/// Negative acceleration in units per second squared, applied to velocity.y every Input call;
	/// setGravity can replace it without touching maxJumpVelocity.
	/// </summary>
	float gravity;
	/// <summary>
	/// Upward speed given by every jump, ladder hop-off, pogo bounce and the start of knockback
	/// (plus m_Knockback_Extra_Y there).
	/// </summary>
	float maxJumpVelocity;
	/// <summary>
	/// Per-second velocity kept across frames by Input; it is scaled by the frame delta before
	/// being passed to Move.
	/// </summary>
	Vector3 velocity;
	/// <summary>
	/// SmoothDamp state for velocity.x; it carries over between frames, so zeroing it (as wall
	/// sticking does) restarts the acceleration curve.
	/// </summary>
	float velocityXSmoothing;

    /// <summary>
    /// Jumps used since leaving the ground; Move sets it to 1 when we are airborne without jumping,
    /// so with m_NumJumps 2 walking off a ledge still leaves one air jump.
    /// </summary>
    int m_JumpsTaken;

    /// <summary>
    /// Total jumps allowed before landing; an air jump is allowed while 0 &lt; m_JumpsTaken &lt;
    /// m_NumJumps, and dropping through a platform raises 0 to 1.
    /// </summary>
    [SerializeField] int m_NumJumps = 2;
    [SerializeField] bool m_CanWallJump = true;
    [SerializeField] bool m_Attack_While_Move;
    [SerializeField] bool m_Can_Throw;
    [SerializeField] bool m_CanWallSlide = true;
    /// <summary>
    /// Layer the GameObject is put back on whenever it leaves a ladder; ladder_Layer is used while
    /// climbing.
    /// </summary>
    [SerializeField] int m_Layer = 18;
    [SerializeField] bool m_AirControl = true;
    /// <summary>
    /// Current armor index; it picks the enabled armor sprite, the explosion pool, weapon upgrades,
    /// and the cape's sort order. capeUpdate, getSortOrder and getSortLayer index armorSprites with
    /// it directly.
    /// </summary>
    [SerializeField] int m_Armor = 0;
    /// <summary>
    /// Number of Character/ArmorN children collected into armorSprites in characterStart, and the
    /// bound of every armor sprite loop.
    /// </summary>
    [SerializeField] int m_Num_Armor = 2;
    /// <summary>
    /// Ladder climb speed in units per second, also sent to the animator as ClimbSpeed (negative
    /// when climbing down).
    /// </summary>
    [SerializeField] float m_ClimbSpeed = 10;
    /// <summary>
    /// Animator MantleSpeed used while stepping onto or off a ladder top; ladderRewind grows and
    /// shrinks by this amount to track how far the mantle was played.
    /// </summary>
    [SerializeField] float m_MantleSpeed = 1;
    [SerializeField] int ladder_Layer = 11;
	/// <summary>
	/// Height above the LadderTop trigger's y where we are placed after mantling off the top of a
	/// ladder; with ladderY 10 we land at 12.5.
	/// </summary>
	[SerializeField] float m_Ladder_Hop_Up = 2.5f;
	/// <summary>
	/// Height above the ladder trigger's y where we are placed when climbing down onto a ladder
	/// from its top.
	/// </summary>
	[SerializeField] float m_Ladder_Drop_Down = 0.558f;
	[SerializeField] float m_Ladder_Hop_Off = 1.4f;
	/// <summary>
	/// Distance below the ladder trigger's y where we are placed once the startclimb animation
	/// finishes.
	/// </summary>
	[SerializeField] float m_Get_On_Ladder = 1.558f;
    /// <summary>
    /// When set, an attack that has already spawned its projectile can be flipped and restarted
    /// before its animation ends.
    /// </summary>
    [SerializeField] bool m_Can_Interrupt_Attack;
    /// <summary>
    /// Read as the signal that the current animation has reached its end; this class only reads it
    /// and forwards it as AnimFinished.
    /// </summary>
    [SerializeField] bool m_Anim_Finished;
    /// <summary>
    /// Selected companion power, cycled with the bumpers in Input; 0 enables charging a chomp, 1
    /// makes m_Fritzy shoot during attack animations.
    /// </summary>
    [SerializeField] int m_CurrDogePower;
    /// <summary>
    /// Highest power index the bumper cycle can reach; the cycle wraps from 0 to this value and
    /// back.
    /// </summary>
    [SerializeField] int m_UnlockedDogePowers;
    /// <summary>
    /// Companion component; its life meter is the MP pool for reviving and for the armor-6 damage
    /// absorption.
    /// </summary>
    [SerializeField] DogeScript m_Fritzy;
    /// <summary>
    /// Strength passed to m_Fritzy.tryShoot; characterUpdate sets it to 2 for armor 1, 3 for armor
    /// 2 and 1 otherwise.
    /// </summary>
    [SerializeField] int m_DogeShootPower = 1;
	/// <summary>
	/// Weapon ID; it names the throw pool ("ThrowWep" + ID) and the pickup prefab, and selects
	/// melee, pogo and slam behaviour. Values below 1 are raised to 1 at start.
	/// </summary>
	[SerializeField] int m_Weapon = 1;
	/// <summary>
	/// Upper bound on active pooled objects tagged "weapon"; no new throw spawns while the count is
	/// at or above it.
	/// </summary>
	[SerializeField] int m_MaxWeaps = 5;
	/// <summary>
	/// Upper bound on active pooled objects tagged "projectile" for wand shots.
	/// </summary>
	[SerializeField] int m_MaxProjs = 16;
    /// <summary>
    /// While set, outside kill zones characterUpdate clears knockback and damage flags; inside a
    /// kill zone it sends us into the death branch.
    /// </summary>
    [SerializeField] bool m_Invincible;
	/// <summary>
	/// Extra horizontal knockback speed added to moveSpeed while being knocked back.
	/// </summary>
	[SerializeField] float m_Knockback_Extra_X;
	/// <summary>
	/// Extra upward speed added to maxJumpVelocity at the start of knockback.
	/// </summary>
	[SerializeField] float m_Knockback_Extra_Y;
	/// <summary>
	/// Current hit points; 0 or less starts the death sequence, and 1 or less also breaks ordinary
	/// armor.
	/// </summary>
	[SerializeField] int m_HP = 2;
    /// <summary>
    /// Maximum for addHP; characterUpdate raises it whenever m_HP exceeds it, and respawn resets it
    /// to m_Respawn_HP.
    /// </summary>
    [SerializeField] int m_MaxHP = 2;
    /// <summary>
    /// Master input lock; Move zeroes horizontal movement and all action flags while it is set,
    /// except during platform-carried moves.
    /// </summary>
    [SerializeField] bool m_Ignore_Controls;
    [SerializeField] bool m_Ignore_Controls_On_Start;
	/// <summary>
	/// Seconds of knockback after a hit; copied into knockbackTime and counted down in
	/// characterUpdate.
	/// </summary>
	[SerializeField] float m_Flash_Time = 2;
	/// <summary>
	/// Seconds between armor alpha toggles while flashing; with 2 s of flashing and 0.15 s delay
	/// the armor blinks about 13 times.
	/// </summary>
	[SerializeField] float m_FlashDelay = 0.15f;
	/// <summary>
	/// Companion meter needed to revive in place; it is subtracted on each revive.
	/// </summary>
	[SerializeField] float m_Revive_MP_Cost = 14;
	/// <summary>
	/// When set, dying with less than m_Revive_MP_Cost on the meter reloads the active scene after
	/// m_Restart_Countdown_Time.
	/// </summary>
	[SerializeField] bool m_Restart_No_MP = true;
	/// <summary>
	/// Seconds between hitting the end of the death animation with no MP and the scene reload.
	/// </summary>
	[SerializeField] float m_Restart_Countdown_Time = 1f;
	/// <summary>
	/// Seconds between the end of the death animation and the lightning revive; reset whenever we
	/// are alive.
	/// </summary>
	[SerializeField] float m_Respawn_Countdown_Time = 1.5f;
    /// <summary>
    /// Downward speed cap applied to velocity.y in Input.
    /// </summary>
    [SerializeField] float m_Max_Fall_Speed = 20;
    /// <summary>
    /// HP given on revive; m_MaxHP is set to the same value at that moment.
    /// </summary>
    [SerializeField] int m_Respawn_HP = 2;
	/// <summary>
	/// When set, revives teleport to the recorded safe point if we died airborne or on unsafe
	/// ground; otherwise we are lifted by m_Respawn_Extra_Y.
	/// </summary>
	[SerializeField] bool m_Respawn_At_Safe_Point = true;
	/// <summary>
	/// Upward nudge used when there is no usable safe point; with 1.0, a death at y 3 revives at y
	/// 4.
	/// </summary>
	[SerializeField] float m_Respawn_Extra_Y = 1.0f;
    /// <summary>
    /// Seconds of uninterrupted safe grounding needed before the position is stored as the safe
    /// point.
    /// </summary>
    [SerializeField] float m_Safe_Ground_Time = 0.25f;
    /// <summary>
    /// Coat mode: maps armor 0 to 3 and 4 to 5, and enables the snow puffs on landing, running and
    /// stopping.
    /// </summary>
    [SerializeField] bool m_Wear_Coat;

    /// <summary>
    /// Last safe ground position; a point with either coordinate exactly 0 is treated as unset
    /// because every use requires both to be nonzero.
    /// </summary>
    float m_Safe_Point_X = 0;
    float m_Safe_Point_Y = 0;

    /// <summary>
    /// Facing state, changed only by Flip together with the mirrored m_Character scale; it also
    /// picks left or right for shots and throws.
    /// </summary>
    bool m_FacingRight = true;
    /// <summary>
    /// Set when damage is applied; Move then drives the knockback arc and characterUpdate ends it
    /// once grounded and knockbackTime is 0.
    /// </summary>
    bool m_Knocked_Back = false;
    /// <summary>
    /// False between taking a hit and the first Move that launches the knockback arc; it keeps the
    /// launch speed from being reapplied.
    /// </summary>
    bool m_KnockBack_Launched = false;
    /// <summary>
    /// Current upward knockback speed, lowered by gravity each Move and zeroed on any ceiling or
    /// ground contact.
    /// </summary>
    float knockedUp = 0;
    /// <summary>
    /// Keeps jump suppressed while a duck-shot is in progress, including the crouch frames where
    /// attack is still held.
    /// </summary>
    bool shootducked = false;
    /// <summary>
    /// Child holding the visuals; Flip mirrors this transform rather than the root.
    /// </summary>
    Transform m_Character;
	Transform m_GroundCheck;
    /// <summary>
    /// Copied from collisions.below at the top of characterUpdate, so characterMove sees the value
    /// from the previous characterUpdate.
    /// </summary>
    bool m_Grounded;            // Whether or not the player is grounded.
	Transform m_CeilingCheck;

    Animator m_Anim;
    Animator m_CapeAnim;
    SpriteRenderer m_CapeSprite;
    Rigidbody2D m_Rigidbody2D;
    BoxCollider2D m_Box;
    BoxCollider2D m_PushBlock;

    /// <summary>
    /// Armor sprites indexed by armor number, filled from Character/Armor0 upward in
    /// characterStart.
    /// </summary>
    List<SpriteRenderer> armorSprites = new List<SpriteRenderer>();
    /// <summary>
    /// Armor indices listed here stay enabled and flash alongside the current armor.
    /// </summary>
    List<int> extraArmors = new List<int>();

    /// <summary>
    /// True while climbing; Move then skips the collision passes and characterMove controls
    /// accVelocity directly.
    /// </summary>
    bool onLadder = false;
    /// <summary>
    /// Set while on a ladder and cleared on landing or on a real jump; forwarded to the animator as
    /// wasOnLadder.
    /// </summary>
    bool wasOnLadder = false;
    /// <summary>
    /// Set while inside a LadderBottom trigger; with touchLadderTop it decides ladder entry and
    /// exit.
    /// </summary>
    bool touchLadderBottom = false;
    bool touchLadderTop = false;
    /// <summary>
    /// World position of the last ladder trigger entered; the player is snapped to ladderX while
    /// climbing and placed relative to ladderY on entry and exit.
    /// </summary>
    float ladderX = 0;
    float ladderY = 0;
    /// <summary>
    /// Not used by the shown code paths; left as declared.
    /// </summary>
    float prevGrav = 0;
    /// <summary>
    /// Accumulated mantle playback; pressing the opposite direction rewinds the mantle only while
    /// it is at least m_MantleSpeed, otherwise we go back to the ladder.
    /// </summary>
    float ladderRewind = 0;
    /// <summary>
    /// Ensures the hop-up placement at the ladder top happens only once per climb; cleared while
    /// climbing.
    /// </summary>
    bool ladderHopUp = false;

    /// <summary>
    /// Cached state info of the main animator's layer 0, refreshed in characterMove, capeUpdate,
    /// the ladder branch of Move and the death check.
    /// </summary>
    AnimatorStateInfo m_A;
    /// <summary>
    /// Cached state info of the cape animator's layer 0, refreshed in capeUpdate.
    /// </summary>
    AnimatorStateInfo m_CA;
    /// <summary>
    /// Spawn point for thrown weapons and wand shots.
    /// </summary>
    Transform m_Hand;

	/// <summary>
	/// Melee children in a fixed order (Sword1, MorningStar1, Wand1, Sword2, Wand2, Sword3, Wand3);
	/// the order defines the melee indices 0 to 6 used everywhere.
	/// </summary>
	List<Transform> meleeObjs = new List<Transform>();
	List<SpriteRenderer> meleeSprites = new List<SpriteRenderer>();
	/// <summary>
	/// Melee index for the current weapon, or -1 when the weapon has none; recomputed from m_Weapon
	/// every characterUpdate.
	/// </summary>
	int m_CurrMeleeWep = -1;
	/// <summary>
	/// Melee index last applied to the sprites; setting it to -1 forces the sprite refresh on the
	/// next characterUpdate.
	/// </summary>
	int m_LastMeleeWep = -1;

    /// <summary>
    /// Limits each attack to one spawn; characterMove clears it when a new attack starts and the
    /// spawn code sets it after spawning.
    /// </summary>
    bool haveThrown = false;
    /// <summary>
    /// Armor whose sprites were last applied; -1 forces a refresh and also keeps prevArmor from
    /// being overwritten.
    /// </summary>
    int lastArmor = 0;
    /// <summary>
    /// Armor to restore when the armor-6 skin ends or its meter runs dry.
    /// </summary>
    int prevArmor;

	/// <summary>
	/// Transform of the visible melee weapon, or null when the weapon has no melee object.
	/// </summary>
	Transform meleeWep = null;

    /// <summary>
    /// Guards the idle speed randomization so it happens once per finished idle loop.
    /// </summary>
    bool randomizedIdle = false;
    /// <summary>
    /// Pending damage flag set by enemy, enemy weapon, projectile and trap triggers;
    /// characterUpdate applies the damage and starts knockback.
    /// </summary>
    bool m_overlapBad = false;
	/// <summary>
	/// An Enemy trigger only hurts when our y is at most the enemy's y plus this value, so landing
	/// high on an enemy doesn't count.
	/// </summary>
	float touchEnemyRangeY = 3.6f;

    /// <summary>
    /// Seconds of knockback left; characterUpdate counts it down and uses it for the armor flash.
    /// </summary>
    float knockbackTime;
    float m_Restart_Countdown;
    float m_Respawn_Countdown;
    /// <summary>
    /// Time since the last flash toggle; reset to 0 at each toggle.
    /// </summary>
    float flashTimePassed = 0;
	/// <summary>
	/// True while armor sprites are hidden by the flash; cleared whenever their alpha is restored.
	/// </summary>
	bool flashHidden = false;
	/// <summary>
	/// Enemy projectile that caused the pending damage; disabled once the damage is applied.
	/// </summary>
	GameObject lastProjectileHitMe = null;
	/// <summary>
	/// Damage from that projectile; reset to 1 after use so other hazards deal 1.
	/// </summary>
	int projDamage = 1;
    /// <summary>
    /// Collision state shared by Input, Move and the raycast passes; Move clears the per-frame
    /// parts with Reset before the passes refill them.
    /// </summary>
    public CollisionInfo collisions;
    [HideInInspector]
    public Vector2 logicInput;
    /// <summary>
    /// Per-frame displacement built in Move, trimmed by the collision passes and then applied with
    /// transform.Translate; the cape and animator also read it as speed.
    /// </summary>
    Vector3 accVelocity;

	/// <summary>
	/// Steepest slope in degrees that the horizontal pass lets us walk up; steeper hits are treated
	/// as walls.
	/// </summary>
	public float maxClimbAngle = 80;
	/// <summary>
	/// Steepest slope in degrees that DescendSlope will hug while moving down it.
	/// </summary>
	public float maxDescendAngle = 80;

    /// <summary>
    /// Horizontal displacement carried through a jump when m_AirControl is off; it decays toward 0
    /// each frame in Move.
    /// </summary>
    float jumpVelX = 0.0f;

    [SerializeField]
    LayerMask bridgeMask;
    /// <summary>
    /// Bridge segment under us from the last vertical pass; FixedUpdate pushes it down while it is
    /// set.
    /// </summary>
    Rigidbody2D bridgePiece = null;
    /// <summary>
    /// Set while inside a SlopeMeetsGround trigger; lets jump-through hits be ignored where a slope
    /// meets the ground.
    /// </summary>
    bool m_GroundTouchSlope = false;
    /// <summary>
    /// Instance ID of the jump-through we are standing on, or -1; the slope passes ignore other
    /// jump-throughs while it is set.
    /// </summary>
    int lastJumpThroughID = -1;

    /// <summary>
    /// Input used for the previous Move; platform-carried moves reuse it to keep animations
    /// consistent.
    /// </summary>
    Vector2 lastInput;
    /// <summary>
    /// Last input from a real Input call; platform-carried moves leave it alone so ladder and duck
    /// checks see the player's stick.
    /// </summary>
    Vector2 playerInput;
    bool playerJump = false;

    [SerializeField]
    float bridgePushForce = 30;

    /// <summary>
    /// +1 or -1 from the rotation of the last SlopeMeetsGround trigger; jump-through hits are
    /// ignored when our direction differs from it.
    /// </summary>
    int m_SlopeDir = 1;

    [SerializeField]
    float stairClimbY = 0.2f;

    /// <summary>
    /// Seconds of continuous safe grounding; reset to 0 by any unsafe frame.
    /// </summary>
    float m_CollisionBelowTime = 0;

    /// <summary>
    /// Set when we are on a bridge this frame so bridge positions aren't saved as safe points.
    /// </summary>
    bool m_BridgeNotSafe = false;

    /// <summary>
    /// Set by UnsafeGround triggers, overrides and camera resets; while set no safe point is
    /// recorded.
    /// </summary>
    bool m_UnsafeGround = false;

    [SerializeField]
    bool m_CanOverride = true;

    /// <summary>
    /// Set inside KillZone or InstantKillZone triggers.
    /// </summary>
    bool m_inKillZone = false;
    /// <summary>
    /// Distinguishes instant kill zones, which zero HP, from ordinary ones that reset us after a
    /// delay.
    /// </summary>
    bool m_instantKillZone = false;
    /// <summary>
    /// While set (and m_CanOverride), Move and Input skip all control and physics work.
    /// </summary>
    bool m_isOverrided = false;

    [SerializeField]
    GameObject gameMaster = null;

    GameMaster masterScript;

	[SerializeField]
	Vector2 m_WeaponDrop = new Vector2 (6.0f, 6.0f);

	[SerializeField]
	Vector2 m_WeaponDropRand = new Vector2(8.0f, 5.0f);

	[SerializeField]
	int m_WeaponDamage = 1;

    [SerializeField]
    bool m_OverwriteHP;

    [SerializeField]
    bool m_OverwriteArmor;

    [SerializeField]
    bool m_OverwriteWeaponDamage;

    [SerializeField]
    bool m_OverwriteWeapon;

    [SerializeField]
    bool m_OverwriteScore;

    [SerializeField]
    bool m_OverwriteSpawnPoint;

    [SerializeField]
    bool m_OverwriteDogePower;

    [SerializeField]
    int m_Score = 0;

    [SerializeField]
    float m_FallTransitionTime = 0.15f;

    float fallTransTime;

    /// <summary>
    /// Part of the Ground-transition state machine in characterUpdate; set on the first airborne
    /// frame and cleared on landing.
    /// </summary>
    bool m_wasFall = false;
    /// <summary>
    /// Set when a jump starts from the ground and cleared by landing in Move; it lets the landing
    /// branch in characterUpdate run.
    /// </summary>
    bool m_wasJump = false;

    /// <summary>
    /// Stops the knockback slide once we land during a death knockback; cleared when controls
    /// return.
    /// </summary>
    bool m_StopDeathSlide = false;

    /// <summary>
    /// Seconds left of the revive lightning; when it reaches 0 during a revive the revive finishes.
    /// </summary>
    float lightningTime = 0f;

    /// <summary>
    /// True from the start of a revive until lightningTime runs out; it also stops the armor break
    /// check.
    /// </summary>
    bool m_Respawn = false;

    [SerializeField]
    float m_LightningTime = 0.8f;

    GameObject m_LightningObj;

    EZObjectPool m_WepPool;

    EZObjectPool m_ProjPool;

    [SerializeField]
    float m_FrameNum = 0;

    Transform m_Cape;
    CapeDiem m_CapeScript;

    [SerializeField]
    float m_JumpthroughResetTime = 0.1f;

    /// <summary>
    /// Read by canCamTrackMe; cleared during kill zone resets and by forceCamNoTrack.
    /// </summary>
    bool camTrackMePlease = true;


    /// <summary>
    /// Explosion pool for the current armor; a break spawns from it, and armors without one break
    /// silently.
    /// </summary>
    EZObjectPool m_ArmorPool;

    EZObjectPool m_JumpCloud;
    Transform m_JumpFXPos;
    EZObjectPool m_SnowEffect1;
    EZObjectPool m_SnowEffect2;
    EZObjectPool m_SnowEffect3;

    /// <summary>
    /// Coat-only airborne flag; landing after at least 0.3 s in the air spawns a snow puff.
    /// </summary>
    bool m_Falling;
    float m_FallAniTransTime;

    /// <summary>
    /// Blocks repeat running plumes until the run condition lapses.
    /// </summary>
    bool m_isFramePlaying;
    bool m_isPlayerStopped;

    /// <summary>
    /// Set while a kill zone reset is counting down; it keeps the reset going after we leave the
    /// zone.
    /// </summary>
    bool m_KillzoneReset = false;

    [SerializeField]
    float m_KillzoneResetTime = 1f;
    float killzoneResetTimer;

    /// <summary>
    /// Set after a kill zone reset; prevents another reset until we leave the zone.
    /// </summary>
    bool m_OutOfKillzone = false;
    /// <summary>
    /// Marks that the death came from a kill zone so the death animation skips its fall.
    /// </summary>
    bool m_WasInKillzone;

    /// <summary>
    /// Set by resetCanTrackMe; the next armor-on animation restores camera tracking and clears it.
    /// </summary>
    bool camResetTrack = false;

    [SerializeField]
    int m_SpawnPoint = 0;
    /// <summary>
    /// False until the first characterUpdate has placed us at the spawn point.
    /// </summary>
    bool spawnedYet = false;

    [SerializeField]
    Vector3 m_SpawnOffset = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// True while the armor-on animation or revive lightning plays; it freezes input and blocks
    /// most damage.
    /// </summary>
    bool m_StillSpawning = false;

    /// <summary>
    /// Seconds of post-hit or post-spawn invulnerability; counted down each characterUpdate and
    /// added to by level fades and armor-on.
    /// </summary>
    float invincibleTimer = 0;
    bool killWhenInvincible = false;
    [SerializeField]
    float m_Fade_Invincible_Time = 3.0f;

    [SerializeField]
    bool m_DebugBools = false;
    [SerializeField]
    bool m_DebugPause = false;
    [SerializeField]
    bool m_DebugCutscene = false;
    [SerializeField]
    bool m_DebugSlowMo = false;
    [SerializeField]
    float m_DebugSlowMoValue = 0.5f;

    /// <summary>
    /// Requests the armor-on animation once grounded; set by pickups, keys and dolls.
    /// </summary>
    bool m_ArmorOnTrigger = false;
    /// <summary>
    /// Armor pickup waiting to be applied; characterMove applies m_NextArmor and m_NextHP during
    /// the armor-on animation.
    /// </summary>
    bool m_ChangingArmor = false;
    int m_NextArmor = 0;
    int m_NextHP = 0;

    /// <summary>
    /// Set by levelFade; Input then replaces the stick with levelChangeXSpd and levelChangeYSpd.
    /// </summary>
    bool doingLevelChange = false;
    float levelChangeXSpd = 0;
    float levelChangeYSpd = 0;

    [SerializeField]
    List<string> levelList = new List<string>();

    [SerializeField]
    int thisLevelIndex = 0;

    /// <summary>
    /// True for weapons whose melee index is 2, 4 or 6; those fire wand projectiles instead of
    /// throwing weapons.
    /// </summary>
    bool m_WasMagic = false;

    /// <summary>
    /// Keeps the restart sound to one play per death.
    /// </summary>
    bool playedResetSound = false;

    bool playedDieSound = false;

    /// <summary>
    /// True while a downward pogo attack is active; cleared on release, landing or when the weapon
    /// can't pogo.
    /// </summary>
    bool doPogo = false;
    /// <summary>
    /// True while a ground slam charge is active; landing turns the charge into the slam.
    /// </summary>
    bool doSlam = false;

    /// <summary>
    /// Mirrors holdAttk from the last Input call.
    /// </summary>
    bool attackHeld = false;

    /// <summary>
    /// Mirrors whether the last Input had y below -0.1.
    /// </summary>
    bool downHeld = false;

    /// <summary>
    /// Records that attack was held during the pogo, allowing a late downward shot after the attack
    /// animation ends.
    /// </summary>
    bool pogoAttkWasHeld = false;

    /// <summary>
    /// Hand offset saved during the pogo, so a late shot spawns where the hand was.
    /// </summary>
    Vector3 pogoLastHandOff = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Armed while a pogo is active and no shot has fired yet.
    /// </summary>
    bool checkPogoShot = false;

    /// <summary>
    /// Pogo bounces since the last attack release.
    /// </summary>
    int pogoCount = 0;

    /// <summary>
    /// Set during the pogo animation; it holds back the normal wand shot and enables the pogo shot
    /// check.
    /// </summary>
    bool pogoProjCheck = false;

    /// <summary>
    /// Set once a pogo has fired its projectile or bounced off an enemy.
    /// </summary>
    bool pogoShot = false;

    [SerializeField]
    GameObject m_SlamProjectiles;

    [SerializeField]
    GameObject m_ChargeEffect;

    [SerializeField]
    float m_MinChargeScale = 0.1f;

    [SerializeField]
    float m_MaxChargeScale = 1.0f;

    [SerializeField]
    float m_MinChargeTimeToShow = 0.01f;

    [SerializeField]
    float m_TimeToChomp = 2;

    [SerializeField]
    float chompTime;

    [SerializeField]
    bool blockChomp = false;

    [SerializeField]
    float fritzyAbsorbMultiply = 1;
    [SerializeField]
    float fritzyArmorMPDrain = 0.25f;

    [SerializeField]
    bool fritzyAbsorbDmg = false;

    float projBeforePogoTime = 0;

    [SerializeField]
    float m_ProjBeforePogoTime = 0.2f;

    [SerializeField]
    bool m_SpawnOnPogo = true;
    [SerializeField]
    string m_PogoObjSpawn = "explode1";
    [SerializeField]
    Vector3 m_PogoSpawnOffset = new Vector3(0.0f, 0.0f, 0.0f);

    [SerializeField]
    List<string> m_CantPogoOn = new List<string>();

    [SerializeField]
    bool m_PogoAlwaysKill = true;

    [SerializeField]
    float m_ArmorOnInvincible = 3.0f;

    [SerializeField]
    bool m_HasKey = false;
    [SerializeField]
    GameObject m_KeyHud;

    [SerializeField]
    GameObject m_PauseMenu;

    [SerializeField]
    bool m_ForceSceneArmor = false;
    [SerializeField]
    int m_SceneArmor = 0;

    [SerializeField]
    bool m_DebugQuestBoolRam = false;

    /// <summary>
    /// Key pickup waiting for the armor-on animation to grant it.
    /// </summary>
    bool m_GettingKey = false;

    /// <summary>
    /// Ensures the pogo spawn pool is looked up only once.
    /// </summary>
    bool checkedForPogoSpawnPool;
    EZObjectPool pogoSpawnObj;

    /// <summary>
    /// Instance ID of the moving platform we last jumped off, or -1; blocks reattaching to it and
    /// forces drop-through in the slope code.
    /// </summary>
    int lastPlat = -1;
    /// <summary>
    /// Moving platform trigger we are riding; Move snaps us to it.
    /// </summary>
    Transform movPlat;
    PlatformController platCtrl;

    /// <summary>
    /// Doll pickup waiting for the armor-on animation to play its sound.
    /// </summary>
    bool m_GettingDoll = false;

    /// <summary>
    /// Keeps attack and magic sounds to one play per attack animation.
    /// </summary>
    bool playedAttkSnd;

    /// <summary>
    /// Set by forceInvincibleDie; invincibility then no longer restores HP.
    /// </summary>
    bool reallyDead;


    public override void Awake ()
    {
        // Creates the shared pools that characterUpdate later fetches by name through
        // EZObjectPool.GetSharedPool; the ThrowWep names follow the "ThrowWep" + m_Weapon lookup
        // and the Wand names the "Wand" + index + "Projectile" lookup.
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep1") as GameObject, "ThrowWep1", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep2") as GameObject, "ThrowWep2", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep3") as GameObject, "ThrowWep3", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep4") as GameObject, "ThrowWep4", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep5") as GameObject, "ThrowWep5", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep6") as GameObject, "ThrowWep6", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep8") as GameObject, "ThrowWep8", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep9") as GameObject, "ThrowWep9", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep10") as GameObject, "ThrowWep10", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep11") as GameObject, "ThrowWep11", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep13") as GameObject, "ThrowWep13", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep15") as GameObject, "ThrowWep15", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep16") as GameObject, "ThrowWep16", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep17") as GameObject, "ThrowWep17", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep19") as GameObject, "ThrowWep19", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("ThrowWep21") as GameObject, "ThrowWep21", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("Wand1Projectile") as GameObject, "Wand1Projectile", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("Wand2Projectile") as GameObject, "Wand2Projectile", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("Wand3Projectile") as GameObject, "Wand3Projectile", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("Slam1Projectile") as GameObject, "Slam1Projectile", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("Doge1Projectile") as GameObject, "Doge1Projectile", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("Doge2Projectile") as GameObject, "Doge2Projectile", 12, false, true, true);
        EZObjectPool.CreateObjectPool
            (Resources.Load("Doge3Projectile") as GameObject, "Doge3Projectile", 12, false, true, true);
        // Only the jump cloud and snow pools are also kept in fields, because they are spawned
        // directly.
        m_JumpCloud = EZObjectPool.CreateObjectPool
            (Resources.Load("JumpCloud") as GameObject, "JumpCloud", 12, false, true, true);
        m_SnowEffect1 = EZObjectPool.CreateObjectPool
            (Resources.Load("SnowEffect1") as GameObject, "SnowEffect1", 24, false, true, true);
        m_SnowEffect2 = EZObjectPool.CreateObjectPool
            (Resources.Load("SnowEffect2") as GameObject, "SnowEffect2", 24, false, true, true);
        m_SnowEffect3 = EZObjectPool.CreateObjectPool
            (Resources.Load("SnowEffect3") as GameObject, "SnowEffect3", 24, false, true, true);
        // Lets the restart sound play again in the new scene.
        playedResetSound = false;
        // Base setup runs after the pools exist.
        base.Awake();
    }


    // Use this for initialization
    public override void Start () {
        // Cleared so the first characterUpdate moves us onto the matching spawn point.
        spawnedYet = false;

		// Set the gravity and calculate the jump velocity for normal
		gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
		// Jump physics: gravity = -(2 × height) / apexTime² and jump speed = |gravity| × apexTime;
		// with height 4 and apexTime 0.4 that is -8 / 0.16 = -50 and 50 × 0.4 = 20.
		maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
		// Caches children and resets state before loading saved stats, so lastArmor is -1 and the
		// first characterUpdate applies the loaded armor sprites.
		characterStart ();
		// Base class setup
		base.Start ();

        // Set the direction the player is facing to right
		collisions.faceDir = 1;

        // True only when this script had to create the GameMaster itself.
        bool prisonerFree = false;

        // check for gamemaster, if we're instantiated, seek it below
        if (gameMaster == null)
        {
            // An inspector reference is used as is; otherwise the tagged GameMaster in the scene
            // is looked up.
            gameMaster = GameObject.FindWithTag("GameMaster");
            // if zero, it means that we loaded this scene w/o loading
            // the title screen, used for debugging purposes
            if (gameMaster == null)
            {
                // Falls back to a fresh GameMaster from Resources when none is in the scene.
                gameMaster = Instantiate(Resources.Load("GameMaster"), Vector3.zero, Quaternion.identity) as GameObject;
                prisonerFree = true;
            }               
        }

        if (gameMaster != null)
        {
            // Registers this player with the GameMaster so it can reach the player script and
            // transform.
            masterScript = gameMaster.GetComponent<GameMaster>();
            masterScript.setPlayerScript(this);
            masterScript.setPlayerTransform(this.transform);
            // give the companion a reference to the game master
            m_Fritzy.setGameMaster(masterScript, prisonerFree);

            // A new GameMaster has no saved stats, so the inspector stats are saved to it along
            // with the level list; an existing one holds stats to load.
            if (prisonerFree)
            {
                saveToMaster();
                masterScript.setLevelData(thisLevelIndex, levelList);
            }
            else
            {
                loadFromMaster();
            }

        }

        // force coat if in stage 4
        if (SceneManager.GetActiveScene().name == "stage4a" ||
            SceneManager.GetActiveScene().name == "stage4b" ||
            SceneManager.GetActiveScene().name == "stage4c")
        {
            // Coat is forced on for these three scene names regardless of saved state.
            m_Wear_Coat = true;
        }
	}

    void LoadMelee ()
    {
        // Maps weapon IDs to melee indices (4→0, 6→1, 7→2, 12→3, 14→4, 18→5, 20→6) and sets
        // m_LastMeleeWep to -1 so the next characterUpdate refreshes the sprites; other IDs leave
        // both fields unchanged.
        if (m_Weapon == 4)
        {
            m_CurrMeleeWep = 0;
            m_LastMeleeWep = -1;
        }

        if (m_Weapon == 6)
        {
            m_CurrMeleeWep = 1;
            m_LastMeleeWep = -1;
        }

        if (m_Weapon == 7)
        {
            m_CurrMeleeWep = 2;
            m_LastMeleeWep = -1;
        }

        if (m_Weapon == 12)
        {
            m_CurrMeleeWep = 3;
            m_LastMeleeWep = -1;
        }

        if (m_Weapon == 14)
        {
            m_CurrMeleeWep = 4;
            m_LastMeleeWep = -1;
        }

        if (m_Weapon == 18)
        {
            m_CurrMeleeWep = 5;
            m_LastMeleeWep = -1;
        }

        if (m_Weapon == 20)
        {
            m_CurrMeleeWep = 6;
            m_LastMeleeWep = -1;
        }
    }

	public void Move(Vector3 vel, bool standingOnPlatform) {
		// Moves with no input and no action flags, passing the caller's standingOnPlatform
		// through.
		Move (vel, Vector2.zero, standingOnPlatform, false, false);
	}

	/// <summary>
	/// Applies a per-frame displacement: clears accVelocity, applies platform carry, input locks
	/// and knockback, clamps fall speed, runs DescendSlope, HorizontalCollisions and
	/// VerticalCollisions, lets characterMove adjust the result, then translates. Input passes
	/// standingOnPlatform false; calls with true leave playerInput alone and reuse lastInput.
	/// </summary>
	public void Move(Vector3 vel, Vector2 input, bool standingOnPlatform = false, bool jump = false, bool up = false, bool down = false, bool push = false, bool attack = false, float targX = 0f) {
        // Skips all movement while overridden and overriding is allowed; such frames mark the
        // ground unsafe so no safe point is saved.
        if (!m_isOverrided || !m_CanOverride)
        {

            // accVelocity is rebuilt from vel every call, so collision adjustments never carry
            // over to the next frame.
            accVelocity = new Vector3(0, 0, 0);

            // Freezes real moves while the spawn animation plays.
            if (!standingOnPlatform && m_StillSpawning)
            {
                vel = new Vector3(0, 0, 0);
                input = new Vector2(0, 0);
            }

            // Only real input updates the recorded stick and jump; platform-carried moves keep
            // what the player last pressed.
            if (!standingOnPlatform)
            {
                playerInput = input;
                playerJump = jump;
            }

            // Saved so HorizontalCollisions can restore the unadjusted displacement when a descent
            // turns into a climb.
            collisions.velocityOld = vel;
            logicInput = input;

            // Cleared each frame; the bridge checks set it again if we're still on a bridge.
            m_BridgeNotSafe = false;

            // Collision passes only run off the ladder and outside the top-of-ladder transition;
            // climbing is positioned directly.
            if (!onLadder && !m_Anim.GetBool("ClimbTransition"))
            {
                // Read before Reset clears collisions.below, so later code knows whether the
                // previous frame ended on the ground.
                bool wasStandingOnObject = collisions.below;

                // Raycast to determine the sides of the box collider and adjust values
                UpdateRaycastOrigins();		
                // Reset the collisions info box, false for the most part
                collisions.Reset();


                // Riding a moving platform: we count as grounded on a jump-through, x follows the
                // platform's change since its last update, and y snaps to the trigger's y.
                // Knockback detaches us from this carry.
                if (collisions.movingPlatforms && movPlat != null && !m_Knocked_Back)
                {
                    collisions.below = true;
                    collisions.jumpthrough = true;
                    if (platCtrl == null)
                    {
                        // Looked up once per attachment from the trigger's parent; OnTriggerExit2D
                        // clears it.
                        platCtrl = movPlat.parent.gameObject.GetComponent<PlatformController>();
                    }
                    float mX = (platCtrl.getCurrPos().x - platCtrl.getLastPos().x);
                    transform.position = new Vector3(transform.position.x + mX, movPlat.position.y, transform.position.z);
                }

                // Keeps only vertical motion and drops every action while controls are locked.
                if (m_Ignore_Controls && !standingOnPlatform)
                {
                    vel = new Vector3(0, vel.y, 0);
                    input = new Vector2(0, 0);
                    logicInput = new Vector2(0, 0);
                    jump = false;
                    up = false;
                    down = false;
                    push = false;
                    attack = false;
                    targX = 0f;
                }

                if (m_Knocked_Back)
                {
                    // Knockback pushes opposite to facing: facing right gives -1, so we fly left.
                    float mult = 1;
                    if (m_FacingRight) { mult = -1; }
                    // The first knockback frame sets the upward speed to maxJumpVelocity plus the
                    // extra, 20 with the defaults.
                    if (!m_KnockBack_Launched)
                    {
                        knockedUp = (maxJumpVelocity + m_Knockback_Extra_Y);
                        m_StopDeathSlide = false;
                        m_KnockBack_Launched = true;
                    }
                    // During a death or hit slide the displacement is constant horizontal speed
                    // plus the decaying upward speed; with delta 1/60 and no extra, x is 8 / 60 ≈
                    // 0.133 per frame.
                    if (m_Ignore_Controls && !m_StopDeathSlide)
                    {
                        vel = new Vector3
                            (mult * (moveSpeed + m_Knockback_Extra_X) * EZObjectPool.getMaddiDelta(),
                            knockedUp * EZObjectPool.getMaddiDelta(), 0);
                        knockedUp += gravity * EZObjectPool.getMaddiDelta();
                    }
                    // Once we touch ground after launch while locked, the slide stops.
                    if (vel.y <= skinWidth && wasStandingOnObject && m_Ignore_Controls && m_KnockBack_Launched)
                    {
                        m_StopDeathSlide = true;
                    }
                    // A stopped slide holds x at 0 until controls return, which re-arms the slide
                    // for the next knockback.
                    if (m_StopDeathSlide)
                    {
                        vel.x = 0;
                        if (!m_Ignore_Controls)
                        {
                            m_StopDeathSlide = false;
                        }
                    }
                }
                else if (down && wasStandingOnObject)
                {
                    // Holding down on the ground stops horizontal motion.
                    vel.x = 0;
                }
                accVelocity += vel;

                // Per-frame fall clamp.
                if (accVelocity.y < -1 * m_Max_Fall_Speed)
                {
                    accVelocity.y = -1 * m_Max_Fall_Speed;
                }

                // faceDir follows the sign of the displacement and keeps its old value at 0, so
                // the horizontal rays still point the last way we moved.
                if (accVelocity.x != 0) { collisions.faceDir = (int)Mathf.Sign(accVelocity.x); }

                // if we're on the ground reset the count of jumps
                if (wasStandingOnObject)
                {
                    // Grounded at the start of the frame: the jump flag and carried jump speed
                    // reset.
                    m_wasJump = false;
                    jumpVelX = 0f;
                    if (down && !m_Knocked_Back)
                    {
                        accVelocity.x = 0;
                    }
                }

                // Without air control the jump keeps the horizontal speed it started with.
                if (!m_AirControl)
                {
                    if (jump)
                    {
                        // Captures the target speed at the jump frame, scaled to per-frame.
                        jumpVelX = targX * EZObjectPool.getMaddiDelta();
                    }
                    else
                    {
                        // Decays the carried speed by skinWidth × delta each frame, never crossing
                        // 0 and keeping its sign.
                        jumpVelX = Mathf.Sign(jumpVelX) * Mathf.Max(Mathf.Abs(jumpVelX) - skinWidth * EZObjectPool.getMaddiDelta(), 0);
                    }
                }

                // Descending first means the slope-hugging displacement is what the horizontal
                // pass checks against walls.
                if (accVelocity.y < 0)
                {	// if we're falling scan whats below us to see if we're on a slope or not, and change 
                    // the velocity on the x if we are.
                    DescendSlope(ref accVelocity);
                }

                // check if we're running into walls and whether we should
                // change the velocity in x to 0.
                HorizontalCollisions(ref accVelocity, jump, down, up);

                // if we're moving on vertically
                if (accVelocity.y != 0)
                {
                    // gravity pushes us down contineously
                    VerticalCollisions(ref accVelocity, jump, down, up);
                    // A second horizontal pass after landing catches walls met at the new height.
                    if (collisions.below)
                    {
                        HorizontalCollisions(ref accVelocity, jump, down, up);
                    }
                }

                if (!m_AirControl && !wasStandingOnObject && !collisions.below)
                {
                    // Adds the carried jump speed only while airborne both before and after the
                    // passes.
                    accVelocity.x += jumpVelX;
                }

                if (standingOnPlatform)
                {
                    // Carried moves only keep horizontal intent when the player is still pushing a
                    // direction; otherwise characterMove sees no motion.
                    if (m_Ignore_Controls || lastInput.x == 0 || m_StillSpawning)
                    {
                        vel.x = 0;
                    }
                    else
                    {
                        logicInput = lastInput;
                    }
                }

                // change velocity in
                // checking if we're on a platform or not
                if (!standingOnPlatform)
                {
                    // Safe point recording needs solid, safe, non-bridge ground with no pending
                    // damage, kill zone, override or camera reset; every other frame resets the
                    // timer.
                    if (collisions.below && !m_BridgeNotSafe && !m_UnsafeGround && !m_isOverrided && !m_overlapBad && !m_inKillZone && !camResetTrack)
                    {
                        m_CollisionBelowTime += EZObjectPool.getMaddiDelta();
                        // If each delta were 1/60 s, 0.25 s of safe ground means about 15
                        // consecutive frames before the point is stored.
                        if (m_CollisionBelowTime >= m_Safe_Ground_Time)
                        {
                            m_Safe_Point_X = transform.position.x;
                            m_Safe_Point_Y = transform.position.y;
                        }
                    }
                    else
                    {
                        m_CollisionBelowTime = 0f;
                    }
                }
            }
            else
            {
                // Ladder or climb transition: no horizontal motion from input.
                vel.x = 0;
                // Hit while climbing: leave the ladder, reset the climb animation, queue a ladder
                // jump and launch the knockback here.
                if (m_Knocked_Back && !m_KnockBack_Launched)
                {
                    m_Anim.SetBool("CanClimb", false);
                    m_Anim.SetBool("ClimbTransition", false);
                    m_Anim.SetFloat("ClimbSpeed", 0);
                    m_Anim.SetFloat("MantleSpeed", 0);
                    ladderRewind = 0;
                    m_Anim.SetBool("Ground", false);
                    onLadder = false;
                    gameObject.layer = m_Layer;
                    m_Anim.SetBool("IsClimb", false);
                    collisions.ladderjump = true;
                    knockedUp = (maxJumpVelocity + m_Knockback_Extra_Y);
                    m_StopDeathSlide = false;
                    m_KnockBack_Launched = true;
                }

                // Refreshed here because Move's ladder branch runs before characterMove refreshes
                // it.
                m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
                // Any climb animation freezes horizontal motion.
                if (m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition") || m_A.IsName("startclimb"))
                {
                    vel.x = 0;
                    accVelocity.x = 0;
                }
            }

            // Runs after the collision passes and before Translate, so ladder and crouch logic in
            // it can still overwrite accVelocity.
            characterMove(vel.x, jump, up, down, push, attack);


            transform.Translate(accVelocity);


            // Being airborne without a counted jump (walking off a ledge) uses up the first jump.
            if (!collisions.below && m_JumpsTaken <= 0)
            {
                m_JumpsTaken = 1;
            }

            // A level change with no scripted speed locks controls.
            if (doingLevelChange && levelChangeXSpd == 0 && levelChangeYSpd == 0)
            {
                m_Ignore_Controls = true;
            }

            // Mirrored so the next Input sees the lock and air control in collisions.
            collisions.ignorecontrols = m_Ignore_Controls;
            collisions.aircontrol = m_AirControl;

        }
        else
        {
            // Overridden frames can't record safe ground.
            m_UnsafeGround = true;
        }

        if (camResetTrack)
        {
            // A pending camera reset keeps the ground unsafe until the armor-on animation clears
            // it.
            m_UnsafeGround = true;
        }

	}

	/// <summary>
	/// Turns one frame of controller state into velocity: power cycling, charge and release, wall
	/// slide and wall jumps, ground, air and ladder jumps, gravity, then Move with velocity ×
	/// delta. After Move it handles landing, vertical contact and the chomp request.
	/// </summary>
	public void Input(Vector2 input, bool jump = false, bool push = false, bool attack = false, bool holdAttk = false, bool lB = false, bool rB = false) {

        // Only a release after a full, unblocked charge sets this.
        bool doChomp = false;

        // Power cycling is frozen while paused or in a cutscene.
        if (!EZObjectPool.isPaused() && !EZObjectPool.isCutscene())
        {
            int currP = m_CurrDogePower;

            if (lB)
            {
                m_CurrDogePower -= 1;
            }

            if (rB)
            {
                m_CurrDogePower += 1;
            }

            // Cycles with wraparound: with 2 unlocked, 0 minus one gives 2 and 2 plus one gives 0.
            if (m_CurrDogePower < 0)
            {
                m_CurrDogePower = m_UnlockedDogePowers;
            }

            if (m_CurrDogePower > m_UnlockedDogePowers)
            {
                m_CurrDogePower = 0;
            }

            if (currP != m_CurrDogePower)
            {
                // Notifies only on an actual change, so pressing both bumpers together does
                // nothing.
                AppMaster.OnDogChangePower();
            }
        }

        // Nothing below runs while overridden.
        if (!m_isOverrided || !m_CanOverride)
        {


            // A scripted level change walks the player with levelChangeXSpd and levelChangeYSpd
            // and drops every action.
            if (doingLevelChange)
            {
                m_Ignore_Controls = false;
                jump = false;
                attack = false;
                doChomp = false;
                push = false;
                input.x = levelChangeXSpd;
                input.y = levelChangeYSpd;
            }

            bool isUp = false;
            bool isDown = false;

            // Kept so animations can still see the stick when air control blocks horizontal input.
            Vector2 origInput = new Vector2(input.x, input.y);

            // Computed on a copy of the smoothing state so the real SmoothDamp below isn't
            // advanced twice; it is the horizontal speed a no-air-control jump takes.
            float targetVelocityXSmoothing = velocityXSmoothing;
            float targetVelocityX = Mathf.SmoothDamp(velocity.x, input.x * moveSpeed, ref targetVelocityXSmoothing, accelerationTimeAirborne);

            // -1 when touching a left wall and +1 otherwise, including when no wall is touched.
            int wallDirX = (collisions.left) ? -1 : 1;

            // Up counts when either this frame's input or the recorded player input points up past
            // skinWidth.
            if (input.y > skinWidth || playerInput.y > skinWidth)
            {
                isUp = true;
            }
            // Down needs y below -0.1.
            if (input.y < -0.1f)
            {
                isDown = true;
            }

            if (isDown)
            {
                downHeld = true;
            }
            else
            {
                downHeld = false;
            }

            // Holding attack charges a chomp unless a pogo or slam is active.
            if (holdAttk)
            {
                attackHeld = true;

                if (!doPogo && !doSlam)
                {
                    // A charge can only start on the ground but keeps growing in the air once
                    // started.
                    if (collisions.below || chompTime > 0f)
                    {
                        chompTime += 1f * EZObjectPool.getMaddiDelta();

                        // effect
                        if (m_ChargeEffect != null)
                        {
                            // The effect only shows for power 0 outside cutscenes and when not
                            // blocked; any other case resets the charge.
                            if (m_CurrDogePower == 0 && !EZObjectPool.isCutscene() && !blockChomp)
                            {
                                if (!m_ChargeEffect.activeInHierarchy && chompTime > m_MinChargeTimeToShow)
                                {
                                    m_ChargeEffect.SetActive(true);
                                }
                                float scaleVal = m_ChargeEffect.transform.localScale.x;
                                if (scaleVal < m_MaxChargeScale)
                                {
                                    // Scale grows with the charge: with m_TimeToChomp 2 and max 1,
                                    // chompTime 1 gives 0.5; once it reaches the max it stays
                                    // there.
                                    scaleVal = (chompTime / m_TimeToChomp) * m_MaxChargeScale;
                                    m_ChargeEffect.transform.localScale = new Vector3(scaleVal, scaleVal, m_ChargeEffect.transform.localScale.z);
                                }
                                else
                                {

                                    m_ChargeEffect.transform.localScale = new Vector3(m_MaxChargeScale, m_MaxChargeScale, m_ChargeEffect.transform.localScale.z);
                                }
                            }
                            else
                            {

                                // Another power or a block cancels the charge and hides the
                                // effect.
                                chompTime = 0f;
                                m_ChargeEffect.transform.localScale = new Vector3(m_MinChargeScale, m_MinChargeScale, m_ChargeEffect.transform.localScale.z);
                                m_ChargeEffect.SetActive(false);
                            }
                        }
                    }
                }

            }
            else
            {
                // Releasing attack hides the effect and resolves the charge.
                if (m_ChargeEffect != null)
                {
                    if (m_ChargeEffect.activeInHierarchy)
                    {
                        m_ChargeEffect.transform.localScale = new Vector3(m_MinChargeScale, m_MinChargeScale, m_ChargeEffect.transform.localScale.z);
                        m_ChargeEffect.SetActive(false);
                    }
                }

                // A full charge on release requests a chomp.
                if (chompTime >= m_TimeToChomp)
                {
                    doChomp = true;
                }

                if (blockChomp)
                {
                    doChomp = false;
                }

                // Releasing attack ends a pogo and cancels any chomp.
                if (doPogo)
                {
                    pogoCount = 0;
                    doChomp = false;
                    m_Anim.SetBool("Pogo", false);
                    m_Anim.SetBool("Attack", false);
                    m_Anim.SetBool("AttackTransition", false);
                    doPogo = false;
                }

                // Releasing attack ends a slam and cancels any chomp.
                if (doSlam)
                {
                    doChomp = false;
                    m_Anim.SetBool("GroundSlam", false);
                    m_Anim.SetBool("SlamCharge", false);
                    m_Anim.SetBool("Attack", false);
                    m_Anim.SetBool("AttackTransition", false);
                    doSlam = false;
                }

                chompTime = 0;

                attackHeld = false;
            }

            // No horizontal input during climb animations; m_A is from the last refresh.
            if (m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition") || m_A.IsName("startclimb"))
            {
                input.x = 0;
                origInput.x = 0;
            }

            // block input if playership wanted
            // but we still need to check if we're above ground to still apply xspeed
            if (collisions.ignorecontrols || (!collisions.aircontrol && !collisions.below) || m_StillSpawning)
            {
                // Input is zeroed when controls are locked, while spawning, or airborne without
                // air control, so velocity.x coasts to the target of 0.
                input = new Vector2(0, 0);
            }

            float targetVelocityX2 = input.x * moveSpeed;
            // Grounded frames use the shorter grounded smoothing time.
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX2, ref velocityXSmoothing, (collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);

            // we're on the ground or close then not wall stuck
            if (collisions.below && timeToWallUnstick > 0f)
            {
                // Touching ground ends any wall stick.
                timeToWallUnstick = 0f;
            }

            // Sliding needs a wall contact, no ground, a falling velocity and m_CanWallSlide.
            bool wallSliding = false;
            if ((collisions.left || collisions.right))
            {
                if (!collisions.below && velocity.y < 0 && m_CanWallSlide)
                {
                    wallSliding = true;
                    // Clamps the slide speed.
                    if (velocity.y < -wallSlideSpeedMax)
                    {
                        velocity.y = -wallSlideSpeedMax;
                    }

                    // While stuck, horizontal motion is pinned to 0.
                    if (timeToWallUnstick > 0)
                    {
                        velocityXSmoothing = 0;
                        velocity.x = 0;
                        accVelocity.x = 0;

                        // The stick counts down only while input is nonzero and not exactly
                        // wallDirX; with 0.25 s and 1/60 s frames, about 15 frames of pushing away
                        // release us.
                        if (input.x != wallDirX && input.x != 0f)
                        {
                            timeToWallUnstick -= EZObjectPool.getMaddiDelta();
                        }
                        else
                        {
                            // Neutral or into-wall input refreshes the stick.
                            timeToWallUnstick = wallStickTime;
                        }
                    }
                    else
                    {
                        // Starting a slide arms the stick.
                        timeToWallUnstick = wallStickTime;
                    }
                }
            }

            if (jump)
            {
                // Jump is suppressed during a duck-shot, while crouch-attacking, on ground
                // down+attack, in duck-shot follow-through and during ladder mantles.
                if (m_A.IsName("shootDuck"))
                {
                    jump = false;
                }

                if (attack && m_A.IsName("Crouch"))
                {
                    jump = false;
                }

                if (isDown && attack && collisions.below)
                {
                    jump = false;
                }

                if (shootducked)
                {
                    jump = false;
                }

                if (m_A.IsName("startclimb")  || m_A.IsName("endClimb") || m_Anim.GetBool("ClimbTransition"))
                {
                    jump = false;
                }
            }


            // A jump press can start a wall jump, a ground jump, an air jump or a drop-through.
            if (jump && m_NumJumps > 0f)
            {
                // Wall jumps need an active slide on a WallJumpable surface with controls free.
                if (wallSliding && collisions.walljump && m_CanWallJump && !collisions.ignorecontrols && !m_StillSpawning)
                {
                    // Into-wall input climbs, neutral input hops off, and away input leaps.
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
                    // With m_JumpsTaken now 1 and m_NumJumps 2, the block below also runs this
                    // frame, replacing velocity.y with maxJumpVelocity and raising the count to 2.
                    m_JumpsTaken = 1;
                    AppMaster.OnMaddiJump(m_JumpsTaken);
                }

                // Ground jumps always pass; air jumps pass while some but not all jumps are used.
                if (collisions.below || ((m_JumpsTaken > 0 && m_JumpsTaken < m_NumJumps)))
                {
                    if (!(collisions.ignorecontrols || m_StillSpawning))
                    {
                        // Down on a jump-through or moving platform adds no upward speed;
                        // VerticalCollisions turns the jump+down press into a drop-through
                        // instead.
                        if (!(collisions.movingPlatforms || collisions.jumpthrough) || !isDown)
                        {
                            velocity.y = maxJumpVelocity;
                        }
						// A count of 1 before incrementing means this is an air jump, so the flip
						// and jump cloud play.
						if (m_JumpsTaken == 1)
						{
							m_Anim.SetBool ("DoFlip", true);
                            m_JumpCloud.TryGetNextObject(m_JumpFXPos.position, Quaternion.identity);
                        }
                        if (!collisions.aircontrol && !collisions.below)
                        {
                            // Without air control an air jump takes the current target speed.
                            velocity.x = targetVelocityX;
                        }

                        // Leaving the platform: lastPlat stops OnTriggerEnter2D from reattaching
                        // to the same platform until we exit its trigger.
                        collisions.jumpthrough = false;
                        collisions.movingPlatforms = false;
                        if (movPlat != null)
                        {
                            lastPlat = movPlat.gameObject.GetInstanceID();
                        }
                        m_JumpsTaken++;
                        AppMaster.OnMaddiJump(m_JumpsTaken);
                    }
                }
            }


            // escapes jump height restriction when jumping off
            // a ladder
            if (collisions.ladderjump)
            {
                // Leaving a ladder gives a full jump and counts as one jump.
                velocity.y = maxJumpVelocity;
                collisions.ladderjump = false;
                m_JumpsTaken = 1;
                AppMaster.OnMaddiJump(m_JumpsTaken);
            }

            // Gravity per frame; with -50 and delta 1/60, velocity.y drops by about 0.83 each
            // call.
            velocity.y += gravity * EZObjectPool.getMaddiDelta();

            // Clamps fall speed.
            if (velocity.y < -1 * m_Max_Fall_Speed) { velocity.y = -1 * m_Max_Fall_Speed; }

            if (!collisions.aircontrol && !collisions.below && !m_StillSpawning)
            {
                // Animations still see the original stick when air control blocked it.
                input = origInput;
            }

            // Remembered for platform-carried moves.
            lastInput = new Vector2(input.x, input.y);

            // Velocity is per second; Move wants the per-frame displacement.
            Move(velocity * EZObjectPool.getMaddiDelta(), input, false, jump, isUp, isDown, push, attack, targetVelocityX2);

            // this is where we check if we've just landed.
            if (collisions.below && velocity.y <= 0)
            {
                // Landing after a fall plays the land sound and ends a pogo; a charged slam turns
                // into the ground slam.
                if (m_JumpsTaken > 0 && m_wasFall)
                {
                    AppMaster.OnMaddiLand();
                }
                if (doPogo)
                {
                    m_Anim.SetBool("Pogo", false);
                    doPogo = false;
                }
                if (doSlam && m_Anim.GetBool("SlamCharge"))
                {
                    m_Anim.SetBool("GroundSlam", true);
                    m_Anim.SetBool("SlamCharge", false);
                    AppMaster.OnMaddiGroundSlam();
                }
                // Landing refunds all jumps.
                m_JumpsTaken = 0;
            }

            if (collisions.above || collisions.below)
            {
                // Hitting a ceiling or the floor stops vertical motion and the knockback arc.
                knockedUp = 0;
                velocity.y = 0;
                accVelocity.y = 0;
				// reset our flip animation
				m_Anim.SetBool("DoFlip", false);
            }

            // try to chomp
            if (doChomp && !m_Fritzy.isChomping()
                && m_CurrDogePower == 0)
            {
                // Chomp only when the companion isn't already chomping and power 0 is still
                // selected.
                m_Fritzy.tryChomp();
                AppMaster.OnDogTryChomp();
            }
        }
    }

    void FixedUpdate ()
    {

        // Debug toggles are pushed to EZObjectPool each physics step as well as each Update.
        if (m_DebugBools)
        {
            EZObjectPool.setPaused(m_DebugPause);
            EZObjectPool.setCutscene(m_DebugCutscene);

            EZObjectPool.setSlowMo(m_DebugSlowMo);

            if (m_DebugSlowMo)
            {
                EZObjectPool.setSlowMoRatio(m_DebugSlowMoValue);
            }
        }

        // sync up deltas.
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        if (bridgePiece != null)
        {
            // A constant downward force each physics step while we stand on a bridge segment, 30
            // with the default.
            bridgePiece.AddForce(Vector2.down * bridgePushForce);
        }
    }

	// Update is called once per frame
	void Update () {
        // toggle for switching debug mode
        if (m_DebugBools)
        {
            // Debug toggles override the pool's pause, cutscene and slow motion.
            EZObjectPool.setPaused(m_DebugPause);
            EZObjectPool.setCutscene(m_DebugCutscene);
            EZObjectPool.setSlowMo(m_DebugSlowMo);
            if (m_DebugSlowMo)
            {
                EZObjectPool.setSlowMoRatio(m_DebugSlowMoValue);
            }
        }

        if (m_DebugSlowMo)
        {
            EZObjectPool.setSlowMoRatio(m_DebugSlowMoValue);
        }

        // sync up deltas.
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // Disabling overrides also ends an active one.
        if (m_isOverrided && !m_CanOverride)
        {
            m_isOverrided = false;
        }

        // specials
        collisions.onladder = onLadder;

        // Runs animation, combat, damage, kill zones and death each frame.
        characterUpdate();


        // Mirrored after characterUpdate, which may have changed the lock.
        collisions.ignorecontrols = m_Ignore_Controls;
        collisions.aircontrol = m_AirControl;
    }

    void LateUpdate()
    {
    }

    // is horizontal collision detection
    void HorizontalCollisions(ref Vector3 vel, bool jmp = false, bool dwn = false, bool up = false) {
		// Rays follow faceDir rather than the sign of vel.x, so walls are still detected when
		// standing still.
		float directionX = collisions.faceDir;
		float rayLength = Mathf.Abs (vel.x) + skinWidth;

		// if we are moving too slowly, make our ray length 0 (we'll slide off later)
		if (Mathf.Abs (vel.x) < skinWidth) {
			// Standing still still probes 0.2 ahead so adjacent walls register.
			rayLength = 0.2f;
		}

        // check for step over other bridge pieces first.
        if (vel.y <= 0)
        {
            // Step-over probe: a downward ray from stairClimbY above the leading foot, moved ahead
            // by this frame's x.
            Vector2 rayOriginb = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            // Gap between the pivot and the bottom of the collider; used to put the feet exactly
            // on the bridge.
            float bc2bridge = Mathf.Abs(transform.position.y - rayOriginb.y);
            // Reaches from the raised start past the feet by the fall distance.
            float bridgeCheckLengthY = Mathf.Abs(vel.y) + skinWidth + stairClimbY;

            rayOriginb += Vector2.up * stairClimbY;

            if (directionX == 1)
            {
                rayOriginb += Vector2.right * vel.x;
            }
            else
            {
                rayOriginb += Vector2.left * Mathf.Abs(vel.x);
            }

            // Only bridgeMask layers and objects tagged Bridge count.
            RaycastHit2D hitb = Physics2D.Raycast(rayOriginb, Vector2.down, bridgeCheckLengthY, bridgeMask);
            Debug.DrawRay(rayOriginb, Vector2.down * bridgeCheckLengthY, Color.magenta);

            if (hitb && hitb.collider.tag == "Bridge")
            {
                // Lifts us onto a bridge piece that is higher than our feet: with pivot y 1.0,
                // bottom 0.2 (gap 0.8) and a hit at 0.5, the pivot moves to 1.3.
                if (transform.position.y < hitb.point.y + bc2bridge)
                {
                    transform.position = new Vector3(transform.position.x, hitb.point.y + bc2bridge, transform.position.z);
                    collisions.below = true;
                    m_BridgeNotSafe = true;
                }
            }
        }

        // going to keep this fancy, lets make this the horizontal ray length
        int maxHorRays = horizontalRayCount;

        // since horizontal rays are going in the direction we're moving in,
        // we shouldn't care about the moving platform, if we bump into more jumpthroughs.
        // either we hit ground or just a jumpthrough.
        for (int iter = 0; iter < maxHorRays; iter++) {
			// Rays start at the bottom corner on the travel side and step up by
			// horizontalRaySpacing.
			Vector2 horRayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
			horRayOrigin += Vector2.up * (horizontalRaySpacing * iter);
			RaycastHit2D hit = Physics2D.Raycast (horRayOrigin, Vector2.right * directionX, rayLength, collisionMask);
			
			Debug.DrawRay(horRayOrigin, Vector2.right * directionX * rayLength, Color.red);

			// if we're climbing the slope...
			if (collisions.climbingSlope) {
				//.. recalculate our our velocity x based off new angle...
                vel.x = vel.y / Mathf.Tan (collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(vel.x);
			}

			// if we hit shiz... (This is important)
			if (hit) {
                // A zero-distance hit means the ray starts inside a collider, so it is skipped.
                if (hit.distance == 0)
                {
                    continue;
                }
                // if we hit a bridge, skip and continue to the next ray
                else if (hit.collider.tag == "Bridge")
                {
                    // Bridges are handled by the step-over probe, not as walls.
                    continue;
                }
                // if we hit a jump through ray
                else if (hit.collider.tag == "JumpThrough") {
                    // if its the only ray (bottom ray) that hit a jump through
                    // and the arrow above is held
                    if (iter == 0) {
                        // Only the bottom ray treats a jump-through as ground; higher rays pass
                        // through its side.
                        collisions.jumpthrough = true;
                        // if we're not holding up
                        // and we're grounded and we're falling
                        // AND we're not facing the same slope direction (e.g. we dont walk off of the slope)
                        // pass by.
                        if (((!up && m_Grounded && vel.y < 0) || directionX != m_SlopeDir) && m_GroundTouchSlope)
                        {
                            // Near a slope join, a jump-through hit is ignored when walking down
                            // it without up, or when moving against the slope's direction.
                            continue;
                        }
                    }
                    else { continue; }
                }
                // ONLY AFTER CHECKING OUTSIDE ANGLE
                if (hit.collider.tag == "WallJumpable")
                {
                    // Each hitting ray overwrites this, so the last ray to get here decides
                    // whether the wall is jumpable.
                    collisions.walljump = true;
                }
                else
                {
                    collisions.walljump = false;
                }

                // notice that it wont allow us to climb above hitting a wall, 
				// thus not sloping from height fiirst, and then having a lesser slope
				float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
				// so if the slope angle is the first middle ray and the slope angle is
				// less or equal to the max climb angle
				if (iter == 0 && slopeAngle <= maxClimbAngle) {
					// if we're going down a slope already, set false
					if (collisions.descendingSlope) {
						// A descent turning into a climb restores the unadjusted displacement.
						collisions.descendingSlope = false;
						vel = collisions.velocityOld;
					}

					float distanceToSlopeStart = 0;

					// if the angle is bigger than our original angle
					if (slopeAngle != collisions.slopeAngleOld) {
						// use the distance from the skin width to make the slope start begin
						distanceToSlopeStart = hit.distance - skinWidth;
						// instead of making our x be the raycast, we make it original x - the distance if our slope is being set less later
						// this just backtracks us towards the slope start. it seperates the x and y calculations, as we calculate x here, then
						// calculate y in the climbslope func, also check and see if whether certain conditions are true so that we just set 
						// the y to 0 so that we dont go bumping into the wall first if our angle changes.
						vel.x -= (distanceToSlopeStart * directionX);
					}

					// if the player pressed the jump button and he's also holding down
					bool pressintoslope = false;

					// Jump+down or having just jumped off a platform lets ClimbSlope drop through.
					if (jmp && dwn) { pressintoslope = true; }

					if (lastPlat != -1) { pressintoslope = true; }

					// Climbs only the distance left after reaching the slope: vel.x 0.3, hit at
					// 0.12 with skinWidth 0.015 leaves 0.195 to climb; at 30° that gives y 0.0975
					// and x 0.169, then the 0.105 is added back for x 0.274.
					ClimbSlope(ref vel, slopeAngle, pressintoslope);
					vel.x += (distanceToSlopeStart * directionX);
				}

				// we'll allow ourselves to climb but will
				// have to find a hyphotenuse to do so
				if (!collisions.climbingSlope || slopeAngle > maxClimbAngle) {
					// this is here to make sure we dont smush into a wall if we're colliding
                    vel.x = (hit.distance - skinWidth) * directionX;
                    
                    // Shortens later rays so they only report closer hits.
                    rayLength = hit.distance;

					if (collisions.climbingSlope) {
                        // A wall met while climbing cuts x, so y is recomputed from the cut x.
                        vel.y = Mathf.Tan (collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs (vel.x);
					}

					// Sets the wall side we hit.
					collisions.left = directionX == -1; 
					collisions.right = directionX == 1;
				}
			}
		}
    }

    // is vertical collision detection
    void VerticalCollisions(ref Vector3 vel, bool jmp = false, bool dwn = false, bool up = false) {
		// Rays follow the actual x and y directions.
		float directionX = Mathf.Sign (vel.x);
		float directionY = Mathf.Sign (vel.y);
		// Rays reach past the skin by this frame's vertical travel.
		float rayLength = Mathf.Abs (vel.y) + skinWidth;
        bool addedBridgePush = false;

		// since vertical rays go towards the direction we're moving, we don't care
		// about counting it up for a moving platform
		for (int i = 0; i < verticalRayCount; i++) {
			// Downward rays start at the bottom edge, upward rays at the top edge.
			Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;

			// Shifted by this frame's x so rays are cast where we will be horizontally.
			rayOrigin += Vector2.right * (verticalRaySpacing * i + vel.x);

			RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, collisionMask);

			Debug.DrawRay(rayOrigin, Vector2.up * directionY * rayLength, Color.red);

			if (hit) {

                // we just collided with a bridge piece! swaggy~
                if (i == 0 && hit.transform.gameObject.layer == LayerMask.NameToLayer("Bridge") && !addedBridgePush)
                {
                    // Only the first ray registers a bridge piece, once per pass, so FixedUpdate
                    // can push on it.
                    GameObject hitObject = hit.collider.gameObject;
                    bridgePiece = hitObject.GetComponent<Rigidbody2D>();
                    addedBridgePush = true;
                    m_BridgeNotSafe = true;
                }

				// Jump-throughs can be passed from below or sideways and dropped through.
				if (hit.collider.tag == "JumpThrough") {
					// if we are moving anywhere away from the jumpthrough, skip it
					if (directionY == 1 || hit.distance == 0) {
                        // Moving up or starting inside lets us pass through and forgets the
                        // platform.
                        lastJumpThroughID = -1;
						continue;
					}
					
					// if we're going up (pressing up, we move up, so direction y still 1) set the flag
					collisions.jumpthrough = directionY == -1;

					// if we hold the up ray or we're relatively not moving up && 
					// we're not going in the direction that the slope is facing
					// set collision jump thru to true (above) so functions know this
					// also if our velocity for x is at least 0.1
					// or at most -0.1
					if ((!up && vel.y < 0 || directionX != m_SlopeDir) && ((vel.x >= 0.1 || vel.x <= -0.1) && m_GroundTouchSlope)) {
						// At a slope join, horizontal movement of at least 0.1 skips the
						// jump-through the same way as the horizontal pass.
						continue;
					}

					// While dropping through or having just jumped off a moving platform,
					// jump-throughs are ignored.
					if (collisions.fallingThroughPlatform || lastPlat != -1) {
                        lastJumpThroughID = -1;
                        continue;
					}

					// this is that functions as playerInput.IsKeyPressed(KeyController.Key_Dwn, 0) && playerInput.IsKeyPressed(KeyController.Key_C)
					if (jmp && dwn && !touchLadderTop) {
                        // Jump+down starts a drop-through unless we are at a ladder top; the flag
                        // clears after m_JumpthroughResetTime via Invoke.
                        lastJumpThroughID = -1;
                        collisions.fallingThroughPlatform = true;
						// we make the velocity not go into negative y and instead set below us as false
						Invoke ("ResetFallingThroughPlatform", m_JumpthroughResetTime);
						// Guarantees one jump after dropping when jumps were set to 0.
						if (m_NumJumps == 0) {
							m_NumJumps = 1;
						}
						continue;
					}
                    else { lastJumpThroughID = hit.collider.gameObject.GetInstanceID(); }
				}
                // if we hit something AND its not a jump through AND its not the thing we originally jumped
                // through, then reset the ID back to -1 so we can jump through that shiznit again.
                else if (lastJumpThroughID != -1)
                {
                    // Landing on ground, walls, bridges or blockers forgets the jump-through, so
                    // it can be dropped through again.
                    int hitObjLayer = hit.transform.gameObject.layer;
                    if (hitObjLayer == LayerMask.NameToLayer("AnyGrounds") ||
                        hitObjLayer == LayerMask.NameToLayer("Walls") ||
                        hitObjLayer == LayerMask.NameToLayer("Bridge") ||
                        hitObjLayer == LayerMask.NameToLayer("MaddiBlocker"))
                    {
                        lastJumpThroughID = -1;
                    }
                }

				// collisions works in this set where when we get up on a slope, our arrow down (ray for foot) collides
				// up and down and then makes us stop floating up
				// which in turn makes us land back onto the platform again, when in order to go up a slope we have to fly up
				vel.y = (hit.distance - skinWidth) * directionY;

                // if we are dropping through a platform, dissengage
				rayLength = hit.distance;

				// if we're climbing slope, set the x velocity 
				if (collisions.climbingSlope) {
                    // A vertical hit while climbing cuts y, so x is recomputed to stay on the
                    // slope.
                    vel.x = vel.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(vel.x);
				}

				// Only the direction we moved in is marked.
				collisions.below = directionY == -1; 
				collisions.above = directionY == 1;

            }
		}
        // No bridge this pass means FixedUpdate stops pushing.
        if (!addedBridgePush)
        {
            bridgePiece = null;
        }
        // its necessary that we don't collide inbetween the slope and the platform being it was intentionally sloped
        // we implicit need to check this again after our first check function is returned and "velocity has been changed"
        // since it is its own function
        if (collisions.climbingSlope) {
			// Checks for a change of slope angle at the height we'll end up.
			directionX = Mathf.Sign (vel.x);
            rayLength = Mathf.Abs(vel.x) + skinWidth;

            // if climbing upwards, we use bottomleft(if -1) or bottomright(if 1) to start the ray casts
			Vector2 rayOrigin = (directionX == -1 ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight) + Vector2.up * vel.y;
            // Horizontal ray from the foot at the new height, to see if the slope changes ahead.
            RaycastHit2D hit = Physics2D.Raycast (rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

			// if we hit something
			if (hit) {
				// Jump-throughs other than the one we stand on are ignored.
				if (!(hit.collider.tag == "JumpThrough" && lastJumpThroughID != hit.collider.gameObject.GetInstanceID())) {
					float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
					
					// A different angle means we stop where the new slope starts, so the next
					// frame climbs it at its own angle.
					if (slopeAngle != collisions.slopeAngle) {
						
						vel.x = (hit.distance - skinWidth) * directionX;
						
						collisions.slopeAngle = slopeAngle;
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns horizontal travel into travel along a slope and marks us grounded, unless we are
	/// already rising faster or dropping through; also starts a drop-through when asked.
	/// </summary>
	void ClimbSlope(ref Vector3 vel, float slopeAngle, bool dropthrough = false) {
		float moveX = Mathf.Abs (vel.x);
		// At 30° with moveX 0.2, moveY is 0.1 and x becomes 0.173.
		float moveY = Mathf.Sin (slopeAngle * Mathf.Deg2Rad) * moveX;

		// if our velocity is less AND
		// we're not falling through jump platform
		if (vel.y <= moveY && !collisions.fallingThroughPlatform) {
			// we move into the slope given our angle...
			vel.y = moveY;

			// our x velocity also needs to change
			vel.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveX * Mathf.Sign(vel.x);

			// Standing on the slope counts as grounded.
			collisions.below = true;

			collisions.climbingSlope = true;

			collisions.slopeAngle = slopeAngle;
		}

		// Drop-through requested while on a jump-through; ResetFallingThroughPlatform clears it
		// after the delay.
		if (lastJumpThroughID != -1 && dropthrough) {
            lastJumpThroughID = -1;
			collisions.fallingThroughPlatform = true;
			Invoke ("ResetFallingThroughPlatform", m_JumpthroughResetTime);
			// Guarantees one jump after dropping.
			if (m_NumJumps == 0) {
				m_NumJumps = 1;
			}
		}
	}

	// called when we're falling a slope - this is used to lock us onto the platform
	// because gravity works at an increase in y, so the vector that is pointing down is
	// always going to come out negative
	void DescendSlope(ref Vector3 vel) {
		// this is for moving either left (-1) or right (1)
		float directionX = Mathf.Sign (vel.x);
		// we want to flip this later as it could be a skinwidth issue
		Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
        // Casts from the corner behind our travel, which on a downhill slope is closest to the
        // surface, with unlimited length.
        RaycastHit2D hit = Physics2D.Raycast (rayOrigin, -Vector2.up, Mathf.Infinity, collisionMask);

		// if we collided
		if (hit) {
            // Jump-throughs other than the one we stand on are ignored.
            if (!(hit.collider.tag == "JumpThrough" && lastJumpThroughID != hit.collider.gameObject.GetInstanceID()))
            {
                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                
                // Flat ground and too-steep slopes are not hugged.
                if (slopeAngle != 0 && slopeAngle <= maxDescendAngle) {
                    // makes sure we're on the right side of the slope to jump into it
                    // at the right distance
                    if (Mathf.Sign(hit.normal.x) == directionX &&
                            hit.distance - skinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(vel.x))
                    {
                        // calculate the ray where our x and y velocity are moving in
                        float moveX = Mathf.Abs(vel.x);
                        // Snaps onto the slope only if it faces our travel and is within the drop
                        // this frame would give; at 30° with x 0.2, y drops by 0.1 and x becomes
                        // 0.173.
                        float moveY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveX;

                        // set where we're moving, our velocity for x and y
                        vel.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveX * Mathf.Sign(vel.x);
                        // Subtracts on top of the gravity already in vel.y.
                        vel.y -= moveY;

                        collisions.slopeAngle = slopeAngle;
                        collisions.descendingSlope = true;
                        collisions.below = true;
                    }
                }
            }
		}
	}

	void ResetFallingThroughPlatform() {
		// Called through Invoke after a drop-through, so jump-throughs block us again.
		collisions.fallingThroughPlatform = false;
	}

	// Flipping character
	void Flip() {
		// Mirrors the visuals child only, leaving the root's scale and collider alone.
		m_FacingRight = !m_FacingRight;

		Vector3 theScale = m_Character.transform.localScale;

		theScale.x *= -1;

		m_Character.transform.localScale = theScale;
	}


    /// <summary>
    /// Caches child transforms and components by fixed paths, hides helper objects, collects armor
    /// sprites and melee weapons, and resets countdowns and flags; the paths must exist under the
    /// prefab for later calls to work.
    /// </summary>
    void characterStart ()
    {
        // Setting the objects, all of the sprites etc are archastic places at very specific locations
        m_Character = transform.Find("Character");

        // Both checks are cached but not read by the shown code.
        m_GroundCheck = transform.Find("Character/GroundCheck");
        m_CeilingCheck = transform.Find("Character/CeilingCheck");
        m_Hand = transform.Find("Character/Hand");

        // Set components
        m_Anim = GetComponent<Animator>();
        m_Rigidbody2D = GetComponent<Rigidbody2D>();
        m_Box = GetComponent<BoxCollider2D>();

        m_JumpFXPos = transform.Find("Character/jumpFX");

        // Cape Stuffs
        m_Cape = transform.Find("Character/MaddiCape01");
        // Cape sprite, animator and script share one child.
        m_CapeSprite = m_Cape.GetComponent<SpriteRenderer>();
        m_CapeAnim = m_Cape.GetComponent<Animator>();
        m_CapeScript = m_Cape.GetComponent<CapeDiem>();
        // Hazards deal 1 until a projectile sets otherwise.
        projDamage = 1;
        // Making sure we've got nothing here.
        lastProjectileHitMe = null;

        // Background lightning, hiding for now
        Transform lightObj = transform.Find("Character/RessurectLightningBro");
        // Hidden until a revive shows it.
        m_LightningObj = lightObj.gameObject;
        m_LightningObj.SetActive(false);

        // Pushblock thingy, this is really a collider on the front of maddi, specifically when he holds "crouch" and "push"
        Transform pushBlockObj = transform.Find("Character/PushBlock");
        // Collider turned on by characterMove only while pushing.
        m_PushBlock = pushBlockObj.gameObject.GetComponent<BoxCollider2D>();
        // We turn this off automatically
        m_PushBlock.enabled = false;


        // Collision detection for walls
        gameObject.layer = m_Layer;

        // We want the index for these things to be the right order (the XML is 1 index, these sprites are 0)
        if (m_Weapon <= 0)
        {
            // Weapon IDs start at 1.
            m_Weapon = 1;
        }

        // Splits up all the armors into a list
        for (int i = 0; i < m_Num_Armor; i++)
        {
            // Children are named Armor0 up to m_Num_Armor - 1; the list index equals the armor
            // number.
            Transform armorObj = transform.Find("Character/Armor" + i.ToString());
            GameObject armorObjGO = armorObj.gameObject;
            armorSprites.Add(armorObjGO.GetComponent<SpriteRenderer>());
        }

        // We use this to determine which armor we just changed to, or if we were on the same armor before
        lastArmor = -1;

        // Lets characterUpdate look up the pogo spawn pool once.
        checkedForPogoSpawnPool = false;

        // Setting up the list containing all seven melee weapon objects and their sprites.
        Transform sword1Obj = transform.Find("Character/Sword1");
        // Adding order fixes melee indices 0 to 6.
        meleeObjs.Add(sword1Obj);
        meleeSprites.Add(sword1Obj.gameObject.GetComponent<SpriteRenderer>());

        Transform mace1Obj = transform.Find("Character/MorningStar1");
        meleeObjs.Add(mace1Obj);
        meleeSprites.Add(mace1Obj.gameObject.GetComponent<SpriteRenderer>());

        Transform wand1Obj = transform.Find("Character/Wand1");
        meleeObjs.Add(wand1Obj);
        meleeSprites.Add(wand1Obj.gameObject.GetComponent<SpriteRenderer>());

        Transform sword2Obj = transform.Find("Character/Sword2");
        meleeObjs.Add(sword2Obj);
        meleeSprites.Add(sword2Obj.gameObject.GetComponent<SpriteRenderer>());

        Transform wand2Obj = transform.Find("Character/Wand2");
        meleeObjs.Add(wand2Obj);
        meleeSprites.Add(wand2Obj.gameObject.GetComponent<SpriteRenderer>());

        Transform sword3Obj = transform.Find("Character/Sword3");
        meleeObjs.Add(sword3Obj);
        meleeSprites.Add(sword3Obj.gameObject.GetComponent<SpriteRenderer>());

        Transform wand3Obj = transform.Find("Character/Wand3");
        meleeObjs.Add(wand3Obj);
        meleeSprites.Add(wand3Obj.gameObject.GetComponent<SpriteRenderer>());


        // we reset the weapon back to -1 so we can switch between the melees
        // since this function is called on startup
        m_CurrMeleeWep = -1;
        // Different current and last values, plus LoadMelee setting last to -1 for melee weapons,
        // make the first characterUpdate apply the melee sprites.
        m_LastMeleeWep = 0;
        LoadMelee();

        // The slam object is looked up under Character if not assigned.
        if (m_SlamProjectiles == null)
        {
            Transform slamTrans = transform.Find("Character/SlamBlasts");
            if (slamTrans != null)
            {
                m_SlamProjectiles = slamTrans.gameObject;
            }
        }

        if (m_ChargeEffect == null)
        {
            Transform chargeTrans = transform.Find("Character/ChargeEffect");
            if (chargeTrans != null)
            {
                m_ChargeEffect = chargeTrans.gameObject;
            }
            if (m_ChargeEffect != null)
            {
                // The charge effect starts at its smallest scale.
                m_ChargeEffect.transform.localScale = new Vector3(m_MinChargeScale, m_MinChargeScale, m_ChargeEffect.transform.localScale.z);
            }
        }

        // Start countdown if restart is enabled
        m_Restart_Countdown = m_Restart_Countdown_Time;
        // Countdowns start full for the first death.
        m_Respawn_Countdown = m_Respawn_Countdown_Time;

        // setting whether we want to ignore controls at start of level.
        m_Ignore_Controls = m_Ignore_Controls_On_Start;

        m_ChangingArmor = false;
        m_NextArmor = 0;


        // not hidden by the flash effect
        flashHidden = false;


        // No level change is in progress at start.
        doingLevelChange = false;

        // we wait until armor on AnimStat to make this false.
        invincibleTimer = m_Fade_Invincible_Time;

    }

	// this "updates frame by frame", therefore handling all ilivety of the sprite and animation
	void characterUpdate () {
        // Putting this right at the top so we can know whether they are my super max
        // health or super min health
        if (m_HP > m_MaxHP)
        {
            // HP above the maximum raises the maximum.
            m_MaxHP = m_HP;
        }


        // checking if there is a hold key for the hud in the level
        if (m_HasKey)
        {
            // The key HUD follows the key flag every frame.
            m_KeyHud.SetActive(true);
        }
        else
        {
            m_KeyHud.SetActive(false);
        }

        if (m_SpawnOnPogo && !checkedForPogoSpawnPool)
        {
            // Missing pool disables pogo spawning.
            pogoSpawnObj = EZObjectPool.GetSharedPool(m_PogoObjSpawn);
            if (pogoSpawnObj == null)
            {
                m_SpawnOnPogo = false;
            }
            checkedForPogoSpawnPool = true;
        }


        // process spawn position...
        if (!spawnedYet)
        {
            // Places us at the first active PlayerSpawn whose number matches; spawnedYet is set
            // even when none matches, leaving us where we are.
            List<GameObject> spawns = EZObjectPool.GetObjsByPoolTag("playerspawn");
            foreach(GameObject x in spawns)
            {
                if (x.activeInHierarchy)
                {
                    PlayerSpawn xc = x.GetComponent<PlayerSpawn>();
                    if (xc != null)
                    {
                        if (xc.GetSpawnNumber() == m_SpawnPoint)
                        {
                            transform.position = x.transform.position + m_SpawnOffset;
                            break;
                        }
                    }
                }
            }
            spawnedYet = true;
        }

        // The cape tracks the animator before combat logic changes it.
        capeUpdate();

        if (doPogo)
        {
            // Only weapons 7, 14 and 20 can pogo; other weapons cancel it.
            if (m_Weapon != 7 && m_Weapon != 14 && m_Weapon != 20)
            {
                pogoCount = 0;
                chompTime = 0;
                m_Anim.SetBool("Pogo", false);
                m_Anim.SetBool("Attack", false);
                m_Anim.SetBool("AttackTransition", false);
                doPogo = false;
            }
        }

        if (doSlam)
        {
            // Only weapons 4, 12 and 18 can slam; other weapons cancel it.
            if (m_Weapon != 4 && m_Weapon != 12 && m_Weapon != 18)
            {
                chompTime = 0;
                m_Anim.SetBool("GroundSlam", false);
                m_Anim.SetBool("SlamCharge", false);
                m_Anim.SetBool("Attack", false);
                m_Anim.SetBool("AttackTransition", false);
                doSlam = false;
            }
        }

        // move objs around in meleeobjs

        bool gotWep = false;

        // Same ID-to-index mapping as LoadMelee, recomputed every frame; 7, 14 and 20 are the wand
        // (magic) weapons.
        if (m_Weapon == 4)
        {
            m_CurrMeleeWep = 0;
            gotWep = true;
            m_WasMagic = false;
        }

        if (m_Weapon == 6)
        {
            m_CurrMeleeWep = 1;
            gotWep = true;
            m_WasMagic = false;
        }

        if (m_Weapon == 7)
        {
            m_CurrMeleeWep = 2;
            gotWep = true;
            m_WasMagic = true;
        }

        if (m_Weapon == 12)
        {
            m_CurrMeleeWep = 3;
            gotWep = true;
            m_WasMagic = false;
        }

        if (m_Weapon == 14)
        {
            m_CurrMeleeWep = 4;
            gotWep = true;
            m_WasMagic = true;
        }

        if (m_Weapon == 18)
        {
            m_CurrMeleeWep = 5;
            gotWep = true;
            m_WasMagic = false;
        }

        if (m_Weapon == 20)
        {
            m_CurrMeleeWep = 6;
            gotWep = true;
            m_WasMagic = true;
        }

        // Any other ID has no melee object.
        if (!gotWep)
        {
            m_CurrMeleeWep = -1;
            m_WasMagic = false;
            meleeWep = null;
        }

        // Applies a melee change: only the current index's sprite stays visible and the previous
        // melee loses its Weapon tag.
        if (m_CurrMeleeWep != m_LastMeleeWep)
        {
            bool changedWepSpr = false;
            for (int i=0;i<meleeSprites.Count; i++)
            {
                if (m_CurrMeleeWep == i)
                {
                    meleeSprites[i].enabled = true;
                    meleeWep = meleeObjs[i];
                    changedWepSpr = true;
                }
                else
                {
                    meleeSprites[i].enabled = false;
                    if (m_LastMeleeWep == i)
                    {
                        meleeObjs[i].tag = "Untagged";
                    }
                }
            }
            // No melee object means no melee transform.
            if (!changedWepSpr)
            {
                meleeWep = null;
            }
            m_LastMeleeWep = m_CurrMeleeWep;
        }


        // we reset randomization if Idle wasn't even playing
        if (m_A.IsName("Idle"))
        {
            if (m_Anim_Finished && !randomizedIdle)
            {
            	// Random.Range with ints excludes the max, so the idle speed is 0.80 to 1.20.
            	int rand = Random.Range (80, 121);
                m_Anim.SetFloat("RandomAnimSpd", 0.01f * rand);
                randomizedIdle = true;
            }
        }
        else
        {
            m_Anim.SetFloat("RandomAnimSpd", 1);
        }

        // A ground slam flag is cleared once the slam ends or the endPogo state plays.
        if (m_Anim.GetBool("GroundSlam"))
        {
            if (!doSlam || m_A.IsName("endPogo"))
            {
                m_Anim.SetBool("GroundSlam", false);
            }
        }

        // A new idle loop can be randomized again.
        if (randomizedIdle && !m_Anim_Finished)
        {
            randomizedIdle = false;
        }

        // Grounding ends the ladder flag.
        m_Grounded = collisions.below;
        if (m_Grounded) { wasOnLadder = false; }
        if (!collisions.below && !m_Falling && m_Wear_Coat)
        {
            // The coat falling state starts when airborne.
            m_Falling = true;
        }
        if (!collisions.below && m_Falling)
        {
            // Counts airborne time; landing after 0.3 s spawns a snow puff.
            m_FallAniTransTime = Mathf.Max(0f, m_FallAniTransTime + 1f * EZObjectPool.getMaddiDelta());
        }
        if (collisions.below && m_Falling && m_Wear_Coat && m_FallAniTransTime >= 0.3f )
        {
            m_Falling = false;
            m_FallAniTransTime = 0f;
            m_SnowEffect1.TryGetNextObject(m_JumpFXPos.position, Quaternion.identity);
        }

        // This is if the player is running left right with tons of coats and it adds the little snow plume under his feet
        if (collisions.below && m_Wear_Coat && !m_isFramePlaying && m_Anim.GetBool("LeftOrRight") && m_A.IsName("Run"))
        {
            // Coat running plume on run frames 2 and 6, mirrored to the facing; m_isFramePlaying
            // blocks a repeat until the condition lapses.
            if (m_FrameNum == 2 || m_FrameNum == 6)
            {
                GameObject fpObj;
                m_SnowEffect2.TryGetNextObject(m_JumpFXPos.position, Quaternion.identity, out fpObj);
                m_isFramePlaying = true;
                if (m_FacingRight)
                {
                    fpObj.transform.localScale = new Vector3(this.transform.localScale.x * -1, this.transform.localScale.y, this.transform.localScale.z);
                }
                else
                {
                    fpObj.transform.localScale = new Vector3(this.transform.localScale.x * 1, this.transform.localScale.y, this.transform.localScale.z);
                }

            }
        }
        else
        {
            m_isFramePlaying = false;
        }

        // This should let player always have smoke when he stops
        if (collisions.below && m_Wear_Coat && !m_isPlayerStopped)
        {
            // Coat stop puff when run speed drops to 0.25 or below while still in the run state.
            if ((m_Anim.GetFloat("Speed") <= 0.25f) && m_A.IsName("Run"))
            {
                GameObject fpObj;
                m_SnowEffect3.TryGetNextObject(m_JumpFXPos.position, Quaternion.identity, out fpObj);
                m_isPlayerStopped = true;
                if (m_FacingRight)
                {
                    fpObj.transform.localScale = new Vector3(this.transform.localScale.x * 1, this.transform.localScale.y, this.transform.localScale.z);
                }
                else
                {
                    fpObj.transform.localScale = new Vector3(this.transform.localScale.x * -1, this.transform.localScale.y, this.transform.localScale.z);
                }

            }
        }
        else
        {
            m_isPlayerStopped = false;
        }

        // only because we're looking at ground
        if (m_Grounded && m_ArmorOnTrigger)
        {
            // The armor-on animation only starts once grounded.
            m_Anim.SetBool("ArmorOnAnim", true);
            m_ArmorOnTrigger = false;
        }

        // separating ground transition to a ground landing properly
        // while making the swtich fluid
        if (m_Grounded && (m_wasFall || m_Knocked_Back || m_wasJump))
        {
            // Landing branch: Ground follows the real state and jumps are refunded.
            m_wasFall = false;
            m_Anim.SetBool("Ground", m_Grounded);

			// we are grounded, rest count!
			m_JumpsTaken = 0;
			m_Anim.SetBool ("DoFlip", false);
        }
        else
        {
            // Any frame outside the landing branch either starts the fall transition or counts it
            // down, so after leaving the ground Ground stays true for m_FallTransitionTime, 0.15 s
            // by default.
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
                // First frame of a fall: Ground is held true and the timer starts.
                m_Anim.SetBool("Ground", true);
                fallTransTime = m_FallTransitionTime;
                m_wasFall = true;

                // if we just started falling, reset jumps taken
                m_JumpsTaken = 0;
				m_Anim.SetBool ("DoFlip", false);
            }
        }

        // Frame number and vertical speed are forwarded every frame.
        m_Anim.SetInteger("MaddiAnimFrame", (int)m_FrameNum);
        m_Anim.SetFloat("vSpeed", accVelocity.y);

        // bleeding fritdoge mp dry if in skin mode
        if (fritzyAbsorbDmg)
        {
            // Armor 6 drains the meter each frame; 0.25 per second by default. Empty reverts to
            // the previous armor.
            m_Fritzy.subLifeMeter(fritzyArmorMPDrain * EZObjectPool.getMaddiDelta());
            if (m_Fritzy.getLifeMeter() <= 0)
            {
                m_Armor = prevArmor;
            }
        }

        // Break between coat/oraclethread and the rest of the armor
        if (!m_Respawn && m_HP <= 1 && m_Armor != 4 && m_Armor != 5)
        {
            // At 1 HP or less, armor other than 4 and 5 breaks: it spawns its explosion, forces a
            // melee refresh and becomes 4.
            if (m_ArmorPool != null)
            {
                m_ArmorPool.TryGetNextObject(transform.position, Quaternion.identity);
            }
            m_LastMeleeWep = -1;
            AppMaster.OnArmorBreak();
            m_Armor = 4;
        }
        if (m_Wear_Coat)
        {
            // Coat mode maps 0 to 3 and 4 to 5; without the coat they map back.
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

        // check if skin used to approperiately add/remove skin based on abillity for player
        if (m_Armor == 6)
        {
            // Armor 6 enables wall moves, attacking while moving and meter absorption.
            m_CanWallJump = true;
            m_CanWallSlide = true;
            m_Attack_While_Move = true;
            fritzyAbsorbDmg = true;
        }
        else
        {
            if (lastArmor == 6)
            {
                // Leaving armor 6 removes its abilities and restores the previous armor.
                m_CanWallJump = false;
                m_CanWallSlide = false;
                m_Attack_While_Move = false;
                fritzyAbsorbDmg = false;
                m_Armor = prevArmor;
                lastArmor = -1;
            }
        }

        // double dmg check
        // holding snkyboo oraclethread will swap weapon to net
        if (m_Armor == 1 || m_Armor == 2)
        {
            // Armors 1 and 2 upgrade weapons; the companion shoots at power 2 or 3.
            int prevWeapon = m_Weapon;
            // move all weapons to their thresh hold +8
            if (m_Armor == 1)
            {
                // Armor 1 maps weapons 1, 2, 3, 4, 5, 7, 8 and their armor-2 forms to 9 to 15
                // (weapon 2 goes to 10).
                if (m_Weapon == 1 || m_Weapon == 16)
                {
                    m_Weapon = 9;
                }

                if (m_Weapon == 2)
                {
                    m_Weapon = 10;
                }

                if (m_Weapon == 3 || m_Weapon == 17)
                {
                    m_Weapon = 11;
                }

                if (m_Weapon == 4 || m_Weapon == 18)
                {
                    m_Weapon = 12;
                }

                if (m_Weapon == 5 || m_Weapon == 19)
                {
                    m_Weapon = 13;
                }

                if (m_Weapon == 7 || m_Weapon == 20)
                {
                    m_Weapon = 14;
                }

                if (m_Weapon == 8 || m_Weapon == 21)
                {
                    m_Weapon = 15;
                }

                m_DogeShootPower = 2;
            }

            // move all weapons to their thresh hold +8
            if (m_Armor == 2)
            {
                // Armor 2 maps base and armor-1 weapons to 16 to 21, with 2 going to 10.
                if (m_Weapon == 1 || m_Weapon == 9)
                {
                    m_Weapon = 16;
                }

                if (m_Weapon == 2)
                {
                    m_Weapon = 10;
                }

                if (m_Weapon == 3 || m_Weapon == 11)
                {
                    m_Weapon = 17;
                }

                if (m_Weapon == 4 || m_Weapon == 12)
                {
                    m_Weapon = 18;
                }

                if (m_Weapon == 5 || m_Weapon == 13)
                {
                    m_Weapon = 19;
                }

                if (m_Weapon == 7 || m_Weapon == 14)
                {
                    m_Weapon = 20;
                }

                if (m_Weapon == 8 || m_Weapon == 15)
                {
                    m_Weapon = 21;
                }

                m_DogeShootPower = 3;
            }

            // switch weapon object, check which we're already using
            // destory last and switch to new weapon
            if (m_Weapon != prevWeapon)
            {
                // Weapon change is reported to the GameMaster and the melee sprites refresh.
                masterScript.setMaddiWeapon(m_Weapon);
                m_LastMeleeWep = -1;
            }
        }
        else
        {
            // Other armors map both upgraded ranges back to base IDs, and the companion shoots at
            // power 1.
            int prevWeapon = m_Weapon;
            // move down all weapons to be default
            if (m_Weapon == 9)
                m_Weapon = 1;
            if (m_Weapon == 10)
                m_Weapon = 2;
            if (m_Weapon == 11)
                m_Weapon = 3;
            if (m_Weapon == 12)
                m_Weapon = 4;
            if (m_Weapon == 13)
                m_Weapon = 5;
            if (m_Weapon == 14)
                m_Weapon = 7;
            if (m_Weapon == 15)
                m_Weapon = 8;
            // move down all weapons to just again shit down
            if (m_Weapon == 16)
                m_Weapon = 1;
            if (m_Weapon == 17)
                m_Weapon = 3;
            if (m_Weapon == 18)
                m_Weapon = 4;
            if (m_Weapon == 19)
                m_Weapon = 5;
            if (m_Weapon == 20)
                m_Weapon = 7;
            if (m_Weapon == 21)
                m_Weapon = 8;

            m_DogeShootPower = 1;

            // switch weapon object, check which we're already using
            // destory last and switch to new weapon
            if (m_Weapon != prevWeapon)
            {
                masterScript.setMaddiWeapon(m_Weapon);

                // A downgrade resets damage to 1.
                m_WeaponDamage = 1;
                m_LastMeleeWep = -1;

            }
        }

        // Armor sprite refresh when armor changes, unless the scene forces a look.
        if (m_Armor != lastArmor && !m_ForceSceneArmor)
        {
            if (lastArmor != -1)
            {
                // prevArmor keeps the last real armor for skin and meter fallback.
                prevArmor = lastArmor;
            }
            // we set the sprite to the respective "armor" and then 
            // the rest to bool false
            for (int i = 0; i < m_Num_Armor; i++)
            {
                // Current armor and any extra armors are visible; all others hidden.
                if (m_Armor == i || extraArmors.Contains(i))
                {
                    armorSprites[i].enabled = true;
                }
                else
                {
                    armorSprites[i].enabled = false;
                }
            }

            // Armor n uses pool armorExp(n + 1), and armor 3 uses armorExp1; armors above 3 have
            // no explosion.
            if (m_Armor >= 0 && m_Armor <= 3) // spawn explosion depending on what armor we broke from
            {
                int tmp = m_Armor + 1;

                if (m_Armor == 3)
                {
                    tmp = 1;
                }

                m_ArmorPool = EZObjectPool.GetSharedPool("armorExp" + tmp.ToString());
            }
            else // set to nothing, so no breaking noise nor FX
            {
                m_ArmorPool = null;

            }

            // we set function done indication
            // and set "last" match
            lastArmor = m_Armor;
        }
        else if (m_ForceSceneArmor && m_SceneArmor != lastArmor)
        {
            // we set the sprite to the respective "armor" and then 
            // the rest to bool false
            for (int i = 0; i < m_Num_Armor; i++)
            {
                // Forced scene armor sets visuals and explosion from m_SceneArmor.
                if (m_SceneArmor == i || extraArmors.Contains(i))
                {
                    armorSprites[i].enabled = true;
                }
                else
                {
                    armorSprites[i].enabled = false;
                }
            }

            if (m_SceneArmor >= 0 && m_SceneArmor <= 3) // spawn explosion depending on what armor we broke from
            {
                int tmp = m_SceneArmor + 1;

                if (m_SceneArmor == 3)
                {
                    tmp = 1;
                }

                m_ArmorPool = EZObjectPool.GetSharedPool("armorExp" + tmp.ToString());
            }
            else // set to nothing, so no breaking noise nor FX
            {
                m_ArmorPool = null;

            }
        }

        // for now this just handles hovering slam above th ground
        if (m_Armor == 1)
        {
            // The slam object is active only with armor 1.
            if (m_SlamProjectiles != null)
            {
                m_SlamProjectiles.SetActive(true);
            }
        }
        else
        {
            if (m_SlamProjectiles != null)
            {
                m_SlamProjectiles.SetActive(false);
            }
        }

        // shooting or using the melee weapon
        if (m_A.IsTag("atk") && !onLadder)
        {
            // first check if fritdog and we're not waiting for him to chomp
            if (m_CurrDogePower == 1 && !m_Fritzy.isAttacking())
            {
                // Power 1 makes the companion shoot during attack animations.
                m_Fritzy.tryShoot(m_DogeShootPower);
            }

            // Melee weapons (including wands) attack by tagging the melee object; others throw.
            if (m_CurrMeleeWep >= 0 && meleeWep != null)
            {
                // The melee object is tagged Weapon only during attack animations.
                meleeWep.tag = "Weapon";
                // if we're doing attack, and we're able to switch during animation, set us false now
                // since we wont delay it till animation is over and back
                if (m_Anim.GetBool("AttackTransition"))
                {
                    // The attack transition flag is consumed once the attack plays.
                    m_Anim.SetBool("AttackTransition", false);
                }

                // pogo
                bool secAnimCheck = false;
                // Regular, duck and up shots cancel any pending pogo shot.
                if (m_A.IsName("shootRegular") || m_A.IsName("shootDuck") || m_A.IsName("shootUp"))
                {
                    secAnimCheck = true;
                }
                if (secAnimCheck)
                {
                    pogoProjCheck = false;
                    pogoShot = false;
                    checkPogoShot = false;
                    pogoAttkWasHeld = false;
                }


                // pogo slap before projectile thingy
                if (pogoProjCheck && m_CurrMeleeWep >= 0 && meleeWep != null && m_WasMagic && !attackHeld && !secAnimCheck && !pogoShot && checkPogoShot)
                {
                    // Pogo shot: fires a downward wand shot when attack isn't held and the pogo
                    // began less than m_ProjBeforePogoTime ago; this runs before the pogo timer
                    // update, so it uses the previous frame's flags.
                    if (projBeforePogoTime < m_ProjBeforePogoTime)
                    {
                        // Respects the projectile cap.
                        if (EZObjectPool.GetNumByPoolTag("projectile") < m_MaxProjs)
                        {
                            GameObject fire = null;
                            m_ProjPool = null;

                            if (m_CurrMeleeWep == 2 || m_CurrMeleeWep == 4 || m_CurrMeleeWep == 6)
                            {
                                // Melee index 2, 4 or 6 halves to wand pool 1, 2 or 3.
                                int tmp = m_CurrMeleeWep / 2;
                                m_ProjPool = EZObjectPool.GetSharedPool("Wand" + tmp.ToString() + "Projectile");
                            }

                            if (m_ProjPool != null)
                            {
                                // last weapon isn't a triple shot
                                if (m_CurrMeleeWep != 6)
                                {
                                    // Single wand shot straight down.
                                    if (m_ProjPool.TryGetNextObject(m_Hand.position, Quaternion.identity, out fire)) // if we did SOMETHING
                                    {
                                        Projectile firegob = fire.GetComponent<Projectile>();

                                        firegob.setDir(3); // torwards pogo

                                        if (!playedAttkSnd)
                                        {
                                            AppMaster.OnMaddiMagic();
                                            playedAttkSnd = true;
                                        }
                                        pogoShot = true;
                                    }
                                }
                                // last weapon IS a triple shot
                                else if (m_CurrMeleeWep == 6)
                                {
                                    // Triple shot spread: start at 30 × floor(3 / 2) = 30, so
                                    // downward shots fly at 300°, 270° and 240°.
                                    float degAdd = 0f;
                                    int weaponCount = 1;

                                    if (m_CurrMeleeWep == 6)
                                    {
                                        degAdd = 30f;
                                        weaponCount = 3;
                                    }

                                    float angle1 = (degAdd) * Mathf.FloorToInt(weaponCount * 1f / 2f);
                                    bool exeEv = false;
                                    for (int i = 0; i < weaponCount; i++)
                                    {
                                        if (m_ProjPool.TryGetNextObject(m_Hand.position, Quaternion.identity, out fire)) // if we did SOMETHING
                                        {
                                            Projectile firegob = fire.GetComponent<Projectile>();
                                            firegob.useAngle(true, angle1 + 270);
                                            angle1 -= degAdd;
                                            exeEv = true;
                                        }
                                    }
                                    if (exeEv && !playedAttkSnd)
                                    {
                                        AppMaster.OnMaddiMagic();
                                        playedAttkSnd = true;
                                    }
                                    pogoShot = true;
                                    checkPogoShot = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        pogoShot = false;
                        checkPogoShot = false;
                    }
                    projBeforePogoTime = 0f;
                    pogoProjCheck = false;

                }

                // Attack sound plays once unless a pogo shot played the magic sound.
                if (!pogoShot && !playedAttkSnd)
                {
                    AppMaster.OnMaddiAttack();
                    playedAttkSnd = true;
                }

                // During the pogo the window timer runs, the shot is armed and the hand offset is
                // saved.
                if (m_A.IsName("pogo"))
                {
                    projBeforePogoTime += 1f * EZObjectPool.getMaddiDelta();
                    pogoProjCheck = true;
                    if (!pogoShot)
                    {
                        checkPogoShot = true;
                    }
                    if (attackHeld)
                    {
                        pogoAttkWasHeld = true;
                    }
                    // Saved for a late shot after the attack animation ends.
                    pogoLastHandOff = m_Hand.localPosition;
                }
                else
                {
                    // Other attack states reset the pogo shot window.
                    projBeforePogoTime = 0f;
                    pogoShot = false;
                    checkPogoShot = false;
                    pogoAttkWasHeld = false;
                }

                // magic weapons
                if (m_WasMagic && !pogoProjCheck)
                {
                    // Normal wand shot: one per attack, within the projectile cap, aimed by the
                    // current attack state.
                    if (m_Can_Throw && !haveThrown)
                    {
                        if (EZObjectPool.GetNumByPoolTag("projectile") < m_MaxProjs)
                        {

                            GameObject fire = null;

                            m_ProjPool = null;

                            // Same index-to-pool mapping as the pogo shot.
                            if (m_CurrMeleeWep == 2 || m_CurrMeleeWep == 4 || m_CurrMeleeWep == 6)
                            {
                                int tmp = m_CurrMeleeWep / 2;
                                m_ProjPool = EZObjectPool.GetSharedPool("Wand" + tmp.ToString() + "Projectile");
                            }

                            if (m_ProjPool != null)
                            {
                                // first check if we're on the last weapon, later on lets use a different method to determine stream shooting
                                if (m_CurrMeleeWep != 6)
                                {
                                    if (m_ProjPool.TryGetNextObject(m_Hand.position, Quaternion.identity, out fire)) // if we did SOMETHING
                                    {
                                        Projectile firegob = fire.GetComponent<Projectile>();

                                        // normal shooting
                                        if (m_A.IsName("shootRegular") || m_A.IsName("shootDuck"))
                                        {
                                            // Horizontal shots follow facing.
                                            if (m_FacingRight)
                                            {
                                                firegob.setDir(0);
                                            }
                                            else
                                            {
                                                firegob.setDir(1);
                                            }
                                        }

                                        // attacking up
                                        if (m_A.IsName("shootUp"))
                                        {
                                            firegob.setDir(2);
                                        }
                                        // attacking down ()
                                        if (m_A.IsName("pogo"))
                                        {
                                            // Downward shots during a pogo skip the magic sound.
                                            firegob.setDir(3);
                                        }
                                        else
                                        {
                                            if (!playedAttkSnd)
                                            {
                                                AppMaster.OnMaddiMagic();
                                                playedAttkSnd = true;
                                            }
                                        }
                                        // One shot per attack.
                                        haveThrown = true;
                                    }
                                }
                                else // its the gun last gun
                                {
                                    // Triple shot at 30° spread; facing right the regular shot
                                    // flies at 30°, 0° and -30°, facing left at 210°, 180° and
                                    // 150°, and up at 120°, 90° and 60°.
                                    float degAdd = 0f;
                                    int weaponCount = 1;

                                    if (m_CurrMeleeWep == 6)
                                    {
                                        degAdd = 30f;
                                        weaponCount = 3;
                                    }

                                    float angle1 = (degAdd) * Mathf.FloorToInt(weaponCount * 1f / 2f);

                                    bool exeEv = false;
                                    bool isPogo = false;
                                    for (int i = 0; i < weaponCount; i++)
                                    {
                                        if (m_ProjPool.TryGetNextObject(m_Hand.position, Quaternion.identity, out fire)) // if we did SOMETHING
                                        {
                                            Projectile firegob = fire.GetComponent<Projectile>();

                                            // normal shooting
                                            if (m_A.IsName("shootRegular") || m_A.IsName("shootDuck"))
                                            {
                                                if (m_FacingRight)
                                                {
                                                    firegob.useAngle(true, angle1);
                                                }
                                                else
                                                {
                                                    firegob.useAngle(true, 180 + angle1);
                                                }
                                            }

                                            // attacking up
                                            if (m_A.IsName("shootUp"))
                                            {
                                                firegob.useAngle(true, 90 + angle1);
                                            }
                                            // attacking down ()
                                            if (m_A.IsName("pogo"))
                                            {
                                                firegob.useAngle(true, 270 + angle1);
                                                isPogo = true;
                                            }

                                            angle1 -= degAdd;
                                            exeEv = true;
                                        }
                                    }

                                    // The magic sound is skipped if any shot went down.
                                    if (exeEv && !playedAttkSnd && !isPogo)
                                    {
                                        AppMaster.OnMaddiMagic();
                                        playedAttkSnd = true;
                                    }

                                    haveThrown = true;

                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // regular weo[ons
                if (m_Can_Throw && !haveThrown && EZObjectPool.GetNumByPoolTag("weapon") < m_MaxWeaps)
                {
                    // Thrown weapons come from pool "ThrowWep" + m_Weapon; one throw per attack
                    // within the weapon cap.
                    GameObject wep = null;
                    m_WepPool = EZObjectPool.GetSharedPool("ThrowWep" + m_Weapon.ToString());

                    // Weapon 11 throws three; every other ID throws one.
                    if (m_Weapon != 11)
                    {
                        if (m_WepPool.TryGetNextObject(m_Hand.position, Quaternion.identity, out wep)) // if we did SOMETHING
                        {
                            WeaponThrown wepgob = wep.GetComponent<WeaponThrown>();

                            // normal throw
                            if (m_A.IsName("shootRegular"))
                            {
                                if (m_FacingRight)
                                {
                                    // The first SetupProjectile argument is the same direction
                                    // code as setDir: 0 and 1 follow facing, 2 goes up, 3 goes
                                    // down; duck throws pass true as the second argument.
                                    wepgob.SetupProjectile(0, false, 0f, false);
                                }
                                else
                                {
                                    wepgob.SetupProjectile(1, false, 0f, false);
                                }
                            }

                            // slap down
                            if (m_A.IsName("shootDuck"))
                            {
                                if (m_FacingRight)
                                {
                                    wepgob.SetupProjectile(0, true, 0f, false);
                                }
                                else
                                {
                                    wepgob.SetupProjectile(1, true, 0f, false);
                                }
                            }

                            // attacking up
                            if (m_A.IsName("shootUp"))
                            {
                                wepgob.SetupProjectile(2, false, 0f, false);
                            }

                            // attacking down (airborne only)
                            if (m_A.IsName("shootDown"))
                            {
                                wepgob.SetupProjectile(3, false, 0f, false);
                            }

                            if (!playedAttkSnd)
                            {
                                AppMaster.OnMaddiAttack();
                                playedAttkSnd = true;
                            }
                            haveThrown = true;
                        }
                    }
                    else if (m_Weapon == 11)
                    {
                        // Weapon 11 fans three throws 30° apart, starting at +30°.
                        float degAdd = 0f;
                        int weaponCount = 1;

                        if (m_Weapon == 11)
                        {
                            degAdd = 30f;
                            weaponCount = 3;
                        }

                        float angle1 = (degAdd) * Mathf.FloorToInt(weaponCount * 1f / 2f);
                        bool pcEv = false;
                        for (int i = 0; i < weaponCount; i++)
                        {
                            if (m_WepPool.TryGetNextObject(m_Hand.position, Quaternion.identity, out wep)) // if we did SOMETHING
                            {
                                WeaponThrown wepgob = wep.GetComponent<WeaponThrown>();
                                // normal throw
                                if (m_A.IsName("shootRegular"))
                                {
                                    if (m_FacingRight)
                                    {
                                        wepgob.SetupProjectile(0, true, angle1, true);
                                    }
                                    else
                                    {
                                        wepgob.SetupProjectile(1, true, 180 + angle1, true);
                                    }
                                }

                                // slap down
                                if (m_A.IsName("shootDuck"))
                                {
                                    if (m_FacingRight)
                                    {
                                        wepgob.SetupProjectile(0, true, angle1, true);
                                    }
                                    else
                                    {
                                        wepgob.SetupProjectile(1, true, 180 + angle1, true);
                                    }
                                }

                                // attacking up
                                if (m_A.IsName("shootUp"))
                                {
                                    wepgob.SetupProjectile(2, false, angle1 + 90, true);
                                }

                                // attacking down (airborne only)
                                if (m_A.IsName("shootDown") && !m_Grounded)
                                {
                                    // Downward triple throws are only set up when airborne.
                                    wepgob.SetupProjectile(3, false, angle1 + 270, true);
                                }

                                angle1 -= degAdd;
                                pcEv = true;
                            }

                        }
                        if (pcEv && !playedAttkSnd)
                        {
                            AppMaster.OnMaddiAttack();
                            playedAttkSnd = true;
                        }
                        haveThrown = true;
                    }
                }
            }


            // The attack transition flag is consumed after the attack is processed.
            if (m_Anim.GetBool("AttackTransition"))
            {
                m_Anim.SetBool("AttackTransition", false);
            }
        }
        // if we're cancelling an attack, switch melee weapons based off m_Num
        else if (m_CurrMeleeWep != -1 && meleeWep != null)
        {
            // Outside attacks the melee object is untagged and sounds can replay.
            meleeWep.tag = "Untagged";
            playedAttkSnd = false;
        }
        else
        {
            playedAttkSnd = false;
        }

        // dealing with actual actions now
        // we reset our throw value if we're no longer throwing
		// so a night of animations and when and back and forth don't create bugs
        if (!m_A.IsTag("atk") && !onLadder)
        {

            // Late pogo shot: attack was held through the pogo, then the attack animation ended
            // mid-air still inside the window; the triple shot spawns from the saved hand offset.
            if (checkPogoShot && pogoAttkWasHeld && !pogoShot && !collisions.below && projBeforePogoTime < m_ProjBeforePogoTime && EZObjectPool.GetNumByPoolTag("projectile") < m_MaxProjs)
            {
                GameObject fire = null;
                m_ProjPool = null;

                if (m_CurrMeleeWep == 2 || m_CurrMeleeWep == 4 || m_CurrMeleeWep == 6)
                {
                    int tmp = m_CurrMeleeWep / 2;
                    m_ProjPool = EZObjectPool.GetSharedPool("Wand" + tmp.ToString() + "Projectile");
                }

                if (m_ProjPool != null)
                {
                    // last weapon isn't a triple shot
                    if (m_CurrMeleeWep != 6)
                    {
                        if (m_ProjPool.TryGetNextObject(m_Hand.position, Quaternion.identity, out fire)) // if we did SOMETHING
                        {
                            Projectile firegob = fire.GetComponent<Projectile>();

                            firegob.setDir(3); // torwards pogo

                            if (!playedAttkSnd)
                            {
                                AppMaster.OnMaddiMagic();
                                playedAttkSnd = true;
                            }

                            pogoShot = true;
                        }
                    }
                    // last weapon IS a triple shot
                    else if (m_CurrMeleeWep == 6)
                    {
                        float degAdd = 0f;
                        int weaponCount = 1;

                        if (m_CurrMeleeWep == 6)
                        {
                            degAdd = 30f;
                            weaponCount = 3;
                        }

                        float angle1 = (degAdd) * Mathf.FloorToInt(weaponCount * 1f / 2f);
                        bool ecEv = false;
                        for (int i = 0; i < weaponCount; i++)
                        {
                            if (m_ProjPool.TryGetNextObject(transform.position + pogoLastHandOff, Quaternion.identity, out fire)) // if we did SOMETHING
                            {
                                Projectile firegob = fire.GetComponent<Projectile>();
                                firegob.useAngle(true, angle1 + 270);
                                angle1 -= degAdd;
                                ecEv = true;
                            }
                        }
                        if (ecEv && !playedAttkSnd)
                        {
                            AppMaster.OnMaddiMagic();
                            playedAttkSnd = true;
                        }
                    }
                }
            }
            // Leaving attacks resets all pogo shot state.
            pogoProjCheck = false;
            pogoShot = false;
            projBeforePogoTime = 0f;
            pogoAttkWasHeld = false;
            checkPogoShot = false;
        }




        // force haveThrown on new animation
        if (m_A.IsTag("jmp") || m_A.IsName("Idle") || m_A.IsName("Crouch") || m_A.IsName("Run"))
        {
            // Idle, run, crouch and jump states clear a stale attack (unless mid-transition) and
            // slam.
            if (m_Anim.GetBool("Attack") && !m_Anim.GetBool("AttackTransition"))
            {
                m_Anim.SetBool("Attack", false);
            }
            if (m_Anim.GetBool("GroundSlam"))
            {
                m_Anim.SetBool("GroundSlam", false);
            }
        }



        // if we're going from end climb to climb, sync up the rungs so we begin at base off the floor
        // (jumping from the top of the ladder to the bottom results in it beginning at top of 4th rung)
        if (m_Anim.GetBool("ClimbTransition") && m_A.IsName("endClimb") && !ladderHopUp && m_Anim.GetBool("Up") && m_Anim_Finished)
        {
            // Mantling up: once per climb we are placed m_Ladder_Hop_Up above the ladder trigger;
            // with ladderY 10 that is 12.5.
            transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Up, transform.position.z);
            ladderHopUp = true;
        }

        // A transition that has left the climb states ends: climb flags reset, we hop up if still
        // climbing up, and the normal layer returns.
        if (m_Anim.GetBool("ClimbTransition") && !m_A.IsName("endClimb") && !m_A.IsName("climb"))
        {
            m_Anim.SetBool("CanClimb", false);
            m_Anim.SetBool("ClimbTransition", false);
            m_Anim.SetFloat("ClimbSpeed", 0.0f);
            m_Anim.SetFloat("MantleSpeed", 0.0f);
            ladderRewind = 0;

            m_Anim.SetBool("Ground", false);
            if (m_Anim.GetBool("Up") && !ladderHopUp)
            {
                transform.position = new Vector3(ladderX, ladderY + m_Ladder_Hop_Up, transform.position.z);
                ladderHopUp = true;
            }
            gameObject.layer = m_Layer;
        }
        // The animator sees the ladder and finished flags every frame.
        m_Anim.SetBool("wasOnLadder", wasOnLadder);
        m_Anim.SetBool("AnimFinished", m_Anim_Finished);



        if (!m_Knocked_Back && m_HP > 0)
        {
            // Sounds can replay once alive and not knocked back.
            playedDieSound = false;
            playedResetSound = false;
        }

        // we're clashing
        if (knockbackTime > 0 && m_Knocked_Back)
        {
            // Flashing: worn armors toggle alpha each m_FlashDelay; others stay opaque.
            flashTimePassed += EZObjectPool.getMaddiDelta();
            for (int i = 0; i < m_Num_Armor; i++)
            {
                if (m_Armor == i || extraArmors.Contains(i))
                {
                    if (flashTimePassed >= m_FlashDelay)
                    {
                        if (flashHidden)
                        {
                            armorSprites[i].color = new Color(armorSprites[i].color.r, armorSprites[i].color.g, armorSprites[i].color.b, 1.0f);
                            flashHidden = false;
                        }
                        else
                        {
                            armorSprites[i].color = new Color(armorSprites[i].color.r, armorSprites[i].color.g, armorSprites[i].color.b, 0.0f);
                            flashHidden = true;
                        }
                        flashTimePassed = 0f;
                    }
                }
                else
                {
                    armorSprites[i].color = new Color(armorSprites[i].color.r, armorSprites[i].color.g, armorSprites[i].color.b, 1.0f);
                }
            }
        }
        else if (flashHidden)
        {
            // Flash over: restore alpha.
            for (int i = 0; i < m_Num_Armor; i++)
            {
                armorSprites[i].color = new Color(armorSprites[i].color.r, armorSprites[i].color.g, armorSprites[i].color.b, 1.0f);
            }
            flashHidden = false;
        }

        if (m_Knocked_Back && accVelocity.y <= 0.1 && m_Grounded && m_HP > 0 && m_KnockBack_Launched)
        {
            // Landing after the knockback arc returns control early.
            m_Ignore_Controls = false;
            m_Anim.SetBool("Knockback", false);
        }

        // check if done knockback
        if (m_Knocked_Back && knockbackTime <= 0 && m_HP > 0 && m_KnockBack_Launched && m_Grounded)
        {
            // Knockback ends once grounded and the timer is done.
            m_Knocked_Back = false;
            m_Ignore_Controls = false;
            m_Anim.SetBool("Knockback", false);
            m_overlapBad = false;
        }

        // check for knockback
        if (m_Knocked_Back &&
            onLadder && !m_Grounded)
        {
            // Knockback drops us off a ladder while airborne.
            onLadder = false;
            gameObject.layer = m_Layer;
            m_Anim.SetBool("IsClimb", false);
        }



        // more kill zone stuff

        if (!m_instantKillZone && (m_inKillZone || m_KillzoneReset))
        {
            // Entering an ordinary kill zone starts the reset timer, locks controls and stops
            // camera tracking.
            if (!m_KillzoneReset && !m_OutOfKillzone)
            {
                killzoneResetTimer = m_KillzoneResetTime;
                m_KillzoneReset = true;
                m_Ignore_Controls = true;
                camTrackMePlease = false;
            }

            // After the timer: 1 HP becomes 0 (death), more HP becomes 1 unless invulnerable and
            // forced dead, and we are moved to the safe point or lifted.
            if (killzoneResetTimer <= 0)
            {
                if (m_HP == 1)
                {
                    m_HP = 0;
                    m_WasInKillzone = true;
                }
                else if (m_HP > 0)
                {
                    if (m_Invincible || m_StillSpawning || invincibleTimer > 0)
                    {
                        if (!reallyDead)
                        {
                            m_HP = 1;
                        }
                    }
                    else
                    {
                        m_HP = 1;
                    }

                    AppMaster.OnMaddiHurt();
                }

                if (m_Safe_Point_X != 0 && m_Safe_Point_Y != 0)
                {
                    transform.position = new Vector3(m_Safe_Point_X, m_Safe_Point_Y, transform.position.z);
                    m_UnsafeGround = false;
                }
                else
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y + m_Respawn_Extra_Y, transform.position.z);
                }

                // Reset done; another can only start after leaving the zone.
                m_KillzoneReset = false;
                m_OutOfKillzone = true;
                m_Ignore_Controls = false;
            }

            // Counts down, never below 0.
            killzoneResetTimer = Mathf.Max(0f, killzoneResetTimer - 1f * EZObjectPool.getMaddiDelta());

        }
        else if (!m_inKillZone && m_OutOfKillzone)
        {
            // Leaving the zone re-enables camera tracking.
            m_OutOfKillzone = false;
            camTrackMePlease = true;
        }
        else if (m_inKillZone && m_instantKillZone)
        {
            // Instant kill zones drop HP to 0.
            m_HP = 0;
        }

        if (!m_inKillZone && !m_instantKillZone &&
            (m_Invincible || m_StillSpawning || invincibleTimer > 0))
        {
            // While invulnerable outside kill zones, pending damage and knockback are cleared and
            // lost HP is restored to 1 unless forced dead.
            m_overlapBad = false;
            m_Knocked_Back = false;
            m_Anim.SetBool("Knockback", false);
            if (m_HP <= 0 && !m_StillSpawning && !reallyDead)
            {
                m_HP = 1;
            }
            if (m_inKillZone)
            {
                if (m_Safe_Point_X != 0 && m_Safe_Point_Y != 0)
                {
                    transform.position = new Vector3(m_Safe_Point_X, m_Safe_Point_Y, transform.position.z);
                }
                else
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y + m_Respawn_Extra_Y, transform.position.z);
                }
            }
        }
        else if (!m_Knocked_Back && m_overlapBad && m_HP > 0 && !m_KillzoneReset)
        {
            // preventing us from being in other objects, not really necessary
            collisions.below = false;
            collisions.above = false;

            // Taking damage on a ladder drops us off it and launches the knockback.
            if (onLadder && !m_KnockBack_Launched)
            {
                m_Anim.SetBool("CanClimb", false);
                m_Anim.SetBool("ClimbTransition", false);
                m_Anim.SetFloat("ClimbSpeed", 0.0f);
                m_Anim.SetFloat("MantleSpeed", 0.0f);
                ladderRewind = 0;

                m_Anim.SetBool("Ground", false);
                onLadder = false;
                gameObject.layer = m_Layer;
                m_Anim.SetBool("IsClimb", false);
                collisions.ladderjump = true;
                knockedUp = (maxJumpVelocity + m_Knockback_Extra_Y);
                m_StopDeathSlide = false;
                m_KnockBack_Launched = true;
            }

            // Damage is the projectile's damage or 1; under armor 6 the meter takes ceil(damage ×
            // multiplier) instead, so 1 with 1.5 takes 2.
            if (lastProjectileHitMe != null)
            {
                if (!fritzyAbsorbDmg)
                {
                    m_HP -= projDamage;
                }
                else
                {
                    m_Fritzy.subLifeMeter(Mathf.CeilToInt(projDamage * fritzyAbsorbMultiply));
                }
            }
            else
            {
                if (!fritzyAbsorbDmg)
                {
                    m_HP -= 1;
                }
                else
                {
                    m_Fritzy.subLifeMeter(Mathf.CeilToInt(fritzyAbsorbMultiply));
                }
            }

            // Meter emptied by absorbing reverts armor.
            if (fritzyAbsorbDmg)
            {
                if (m_Fritzy.getLifeMeter() <= 0)
                {
                    m_Armor = prevArmor;
                }
            }

            // Starts knockback; Move launches the arc on its next call.
            knockbackTime = m_Flash_Time;
            m_Ignore_Controls = true;
            m_Knocked_Back = true;
            m_KnockBack_Launched = false;

            // play hurt sound if we didnt die
            if (m_HP > 0)
            {
                // The hurt sound plays only if we survived.
                AppMaster.OnMaddiHurt();
            }

            // check for health depletion on damage taken from enemies
            if (lastProjectileHitMe != null)
            {
                // The projectile that hit us is disabled and projectile damage resets.
                lastProjectileHitMe.SetActive(false);
                projDamage = 1;
                lastProjectileHitMe = null;
            }
            m_Anim.SetBool("Knockback", true);
        }

        // the exact moment we're done the animation
        if (m_Respawn && lightningTime <= 0)
        {
            // Revive finishes when the lightning timer runs out.
            m_LightningObj.tag = "Untagged";
            m_LightningObj.SetActive(false);
            reallyDead = false;
            m_HP = m_Respawn_HP;
            m_MaxHP = m_HP;
            m_Armor = 0;
            m_Ignore_Controls = false;

            m_Respawn = false;

            m_Anim.SetBool("Respawn", false);
            m_LastMeleeWep = -1;
        }

        // Timers count down, never below 0.
        knockbackTime = Mathf.Max(0f, knockbackTime - 1f * EZObjectPool.getMaddiDelta());
        lightningTime = Mathf.Max(0f, lightningTime - 1f * EZObjectPool.getMaddiDelta());
        invincibleTimer = Mathf.Max(0f, invincibleTimer - 1f * EZObjectPool.getMaddiDelta());

        // check if dying.
        if (m_HP <= 0 || (m_Invincible && (m_inKillZone || m_instantKillZone)))
        {
            // Dying on a ladder drops us off it and launches the knockback.
            if (onLadder && !m_KnockBack_Launched)
            {
                m_Anim.SetBool("CanClimb", false);
                m_Anim.SetBool("ClimbTransition", false);
                m_Anim.SetFloat("ClimbSpeed", 0.0f);
                m_Anim.SetFloat("MantleSpeed", 0.0f);
                ladderRewind = 0;

                m_Anim.SetBool("Ground", false);
                onLadder = false;
                gameObject.layer = m_Layer;
                m_Anim.SetBool("IsClimb", false);
                collisions.ladderjump = true;
                knockedUp = (maxJumpVelocity + m_Knockback_Extra_Y);
                m_StopDeathSlide = false;
                m_KnockBack_Launched = true;
            }

            // reset our flash if not flashing
            if (flashHidden)
            {
                // Death restores any hidden armor alpha.
                for (int i = 0; i < m_Num_Armor; i++)
                {
                    armorSprites[i].color = new Color(armorSprites[i].color.r, armorSprites[i].color.g, armorSprites[i].color.b, 1.0f);
                }
                flashHidden = false;
            }

            // will never actually die if we're respawning
            if (!m_Respawn)
            {
                // Death locks HP at 0 and controls.
                m_HP = 0;
                m_Ignore_Controls = true;

                // if we just died, play the die animation
                if (m_WasInKillzone || m_isOverrided)
                {
                    // Kill zone or override deaths skip the fall animation.
                    m_Anim.SetBool("SkipFall", true);
                }
                else
                {
                    m_Anim.SetBool("SkipFall", false);
                }
                m_Anim.SetBool("Dead", true);

                // Refreshed after setting Dead to check whether the death state is playing.
                m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
                
                // play die anim that's exclusive, and then if we're not respawning, we want to be hiding...
                if (m_A.IsTag("dead"))
                {

                    // The death sound plays once.
                    if (!playedDieSound)
                    {
                        AppMaster.OnMaddiDie();
                        playedDieSound = true;
                    }

                    // we're still dead and we hit the last frame
                    if (m_Anim_Finished)
                    {
                        // Enough meter: after m_Respawn_Countdown_Time we revive.
                        if (m_Fritzy.getLifeMeter() >= m_Revive_MP_Cost)
                        {
                            m_overlapBad = false;
                            m_Respawn_Countdown = Mathf.Max(0, m_Respawn_Countdown - 1f * EZObjectPool.getMaddiDelta());
                            if (m_Respawn_Countdown <= 0)
                            {

                                // if true then we skip to the safe point
                                if (m_Respawn_At_Safe_Point)
                                {

                                    // NOT GROUNDED
                                    if (!collisions.below || m_UnsafeGround || m_isOverrided || m_overlapBad || m_inKillZone)
                                    {
                                        // Airborne or unsafe deaths go to the safe point, or get
                                        // lifted when it is unset.
                                        if (m_Safe_Point_X != 0 && m_Safe_Point_Y != 0)
                                        {
                                            transform.position = new Vector3(m_Safe_Point_X, m_Safe_Point_Y, transform.position.z);
                                        }
                                        else
                                        {
                                            transform.position = new Vector3(transform.position.x, transform.position.y + m_Respawn_Extra_Y, transform.position.z);
                                        }
                                    }
                                }
                                else
                                {
                                    transform.position = new Vector3(transform.position.x, transform.position.y + m_Respawn_Extra_Y, transform.position.z);
                                }

                                // Revive: lightning tagged Weapon for m_LightningTime, meter cost
                                // paid, HP and armor reset, controls returned.
                                lightningTime = m_LightningTime;
                                m_LastMeleeWep = -1;
                                AppMaster.OnMaddiSpawn();
                                m_LightningObj.SetActive(true);
                                m_LightningObj.tag = "Weapon";

                                m_isOverrided = false;

                                m_Fritzy.subLifeMeter(m_Revive_MP_Cost);
                                m_Anim.SetBool("Dead", false);
                                m_Anim.SetBool("Respawn", true);
                                m_Respawn = true;

                                m_WasInKillzone = false;

                                m_HP = m_Respawn_HP;
                                m_MaxHP = m_HP;
                                m_Armor = 0;
                                m_Ignore_Controls = false;

                            }
                        }
                        else if (m_Restart_No_MP && m_Fritzy.getLifeMeter() < m_Revive_MP_Cost)
                        {

                            // not enough MP to revive, restart the level
                            m_Restart_Countdown = Mathf.Max(0, m_Restart_Countdown - 1f * EZObjectPool.getMaddiDelta());
                            // Not enough meter: the restart sound plays once and the active scene
                            // reloads after the countdown.
                            if (!playedResetSound)
                            {
                                AppMaster.OnLevelRestart();
                                playedResetSound = true;
                            }
                            if (m_Restart_Countdown <= 0)
                            {
                                string sceneName = SceneManager.GetActiveScene().name;

                                Scene levelScene = SceneManager.GetSceneByName(sceneName);

                                if (levelScene.IsValid())
                                {
                                    SceneManager.LoadScene(sceneName);
                                    SceneManager.SetActiveScene(levelScene);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Before the death state plays, armor sprites are hidden.
                    for (int i = 0; i < m_Num_Armor; i++)
                    {
                        armorSprites[i].color = new Color(armorSprites[i].color.r, armorSprites[i].color.g, armorSprites[i].color.b, 0.0f);
                    }
                    flashHidden = true;
                }

            }
        }
        else
        {
            // Alive: revive countdown resets.
            m_Respawn_Countdown = m_Respawn_Countdown_Time;
        }
    }



    /// <summary>
    /// Drives animator parameters and ladder state from this frame's input: facing, crouch, push,
    /// jump and attack starts, ladder entry, exit and climbing. On a ladder it sets accVelocity
    /// directly before Move translates.
    /// </summary>
    void characterMove(float move, bool jump, bool up, bool down, bool push, bool attack)
    {

        // backwards flipping
        bool ducking = false;
        // Left and Right follow the sign of the input; near-zero input clears both.
        if (logicInput.x < 0)
        {
            m_Anim.SetBool("Left", true);
            m_Anim.SetBool("Right", false);
        }
        if (logicInput.x > 0)
        {
            m_Anim.SetBool("Left", false);
            m_Anim.SetBool("Right", true);
        }

        if (Mathf.Abs(logicInput.x) >= 0.01f)
        {
            m_Anim.SetBool("LeftOrRight", true);
        }
        else
        {
            m_Anim.SetBool("LeftOrRight", false);
            m_Anim.SetBool("Left", false);
            m_Anim.SetBool("Right", false);
        }
        // Refreshed here; Input and characterUpdate read this value.
        m_A = m_Anim.GetCurrentAnimatorStateInfo(0);

        // if we're spawning in, and we're playing the armor on animation
        if (m_A.IsName("armorOn") || m_LightningObj.activeInHierarchy)
        {
            // if we've spawned in and need to let the camera track, then
            // do so, and don't forget to turn off the new spawn lightning
            if (camResetTrack)
            {
                // Armor-on or revive lightning restores camera tracking and ends the kill zone
                // reset.
                camTrackMePlease = true;
                m_KillzoneReset = false;
                camResetTrack = false;
            }

            // changing armor based off alt tele
            if (m_ChangingArmor)
            {
                // Pending armor pickups apply during the armor-on animation.
                m_HP = m_NextHP;
                m_Armor = m_NextArmor;
                AppMaster.OnArmorOn();
                m_ChangingArmor = false;
            }

            // getting key from telegram or collider trigger
            if (m_GettingKey)
            {
                // Key and doll pickups complete during the animation.
                m_HasKey = true;
                m_GettingKey = false;
                AppMaster.OnNamedAudioEvent("GotKey", "SOUND");
            }

            if (m_GettingDoll)
            {
                m_GettingDoll = false;
                AppMaster.OnNamedAudioEvent("GotDoll", "SOUND");
            }

            // fade in effect when armoring on
            if (invincibleTimer < m_ArmorOnInvincible)
            {
                // Tops up invulnerability whenever it falls below m_ArmorOnInvincible, so it never
                // falls below that while the animation plays.
                invincibleTimer += m_ArmorOnInvincible;
            }

            m_Anim.SetBool("ArmorOnAnim", false);
            m_Anim.SetBool("ArmorOn", true);
            // Spawning freezes input and blocks hazards.
            m_StillSpawning = true;
            m_overlapBad = false;
        }
        // if we're done spawning in, don't let the camera track again
        // and cut off the lightning
        else
        {
            // Spawning ends with the animation.
            m_StillSpawning = false;
            m_Anim.SetBool("ArmorOn", false);
        }


        //now the presumptions stop
        
        // president about our duck shot
        if (m_A.IsName("shootDuck"))
        {
            // Duck-shot state persists while crouch-attacking.
            shootducked = true;
        }
        else if (m_A.IsName("Crouch") && attack)
        {
            // delay reset of duck shot
        }
        else
        {
            shootducked = false;
        }

        // jumps getting off of ladders
        if (touchLadderTop && m_A.IsName("Run") && !m_A.IsTag("atk"))
        {
            // Running or idling at a ladder end leaves the ladder state.
            onLadder = false;
            m_Anim.SetBool("IsClimb", false);
            m_Anim.SetBool("Down", false);
            m_Anim.SetBool("Up", false);
        }

        if (touchLadderBottom && m_A.IsName("Run") && !m_A.IsTag("atk"))
        {
            onLadder = false;
            m_Anim.SetBool("IsClimb", false);
            m_Anim.SetBool("Ground", true);
            m_Anim.SetBool("Down", false);
            m_Anim.SetBool("Up", false);
        }

        if (touchLadderTop && m_A.IsName("Idle") && !m_A.IsTag("atk"))
        {
            onLadder = false;
            m_Anim.SetBool("IsClimb", false);
            m_Anim.SetBool("Down", false);
            m_Anim.SetBool("Up", false);
        }

        if (touchLadderBottom && m_A.IsName("Idle") && !m_A.IsTag("atk"))
        {
            onLadder = false;
            m_Anim.SetBool("IsClimb", false);
            m_Anim.SetBool("Ground", true);
            m_Anim.SetBool("Down", false);
            m_Anim.SetBool("Up", false);
        }

        // if we're on an idle animaiton on top of ladder STILL
        // but start to move
        if ((touchLadderBottom || touchLadderTop) && playerInput.x != 0)
        {
            // Moving sideways at a ladder end leaves the ladder.
            if (m_A.IsName("Idle") || m_A.IsName("Run"))
            {
                onLadder = false;
                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Ground", true);
                m_Anim.SetBool("Down", false);
                m_Anim.SetBool("Up", false);
            }
        }

        // if we're at the top ladder and we're grounded
        if (touchLadderTop && m_Grounded && !m_A.IsTag("jmp") && !m_A.IsTag("atk"))
        {
            // Entering from the top: down alone, grounded and still; we snap to ladderX and
            // ladderY + m_Ladder_Drop_Down, so ladderY 5 gives 5.558.
            if (down && !up && !jump && !onLadder && !m_Anim.GetBool("ClimbTransition") && playerInput.x == 0 && (m_Grounded && !m_A.IsTag("jmp") || (accVelocity.y <= 0 && transform.position.y >= ladderY + m_Ladder_Drop_Down)))
            {
                onLadder = true;
                m_Anim.SetBool("Ground", false);
                m_Anim.SetBool("CanClimb", true);
                m_Anim.SetBool("IsClimb", true);
                m_Anim.SetBool("Down", true);
                m_Anim.SetBool("Up", false);

                // make sure we're only moving in y
                accVelocity = new Vector3(0, 0, 0);
                gameObject.layer = ladder_Layer;

                // set us again, keeping our x level as it was, correlating to the ladder, and lowering us down
                transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, transform.position.z);
            }
            else
            {
                m_Anim.SetBool("CanClimb", false);
            }

            // if maddi is grounded and heading downwards, automatically hop up
            if (m_Anim.GetBool("Ground") && m_Anim.GetBool("IsClimb") && m_Anim.GetBool("Down"))
            {

                // If the animator is still set to climb down while grounded at the top, we
                // re-enter the ladder.
                onLadder = true;
                m_Anim.SetBool("Ground", false);
                m_Anim.SetBool("CanClimb", true);
                m_Anim.SetBool("IsClimb", true);
                m_Anim.SetBool("Down", true);
                m_Anim.SetBool("Up", false);

                // make sure we're only moving in y
                accVelocity = new Vector3(0, 0, 0);
                gameObject.layer = ladder_Layer;

                // set us again, keeping our x level as it was, correlating to the ladder, and lowering us down
                transform.position = new Vector3(ladderX, ladderY + m_Ladder_Drop_Down, transform.position.z);
            }
        }

        if (touchLadderBottom)
        {
            // holding up will put us on the ladder going up.
            if (up && !down && !jump && !onLadder && m_Grounded && !m_Anim.GetBool("ClimbTransition") && !m_A.IsTag("jmp") && !m_A.IsTag("atk") && playerInput.x == 0)
            {
                // Entering from the bottom: up alone, grounded, still and not jumping or attacking
                // forces the climb animation.
                gameObject.layer = ladder_Layer;
                onLadder = true;
                m_Anim.SetBool("Ground", false);
                m_Anim.SetBool("CanClimb", true);
                m_Anim.SetBool("IsClimb", true);
                m_Anim.SetBool("Down", false);
                m_Anim.SetBool("Up", true);

                // make sure we're only moving in y
                accVelocity = new Vector3(0, 0, 0);

                // force maddi into climb position from base of ladder
                m_Anim.SetBool("ForceClimb", true);
            }
            else
            {
                m_Anim.SetBool("CanClimb", false);
            }
        }





        // if we're not on the ladder handle other nonladder stuff
        if (!onLadder)
        {


            // if we are reversing the climb then we shouldn't be moving
            if (m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition"))
            {
                // Climb animations hold horizontal movement.
                move = 0;
            }

            if (m_A.IsName("endClimb"))
            {
                // Up plays the mantle forward and adds to ladderRewind.
                if (up)
                {
                    m_Anim.SetFloat("MantleSpeed", m_MantleSpeed);
                    ladderRewind += m_MantleSpeed;
                }
                else
                {
                    m_Anim.SetFloat("MantleSpeed", 0.0f);
                }

                if (down)
                {
                    // Down rewinds while there is mantle progress, otherwise returns us to the
                    // ladder.
                    if (ladderRewind >= m_MantleSpeed)
                    {
                        m_Anim.SetFloat("MantleSpeed", -1.0f * m_MantleSpeed);
                        ladderRewind -= m_MantleSpeed;
                    }
                    else
                    {
                        gameObject.layer = ladder_Layer;
                        onLadder = true;
                        m_Anim.SetBool("ClimbTransition", false);
                        m_Anim.SetBool("CanClimb", true);
                        m_Anim.SetBool("IsClimb", true);
                        m_Anim.SetBool("Down", false);
                        m_Anim.SetBool("Up", true);
                    }
                }
            }

            // if we're not playing this "endClimb" to "climb" animation
            if (!m_Anim.GetBool("ClimbTransition") && !onLadder)
            {
                // Up and Down follow input off the ladder.
                m_Anim.SetBool("Up", up);
                m_Anim.SetBool("Down", down);

                // change animation early from attack if holding attack before animation halts
                if (m_A.IsTag("atk"))
                {
                    // An interruptible attack that has spawned can turn around.
                    if (m_Can_Interrupt_Attack && haveThrown)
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
                }

                // Crouching on the ground: turn toward input but stop moving, except during
                // endPogo.
                if ((down && m_Grounded) || (playerInput.y < 0 && m_Grounded))
                {
                    ducking = true;
                    if (!m_A.IsTag("atk") || (m_Can_Interrupt_Attack && haveThrown))
                    {
                        if (!m_A.IsName("endPogo"))
                        {
                            if (logicInput.x > 0 && !m_FacingRight)
                            {
                                Flip();
                            }
                            else if (logicInput.x < 0 && m_FacingRight)
                            {
                                Flip();
                            }
                            move = 0;
                        }
                    }
                }

                // if we were looking down but now we want no down then set our stuff properly
                if (playerInput.y > 0)
                {
                    // Stick up counts as up even if the up flag wasn't passed.
                    up = true;
                    m_Anim.SetBool("Up", true);
                }


                m_Anim.SetBool("Crouch", ducking);

                if (ducking && push)
                {
                    // Crouching cancels push.
                    push = false;
                }

                if (push)
                {
                    // The push collider is enabled only while pushing.
                    m_PushBlock.enabled = true;
                }
                else
                {
                    m_PushBlock.enabled = false;
                }


                m_Anim.SetBool("Push", push);

                // this is all shit to force flipping left and right regardless of directional movement
                if (logicInput.x > 0 && !m_FacingRight && !m_A.IsTag("atk") && !m_A.IsName("endPogo"))
                {
                    // Turning is blocked during attacks and endPogo.
                    Flip();
                }
                else if (logicInput.x < 0 && m_FacingRight && !m_A.IsTag("atk") && !m_A.IsName("endPogo"))
                {
                    Flip();
                }

                if (m_Grounded || m_AirControl)
                {


                    // if our key is not pressed, then don't move
                    if (ducking && m_Grounded)
                    {
                        // Crouching on the ground stops us.
                        move = 0;
                        accVelocity.x = 0;
                    }


                    // Grounded attacks stop us unless allowed to move.
                    if (!m_Attack_While_Move && m_Grounded && m_Anim.GetBool("Attack"))
                    {
                        move = 0;
                        accVelocity.x = 0;
                    }


                    if (m_Grounded)
                    {
                        // Slam charge, slam and endPogo pin us in place.
                        if (m_Anim.GetBool("SlamCharge") || m_Anim.GetBool("GroundSlam") || m_A.IsName("endPogo"))
                        {
                            move = 0;
                            accVelocity.x = 0;
                        }
                    }

                    // Move the character
                    m_Anim.SetFloat("Speed", Mathf.Abs(logicInput.x));
                }


                // If the player should jump...
                if (jump)
                {
                    // m_wasJump marks a ground jump, including a drop-through away from ladders;
                    // ladder mantles cancel it.
                    if (m_Grounded && m_Anim.GetBool("Ground"))
                    {
                        if (!down || !collisions.jumpthrough)
                        {
                            m_wasJump = true;
                        }
                    }
                    if (m_Grounded && m_Anim.GetBool("Ground") && down && collisions.jumpthrough
                        && !touchLadderTop && !touchLadderBottom)
                    {
                        m_wasJump = true;
                    }

                    // Prevent bugs with wall jump / pogo pain
                    if (m_A.IsName("startclimb") || m_A.IsName("endClimb") || m_Anim.GetBool("ClimbTransition"))
                    {
                        m_wasJump = false;
                    }
                    // This means we're not anything right now jumping off a ladder etc
                    if (m_wasJump)
                    {
                        // A real jump ends ladder state.
                        wasOnLadder = false;
                    }

                    m_Anim.SetFloat("Speed", Mathf.Abs(logicInput.x));
                }


                if (attack && !push)
                {
                    // when pressing attack we not only choose duck bool but also duckshot
                    // we dont need it when men flipping over
                    if (m_A.IsName("Crouch"))
                    {
                        // Attacking from crouch starts a duck-shot.
                        shootducked = true;
                    }

                    // A new attack starts when none is playing or it can be interrupted.
                    if (!m_Anim.GetBool("Attack") || (m_Can_Interrupt_Attack && haveThrown))
                    {
                        if (m_CurrMeleeWep >= 0 && meleeWep != null)
                        {
                            // Down+attack: weapons 7, 14, 20 pogo and 4, 12, 18 charge a slam.
                            if (downHeld)
                            {
                                if (m_Weapon == 7 || m_Weapon == 14 || m_Weapon == 20)
                                {
                                    m_Anim.SetBool("Pogo", true);
                                    doPogo = true;
                                }
                                else
                                {
                                    m_Anim.SetBool("Pogo", false);
                                    doPogo = false;
                                }

                                if (m_Weapon == 4 || m_Weapon == 12 || m_Weapon == 18)
                                {
                                    m_Anim.SetBool("SlamCharge", true);
                                    doSlam = true;
                                }
                                else
                                {
                                    m_Anim.SetBool("SlamCharge", false);
                                    m_Anim.SetBool("GroundSlam", false);
                                    doSlam = false;
                                }
                            }
                        }

                        // haveThrown is cleared so characterUpdate spawns once for this attack.
                        m_Anim.SetBool("AttackTransition", true);
                        m_Anim.SetBool("Attack", true);
                        haveThrown = false;
                    }
                    else
                    {
                        // Attacks during another attack are ignored.
                        attack = false;
                    }
                }
            }
        }
        // we are on ladder
        else
        {
            // flip character to face the ladder
            if (!m_FacingRight)
            {
                // On a ladder we face right.
                Flip();
            }


            // x is snapped to the ladder.
            transform.position = new Vector3(ladderX, transform.position.y, transform.position.z);

            float cSpeed = 0.0f;
            // Climb speed per second; 10 at 1/60 s moves about 0.167 per frame.
            if (up) { cSpeed = m_ClimbSpeed; }

            if (down) { cSpeed = -1.0f * m_ClimbSpeed; }

            if (m_A.IsName("climb"))
            {
                m_Anim.SetBool("ForceClimb", false);
                // Only the climb state moves us.
                accVelocity = new Vector3(0, cSpeed * EZObjectPool.getMaddiDelta(), 0);
            }

            m_Anim.SetFloat("ClimbSpeed", cSpeed);


            // if we're at the top of the ladder 
            if (touchLadderTop && up && !jump && onLadder)
            {
                // Up at the top starts the mantle off.
                onLadder = false;
                accVelocity = new Vector3(0, 0, 0);

                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Up", true);
                m_Anim.SetBool("ClimbTransition", true);
            }

            // if we're at the bottom of the ladder
            if (touchLadderBottom && down && !jump && onLadder)
            {
                // Down at the bottom steps off.
                onLadder = false;
                accVelocity = new Vector3(0, 0, 0);

                m_Anim.SetBool("IsClimb", false);
                m_Anim.SetBool("Down", true);
                m_Anim.SetBool("ClimbTransition", true);
            }

            // hopping off the ladder by pressing Jump
            if (jump && !down)
            {
                // Jump without down hops off; Input gives the full jump on the next call.
                m_Anim.SetBool("Ground", false);
                onLadder = false;
                gameObject.layer = m_Layer;
                m_Anim.SetBool("IsClimb", false);
                collisions.ladderjump = true;
                m_Anim.SetFloat("Speed", Mathf.Abs(move));
            }

            // stuff to do while on ladder.
            if (onLadder)
            {
                // While on the ladder, the fall transition is held full.
                wasOnLadder = true;
                fallTransTime = m_FallTransitionTime;
                m_Anim.SetBool("IsClimb", true);

                // if we're starting the climb or climbing, we're not to do shit else
                if (m_A.IsName("startclimb") || m_A.IsName("climb"))
                {
                    // During startclimb and climb, other actions clear.
                    ladderHopUp = false;
                    m_Anim.SetBool("Up", false);
                    m_Anim.SetBool("Down", false);
                    m_Anim.SetBool("Attack", false);
                    m_Anim.SetBool("Push", false);
                    m_Anim.SetBool("Crouch", false);

                    // if we're starting the climb still we're just playing it backwards
                    if (m_A.IsName("startclimb"))
                    {
                        // Down rewinds startclimb, up replays it while progress exceeds one step.
                        if (down)
                        {
                            m_Anim.SetFloat("MantleSpeed", m_MantleSpeed);
                            ladderRewind += m_MantleSpeed;
                        }
                        else
                        {
                            m_Anim.SetFloat("MantleSpeed", 0.0f);
                        }



                        if (up && (ladderRewind > m_MantleSpeed))
                        {
                            m_Anim.SetFloat("MantleSpeed", -1.0f * m_MantleSpeed);
                            ladderRewind -= m_MantleSpeed;
                        }

                        // transition into climbing and reset the ladder climb counter
                        if (m_Anim_Finished)
                        {
                            // After startclimb we settle m_Get_On_Ladder below the trigger.
                            transform.position = new Vector3(ladderX, ladderY - m_Get_On_Ladder, transform.position.z);
                        }
                    }
                    else
                    {
                        // Climbing resets mantle progress.
                        ladderRewind = 0;
                    }
                }
            }
        }


    }

    void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving ladder ends clears their contact flags.
        if (collision.tag == "LadderTop")
        {
            touchLadderTop = false;
        }

        if (collision.tag == "LadderBottom")
        {
            touchLadderBottom = false;
        }

        // we hurt our selves on enemeis when cursing them youch
        // in doing so we want to reset the evil that possesses us
        // this is done to prevent immediate death as we just passed the danger zone
        if (collision.tag == "Enemy" || collision.tag == "EnemyWeapon")
        {
            // Leaving an enemy clears pending damage that hasn't been applied yet.
            m_overlapBad = false;
        }

        if (collision.tag == "Trap")
        {
            // Leaving a trap clears pending damage unless spawning.
            if (!m_StillSpawning)
            {
                m_overlapBad = false;
            }
        }

        if (collision.tag == "SlopeMeetsGround")
        {
            m_GroundTouchSlope = false;
        }

        if (collision.tag == "UnsafeGround")
        {
            m_UnsafeGround = false;
        }

        if (collision.tag == "KillZone" || collision.tag == "InstantKillZone")
        {
            m_inKillZone = false;
        }

        if (collision.tag == "movingPlatforms")
        {
            // Leaving a moving platform detaches and forgets it, so it can be ridden again.
            movPlat = null;
            platCtrl = null;
            collisions.movingPlatforms = false;
            lastPlat = -1;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "LadderTop")
        {
            // Ladder triggers record their position for snapping.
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

        // && binds before ||: enemies hurt only within touchEnemyRangeY of their y, but enemy
        // weapons hurt at any height.
        if (collision.tag == "Enemy" && transform.position.y <= collision.gameObject.transform.position.y + touchEnemyRangeY || collision.tag == "EnemyWeapon")
        {
            if (!m_StillSpawning)
            {
                // destroy enemy thrown weapons as well if we're not attacking.
                if (!m_Knocked_Back && collision.tag == "EnemyWeapon")
                {
                    // Enemy weapons are disabled on touch unless we're already knocked back.
                    collision.gameObject.SetActive(false);
                }
                m_overlapBad = true;
            }
        }

        // check object is indeed projectile and not invincible or in a spawn effect thingy (ie. armor effect"
        if (collision.tag == "Projectile")
        {
            // Enemy projectiles only register when no damage is pending.
            if (!m_overlapBad)
            {
                Projectile proj = collision.gameObject.GetComponent<Projectile>();
                if (proj != null)
                {
                    if (proj.isEnemy())
                    {
                        projDamage = proj.getDmg();
                        m_overlapBad = true;
                        lastProjectileHitMe = collision.gameObject;
                    }
                }
            }
        }

        if (collision.tag == "Trap")
        {
            if (!m_StillSpawning)
            {
                m_overlapBad = true;
            }
        }

        if (collision.tag == "SlopeMeetsGround")
        {
            // A SlopeMeetsGround trigger with z rotation rounding to 0 is a +1 slope; anything
            // else is -1.
            m_GroundTouchSlope = true;

            // Check if the slope we're touching is a positive or negative slope
            if (Mathf.RoundToInt(collision.transform.eulerAngles.z) == 0)
            {
                m_SlopeDir = 1;
            }
            else
            {
                m_SlopeDir = -1;
            }
        }

        if (collision.tag == "ForceSafeGround")
        {
            // Forced safe ground clears the unsafe flag.
            m_UnsafeGround = false;
        }

        if (collision.tag == "UnsafeGround")
        {
            m_UnsafeGround = true;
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

		if (collision.tag == "Pickup") {

			// Weapon swap: a grounded pickup with another ID drops our weapon as a new pickup
			// thrown backward. Facing right, the offset is (-1, 1.5) and the drop x speed -(6 +
			// 0..8).
			if (collision.name.Contains ("WepPickup")) {
				WeaponPickup wp = collision.gameObject.GetComponent<WeaponPickup> ();
				if (wp.GetWepNum () != m_Weapon && wp.isGrounded ()) {
                    Vector3 offset = new Vector3 (1, 1.5f, 0);
					if (m_FacingRight) {
						offset.x *= -1f;
					}
					GameObject wepObj = Instantiate (Resources.Load ("Pickups/WepPickup" + m_Weapon.ToString ()), m_Character.position + offset, Quaternion.identity) as GameObject;
					WeaponPickup wpObj = wepObj.GetComponent<WeaponPickup> ();
					float xDrop = m_WeaponDrop.x + Random.Range (0.0f, m_WeaponDropRand.x);
					float yDrop = m_WeaponDrop.y + Random.Range (0.0f, m_WeaponDropRand.y);
					wpObj.SetVel (Mathf.Sign (offset.x) * (xDrop), yDrop);

					m_Weapon = wp.GetWepNum ();
                    // The new weapon is reported to the GameMaster.
                    masterScript.setMaddiWeapon(m_Weapon);
					m_WeaponDamage = wp.getDamage ();
					AppMaster.OnWeaponPickup ();
					collision.gameObject.SetActive (false);
				}
			}

            if (collision.name.Contains("ArmPickup"))
            {
                ArmorPickup ap = collision.gameObject.GetComponent<ArmorPickup>();
                // Armor pickups are queued until the armor-on animation applies them.
                if (ap.GetArmNum() != m_Armor && ap.isGrounded())
                {
                    m_NextArmor = ap.GetArmNum();
                    m_NextHP = ap.getHP();                    
                    m_ChangingArmor = true;

                    m_ArmorOnTrigger = true;

                    collision.gameObject.SetActive(false);
                }
            }
		}

        if (collision.tag == "Key")
        {
            // Keys and dolls hide their parent and wait for the armor-on animation.
            m_GettingKey = true;

            m_ArmorOnTrigger = true;
            // code to happen on armor get fresh animation is here

            collision.transform.parent.gameObject.SetActive(false);
        }

        if (collision.tag == "Doll")
        {
            DollPickup dc = collision.gameObject.GetComponent<DollPickup>();

            if (dc != null)
            {            
                m_ArmorOnTrigger = true;
                // Dolls set their quest bool and may force a save immediately.
                masterScript.setQuestBool(dc.getQuestBool(), true);
                if (dc.forcedSave())
                {
                    masterScript.saveRam();
                }
                m_GettingDoll = true;
                // code to happen on armor get fresh animation is here

                collision.transform.parent.gameObject.SetActive(false);
            }
        }

        if (collision.tag == "Coin")
        {
            // Packing for coin object
            GameObject coinTemp = collision.transform.parent.gameObject;
            CoinPickup cc = coinTemp.GetComponent<CoinPickup>();
            // Coins add their value and hide their parent.
            m_Score += cc.getCoinVal();

            // audio event
            AppMaster.OnCoinPickup(coinTemp.name);

            coinTemp.SetActive(false);
        }

        if (collision.tag == "movingPlatforms" && accVelocity.y <= 0)
        {
            // Riding starts only while not rising, and not on the platform we just jumped off.
            if (collision.gameObject.GetInstanceID() != lastPlat || lastPlat == -1)
            {
                movPlat = collision.transform;
                collisions.movingPlatforms = true;
            }
        }
    }

    /// <summary>
    /// Mirrors the main animator's state into the cape animator every frame, shows the cape only
    /// for armor 1 or 2, and puts it in front while climbing and behind otherwise.
    /// </summary>
    void capeUpdate()
    {

        // Both state infos are refreshed here.
        m_CA = m_CapeAnim.GetCurrentAnimatorStateInfo(0);
        m_A = m_Anim.GetCurrentAnimatorStateInfo(0);

        // set animation values in main script... this accounts for animations
        // regarding player movments, other animations (attacking etc) will need to be accounted
        // differently in the main script
        m_CapeAnim.SetFloat("YSpeed", accVelocity.y);
        m_CapeAnim.SetFloat("XSpeed", accVelocity.x);

        // The cape shows only with armor 1 or 2.
        if (m_Armor == 1 || m_Armor == 2)
        {
            m_CapeSprite.enabled = true;
        }
        else
        {
            m_CapeSprite.enabled = false;
        }
        // The cape animator gets flags for its own run and duck states.
        if (m_CA.IsName("CapeIsRun"))
        {
            m_CapeAnim.SetBool("isCapeRunPlaying", true);
        }
        else
        {
            m_CapeAnim.SetBool("isCapeRunPlaying", false);
        }
        if (m_CA.IsName("CapeIsDuck"))
        {
            m_CapeAnim.SetBool("isCapeDuckPlaying", true);
        }
        else
        {
            m_CapeAnim.SetBool("isCapeDuckPlaying", false);
        }
        if (m_A.IsName("Idle"))
        {
            m_CapeAnim.SetBool("isMaddiStanding", true);
        }
        else
        {
            m_CapeAnim.SetBool("isMaddiStanding", false);
        }

        if (m_A.IsName("Run"))
        {
            m_CapeAnim.SetBool("isMaddiRunningLeftRight", true);
        }
        else
        {
            m_CapeAnim.SetBool("isMaddiRunningLeftRight", false);
        }

        if (m_A.IsName("shootRegular"))
        {
            m_CapeAnim.SetBool("isMaddiShootingLeftRight", true);
        }
        else
        {
            m_CapeAnim.SetBool("isMaddiShootingLeftRight", false);
        }

        if (m_A.IsName("Crouch"))
        {
            m_CapeAnim.SetBool("isMaddiDucking", true);
        }
        else
        {
            m_CapeAnim.SetBool("isMaddiDucking", false);
        }

        if (m_A.IsName("shootDuck"))
        {
            m_CapeAnim.SetBool("isMaddiShootingAndDucking", true);
        }
        else
        {
            m_CapeAnim.SetBool("isMaddiShootingAndDucking", false);
        }

        if (m_A.IsName("shootUp"))
        {
            m_CapeAnim.SetBool("isMaddiShootingUpwards", true);
        }
        else
        {
            m_CapeAnim.SetBool("isMaddiShootingUpwards", false);
        }
        // The jumping states split by vertical direction.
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
        if (m_A.IsName("climb") || m_A.IsName("startclimb") || m_A.IsName("endClimb"))
        {
            m_CapeAnim.SetBool("isMaddiClimbing", true);
        }
        else
        {
            m_CapeAnim.SetBool("isMaddiClimbing", false);
        }
        if (collisions.below)
        {
            m_CapeAnim.SetBool("isMaddiOnGround", true);
        }
        else
        {
            m_CapeAnim.SetBool("isMaddiOnGround", false);
        }
        if (m_A.IsName("flip"))
        {
            m_CapeAnim.SetBool("isMaddiFlipping", true);
        }
        else
        {
            m_CapeAnim.SetBool("isMaddiFlipping", false);
        }
        if (m_A.IsName("armorOn"))
        {
            m_CapeAnim.SetBool("isMaddiArmorOn", true);
        }
        else
        {
            m_CapeAnim.SetBool("isMaddiArmorOn", false);
        }

        m_CapeAnim.SetInteger("MaddiAnimFrame", (int)m_FrameNum);

        // The cape sorts one above the armor sprite while climbing and one below otherwise.
        if (onLadder || m_A.IsName("endClimb") || m_A.IsName("climb") || m_Anim.GetBool("ClimbTransition") || m_A.IsName("startclimb"))
        {

            m_CapeScript.setNewSortOrder(armorSprites[m_Armor].sortingOrder + 1);
        }
        else
        {

            m_CapeScript.setNewSortOrder(armorSprites[m_Armor].sortingOrder - 1);
        }

    }

	// overrides
    // ***************************
	// external allowing to stop taking calls
	public void setOverride(bool _tf)
    {
        // Overrides only apply when allowed; starting one marks the ground unsafe.
        if (m_CanOverride)
        {
            m_isOverrided = _tf;
            if (m_isOverrided)
            {

                m_UnsafeGround = true;
            }
        }
        else
        {
            m_isOverrided = false;
        }
    }

    public void forceCamNoTrack()
    {
        camTrackMePlease = false;
    }

    public void resetCanTrackMe()
    {
        // The next armor-on animation re-enables tracking.
        camResetTrack = true;
    }

    public bool isOverrided()
    {
        return m_isOverrided;
    }

    // Setup safe point
    public void setSafePoint(float _x, float _y, bool relative = false)
    {
        // Safe points can only be set while overridden; relative values are added to our position.
        if (m_isOverrided)
        {
            if (relative)
            {
                m_Safe_Point_X = _x + this.transform.position.x;
                m_Safe_Point_Y = _y + this.transform.position.y;
            }
            else
            {
                m_Safe_Point_X = _x;
                m_Safe_Point_Y = _y;
            }

        }
    }
    // ***************************

    // Vitals Stuff
    // ***************************
    public void forceHP(int _HP)
    {
        m_HP = _HP;
    }

    public void forceInvincibleDie()
    {
        // Invulnerability then stops restoring HP on death.
        reallyDead = true;
    }

    public void forceKillzoned()
    {
        // Acts like entering an instant kill zone.
        m_inKillZone = true;
        m_instantKillZone = true;
    }

    public int getHP()
    {
        return m_HP;
    }

    public void addHP(int hp)
    {
        // HP is clamped between 0 and the max: 1 + 3 with max 2 gives 2, and 1 - 5 gives 0.
        m_HP += hp;
        if (m_HP > m_MaxHP)
        {
            m_HP = m_MaxHP;
        }
        if (m_HP < 0)
        {
            m_HP = 0;
        }
    }

    public int getMaxHP()
    {
        return m_MaxHP;
    }

    public void setArmor(int arm)
    {
        // lastArmor -1 forces the sprite refresh.
        m_Armor = arm;
        lastArmor = -1;
    }

    public int getArmor()
    {
        return m_Armor;
    }


    public void setWeapon(int wep)
    {
        // Only the field changes; GameMaster isn't notified.
        m_Weapon = wep;
    }

    public int getWeapon()
    {
        return m_Weapon;
    }

	public int getDamage() {
		return m_WeaponDamage;
	}

    public int getDogePower()
    {
        return m_CurrDogePower;
    }

    public int getPowersUnlocked()
    {
        return m_UnlockedDogePowers;
    }


    public float getMP()
    {
        return m_Fritzy.getLifeMeter();
    }

    public void addMP(float mp)
    {
        m_Fritzy.addLifeMeter(mp);
    }

    public void giveKey()
    {
        // The key is granted by the armor-on animation.
        m_GettingKey = true;
        m_ArmorOnTrigger = true;
    }

    public void giveDoll(string questBool, bool forceSave = false)
    {
        m_ArmorOnTrigger = true;
        // Dolls set the quest bool now; the sound waits for the animation.
        masterScript.setQuestBool(questBool, true);

        if (forceSave)
        {
            masterScript.saveRam();
        }

        m_GettingDoll = true;
    }

    // gibes a potentially new quest bool
    public void giveQuestBool(string questBool, bool value, bool forceSave = false)
    {
        masterScript.setQuestBool(questBool, value);

        if (forceSave)
        {
            masterScript.saveRam();
        }
    }

    public void forceSaveBools()
    {
        masterScript.saveRam();
    }

    public bool checkQuestBool(string questBool)
    {
        return masterScript.getQuestBool(questBool);
    }

    public bool checkQuestBoolExist(string questBool)
    {
        return masterScript.questBoolExists(questBool);
    }

    public bool hasKey()
    {
        return m_HasKey;
    }

    public void useKey()
    {
        m_HasKey = false;
    }

    public void tryGiveDogeObj(GameObject obj)
    {
        m_Fritzy.tryHolding(obj);
    }

    public GameObject getDogeHoldObj()
    {
        return m_Fritzy.getHoldingObj();
    }

    public int getDogeHoldID()
    {
        return m_Fritzy.getHoldingInstanceID();
    }

    public void setSpawnPoint(int spawnPoint)
    {
        m_SpawnPoint = spawnPoint;
    }

    public int getSpawnPoint()
    {
        return m_SpawnPoint;
    }

    public bool onGround()
    {
        return m_Grounded;
    }

    public bool isOnLadder()
    {
        return onLadder;
    }

    public void saveToMaster()
    {
        // Saves stats with powers as 0, then reloads the quest data.
        masterScript.setMaddiData(m_Score, m_HP, m_Armor, m_Weapon,
            m_WeaponDamage, m_SpawnPoint, 0, 0);
        m_Fritzy.saveToMaster();

        // reload ram xml because a level was loaded.
        masterScript.loadRam();

        if (m_DebugQuestBoolRam)
        {
            masterScript.debugRam();
        }
    }

    public void saveToMaster(int spawnPoint)
    {
        // Saves stats with the current and unlocked powers and a new spawn point.
        m_SpawnPoint = spawnPoint;
        masterScript.setMaddiData(m_Score, m_HP, m_Armor, m_Weapon,
            m_WeaponDamage, m_SpawnPoint, m_CurrDogePower, m_UnlockedDogePowers);
        m_Fritzy.saveToMaster();
    }

    public void loadFromMaster()
    {
        // Reads indices 0 to 6 of the saved data; each Overwrite flag keeps the inspector value
        // instead.
        int[] data = masterScript.getMaddiData();

        if (!m_OverwriteScore)
        {
            m_Score = data[0];
        }
        if (!m_OverwriteHP)
        {
            m_HP = data[1];
        }
        if (!m_OverwriteArmor)
        {
            m_Armor = data[2];
        }
        if (!m_OverwriteWeapon)
        {
            m_Weapon = data[3];
            // Loading a weapon also sets up its melee indices.
            LoadMelee();
        }
        if (!m_OverwriteWeaponDamage)
        {
            m_WeaponDamage = data[4];
        }
        if (!m_OverwriteSpawnPoint)
        {
            m_SpawnPoint = data[5];
        }
        if (!m_OverwriteDogePower)
        {
            m_CurrDogePower = data[6];
        }
    }

    public bool canCamTrackMe()
    {
        return camTrackMePlease;
    }

    public void forceSpawnPoint(int _spawnpoint)
    {
        m_SpawnPoint = _spawnpoint;
    }

    // scored
    public int getScore()
    {
        return m_Score;
    }

    public void addScore(int _score)
    {
        m_Score += _score;
    }

    public void setScore(int _score)
    {
        m_Score = _score;
    }

    public void subScore(int _score)
    {
        m_Score -= _score;
    }


    // spawn
    public bool isSpawned()
    {
        return spawnedYet;
    }

    public int spawnNo()
    {
        return m_SpawnPoint;
    }


    // flash
    public void levelFade()
    {
        // levelFade variants lock controls, add invulnerability and start a scripted walk; with
        // zero speeds Move locks controls completely.
        m_Ignore_Controls = true;
        invincibleTimer += m_Fade_Invincible_Time;
        killWhenInvincible = false;

        doingLevelChange = true;
    }

    public void levelFade(float _time)
    {
        m_Ignore_Controls = true;
        invincibleTimer += _time;
        killWhenInvincible = false;

        doingLevelChange = true;
    }

    public void levelFade(float _h, float _v)
    {
        m_Ignore_Controls = true;
        invincibleTimer += m_Fade_Invincible_Time;
        killWhenInvincible = false;
        doingLevelChange = true;

        levelChangeXSpd = _h;
        levelChangeYSpd = _v;
    }

    public void levelFade(float _time, float _h, float _v)
    {
        m_Ignore_Controls = true;
        invincibleTimer += _time;
        killWhenInvincible = false;

        doingLevelChange = true;

        levelChangeXSpd = _h;
        levelChangeYSpd = _v;
    }

    public void addInvincibleTime(float _time)
    {
        invincibleTimer += _time;
    }

    public void setInvincibleTime(float _time)
    {
        invincibleTimer = _time;
    }

    public void setInvincibleDmg(bool _tf)
    {
        killWhenInvincible = _tf;
    }

    public int getSortOrder()
    {
        // Indexed by the current armor.
        return armorSprites[m_Armor].sortingOrder;
    }

    public string getSortLayer()
    {
        return armorSprites[m_Armor].sortingLayerName;
    }

    public void setSortOrder(int sort)
    {
        // Applies to every armor sprite and puts the cape one behind.
        for (int i = 0; i < m_Num_Armor; i++)
        {
            armorSprites[i].sortingOrder = sort;
        }

        m_CapeScript.setNewSortOrder(sort - 1);
    }

    public void setSortLayer(string layer)
    {
        for (int i = 0; i < m_Num_Armor; i++)
        {
            armorSprites[i].sortingLayerName = layer;
        }

        m_CapeScript.setNewSortLayer(layer);
    }

    public float getGravity()
    {
        return gravity;
    }

    public void setGravity(float grav)
    {
        // maxJumpVelocity isn't recomputed.
        gravity = grav;
    }

    public bool isInKillZone()
    {
        return m_inKillZone;
    }

    public void meleeTouchEnemy(Vector3 meleePos, Vector3 enemyPos, string enemyName = "", GameObject enemy = null)
    {
        // Pogo bounce: only while pogoing and at or above the enemy, unless its name is excluded.
        // It gives a full jump, counts one jump and may spawn an effect.
        if (doPogo)
        {
            bool pog = false;
            if (transform.position.y >= enemyPos.y)
            {
                pog = true;
            }

            if (pog && m_CantPogoOn.Contains(enemyName))
            {
                pog = false;
            }

            if (pog)
            {
                if (m_PogoAlwaysKill)
                {
                    DamageStatus enemyDeath = enemy.GetComponent<DamageStatus>();
                    if (enemyDeath != null)
                    {
                        enemyDeath.setPogod(true);
                    }
                }

                pogoShot = true;
                pogoCount += 1;

                velocity.y = maxJumpVelocity;
                collisions.jumpthrough = false;
                collisions.movingPlatforms = false;
                m_JumpsTaken = 1;


                AppMaster.OnMaddiPogo();

                if (m_SpawnOnPogo && pogoSpawnObj != null)
                {
                    pogoSpawnObj.TryGetNextObject(meleePos + m_PogoSpawnOffset, Quaternion.identity);
                }
            }
        }
    }

    public int getChompPercent()
    {
        // Percentage of a full charge; it keeps growing while held, so 3 s of a 2 s charge gives
        // 150.
        return Mathf.RoundToInt(100f * (chompTime / m_TimeToChomp));
    }

    public void activatePauseObj()
    {
        // The pause menu only activates when assigned.
        if (m_PauseMenu != null)
        {
            m_PauseMenu.SetActive(true);
            AppMaster.OnGamePaused();
        }
    }

    /// <summary>
    /// Value type held in a field, so its members are changed in place.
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

        /// <summary>
        /// Clears per-frame contacts and slope state, keeps the angle as the previous angle, and
        /// leaves ladder, platform, drop-through, facing and control flags.
        /// </summary>
        public void Reset() {
			above = below = false;
			left = right = false;
            climbingSlope = false;
            descendingSlope = false;

			jumpthrough = false;
			walljump = false;
			
			slopeAngleOld = slopeAngle;
			slopeAngle = 0;
		}
	}

}
