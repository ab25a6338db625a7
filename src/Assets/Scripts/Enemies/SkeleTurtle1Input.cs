/*
 * Drives one pooled skeleton-turtle enemy by working out, each frame, a direction vector plus jump
 * and attack flags and handing them to the PlatformerEnemy component's Input method. Update runs a
 * shell cycle. The enemy stays hidden until it has started and is grounded, then plays LeaveShell.
 * While the player is inside a sleep box it walks, attacks, jumps or drops through platforms. Once
 * the player leaves that box it plays EnterShell, leaves a pooled shell object behind and
 * deactivates itself. OnEnable resets this per-life state for reuse, the visibility and trigger
 * callbacks set flags that Update reads, and all timers count down at the end of Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;



/// <summary>
/// Start fetches this component, and every movement, animation and damage call goes through it.
/// </summary>
[RequireComponent(typeof(PlatformerEnemy))]
public class SkeleTurtle1Input : MonoBehaviour {

    //Public variables to tweak in the inspector, ex: player speed
    [SerializeField] private GameObject m_Player;
    /// <summary>
    /// When true, the AI's direction, jump and attack are overwritten by the CrossPlatformInput
    /// axes and buttons, though the pause check below still zeroes them.
    /// </summary>
    [SerializeField] private bool m_Control_With_Player;
    [SerializeField] private bool m_Disable_Control = false;
    /// <summary>
    /// Only used when m_Disable_At_Distance is set: a straight-line distance at or above this value
    /// zeroes the speeds and blocks the AI branch for that frame.
    /// </summary>
    [SerializeField] private float m_Sleep_Distance = 40.0f;
    [SerializeField] private bool m_Disable_At_Distance = false;
    /// <summary>
    /// When true, the enemy re-aims at the player every frame, not only when dir is 0.
    /// </summary>
    [SerializeField] private bool m_Hunt_Player = false;

    /// <summary>
    /// Copied into dir by Start. Unity runs OnEnable before Start, so the first life faces this
    /// way, but later re-enables start with dir at 0.
    /// </summary>
    [SerializeField] private float m_Start_Dir = 0.0f;


    [SerializeField] private bool m_Random_Dir_Changes = true;

    /// <summary>
    /// Range, in seconds, of the wait between random direction rolls while grounded.
    /// </summary>
    [SerializeField] private float m_Random_Dir_Wait_Min = 5.0f;
    [SerializeField] private float m_Random_Dir_Wait_Max = 9.0f;


    [SerializeField] private bool m_Kill_Off_Screen = false;
    /// <summary>
    /// When true, Start clears m_Started_Yet so the enemy stays idle until OnBecameVisible sets it.
    /// Otherwise it keeps its initial value of true.
    /// </summary>
    [SerializeField] private bool m_Start_On_Screen = true;

    /// <summary>
    /// With tolerance, going off screen starts a countdown of m_KillTimer seconds instead of
    /// deactivating at once.
    /// </summary>
    [SerializeField] private bool m_KillTolerance = true;
    [SerializeField] private float m_KillTimer = 3.0f;


    [SerializeField] private bool m_Jump_Cooldown = false;

    [SerializeField] private float m_Jump_Cooldown_Time = 3.0f;

    [SerializeField] private float m_RandDigMin = 1.5f;
    [SerializeField] private float m_RandDigMax = 3.0f;

    [SerializeField] private Vector3 m_DigSpawnOff = new Vector3(0, 0.215f, 0);

    private EZObjectPools.EZObjectPool digPool;

    /// <summary>
    /// Picks the resource variants in Awake: for example, type B loads Enemies/Extras/Skele1SinkInB
    /// and SpecialFX/skeleExp1b.
    /// </summary>
    [SerializeField] private bool m_IsTypeB = false;

    private EZObjectPools.EZObjectPool diePool;
    private EZObjectPools.EZObjectPool shellPool;


    /// <summary>
    /// Sleep box: the AI runs only while the player is within these absolute x and y offsets.
    /// Outside it, the enemy goes back into its shell.
    /// </summary>
    [SerializeField] private float m_SleepXFromPlayer = 40.0f;
    [SerializeField] private float m_SleepYFromPlayer = 10.0f;

    /// <summary>
    /// When set, the enemy never drops through jump-through platforms toward a player below it.
    /// </summary>
    [SerializeField] private bool m_DisableJumpDown = false;

    /// <summary>
    /// When false, hasAttacked is never cleared, so the enemy attacks once per life.
    /// </summary>
    [SerializeField] private bool m_Attack_Cooldown = true;
    [SerializeField] private float m_Attack_Cooldown_Time = 5.0f;
    private float m_DigTime = 0.0f;

    /// <summary>
    /// Set by an attack. With m_Attack_Cooldown on, the first eligible frame after the cooldown
    /// runs out clears it, and the next eligible frame attacks again.
    /// </summary>
    private bool hasAttacked = false;
    private bool m_hasSpawned = false;


    private PlatformerEnemy m_Character;

    private float keyDelay = 0.3f;
    private float timePassed;
    /// <summary>
    /// Facing multiplier: -1, 0 or 1. It is multiplied by xSpd, so 0 means standing still.
    /// </summary>
    private float dir;

    /// <summary>
    /// Both are set to 1 (or -1 for a drop) when the AI acts, then decay by 0.2 per frame after
    /// Input.
    /// </summary>
    private float  xSpd;
    private float ySpd;

    private bool m_Started_Yet = true;

    private bool m_Jump;
    private bool m_Push;
    private bool m_Attk;

    private float attkCoolDown = 0.0f;
    private float randDirCoolDown;
    private float jumpCoolDown;
    private float spawnedCoolDown;
    /// <summary>
    /// Fed to the animator's LandingTimer float. It grows while fallAttk plays and is reset by
    /// chasing or by landing.
    /// </summary>
    private float landingTimer;

    private bool m_GroundTouchSlope = false;

    /// <summary>
    /// Set whenever the enemy is airborne or starts a drop. On the ground, once spawnedCoolDown is
    /// zero, it becomes the FallAtk animator bool.
    /// </summary>
    bool m_Doing_Fall_Attack = false;

    /// <summary>
    /// Caches the player's damage so setDamage is called only when that value changes.
    /// </summary>
    private int lastPlayerDmg = 1;

    private Platformer m_PlayerScript;

    /// <summary>
    /// Shell flags move in order: m_LeftShell (AI active), then m_GoingIntoShell (EnterShell
    /// requested), then m_EnteredShell (the animation has finished and the enemy deactivates next
    /// frame).
    /// </summary>
    private bool m_LeftShell = false;
    private bool m_GoingIntoShell = false;

    private bool m_EnteredShell = false;
    private bool m_Hidden;

    private SpriteRenderer m_Sprite;



    /// <summary>
    /// Cleared only by OnBecameVisible, and set again only when an off-screen kill with tolerance
    /// begins.
    /// </summary>
    private bool offScreen = true;

    private float killTimer;



    /// <summary>
    /// Creates the pools once per instance. The TurtleFlame pool is created without keeping a
    /// reference here.
    /// </summary>
    void Awake() {
        string _str = string.Empty;
        string _strLow = string.Empty;
        if (m_IsTypeB) {
            _str = "B";
            _strLow = "b";
        }

        digPool = EZObjectPools.EZObjectPool.CreateObjectPool(Resources.Load("Enemies/Extras/Skele1SinkIn"+_str) as GameObject, "Skele1SinkIn"+ _str, 16, false, true, true);
        diePool = EZObjectPools.EZObjectPool.CreateObjectPool(Resources.Load("SpecialFX/skeleExp1" + _strLow) as GameObject, "skeleExp1"+_strLow, 16, false, true, true);
        shellPool = EZObjectPools.EZObjectPool.CreateObjectPool(Resources.Load("Enemies/Extras/SkeleTurtle1Shell") as GameObject, "SkeleTurtle1Shell", 24, false, true, true);
        EZObjectPools.EZObjectPool.CreateObjectPool(Resources.Load("TurtleFlame") as GameObject, "TurtleFlame", 24, false, true, true);
    }

    /// <summary>
    /// Looks up the sprite on the child named Character and passes the death pool to the character
    /// as its shatter pool.
    /// </summary>
    void Start () {
        Transform _sprTrans = transform.Find("Character");

        m_Sprite = _sprTrans.GetComponent<SpriteRenderer>();

        m_Character = GetComponent<PlatformerEnemy>();




        if (m_Random_Dir_Changes) {
            randDirCoolDown = Random.Range(m_Random_Dir_Wait_Min, m_Random_Dir_Wait_Max);
        }

        if (m_Start_On_Screen) {
            m_Started_Yet = false;
        }

        dir = m_Start_Dir;

        // Needs m_Player to be assigned by now, either in the inspector or through setPlayer.
        m_PlayerScript = m_Player.GetComponent<Platformer>();

        m_Character.setShatterPool(diePool);
	}


    /// <summary>
    /// Resets per-life state because pooled objects are reactivated rather than rebuilt.
    /// </summary>
    void OnEnable() {

        m_DigTime = 0.0f;
        hasAttacked = false;


        dir = 0.0f;

        xSpd = 0;
        ySpd = 0;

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

        m_hasSpawned = true;

        m_LeftShell = false;
        m_GoingIntoShell = false;
        m_EnteredShell = false;

        // Makes a re-enabled enemy that waits for the screen wait again for OnBecameVisible.
        if (m_Start_On_Screen) {
            if (m_Started_Yet) {
                m_Started_Yet = false;
            }
        }

        m_Hidden = true;
        // m_Sprite is still null on the very first OnEnable, because Start has not run yet.
        if (m_Sprite != null) {
            m_Sprite.enabled = false;
        }
    }


    void Update () {

        // The timers below advance by EZObjectPool.getObjDelta instead of Time.deltaTime.
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);

        if (m_Hidden) {
            m_Sprite.enabled = false;
        }
        else if (!m_Sprite.enabled) {
            // On the first frame after being unhidden, tells the character to remove its spawn
            // shell just before the sprite is shown.
            m_Character.killSpawnShell();
            m_Sprite.enabled = true;
        }


        timePassed += EZObjectPools.EZObjectPool.getObjDelta();


        Vector2 _dirVec = new Vector2(0.0f,0.0f);



        float _xPlrPos = m_Player.transform.position.x;
        float _yPlrPos = m_Player.transform.position.y;

        if (m_PlayerScript.getDamage() != lastPlayerDmg) {
            lastPlayerDmg = m_PlayerScript.getDamage();
            m_Character.setDamage(lastPlayerDmg);
        }



        bool checkDisDiff = false;



        if (m_Disable_At_Distance) {
            if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(_xPlrPos, _yPlrPos)) >= m_Sleep_Distance) {
                checkDisDiff = true;
            }
        }



        // Disabled, distant or not-yet-started enemies get zero speed, and the same conditions
        // keep them out of the AI planning below.
        if (m_Disable_Control || checkDisDiff || !m_Started_Yet) {
            xSpd = 0.0f;
            ySpd = 0.0f;
        }


        if (m_LeftShell && !m_EnteredShell) {
            bool _inRange = false;
            if (!m_GoingIntoShell) {
                if (Mathf.Abs(m_Player.transform.position.x - transform.position.x) <= m_SleepXFromPlayer) {
                    if (Mathf.Abs(m_Player.transform.position.y - transform.position.y) <= m_SleepYFromPlayer) {
                        _inRange = true;

                        // No new moves are planned while the attack animation plays.
                        if (!m_Character.checkAnimTag("atk") && !m_Disable_Control && !checkDisDiff && m_Started_Yet) {


                            xSpd = 1.0f;
                            ySpd = 0.0f;
                            landingTimer = 0.0f;





                            bool _isGrd = m_Character.isGrounded();



                            //Randomly Choose rand directions, cuz getting hit...
                            if (dir == 0.0f || m_Hunt_Player) {
                                if (transform.position.x < _xPlrPos - 3.0f) {
                                    dir = 1.0f;
                                }
                                else if (transform.position.x > _xPlrPos + 3.0f) {
                                    dir = -1.0f;
                                }
                            }

                            if (_isGrd) {
                                if (m_Random_Dir_Changes) {
                                    if (randDirCoolDown <= 0.0f) {
                                        // Casting to int truncates toward zero. Rolls in (-1.5,-1]
                                        // give -1, rolls in (-1,1) give 0, and rolls in [1,1.5)
                                        // give 1, so about two thirds of rolls stop the enemy. The
                                        // dir == 0 check above then re-aims it at the player on
                                        // the next frame.
                                        dir = (int)Random.Range(-1.5f, 1.5f);
                                        randDirCoolDown = Random.Range(m_Random_Dir_Wait_Min, m_Random_Dir_Wait_Max);
                                    }
                                }
                            }

                            // Attack box: grounded, within 8 units horizontally and within 1.6
                            // units vertically of the player.
                            if (_isGrd) {
                                if (transform.position.x > _xPlrPos - 8.0f) {
                                    if (transform.position.x < _xPlrPos + 8.0f) {
                                        if (transform.position.y < _yPlrPos + 1.6f) {
                                            if (transform.position.y > _yPlrPos - 1.6f) {
                                                if (attkCoolDown <= 0.0f) {


                                                    if (!hasAttacked) {

                                                        m_Attk = true;
                                                        attkCoolDown = m_Attack_Cooldown_Time;

                                                        // The dig time is rolled fresh on every attack.
                                                        m_DigTime = Random.Range(m_RandDigMin, m_RandDigMax);

                                                        


                                                        hasAttacked = true;
                                                    }
                                                    else if(m_Attack_Cooldown) {
                                                        if(attkCoolDown <= 0) {
                                                            hasAttacked = false;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Drop-through box: the enemy stands on a jump-through platform
                            // between 3.6 and 15.6 units above the player, with an x from 6.2 left
                            // to 8.2 right of the player. It jumps with ySpd -1, and the landing
                            // becomes a fall attack.
                            if (!m_DisableJumpDown) {
                                if (_isGrd) {
                                    if (transform.position.x > _xPlrPos - 6.2f) {
                                        if (transform.position.x < _xPlrPos + 8.2f) {
                                            if (transform.position.y > _yPlrPos + 3.6f) {
                                                if (transform.position.y <= _yPlrPos + 15.6f) {
                                                    if (!m_Doing_Fall_Attack && !m_Attk && spawnedCoolDown <= 0.0f) {
                                                        if (m_Character.onJumpThrough()) {
                                                            m_Jump = true;
                                                            ySpd = -1.0f;
                                                            _dirVec.x = 0.0f;


                                                            if (!m_Doing_Fall_Attack) {
                                                                m_Doing_Fall_Attack = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }



                            // Within 20 units horizontally and not attacking, the enemy either
                            // climbs a slope or jumps up.
                            if (transform.position.x > _xPlrPos - 20.0f) {
                                if (transform.position.x < _xPlrPos + 20.0f && !m_Attk) {

                                    bool _climbSlope = false;

                                    // Where a slope meets the ground and the player is at least
                                    // 1.6 units higher, the enemy presses up (ySpd 1) instead of
                                    // jumping.
                                    if (_isGrd && m_GroundTouchSlope) {
                                        if (transform.position.y <= _yPlrPos + 3.6f) {
                                            if (_yPlrPos >= transform.position.y + 1.6f) {
                                                ySpd = 1.0f;
                                                _climbSlope = true;
                                            }
                                        }
                                    }


                                    // If the player stands on ground at least 6 units higher, the
                                    // enemy jumps, with an optional cooldown between jumps.
                                    if (!_climbSlope && transform.position.y <= _yPlrPos + 6.0f) {
                                        if (_yPlrPos >= transform.position.y + 6.0f) {
                                            if (m_PlayerScript.onGround()) {
                                                if (!m_Jump_Cooldown || jumpCoolDown <= 0.0f) {
                                                    m_Jump = true;
                                                    if (m_Jump_Cooldown) {
                                                        jumpCoolDown = m_Jump_Cooldown_Time;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //Just in case the other conditionals don't catch it.
                        if (m_Character.checkAnimTag("atk") || m_Attk) { ySpd = 0; }

                        // The vector is built from the decayed speeds, so a partly decayed xSpd
                        // still moves the enemy.
                        _dirVec = new Vector2(xSpd * dir, ySpd);

                        if (_dirVec.x != 0) {
                            // Any nonzero x becomes a full ±1. For example, xSpd 0.6 facing -1
                            // gives -1.
                            _dirVec.x = Mathf.Sign(_dirVec.x);
                        }



                        // Clears BackToIdle once the animator has actually reached Idle.
                        if (m_Character.isAnimBool("BackToIdle")) {
                            if (m_Character.isAnimName("Idle")) {
                                m_Character.setAnimBool("BackToIdle", false);
                            }
                        }

                        //important code to sort out animation.
                        if (m_Character.collisions.below) {
                            // Landing from a fall attack stops jumping and horizontal motion and
                            // sends the animator back toward idle.
                            if (m_Character.isAnimName("fallAttk") || m_Character.isAnimName("land")) {
                                m_Jump = false;
                                landingTimer = 0.0f;
                                _dirVec.x = 0.0f;
                                m_Character.setAnimBool("FallAtk", false);
                                m_Character.setAnimBool("BackToIdle", true);
                            }


                            // A pending fall attack fires only when grounded. Because of the
                            // airborne check below, any fall ends in FallAtk.
                            if (m_Doing_Fall_Attack) {
                                if (spawnedCoolDown <= 0.0f) {
                                    m_Character.setAnimBool("FallAtk", true);
                                    m_Doing_Fall_Attack = false;
                                }
                            }
                        }

                        m_Character.setAnimFloat("LandingTimer", landingTimer);

                        if (m_Character.isAnimName("fallAttk")) {
                            landingTimer = Mathf.Max(0, landingTimer + 1.0f * EZObjectPools.EZObjectPool.getObjDelta());
                        }



                        // No horizontal steering is allowed while airborne.
                        if (!m_Character.collisions.below) {

                            _dirVec.x = 0.0f;
                            if (!m_Doing_Fall_Attack) {
                                m_Doing_Fall_Attack = true;
                            }
                        }



                        // Dying during a fall attack redirects the animator to GoToDeath, unless
                        // it is already dead.
                        if (m_Character.isDead()) {
                            if (m_Doing_Fall_Attack || m_Character.isAnimName("fallAttk")) {
                                if (!m_Character.isAnimName("dead")) {
                                    m_Doing_Fall_Attack = false;

                                    m_Character.setAnimBool("FallAtk", false);
                                    m_Character.setAnimBool("BackToIdle", false);

                                    m_Character.setAnimBool("GoToDeath", true);
                                }
                            }
                        }
                    }
                }
            }

            // Once m_GoingIntoShell is set, _inRange stays false, so going into the shell cannot
            // be undone. Completion is marked when the animation finishes.
            if (!_inRange) {
                if (!m_GoingIntoShell) {
                    m_Character.setAnimBool("EnterShell", true);
                    m_GoingIntoShell = true;
                }
                else if(m_Character.isAnimFinished()) {
                    m_EnteredShell = true;
                }
            }
        }
        else if (m_EnteredShell) {

            // A living enemy hands the character a pooled shell at its position before
            // deactivating.
            if (m_Character.getHP() > 0) {
                GameObject _sh;
                shellPool.TryGetNextObject(transform.position, Quaternion.identity, out _sh);

                m_Character.setSpawnShell(_sh);
            }

            gameObject.SetActive(false);
        }
        else if (m_Started_Yet && m_Character.collisions.below) {
            if (!m_Character.isAnimBool("LeaveShell")) {
                m_Character.setAnimBool("LeaveShell", true);
            }
            else if(m_Character.isAnimFinished() && !m_Character.isAnimName("Idle")) {
                m_Character.setAnimBool("LeaveShell", false);
                m_LeftShell = true;
            }

            // The sprite becomes visible as soon as leaving starts.
            if (m_Hidden) {
                m_Hidden = false;
            }

        }


        if (m_Control_With_Player) {
            //Adjust these if things are wonk
            _dirVec = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
        }


        if (m_Control_With_Player) {
            m_Jump = CrossPlatformInputManager.GetButtonDown("Jump");
        }

        if (m_Control_With_Player) {
            m_Attk = CrossPlatformInputManager.GetButtonDown("Attack");
        }









        // Pauses and cutscenes send zero input while the AI state above still advances.
        if (EZObjectPools.EZObjectPool.isPaused() || EZObjectPools.EZObjectPool.isCutscene() || EZObjectPools.EZObjectPool.isEnemyPaused()) {
            _dirVec = Vector2.zero;
            m_Jump = false;
            m_Attk = false;
        }


        //Character ticks to take an input





        m_Character.Input(_dirVec, m_Jump, m_Attk);

        // Decay happens per frame, not per second. A drop's ySpd of -1 clamps to 0 straight away.
        xSpd = Mathf.Max(0.0f, xSpd - 0.2f);
        ySpd = Mathf.Max(0.0f, ySpd - 0.2f);

        //Clears inputs;
        m_Jump = false;
        // Jump and attack are one-frame pulses to Input and must be cleared every frame.
        m_Push = false;
        m_Attk = false;

        if (timePassed >= keyDelay) {
            timePassed = 0;
        }




        //Checks if off screen, and if Killing off screen necessary
        if (offScreen) {
            // Deactivates once the tolerance countdown reaches zero, or at once without tolerance.
            if (m_Started_Yet) {
                if (m_Kill_Off_Screen) {


                    if (m_KillTolerance) {
                        if (killTimer <= 0) {
                            gameObject.SetActive(false);
                        }
                    }
                    else {
                        gameObject.SetActive(false);
                    }
                }
            }
        }

        // Every timer counts down by the pool delta and is clamped at zero.
        attkCoolDown = Mathf.Max(0.0f, attkCoolDown - 1.0f * EZObjectPools.EZObjectPool.getObjDelta());
        spawnedCoolDown = Mathf.Max(0.0f, spawnedCoolDown - 1.0f * EZObjectPools.EZObjectPool.getObjDelta());
        randDirCoolDown = Mathf.Max(0.0f, randDirCoolDown - 1.0f * EZObjectPools.EZObjectPool.getObjDelta());
        jumpCoolDown = Mathf.Max(0.0f, jumpCoolDown - 1.0f * EZObjectPools.EZObjectPool.getObjDelta());
        m_DigTime = Mathf.Max(0.0f, m_DigTime - 1.0f * EZObjectPools.EZObjectPool.getObjDelta());
        killTimer = Mathf.Max(0.0f, killTimer - 1.0f * EZObjectPools.EZObjectPool.getObjDelta());
    }

    /// <summary>
    /// The first time the enemy becomes visible, it starts a waiting enemy.
    /// </summary>
    void OnBecameVisible() {

        if (m_Start_On_Screen) {
            if (!m_Started_Yet) {
                m_Started_Yet = true;
            }
        }

        offScreen = false;
    }

    /// <summary>
    /// Only started enemies that kill off screen react. With tolerance they arm the countdown,
    /// otherwise they deactivate at once.
    /// </summary>
    void OnBecameInvisible() {
        if (m_Kill_Off_Screen) {
            if (m_Started_Yet) {
                if (m_KillTolerance) {
                    killTimer = m_KillTimer;
                    offScreen = true;
                }
                else {
                    gameObject.SetActive(false);
                }
            }
        }
    }




    void OnTriggerExit2D(Collider2D collision) {
        if (collision.tag == "SlopeMeetsGround") {
            m_GroundTouchSlope = false;
        }
    }

    void OnTriggerEnter2D(Collider2D collision) {
        // Triggers tagged SlopeMeetsGround enable the slope climb in Update.
        if (collision.tag == "SlopeMeetsGround") {
            m_GroundTouchSlope = true;
        }
    }






    /// <summary>
    /// Assigns the target and faces it. For example, an enemy at x=5 with the player at 12 gets 1,
    /// and equal positions give -1.
    /// </summary>
    public void setPlayer(GameObject _player) {
        m_Player = _player;

        float _xPlrPos = m_Player.transform.position.x;

        if (transform.position.x < _xPlrPos) {
            m_Start_Dir = 1.0f;
            dir = 1.0f;
        }
        else {
            m_Start_Dir = -1.0f;
            dir = -1.0f;
        }

    }
}
