/*
 * An enemy that wakes when its renderer becomes visible, optionally only if the player is below
 * it, then moves in two phases. First it slides linearly from its spawn point to a launch point
 * set by the "LaunchOffset" child; then it swoops along a quadratic curve through three points
 * built from m_X_QARP and m_Y_QARP. The animator states "launch" and "fly" gate each phase change,
 * and at the end of each frame Update writes Awake, Fly, Death and AnimFinished back to the
 * animator. Hits are recorded by OnTriggerEnter2D and applied in Update as damage, a blinking
 * knockback and a death countdown with rewards. When the swoop ends it either retires without
 * rewards or runs again from the launch point.
 */
using UnityEngine;
using EZObjectPools;

public class SwoopingFlyer : MonoBehaviour 
{
    /// <summary>
    /// Must be assigned: Start reads its Platformer component, and the wake check and swoop read
    /// its position.
    /// </summary>
    [SerializeField]
    private GameObject m_Player;

    /// <summary>
    /// When set, the mid and end heights are measured from the player's y at the moment the swoop
    /// begins, not from the start point.
    /// </summary>
    [SerializeField]
    private bool m_SmartPlayerSwoop;

    /// <summary>
    /// Phases run in the order Awake, Launched, Flying; m_Dead stops all movement.
    /// </summary>
    private bool m_Awake = false;
    private bool m_Launched = false;
    private bool m_Flying = false;
    private bool m_Dead;

    private Vector3 m_SpawnPos;
    /// <summary>
    /// Local position of the "LaunchOffset" child; its x is negated once at launch when facing
    /// right.
    /// </summary>
    private Vector3 m_LaunchOffset;
    private Vector3 m_LaunchPos;

    /// <summary>
    /// Only x and y are ever assigned, so z stays 0 and the object's z becomes 0 during the swoop.
    /// </summary>
    private Vector3 m_StartPos;
    private Vector3 m_MidPos;
    private Vector3 m_EndPos;

    private GameObject gameMaster;

    private GameMaster masterScript;
    
    private SpriteRenderer m_Sprite;

    private bool wasThrown;
    
    private GameObject lastWeaponHitMe;
    
    private GameObject lastProjectileHitMe;
    
    private int projDamage;

    private bool m_overlapBad;

    private bool m_Knocked_Back;
    
    private float knockbackTime;
    
    private float flashTimePassed;
    
    private bool flashHidden;

    private bool m_FacingRight;
    
    private Animator m_Anim;
    
    private AnimatorStateInfo m_A;

    private Transform m_Offset;

    /// <summary>
    /// Progress of each phase, from 0 to 1, clamped at 1 by the interpolation helpers.
    /// </summary>
    private float m_LerpTime;
    private float m_QarpTime;

    [SerializeField]
	private bool m_Anim_Finished;

    /// <summary>
    /// x offsets: x moves from the launch point to the start, while y and z move from the start to
    /// the mid and end. Example: launch x 10 gives 10, -10, -30; facing right the vector is
    /// negated, giving 10, 30, 50.
    /// </summary>
    [SerializeField]
    private Vector3 m_X_QARP = new Vector3(0f, -20f, -40f);

    /// <summary>
    /// y offsets in the same layout: start = launch y + x; mid = start or player y + y; end = start
    /// or player y + z.
    /// </summary>
    [SerializeField]
    private Vector3 m_Y_QARP = new Vector3(0f, -3f, 9f);

    /// <summary>
    /// Seconds for the launch slide: progress grows by delta / m_LaunchTime, so with 2 it is
    /// halfway after 1 second.
    /// </summary>
    [SerializeField]
    private float m_LaunchTime = 2f;

    [SerializeField]
    private float m_SwoopTime = 5f;

    /// <summary>
    /// When false, reaching the end of the swoop restarts it instead of retiring the enemy.
    /// </summary>
    [SerializeField]
    private bool m_DestroyAtEnd = true;

    /// <summary>
    /// Seconds between entering death or retirement and deactivation.
    /// </summary>
    [SerializeField]
    private float m_DeathTime = 0.7f;

    [SerializeField]
    private int m_HP = 1;

    [SerializeField]
    private float m_Flash_Time = 2f;
    
    [SerializeField]
    private float m_FlashDelay = 0.15f;

    [SerializeField]
    private bool m_HurtPlayer_WhileFlash;

    [SerializeField]
    private bool m_OnlyMagicHurts = false;
    
    private bool wasHitByMagic = false;

    [SerializeField]
    private int m_DeathScore = 100;

    /// <summary>
    /// When set, waking also needs the player's y to be below this enemy's y.
    /// </summary>
    [SerializeField]
    private bool m_LaunchWhenPlayerBelow = true;

    /// <summary>
    /// Keeps y at the height recorded when the swoop began, so only x and z follow the curve.
    /// </summary>
    [SerializeField]
    private bool m_DontSwoop = false;

    private float straightY;

    private Platformer m_PlayerScript;


	// Use this for initialization
	void Start () 
    {
        m_Sprite = GetComponent<SpriteRenderer>();
        m_Anim = GetComponent<Animator>();
        m_Offset = transform.Find("LaunchOffset");
        // Throws here if m_Player is unassigned.
        m_PlayerScript = m_Player.GetComponent<Platformer>();

        m_SpawnPos = transform.position;
        // A child named "LaunchOffset" is needed.
        m_LaunchOffset = m_Offset.localPosition;

        projDamage = 1;
        
        lastProjectileHitMe = null;
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Advances the pool deltas; every timer below steps by EZObjectPool.getObjDelta().
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // re-link the game master and log if we can't find it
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

        if (m_Awake == true && m_Dead == false)
        {
            // State info is refreshed every frame here, unlike the snapshot in the shooter.
            m_A = m_Anim.GetCurrentAnimatorStateInfo(0);

            float playerPosX = m_Player.transform.position.x;
            float playerPosY = m_Player.transform.position.y;

            // wait for the launch animation to kick in
            if (m_A.IsName("launch") && m_Launched == false)
            {
                // Runs once per launch because m_Launched becomes true; m_X_QARP is negated in
                // place, which mirrors the whole swoop.
                if (m_FacingRight)
                {
                    m_LaunchOffset.x = m_LaunchOffset.x * -1f;
                    m_X_QARP = m_X_QARP * -1f;
                }
                m_LaunchPos = m_SpawnPos + new Vector3(m_LaunchOffset.x, m_LaunchOffset.y, m_LaunchOffset.z);
                m_Launched = true;
            }
            // now we can do the actual process
            // while in launch
            else if (m_Launched == true && m_Flying == false)
            {
                Vector3 pos = GetV3Lerp(m_SpawnPos, m_LaunchPos, m_LerpTime);
                transform.position = new Vector3(pos.x, pos.y, pos.z);

                // After arriving, the enemy holds at the launch point until the animator reaches
                // "fly".
                if (m_LerpTime >= 1f)
                {
                    // wait for the animation to fly
                    if (m_A.IsName("fly"))
                    {
                        m_StartPos.x = m_LaunchPos.x + m_X_QARP.x; 
                        m_StartPos.y = m_LaunchPos.y + m_Y_QARP.x;
                        if (m_SmartPlayerSwoop == true)
                        {
                            m_MidPos.x = m_StartPos.x + m_X_QARP.y;
                            // Uses the player's current y, so the dip tracks where the player is
                            // at swoop start.
                            m_MidPos.y = playerPosY + m_Y_QARP.y;
                            m_EndPos.x = m_StartPos.x + m_X_QARP.z;
                            m_EndPos.y = playerPosY + m_Y_QARP.z;
                        }
                        else
                        {
                            m_MidPos.x = m_StartPos.x + m_X_QARP.y;
                            m_MidPos.y = m_StartPos.y + m_Y_QARP.y;
                            m_EndPos.x = m_StartPos.x + m_X_QARP.z;
                            m_EndPos.y = m_StartPos.y + m_Y_QARP.z;
                        }
                        // Height used for the flat path when m_DontSwoop is set.
                        straightY = transform.position.y;
                        m_Flying = true;
                    }
                }
                else
                {
                    m_LerpTime += EZObjectPool.getObjDelta() / m_LaunchTime;
                }
            }
            else if (m_Flying == true) // when starting qarping
            {
                Vector3 pos = GetV3Qarp(m_StartPos, m_MidPos, m_EndPos, m_QarpTime);

                if (m_DontSwoop)
                {
                    transform.position = new Vector3(pos.x, straightY, pos.z);
                }
                else
                {
                    transform.position = new Vector3(pos.x, pos.y, pos.z);
                }

                // At the end, m_Dead with HP still above 0 retires the enemy through the death
                // timer without rewards.
                if (m_QarpTime >= 1f)
                {
                    if (m_DestroyAtEnd)
                    {
                        m_Dead = true;
                    }
                    else
                    {
                        // Setting the lerp to 1 pins it at the launch point until "fly" is seen
                        // again; then the curve points are rebuilt.
                        m_Launched = true;
                        m_Flying = false;
                        m_LerpTime = 1f;
                        m_QarpTime = 0f;
                    }
                }
                else
                {
                    m_QarpTime += EZObjectPool.getObjDelta() / m_SwoopTime;
                }
            }
        }

        // destroy the player's thrown weapon if it hit our body
        if (wasThrown == true && lastWeaponHitMe != null && wasHitByMagic == false && m_OnlyMagicHurts == true)
        {
            // Reached only with m_OnlyMagicHurts set and a hit that did not qualify: the weapon is
            // removed and no damage is dealt.
            lastWeaponHitMe.SetActive(false);
            wasThrown = false;
            lastWeaponHitMe = null;
            wasHitByMagic = false;
        }
        
        // destroy the player's projectile that hit us
        if (lastProjectileHitMe != null && wasHitByMagic == false && m_OnlyMagicHurts == true)
        {
            lastProjectileHitMe.SetActive(false);
            projDamage = 1;
            lastProjectileHitMe = null;
            wasHitByMagic = false;
        }
        
        // If there was damage tick down the timer to be knocked back
        if (knockbackTime > 0f && m_Knocked_Back == true)
        {
            flashTimePassed += EZObjectPool.getObjDelta();
            
            if (flashTimePassed >= m_FlashDelay)
            {
                if (flashHidden) // if hidden, show
                {
                    // Alpha here uses the 0–1 range: 1 shown, 0 hidden.
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1f);
                    flashHidden = false;
                }
                else // hide if showing
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 0f);
                    flashHidden = true;
                }
                // in either case reset our blink timer
                flashTimePassed = 0f;
            }
        }
        // if knockbackTime was 0 we 'flash' visible once as a refresher if needed
        else if (flashHidden == true)
        {
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1f);
            flashHidden = false;
        }
        
        // end knockback?
        if (m_Knocked_Back == true && knockbackTime <= 0f && m_HP > 0) 
        {
            // Knockback ends only while alive, so a dead enemy stays "Untagged".
            m_Knocked_Back = false;
            // re-enable hurting the player
            if (m_HurtPlayer_WhileFlash == false)
            {
                transform.gameObject.tag = "Enemy";
            }
        }
        
        // Handle Damage
        if (m_Knocked_Back == false && m_overlapBad == true && m_HP > 0)
        {
            // A pending hit during knockback keeps m_overlapBad set and is applied as soon as
            // knockback ends.
            if (lastProjectileHitMe != null)
            {
                m_HP -= projDamage;
            }
            else
            {
                // Weapon damage comes from the player's script at the moment the hit is applied.
                m_HP -= m_PlayerScript.getDamage();
            }
            
            knockbackTime = m_Flash_Time;
            m_Knocked_Back = true;
            
            if (m_HP > 0)
            {
                AppMaster.OnEnemyHit(gameObject.name);
            }

            // Disable the player taking damage, only for the blinking time 
            if (m_HurtPlayer_WhileFlash == false)
            {
                transform.gameObject.tag = "Untagged";
            }
            // destroy the player's thrown weapon if it hit our body
            if (wasThrown == true && lastWeaponHitMe != null)
            {
                lastWeaponHitMe.SetActive(false);
                wasThrown = false;
                lastWeaponHitMe = null;
                wasHitByMagic = false;
            }
            // destroy the player's projectile that hit us
            if (lastProjectileHitMe != null)
            {
                lastProjectileHitMe.SetActive(false);
                projDamage = 1;
                lastProjectileHitMe = null;
                wasHitByMagic = false;
            }
            m_overlapBad = false;
        }
        
        // tick down during knockback time
        knockbackTime = Mathf.Max(0f, knockbackTime - 1f * EZObjectPool.getObjDelta());
        
        // run death code when dead
        if (m_HP <= 0 && m_Dead == false)
        {
            // if we were hidden make sure we become visible!
            if (flashHidden)
            {
                m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1f);
                flashHidden = false;
            }
            
            m_HP = 0;
            transform.gameObject.tag = "Untagged";
            // destroy the player's thrown weapon if it hit our body
            if (wasThrown == true && lastWeaponHitMe != null)
            {
                lastWeaponHitMe.SetActive(false);
                m_overlapBad = false;
                wasThrown = false;
                lastWeaponHitMe = null;
                wasHitByMagic = false;
            }
            // destroy the player's projectile that hit us
            if (lastProjectileHitMe != null)
            {
                lastProjectileHitMe.SetActive(false);
                projDamage = 1;
                lastProjectileHitMe = null;
                wasHitByMagic = false;
            }
            AppMaster.OnEnemyDying(gameObject.name);
            // m_Dead is also set when the swoop ends with m_DestroyAtEnd; there HP stays above 0,
            // so later rewards are skipped.
            m_Dead = true;
        }
        
        if (m_Dead == true)
        {
            m_DeathTime = Mathf.Max(0f, m_DeathTime - 1f * EZObjectPool.getObjDelta());
            
            if (m_DeathTime <= 0f)
            {
                // Rewards and the die event are given only to an enemy that was killed, not to one
                // that finished its swoop.
                if (m_HP <= 0)
                {
                    if (gameMaster != null)
                    {
                        masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position, false, 0.5f);
                        masterScript.treasureRoll(transform.position);

                        // Score
                        m_PlayerScript.addScore(m_DeathScore);
                    }
                    AppMaster.OnEnemyDie(gameObject.name);
                }
                gameObject.SetActive(false);
            }
        }

        // Syncs the animator after all state changes, so the animator sees this frame's phase on
        // the next update.
        m_Anim.SetBool("AnimFinished", m_Anim_Finished);
        m_Anim.SetBool("Awake", m_Awake);
        m_Anim.SetBool("Fly", m_Flying);
        m_Anim.SetBool("Death", m_Dead);
	}

    /// <summary>
    /// Unity calls this when any camera starts rendering the sprite; the phase checks mean only the
    /// first wake counts.
    /// </summary>
    private void OnBecameVisible()
    {
        if (m_Awake == false && m_Launched == false && m_Flying == false)
        {
            if (m_LaunchWhenPlayerBelow == false || (m_Player.transform.position.y < transform.position.y))
            {
                m_Awake = true;

                // Turns to face the player when the player is to the right at wake time.
                if (transform.position.x < m_Player.transform.position.x)
                {
                    Flip();
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the sprite by negating the x scale and keeps the facing flag in step.
    /// </summary>
    private void Flip()
    {
        m_FacingRight = !m_FacingRight;
        
        Vector3 localScale = transform.localScale;
        localScale.x *= -1;
        transform.localScale = localScale;
    }

    void OnTriggerEnter2D(Collider2D collision) // when the other collider lands into a trigger size collider 
    {
        if (collision.tag == "Weapon" || collision.tag == "WeaponThrown")
        {
            // The condition groups as (only-magic and name contains "Magic") or not only-magic.
            if (m_OnlyMagicHurts == true && collision.name.Contains("Magic") || !m_OnlyMagicHurts)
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
        // Projectiles are ignored while a hit is pending, and enemy projectiles are always
        // ignored.
        if (collision.tag == "Projectile" && m_overlapBad == false)
        {
            Projectile projScript = collision.gameObject.GetComponent<Projectile>();
            if (projScript != null)
            {
                if (projScript.isEnemy() == false)
                {
                    projDamage = projScript.getDmg();
                    if ((m_OnlyMagicHurts == true && projScript.isMagic()) || !m_OnlyMagicHurts)
                    {
                        m_overlapBad = true;
                        wasHitByMagic = true;
                    }
                    lastProjectileHitMe = collision.gameObject;
                }
            }
        }
    }
    
	// Linear interpolation between Start and End, clamped at T = 1
    Vector3 GetV3Lerp(Vector3 Start, Vector3 End, float T)
    {
        // Only the upper end is clamped here.
        if (T > 1)
            T = 1;

        Vector3 v3T = new Vector3(0,0,0);
        v3T.x = Mathf.Lerp(Start.x, End.x, T);
        v3T.y = Mathf.Lerp(Start.y, End.y, T);
        v3T.z = Mathf.Lerp(Start.z, End.z, T);

        return v3T;
    }

    //Lerp between Start and Mid, Mid and End at rate T,
    // then Lerp between the two that are closer to Mid based on their distance from Mid
    float GetQarp(float Start, float Mid, float End, float T)
    {
        if (T > 1)
            T = 1;

        // Blends lerp(Start, Mid, T) toward lerp(Mid, End, T) by T, a quadratic curve that starts
        // at Start, ends at End and bends toward Mid. Example: 0, -3, 9 at T = 0.5 gives -1.5 +
        // 0.75 = 0.75.
        return (Start + ((Mid - Start) * T)) + ((Mid + ((End - Mid) * T)) - (Start + ((Mid - Start) * T))) * T;
    }
    
    //Lerp between Start and Mid, Mid and End at rate T,
    // then Lerp between the two that are closer to Mid based on their distance from Mid
    private Vector2 GetV2Qarp(Vector2 Start, Vector2 Mid, Vector2 End, float T)
    {
        Vector2 v2T = new Vector2(0,0);
        if (T > 1)
            T = 1;

        // Same formula as GetQarp, applied to x and y separately.
        v2T.x = (Start.x + ((Mid.x - Start.x) * T)) + ((Mid.x + ((End.x - Mid.x) * T)) - (Start.x + ((Mid.x - Start.x) * T))) * T;
        v2T.y = (Start.y + ((Mid.y - Start.y) * T)) + ((Mid.y + ((End.y - Mid.y) * T)) - (Start.y + ((Mid.y - Start.y) * T))) * T;
        return v2T;
    }

    private Vector3 GetV3Qarp(Vector3 Start, Vector3 Mid, Vector3 End, float T)
    {
        Vector3 v3T = new Vector3(0,0,0);
        if (T > 1)
            T = 1;

        // Same formula per component; at T = 1 it returns End exactly.
        v3T.x = (Start.x + ((Mid.x - Start.x) * T)) + ((Mid.x + ((End.x - Mid.x) * T)) - (Start.x + ((Mid.x - Start.x) * T))) * T;
        v3T.y = (Start.y + ((Mid.y - Start.y) * T)) + ((Mid.y + ((End.y - Mid.y) * T)) - (Start.y + ((Mid.y - Start.y) * T))) * T;
        v3T.z = (Start.z + ((Mid.z - Start.z) * T)) + ((Mid.z + ((End.z - Mid.z) * T)) - (Start.z + ((Mid.z - Start.z) * T))) * T;

        return v3T;
    }


}
