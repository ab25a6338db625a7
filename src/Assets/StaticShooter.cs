/*
 * An enemy that stays in place, fires pooled projectiles while its animator is in an "atk"-tagged
 * state, and takes hits from the player's weapons and projectiles. OnTriggerEnter2D only records
 * what touched it: the hit flags, the last weapon or projectile, and the projectile's damage.
 * Update then applies that damage once, runs a blinking knockback period, applies DamageStatus
 * damage, and counts down a death sequence that grants souls, treasure and score before
 * deactivating the object. Other scripts drive its facing, aim angle, animator parameters, player
 * damage and player reference through the public methods.
 */
using UnityEngine;
using UnityEngine.UI;
using EZObjectPools;

public class StaticShooter : MonoBehaviour 
{

    /// <summary>
    /// Pool that shots come from; fetched by the name in m_Weapon on the first shot unless
    /// SetWepPool has already supplied one.
    /// </summary>
    private EZObjectPool wepPool;

    /// <summary>
    /// Read each frame as the throw window: one shot fires per stretch in which this stays true
    /// during an "atk" state.
    /// </summary>
    [SerializeField]
    private bool m_Can_Throw;
    
    /// <summary>
    /// Copied into the animator's "AnimFinished" bool every frame and returned by isAnimFinished.
    /// </summary>
    [SerializeField]
    private bool m_Anim_Finished;

    /// <summary>
    /// While set, HP is held at a minimum of 1, knockback is cancelled and the overlap damage
    /// branch never runs, so isDead stays false.
    /// </summary>
    [SerializeField]
    private bool m_Invincible;

    [SerializeField]
    private int m_HP = 1;

    /// <summary>
    /// Seconds the death state lasts before rewards and deactivation; it only counts down once HP
    /// is 0, and at 0 everything happens on the first dead frame.
    /// </summary>
    [SerializeField]
    private float m_DeathTime;
    
    /// <summary>
    /// Length of knockback in seconds; no new hit is applied until it runs out.
    /// </summary>
    [SerializeField]
    private float m_Flash_Time = 2f;

    /// <summary>
    /// Seconds between alpha toggles while knocked back; with the defaults 2 / 0.15 the sprite
    /// toggles about 13 times.
    /// </summary>
    [SerializeField]
    private float m_FlashDelay = 0.15f;

    /// <summary>
    /// When false the tag is switched to "Untagged" for the knockback period and back to "Enemy"
    /// afterwards.
    /// </summary>
    [SerializeField]
    private bool m_HurtPlayer_WhileFlash;

    private bool m_FacingRight = false;

    private bool m_Started_Yet = true;

    private Animator m_Anim;

    /// <summary>
    /// Snapshot of animator layer 0; only isAnimName and isAnimTag refresh it, and Update,
    /// checkAnimTag and checkAnimName read whatever snapshot was stored last.
    /// </summary>
    private AnimatorStateInfo m_A;

    private Transform m_ShootOrigin;

    /// <summary>
    /// Set after a shot so the same throw window cannot fire twice.
    /// </summary>
    private bool haveThrown = false;

    [SerializeField]
	private string m_Weapon = string.Empty;

    /// <summary>
    /// Aim angle handed to every spawned projectile; changed only through setAngle.
    /// </summary>
    private float lastAngle = 0f;

    /// <summary>
    /// Set by OnTriggerEnter2D when a hit should deal damage; cleared only by Update's damage
    /// branch, so a hit during knockback is applied as soon as knockback ends.
    /// </summary>
    private bool m_overlapBad;

    private bool m_Knocked_Back;

    private float knockbackTime;

    private float flashTimePassed;

    private bool flashHidden;

    private GameObject gameMaster;

    private GameMaster masterScript;

    private SpriteRenderer m_Sprite;

    private bool wasThrown;

    private GameObject lastWeaponHitMe;

    private GameObject lastProjectileHitMe;

    /// <summary>
    /// Damage of the last player projectile that touched us; put back to 1 whenever that projectile
    /// is removed.
    /// </summary>
    private int projDamage;

    /// <summary>
    /// Damage taken from weapon hits and pogo status; set through setDamage.
    /// </summary>
    private int m_PlayerDmg = 1;

    [SerializeField]
    private int m_DeathScore = 100;

    /// <summary>
    /// Armed when m_Can_Throw drops after a shot; when it rises again the shot flag is cleared for
    /// the next window.
    /// </summary>
    private bool m_Can_Throw_Reset;

    /// <summary>
    /// When false nothing is spawned, but the shot is still reported to AppMaster.
    /// </summary>
    [SerializeField]
    private bool m_Atk_Spawn_Weapon;

    /// <summary>
    /// Ensures rewards and the die event happen once even though the death branch runs every frame
    /// until deactivation.
    /// </summary>
    private bool m_SpawnedSouls = false;

    [SerializeField]
    private bool m_OnlyMagicHurts = false;

    /// <summary>
    /// True when the recorded hit qualified for damage under the m_OnlyMagicHurts rule.
    /// </summary>
    private bool wasHitByMagic = false;

    private Platformer thePlayer;

    private DamageStatus m_Status;

    /// <summary>
    /// Ensures OnEnemyDying is sent once.
    /// </summary>
    private bool playedDead;

	// Use this for initialization
	void Start () 
    {
		// A child named "ShootOrigin" is needed as the spawn point for shots.
		m_ShootOrigin = transform.Find ("ShootOrigin");
        m_Sprite = GetComponent<SpriteRenderer>();
		m_Anim = GetComponent<Animator>();
        flashHidden = false;
        // Matches m_FacingRight starting false.
        m_Anim.SetBool("FacingLeft", true);
        m_Status = GetComponent<DamageStatus>();
        projDamage = 1;
        lastProjectileHitMe = null;
        playedDead = false;
    }
	
	// Update is called once per frame
	void Update () 
    {
        // Advances the pool deltas with this frame's Time.deltaTime; every timer below steps by
        // EZObjectPool.getObjDelta().
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // Looks the GameMaster up again each frame until found; rewards are skipped while it is
        // missing.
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

        if (m_FacingRight)
        {
            m_Anim.SetBool("FacingLeft", false);
        }
        else
        {
            m_Anim.SetBool("FacingLeft", true);
        }
		if(m_A.IsTag("atk"))
		{
			// Example: window opens, shot fires and haveThrown is set; window closes, reset is
			// armed; window reopens, haveThrown clears and the next shot fires.
			if (haveThrown == true && m_Can_Throw == false)
			{
				m_Can_Throw_Reset = true;
			}
			if (m_Can_Throw_Reset == true && m_Can_Throw == true)
			{
				haveThrown = false;
				m_Can_Throw_Reset = false;
			}
			
			if (m_Can_Throw == true && haveThrown == false)
			{
                bool weaponAvailable = true;
                
                if (m_Atk_Spawn_Weapon)
                {
                    if (wepPool == null)
                    {
                        wepPool = EZObjectPool.GetSharedPool(m_Weapon);
                    }
                    
                    GameObject projectileOut;
                    
                    // When the pool has no free object, projectileOut is null and the shot is
                    // neither spawned nor reported.
                    wepPool.TryGetNextObject(m_ShootOrigin.position, Quaternion.identity, out projectileOut);
                    
                    if (projectileOut != null)
                    {
                        EnemyProjectile projScript = projectileOut.GetComponent<EnemyProjectile>();
                        // Hands the projectile the current aim angle from setAngle.
                        projScript.SetupProjectile(4, false, lastAngle);
                    }
                    else
                    {
                        weaponAvailable = false;
                    }
                }

                if (weaponAvailable)
                {
                    AppMaster.OnEnemyShoot(gameObject.name);
                }

                // Set even when the pool was empty, so no retry happens in this window.
                haveThrown = true;
			}
		}
		m_Anim.SetBool("AnimFinished", m_Anim_Finished);

        // destroy the player's thrown weapon if it hit our body
        if (wasThrown == true && lastWeaponHitMe != null && wasHitByMagic == false && m_OnlyMagicHurts == true)
        {
            // Reached only with m_OnlyMagicHurts set and a hit that did not qualify, so the thrown
            // weapon is removed without dealing damage.
            lastWeaponHitMe.SetActive(false);
            wasThrown = false;
            lastWeaponHitMe = null;
            wasHitByMagic = false;
        }

        // destroy the player's projectile that hit us
        if (lastProjectileHitMe != null && wasHitByMagic == false && m_OnlyMagicHurts == true)
        {
            // Same for a non-qualifying projectile: it is removed and its damage discarded.
            lastProjectileHitMe.SetActive(false);
            projDamage = 1;
            lastProjectileHitMe = null;
            wasHitByMagic = false;
        }


        // If there was damage tick down the timer to be knocked back
        if (knockbackTime > 0f && m_Knocked_Back == true)
        {
            flashTimePassed += EZObjectPool.getObjDelta();

            // Every m_FlashDelay seconds the alpha flips between shown and hidden.
            if (flashTimePassed >= m_FlashDelay)
            {
                if (flashHidden) // if hidden, show
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 255f);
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
            // Restores visibility if knockback ended while the sprite was hidden.
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 255f);
            flashHidden = false;
        }

        // end knockback?
        if (m_Knocked_Back == true && knockbackTime <= 0f && m_HP > 0) 
        {
            // Not reached while HP is 0, so a dead enemy keeps the "Untagged" tag.
            m_Knocked_Back = false;
            // re-enable hurting the player
            if (m_HurtPlayer_WhileFlash == false)
            {
                transform.gameObject.tag = "Enemy";
            }
        }

        // Do status damage
        if (m_Status != null)
        {
            if (m_Status.getChomped() == true)
            {
                // Chomp damage is subtracted on every frame getChomped reports true, with HP
                // clamped at 0.
                m_HP -= m_Status.getChompDmg();
                if (m_HP < 0)
                {
                    m_HP = 0;
                }
            }

            if (m_Status.getPogod() == true)
            {
                // Pogo damage uses the same value as weapon hits.
                m_HP -= m_PlayerDmg;
                if (m_HP < 0)
                {
                    m_HP = 0;
                }
            }
        }
        
        // Handle Damage
        if (m_Invincible == true)
        {
            m_Knocked_Back = false; // pre-emptive kill any knockback in progress
            if (m_HP <= 0)
            {
                // stay at 1 HP so long as we are invincible
                m_HP = 1;
            }
        }
        else if (m_Knocked_Back == false && m_overlapBad == true && m_HP > 0)
        {
            // Example: HP 3 and a projectile with damage 2 give HP 1, a 2-second knockback and,
            // unless m_HurtPlayer_WhileFlash is set, the "Untagged" tag.
            if (lastProjectileHitMe != null)
            {
                m_HP -= projDamage;
            }
            else
            {
                m_HP -= m_PlayerDmg;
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
        
        // run death code when dead - unless invincible!
        if (m_HP <= 0 && m_Invincible == false)
        {
            // if we were hidden make sure we become visible!
            if (flashHidden)
            {
                m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 255f);
                flashHidden = false;
            }

            // Clamps HP at 0 after any overshoot from damage.
            m_HP = 0;

            if (!playedDead)
            {
                AppMaster.OnEnemyDying(gameObject.name);
                playedDead = true;
            }

            m_Anim.SetBool("Death", true);
            transform.gameObject.tag = "Untagged";
            // Counts down every dead frame; the tag stays "Untagged" so the body no longer counts
            // as an enemy.
            m_DeathTime = Mathf.Max(0f, m_DeathTime - 1f * EZObjectPool.getObjDelta());
            
            if (m_DeathTime <= 0f)
            {
                if (!m_SpawnedSouls)
                {
                    // Souls and treasure need the GameMaster; score also needs a player given
                    // through setPlayer.
                    if (gameMaster != null)
                    {
                        masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position, false, 0.5f);
                        masterScript.treasureRoll(transform.position);

                        // Score
                        if (thePlayer != null)
                        {
                            thePlayer.addScore(m_DeathScore);
                        }
                    }

                    AppMaster.OnEnemyDie(gameObject.name);
                    m_SpawnedSouls = true;
                }

                // Deactivating stops Update, which ends the death branch.
                gameObject.SetActive(false);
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

    public float getAngle()
    {
        return lastAngle;
    }

    public void setAngle(float angle)
    {
        lastAngle = angle;
    }

    /// <summary>
    /// The weapon condition groups as (only-magic and name contains "Magic") or not only-magic.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision) // when the other collider lands into a trigger size collider 
    {
        if (collision.tag == "Weapon" || collision.tag == "WeaponThrown")
        {
            // A non-qualifying weapon still sets wasThrown and lastWeaponHitMe, so Update can
            // remove it.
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
        // Projectiles are ignored while a hit is still pending, and enemy projectiles are always
        // ignored.
        if (collision.tag == "Projectile" && m_overlapBad == false)
        {
            Projectile projScript = collision.gameObject.GetComponent<Projectile>();
            if (projScript != null)
            {
                if (projScript.isEnemy() == false)
                {
                    // Damage is recorded even when the projectile does not qualify.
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

    /// <summary>
    /// Flips only when the requested direction differs from the current one, so repeated calls are
    /// harmless.
    /// </summary>
    public void faceRight(bool _tf) // used to turn this enemy to face a particular way by a script
    {
        if (_tf == true && m_FacingRight == false)
        {
            Flip();
        }
        if (_tf == false && m_FacingRight == true)
        {
            Flip();
        }
    }

    public void SetWepPool(EZObjectPool pool)
    {
        wepPool = pool;
    }

    public bool facingRight()
    {
        return m_FacingRight;
    }

    /// <summary>
    /// Reads the stored snapshot; isAnimTag refreshes it from layer 0 first.
    /// </summary>
    public bool checkAnimTag(string tag)
    {
        if (m_Anim == null)
            return false;
        return m_A.IsTag(tag);
    }

    public bool checkAnimName(string name)
    {
        if (m_Anim == null)
            return false;
        return m_A.IsName(name);
    }
    
    public bool isAnimName(string name)
    {
        if (m_Anim == null)
            return false;
        m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
        return m_A.IsName(name);
    }

    public bool isAnimTag(string tag)
    {
        if (m_Anim == null)
            return false;
        m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
        return m_A.IsTag(tag);
    }

    public bool isAnimBool(string name)
    {
        if (m_Anim == null)
            return false;
        return m_Anim.GetBool(name);
    }

    public void setAnimBool(string name, bool val)
    {
        if (m_Anim != null)
        {
            m_Anim.SetBool(name, val);
        }
    }

    public void setAnimFloat(string name, float val)
    {
        if (m_Anim != null)
        {
            m_Anim.SetFloat(name, val);
        }
    }

    public void setAnimInt(string name, int val)
    {
        if (m_Anim != null)
        {
            m_Anim.SetInteger(name, val);
        }
    }

    public bool isAnimFinished()
    {
        if (m_Anim == null)
            return false;
        return m_Anim_Finished;
    }

    /// <summary>
    /// An invincible enemy never reports dead, since its HP is held at 1 or more.
    /// </summary>
    public bool isDead()
    {
        if (m_HP <= 0 && m_Invincible == false)
        {
            return true;
        }
        return false;
    }

    public void setDamage(int playerDmg)
    {
        m_PlayerDmg = playerDmg;
    }

    public void setPlayer(Platformer _player)
    {
        thePlayer = _player;
    }
}
