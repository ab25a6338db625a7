/*
 * Drives a flying enemy through a one-way sequence. It idles until the player enters a box around
 * it, eases from its spawn point to a launch point, follows a three-point quadratic curve, then
 * keeps moving in a straight line at a fixed angle. Update advances the stages each frame from
 * shared flags and waits on the Animator's "launch" and "fly" states, which the bools written at
 * the end of Update feed. OnTriggerEnter2D only records hits, and Update turns a recorded hit into
 * damage, a blinking knockback window and tag changes, and also reads DamageStatus for being held,
 * chomped or pogoed. Once dead, a countdown disables the object, granting souls, treasure and
 * score only when HP reached zero.
 */
using UnityEngine;
using UnityEngine.UI;
using EZObjectPools;

public class RegularFlyer : MonoBehaviour
{
    private GameObject gameMaster = null;
    private GameMaster masterScript = null;

    private SpriteRenderer m_Sprite;

    /// <summary>
    /// Horizontal swoop offsets: x moves the curve start from the launch point, and y and z place
    /// the middle and end points relative to that start. With the default (0, -20, -40), a
    /// left-facing flyer starts at the launch x, bends through 20 units left and ends 40 units
    /// left; the vector is negated once for a right-facing launch.
    /// </summary>
    [SerializeField] private Vector3 m_X_QARP = new Vector3(0, -20, -40);
    /// <summary>
    /// Vertical counterparts: x offsets the start from the launch y, while y and z give the middle
    /// and end heights. These are measured from the start or, with m_SmartPlayerSwoop, from the
    /// player's height when flight begins. The default dips 3 below and ends 9 above.
    /// </summary>
    [SerializeField] private Vector3 m_Y_QARP = new Vector3(0, -3, 9);

    [SerializeField] private GameObject m_Player;
    [SerializeField] private float m_LaunchTime = 2;
    [SerializeField] private float m_SwoopTime = 5;

    [SerializeField] private bool m_SmartPlayerSwoop = false;
    [SerializeField] private bool m_DestroyAtEnd = true;
    [SerializeField] private float m_DeathTime = 0.7f;
    [SerializeField] private bool m_Anim_Finished = false;
    [SerializeField] private int m_HP = 1;
    [SerializeField] private float m_Flash_Time = 2;
    [SerializeField] private float m_FlashDelay = 0.15f;
    [SerializeField] private bool m_HurtPlayer_WhileFlash = false;
    [SerializeField] private float m_MaxSpeed = 30;
    [SerializeField] private float m_Speed = 1;
    [SerializeField] private float m_Angle = 0;
    [SerializeField] private bool m_MoveAtStart = false;
    [SerializeField] private bool m_UseFastSine = true;
    [SerializeField] private bool m_UseHighPrecision = true;
    /// <summary>
    /// Half-width and half-height of the wake-up box centred on the player; the flyer wakes only
    /// when strictly inside both ranges.
    /// </summary>
    [SerializeField] private float m_distanceTilAwakeX = 14;
    [SerializeField] private float m_distanceTilAwakeY = 1.2f;
    [SerializeField] private int m_DeathScore = 100;
    /// <summary>
    /// When set, the player must also be lower than the flyer for it to wake.
    /// </summary>
    [SerializeField] private bool m_LaunchWhenPlayerBelow = true;
    [SerializeField] private bool m_ActivateMoveSine = false;
    /// <summary>
    /// When set, only colliders named with "Magic" or projectiles reporting isMagic() deal damage;
    /// other weapons and projectiles that touch the flyer are still deactivated by Update.
    /// </summary>
    [SerializeField] private bool m_OnlyMagicHurts = false;
    /// <summary>
    /// Set by any hit that counts as damaging, not only magic ones, and cleared whenever a touching
    /// weapon or projectile is released.
    /// </summary>
    bool wasHitByMagic = false;

    /// <summary>
    /// Keeps the height fixed at straightY during the swoop, so only x and z follow the curve.
    /// </summary>
    [SerializeField] private bool m_DontSwoop = false;
    float straightY;

    /// <summary>
    /// Stage flags, advanced in the order awake, launched, flying, continue flying; none of them is
    /// cleared in this script.
    /// </summary>
    private bool m_Awake = false;
    private bool m_Launched = false;
    private bool m_Flying = false;
    private bool m_Dead = false;
    private bool m_ContinueFlying = false;
    private bool m_isFlipped = false;

    private Vector3 m_SpawnPos;
    private Vector3 m_LaunchOffset;
    private Vector3 m_LaunchPos;
    private Vector3 m_StartPos;
    private Vector3 m_MidPos;
    private Vector3 m_EndPos;

    bool wasThrown = false;
    GameObject lastWeaponHitMe = null;
    GameObject lastProjectileHitMe = null;
    int projDamage;
    /// <summary>
    /// Pending-hit flag set by OnTriggerEnter2D. Update applies the damage on the first frame
    /// without knockback, so a hit landing during knockback is held and applied when knockback
    /// ends.
    /// </summary>
    bool m_overlapBad = false;

    bool m_Knocked_Back = false;
    /// <summary>
    /// Seconds left of the knockback window, counted down every frame and clamped at zero.
    /// </summary>
    float knockbackTime = 0f;

    float flashTimePassed = 0;
    private bool flashHidden = false;

    private bool m_FacingRight = false;

    Animator m_Anim;
    AnimatorStateInfo m_A;

    Transform m_Offset;

    float m_LerpTime = 0;
    float m_QarpTime = 0;

    Platformer m_PlayerScript = null;
    MoveSine m_MoveSine = null;
    bool moveSineActive = false;

    DamageStatus m_Status = null;
    /// <summary>
    /// While true, Update stops writing the transform, so whatever holds the flyer controls its
    /// position.
    /// </summary>
    bool heldByDog = false;

    // Use this for initialization
    void Start()
    {
        m_Sprite = GetComponent<SpriteRenderer>();

        m_Anim = GetComponent<Animator>();
        // Requires a child named LaunchOffset, whose local position becomes the launch
        // displacement from the spawn point; a missing child throws when localPosition is read.
        m_Offset = this.transform.Find("LaunchOffset");

        // m_Player must be assigned in the Inspector; its Platformer supplies melee and pogo
        // damage and receives the score.
        m_PlayerScript = m_Player.GetComponent<Platformer>();

        m_SpawnPos = this.transform.position;
        m_LaunchOffset = m_Offset.localPosition;

        m_MoveSine = GetComponent<MoveSine>();

        m_Status = GetComponent<DamageStatus>();

        projDamage = 1;
        lastProjectileHitMe = null;
    }

    // Update is called once per frame
    void Update()
    {
        // All timers here advance by EZObjectPool.getObjDelta(), refreshed at this point from
        // Time.deltaTime before any of them is read.
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // The GameMaster is looked up by tag every frame until found; death rewards are skipped
        // while it is missing.
        if (gameMaster == null)
        {
            gameMaster = GameObject.FindWithTag("GameMaster");
            if (gameMaster == null)
            {
                Debug.Log("No GameMaster tagged object detected! Has Lantenia's character created it in Start() ?");
            }
            else
            {
                masterScript = gameMaster.GetComponent<GameMaster>();
            }
        }

        float playerX = m_Player.transform.position.x;
        float playerY = m_Player.transform.position.y;

        float speedX = 0;
        float speedY = 0;

        if ((!(m_Awake)) && (!(m_Launched)) && (!(m_Flying)) && (!(m_ContinueFlying)))
        {
            // Example with defaults: a player at (10, 5) wakes a flyer whose x is between -4 and
            // 24 and whose y is between 3.8 and 6.2, all exclusive.
            if (this.transform.position.x > playerX - m_distanceTilAwakeX && this.transform.position.x < playerX + m_distanceTilAwakeX && this.transform.position.y < playerY + m_distanceTilAwakeY && this.transform.position.y > playerY - m_distanceTilAwakeY) //If player is near me
            {
                if ((!m_LaunchWhenPlayerBelow) || (m_Player.transform.position.y < this.transform.position.y))
                {
                    m_Awake = true;

                    // A flyer left of the player turns to face right, so its mirrored swoop and
                    // straight flight head toward the player's side.
                    if (this.transform.position.x < m_Player.transform.position.x)
                    {
                        Flip();
                    }
                }
            }
        }

        // Scale and flight angle are set absolutely from m_FacingRight every frame, overriding
        // Flip's own scale change. Angle 0 sends straight flight toward +x and 180 toward -x.
        if (m_FacingRight == true)
        {
            m_Angle = 0;
            Vector3 theScale = transform.localScale;
            theScale.x = -1;
            transform.localScale = theScale;
        }
        if (m_FacingRight == false)
        {
            m_Angle = 180;
            Vector3 theScale = transform.localScale;
            theScale.x = 1;
            transform.localScale = theScale;
        }

        if ((m_Awake == true) && (m_Dead == false) && (m_ContinueFlying == false))
        {
            // Launch waits until the Animator's base layer is in the "launch" state, which follows
            // from the Awake bool written at the end of Update.
            m_A = m_Anim.GetCurrentAnimatorStateInfo(0);

            if (m_A.IsName("launch") && m_Launched == false)
            {
                // Mirroring happens only once, guarded by m_Launched, so the offsets are not
                // flipped back on later frames.
                if (m_FacingRight == true)
                {
                    m_LaunchOffset.x = m_LaunchOffset.x * -1;
                    m_X_QARP = m_X_QARP * -1;
                    m_Angle = 0;
                }

                m_LaunchPos = m_SpawnPos + new Vector3(m_LaunchOffset.x, m_LaunchOffset.y, m_LaunchOffset.z);
                m_Launched = true;
            }
            else if (m_Launched == true && m_Flying == false)
            {
                // Eases from spawn to launch point; GetV3Lerp caps the parameter at 1, so the last
                // step lands exactly on m_LaunchPos.
                Vector3 m_Pos = GetV3Lerp(m_SpawnPos, m_LaunchPos, m_LerpTime);

                this.transform.position = new Vector3(m_Pos.x, m_Pos.y, m_Pos.z);

                if (m_LerpTime >= 1)
                {
                    // After the ease ends, the flyer holds at the launch point until the Animator
                    // reaches "fly", then fixes the three curve points once.
                    if (m_A.IsName("fly"))
                    {
                        m_StartPos.x = m_LaunchPos.x + m_X_QARP.x;
                        m_StartPos.y = m_LaunchPos.y + m_Y_QARP.x;

                        if (m_SmartPlayerSwoop == true)
                        {
                            m_MidPos.x = m_StartPos.x + m_X_QARP.y;
                            m_MidPos.y = playerY + m_Y_QARP.y;

                            m_EndPos.x = m_StartPos.x + m_X_QARP.z;
                            m_EndPos.y = playerY + m_Y_QARP.z;
                        }
                        else
                        {
                            m_MidPos.x = m_StartPos.x + m_X_QARP.y;
                            m_MidPos.y = m_StartPos.y + m_Y_QARP.y;

                            m_EndPos.x = m_StartPos.x + m_X_QARP.z;
                            m_EndPos.y = m_StartPos.y + m_Y_QARP.z;
                        }

                        // Equals the launch point's y, since the ease has just finished.
                        straightY = this.transform.position.y;

                        m_Flying = true;
                    }
                }
                else
                {
                    // With m_LaunchTime 2 and a 0.016 s frame, the parameter grows 0.008 per frame
                    // and reaches 1 after about 125 frames.
                    m_LerpTime += EZObjectPool.getObjDelta() / m_LaunchTime;
                }
            }
            else if (m_Flying == true)
            {
                if (m_ActivateMoveSine == true)
                {
                    if (moveSineActive == false)
                    {
                        if (m_MoveSine != null)
                        {
                            m_MoveSine.enabled = true;
                            moveSineActive = true;
                        }
                    }
                }

                // The curve parameter runs from 0 to 1 over m_SwoopTime seconds; it is still
                // computed while held but not applied.
                Vector3 m_Pos = GetV3Qarp(m_StartPos, m_MidPos, m_EndPos, m_QarpTime);

                if (heldByDog == false)
                {
                    if (m_DontSwoop == true)
                    {
                        this.transform.position = new Vector3(m_Pos.x, straightY, m_Pos.z);
                    }
                    else
                    {
                        this.transform.position = new Vector3(m_Pos.x, m_Pos.y, m_Pos.z);
                    }
                }

                // At 1 the flyer switches to straight flight, starting from wherever the curve
                // ended.
                if (m_QarpTime >= 1)
                {
                    m_ContinueFlying = true;
                }
                else
                {
                    m_QarpTime += EZObjectPool.getObjDelta() / m_SwoopTime;
                }
            }
        }

        if ((m_ContinueFlying == true) && (m_Flying == true) && (m_Dead == false))
        {
            // Moves m_Speed units per second along m_Angle. With m_Speed 1, angle 180 and a 0.016
            // s frame, x drops by 0.016 and y is unchanged.
            speedX = m_Speed * EZObjectPool.getObjDelta() * FastSine.GetCos(m_Angle * Mathf.Deg2Rad, m_UseFastSine, m_UseHighPrecision);
            speedY = m_Speed * EZObjectPool.getObjDelta() * FastSine.GetSin(m_Angle * Mathf.Deg2Rad, m_UseFastSine, m_UseHighPrecision);

            if (heldByDog == false)
            {
                this.transform.position = new Vector3(this.transform.position.x + speedX, this.transform.position.y + speedY, this.transform.position.z);
            }
        }

        if ((m_ContinueFlying == true) && (m_Flying == true) && (m_Dead == false))
        {
            // Leaving a 100-unit horizontal band around the player marks the flyer dead with HP
            // above zero, so the countdown disables it without rewards.
            if (this.transform.position.x < playerX - 100 || this.transform.position.x > playerX + 100) //If player is out of range
            {
                m_Dead = true;
            }
        }

        // Under m_OnlyMagicHurts, a thrown weapon or projectile that touched the flyer without
        // counting as a hit is deactivated and forgotten, dealing no damage.
        if (wasThrown && lastWeaponHitMe != null && wasHitByMagic == false && m_OnlyMagicHurts == true)
        {
            lastWeaponHitMe.SetActive(false);
            wasThrown = false;
            lastWeaponHitMe = null;
            wasHitByMagic = false;
        }

        if (lastProjectileHitMe != null && wasHitByMagic == false && m_OnlyMagicHurts == true)
        {
            lastProjectileHitMe.SetActive(false);
            projDamage = 1;
            lastProjectileHitMe = null;
            wasHitByMagic = false;
        }


        // During knockback the sprite alpha toggles between 0 and 1 every m_FlashDelay seconds,
        // which is about 13 toggles over the default 2 s. Outside knockback the alpha is restored.
        if ((knockbackTime > 0) && (m_Knocked_Back))
        {
            flashTimePassed += EZObjectPool.getObjDelta();

            if (flashTimePassed >= m_FlashDelay) //Default 0.15f
            {
                if (flashHidden == true)
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g,
                        m_Sprite.color.b, 1f);
                    flashHidden = false;
                }
                else
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g,
                        m_Sprite.color.b, 0);
                    flashHidden = true;
                }
                flashTimePassed = 0;
            }
        }
        else
        {
            if (flashHidden == true)
            {
                m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g,
                m_Sprite.color.b, 1f);
            }
            flashHidden = false;
        }

        // A flyer at zero HP skips this, since the death block handles it.
        if ((m_Knocked_Back) && (knockbackTime <= 0) && (m_HP > 0))
        {
            m_Knocked_Back = false;

            if (m_HurtPlayer_WhileFlash == false)
            {
                this.transform.gameObject.tag = "Enemy";
            }
        }

        // Applies a pending hit: projectile damage when a projectile was recorded, otherwise the
        // player's damage for melee or thrown weapons. Example: HP 1 and damage 1 leave HP 0, so
        // OnEnemyHit is not sent and the death block runs this same frame.
        if ((!(m_Knocked_Back)) && (m_overlapBad == true) && (m_HP > 0))
        {
            if (lastProjectileHitMe != null)
            {
                m_HP -= projDamage;
            }
            else
            {
                m_HP -= m_PlayerScript.getDamage(); //Player Damage
            }


            knockbackTime = m_Flash_Time; //Default 2

            m_Knocked_Back = true;

            if (m_HP > 0)
            {
                AppMaster.OnEnemyHit(gameObject.name);
            }

            // The tag stays Untagged for the knockback window unless m_HurtPlayer_WhileFlash is
            // set, and goes back to Enemy when the window ends.
            if (m_HurtPlayer_WhileFlash == false)
            {
                this.transform.gameObject.tag = "Untagged";
            }

            // The weapon or projectile that caused the hit is deactivated so it does not hit
            // again.
            if (wasThrown == true)
            {
                if (lastWeaponHitMe != null)
                {
                    lastWeaponHitMe.SetActive(false);
                    wasThrown = false;
                    lastWeaponHitMe = null;
                    wasHitByMagic = false;
                }
            }

            if (lastProjectileHitMe != null)
            {
                lastProjectileHitMe.SetActive(false);
                projDamage = 1;
                lastProjectileHitMe = null;
                wasHitByMagic = false;
            }

            m_overlapBad = false;
        }

        // Runs after the damage step, so a fresh knockback starts counting down this same frame.
        knockbackTime = Mathf.Max(0, knockbackTime - 1 * EZObjectPool.getObjDelta());

        if (m_Status != null)
        {
            // Holding stops MoveSine and transform updates. On release, MoveSine returns only if
            // configured and alive, while moveSineActive becomes true either way.
            if (m_Status.getHeld() == true)
            {
                heldByDog = true;

                if (m_MoveSine != null)
                {
                    m_MoveSine.enabled = false;
                }

                moveSineActive = false;
            }
            else if (heldByDog == true)
            {
                heldByDog = false;

                if (m_MoveSine != null && m_ActivateMoveSine == true && m_Dead == false)
                {
                    m_MoveSine.enabled = true;
                }

                moveSineActive = true;
            }

            // Chomp and pogo damage bypass the knockback window and clamp HP at zero.
            if (m_Status.getChomped() == true)
            {
                m_HP -= m_Status.getChompDmg();

                if (m_HP < 0) { m_HP = 0; }
            }

            if (m_Status.getPogod() == true)
            {
                m_HP -= m_PlayerScript.getDamage();

                if (m_HP < 0) { m_HP = 0; }
            }
        }

        // Runs once, guarded by m_Dead: it restores visibility, stops MoveSine, untags the flyer,
        // releases any held weapon or projectile and reports dying.
        if ((m_HP <= 0) && (m_Dead == false))
        {
            if (flashHidden == true)
            {
                m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g,
                    m_Sprite.color.b, 1f);
                flashHidden = false;
            }

            if (m_ActivateMoveSine == true)
            {
                if (moveSineActive == true)
                {
                    if (m_MoveSine != null)
                    {
                        m_MoveSine.enabled = false;
                        moveSineActive = false;
                    }
                }
            }

            m_HP = 0;

            this.transform.gameObject.tag = "Untagged";

            if (wasThrown == true)
            {
                if (lastWeaponHitMe != null)
                {
                    lastWeaponHitMe.SetActive(false);
                    m_overlapBad = false;
                    wasThrown = false;
                    lastWeaponHitMe = null;
                    wasHitByMagic = false;
                }
            }

            if (lastProjectileHitMe != null)
            {
                lastProjectileHitMe.SetActive(false);
                projDamage = 1;
                lastProjectileHitMe = null;
                wasHitByMagic = false;
            }

            AppMaster.OnEnemyDying(gameObject.name);

            m_Dead = true;
        }

        if (m_Dead == true)
        {
            // Counts down m_DeathTime, 0.7 s by default, before deactivation.
            m_DeathTime = Mathf.Max(0, m_DeathTime - 1 * EZObjectPool.getObjDelta());
            if (m_DeathTime <= 0)
            {
                // Rewards and OnEnemyDie apply only to a kill; a flyer that left the player's
                // range is deactivated without them.
                if (m_HP <= 0)
                {
                    if (gameMaster != null)
                    {
                        masterScript.spawnSouls(m_Sprite.bounds.size.y, this.transform.position, false, 0.5f); //y + dropspeed
                        masterScript.treasureRoll(this.transform.position);

                        Platformer player = m_Player.GetComponent<Platformer>();

                        if (player != null)
                        {
                            player.addScore(m_DeathScore); //default 100
                        }
                    }

                    AppMaster.OnEnemyDie(gameObject.name);
                }
                gameObject.SetActive(false);
            }
        }

        // These bools drive the Animator transitions that Update waits on; AnimFinished passes on
        // the serialized field, which this script never changes.
        m_Anim.SetBool("AnimFinished", m_Anim_Finished);
        m_Anim.SetBool("Awake", m_Awake);
        m_Anim.SetBool("Fly", m_Flying);
        m_Anim.SetBool("Death", m_Dead);
    }

    void Flip()
    {
        // Update rewrites the scale from m_FacingRight every frame, so the toggle of the flag is
        // what lasts.
        m_FacingRight = !m_FacingRight;

        Vector3 scaleFactor = transform.localScale;
        scaleFactor.x *= -1;
        transform.localScale = scaleFactor;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Weapon hits count when magic is not required or the collider's name contains "Magic". A
        // thrown weapon is kept so Update can deactivate it.
        if (collision.tag == "Weapon" || collision.tag == "WeaponThrown")
        {
            if ((m_OnlyMagicHurts == true && collision.name.Contains("Magic")) || m_OnlyMagicHurts == false)
            {
                m_overlapBad = true;
                wasHitByMagic = true;
            }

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
        // Projectiles are considered only when no hit is pending, and enemy shots are ignored. A
        // projectile is recorded even when it does not count, so Update can deactivate it.
        if (collision.tag == "Projectile" && m_overlapBad == false)
        {
            Projectile proj = collision.gameObject.GetComponent<Projectile>();

            if (proj != null)
            {
                if (proj.isEnemy() == false)
                {
                    // Stored before the magic check, so a non-counting projectile also sets
                    // projDamage; it resets to 1 when the projectile is released.
                    projDamage = proj.getDmg();
                    if ((m_OnlyMagicHurts == true && proj.isMagic()) || m_OnlyMagicHurts == false)
                    {
                        m_overlapBad = true;
                        wasHitByMagic = true;
                    }
                    lastProjectileHitMe = collision.gameObject;
                }
            }
        }
    }

    /// <summary>
    /// Componentwise linear interpolation with T capped at 1; Mathf.Lerp clamps a negative T to 0.
    /// </summary>
    private Vector3 GetV3Lerp(Vector3 Start, Vector3 End, float T)
    {
        Vector3 m_Return = new Vector3(0, 0, 0);

        if (T > 1)
        {
            T = 1;
        }

        m_Return.x = Mathf.Lerp(Start.x, End.x, T);
        m_Return.y = Mathf.Lerp(Start.y, End.y, T);
        m_Return.z = Mathf.Lerp(Start.z, End.z, T);

        return (m_Return);
    }

    /// <summary>
    /// Quadratic Bezier by de Casteljau: it interpolates Start to Mid and Mid to End by T, then
    /// between those two by T. Example: Start 0, Mid -3, End 9 and T 0.5 give -1.5 and 3, then
    /// 0.75. T is capped only above.
    /// </summary>
    private float GetQarp(float Start, float Mid, float End, float T)
    {
        if (T > 1)
        {
            T = 1;
        }

        return Start + (Mid - Start) * T + (((Mid + (End - Mid) * T) - (Start + (Mid - Start) * T)) * T);
    }

    /// <summary>
    /// Same curve per component in two dimensions.
    /// </summary>
    private Vector2 GetV2Qarp(Vector2 Start, Vector2 Mid, Vector2 End, float T)
    {
        Vector2 m_Return = new Vector2(0, 0);

        if (T > 1)
        {
            T = 1;
        }

        m_Return.x = Start.x + (Mid.x - Start.x) * T + (((Mid.x + (End.x - Mid.x) * T) - (Start.x + (Mid.x - Start.x) * T)) * T);
        m_Return.y = Start.y + (Mid.y - Start.y) * T + (((Mid.y + (End.y - Mid.y) * T) - (Start.y + (Mid.y - Start.y) * T)) * T);

        return (m_Return);
    }

    /// <summary>
    /// Same curve per component for x, y and z, used for the swoop.
    /// </summary>
    private Vector3 GetV3Qarp(Vector3 Start, Vector3 Mid, Vector3 End, float T)
    {
        Vector3 m_Return = new Vector3(0, 0, 0);

        if (T > 1)
        {
            T = 1;
        }

        m_Return.x = Start.x + (Mid.x - Start.x) * T + (((Mid.x + (End.x - Mid.x) * T) - (Start.x + (Mid.x - Start.x) * T)) * T);
        m_Return.y = Start.y + (Mid.y - Start.y) * T + (((Mid.y + (End.y - Mid.y) * T) - (Start.y + (Mid.y - Start.y) * T)) * T);
        m_Return.z = Start.z + (Mid.z - Start.z) * T + (((Mid.z + (End.z - Mid.z) * T) - (Start.z + (Mid.z - Start.z) * T)) * T);

        return (m_Return);
    }
}
