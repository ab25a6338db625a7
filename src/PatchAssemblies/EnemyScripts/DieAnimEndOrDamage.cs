/*
 * Removes an enemy from play when it dies. Each frame it checks a DamageStatus for a chomp or pogo
 * hit, and its own trigger flag for a player weapon or projectile. Either kind of death grants
 * souls, treasure and score through the GameMaster, reports the death, spawns a pooled explosion
 * and deactivates the object. It can also deactivate the object with no reward when
 * m_Anim_Finished is set. Because the object is deactivated rather than destroyed, OnEnable clears
 * the hit state and raises the Animator's "Reset" bool; Update lowers it again once the animation
 * has started.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using EZObjectPools;

public class DieAnimEndOrDamage : MonoBehaviour
{
    [SerializeField] bool m_DieFromDamage = true;
    /// <summary>
    /// This class only reads these two flags. They gate the release of "Reset" and the no-reward
    /// removal in Update.
    /// </summary>
    [SerializeField] bool m_Anim_Finished = false;
    [SerializeField] bool m_Anim_Started = false;
    [SerializeField] bool m_DieOnAnimEnd = true;
    [SerializeField] bool m_ExplodeWhenDie = true;
    [SerializeField] bool m_OnlyMagicHurts = false;
    [SerializeField] string m_ExplodeResource = "explode1";
    private EZObjectPool explodePool;
    [SerializeField] string m_ExplodePool = "explode1";
    [SerializeField] int m_NumExplodesMax = 32;
    /// <summary>
    /// Added to the enemy position for the explosion, e.g. an enemy at (3, 2, 0) explodes at (3,
    /// 1.5, 0).
    /// </summary>
    [SerializeField] Vector3 m_ExplosionOffset = new Vector3(0.0f, -0.5f, 0.0f);
    private Animator m_Anim;
    [SerializeField] int m_DeathScore = 100;
    [SerializeField] bool m_IsEnemy = true;
    private GameObject gameMaster;
    private GameMaster masterScript;
    private SpriteRenderer m_Sprite;
    /// <summary>
    /// Set by OnTriggerEnter2D on a player weapon or player projectile hit, which makes the next
    /// Update kill the enemy; only OnEnable clears it.
    /// </summary>
    private bool m_overlapBad;
    private bool animLoaded;
    private bool wasHitByMagic;
    private bool wasThrown;
    private GameObject lastWeaponHitMe;
    private GameObject lastProjectileHitMe;
    private int projDamage;
    /// <summary>
    /// delayedReset means "Reset" still has to be raised once the Animator is ready; resetThisFrame
    /// keeps the first Update after a raise from lowering it or removing the object.
    /// </summary>
    private bool delayedReset;
    private bool resetThisFrame;
    DamageStatus m_Status;
    void Awake()
    {
        if (m_ExplodeWhenDie)
        {
            // Built only when exploding is enabled, so explodePool stays null otherwise; every use
            // is guarded by the same flag.
            explodePool = EZObjectPool.CreateObjectPool((GameObject)Resources.Load(m_ExplodeResource), m_ExplodePool,
                                    m_NumExplodesMax, false, true, true);
        }
    }

    void OnEnable()
    {

        // OnEnable runs before Start on the first enable, so animLoaded is still false there and
        // the raise is deferred to Update.
        if ((animLoaded) && (m_Anim.isInitialized))
        {
            m_Anim.SetBool("Reset", true);
            delayedReset = false;
            resetThisFrame = true;
        }
        else
        {
            delayedReset = true;
            resetThisFrame = false;
        }
        m_overlapBad = false;
        wasThrown = false;
        lastWeaponHitMe = null;
        projDamage = 1;
        lastProjectileHitMe = null;
    }

    void Start()
    {
        m_Sprite = GetComponent<SpriteRenderer>();
        m_Anim = GetComponent<Animator>();
        animLoaded = true;
        m_Status = GetComponent<DamageStatus>();
    }

    // Update is called once per frame
    void Update()
    {
        // The lookup is retried every frame until it succeeds, and it logs on every frame while no
        // GameMaster is found.
        if (gameMaster == null)
        {
            gameMaster = GameObject.FindWithTag("GameMaster");
            if (gameMaster == null)
            {
                Debug.Log("No GameMaster tagged object detected! Has Robin's character created it in Start() ?");
            }
            else
            {
                masterScript = gameMaster.GetComponent<GameMaster>();
            }
        }

        // Lowers "Reset" only while the animation is running and no raise is pending or just made.
        if ((m_Anim_Started) && (!m_Anim_Finished) && (!delayedReset) && !resetThisFrame)
        {
            m_Anim.SetBool("Reset", false);
        }
        
        if (m_Status != null)
        {
            if (m_DieFromDamage)
            {
                if ((m_Status.getChomped()) || (m_Status.getPogod()))
                {
                    // Without a GameMaster no rewards are given, but the enemy is still removed.
                    if (gameMaster != null)
                    {
                        masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position, false, 0.5f);
                        masterScript.treasureRoll(transform.position);
                        masterScript.addPlayerScore(m_DeathScore);
                    }
                    if (m_IsEnemy)
                    {
                        AppMaster.OnEnemyDie(gameObject.name);
                    }
                    if (m_ExplodeWhenDie)
                    {
                        explodePool.TryGetNextObject(transform.position + m_ExplosionOffset, Quaternion.identity);
                    }
                    gameObject.SetActive(false);
                }
            }
        }

        if ((m_overlapBad) && (m_DieFromDamage))
        {
            // A thrown weapon is consumed by the kill; a held weapon is left active.
            if (wasThrown)
            {
                if (lastWeaponHitMe != null)
                {
                    lastWeaponHitMe.SetActive(false);
                }
            }
            if (lastProjectileHitMe != null)
            {
                lastProjectileHitMe.SetActive(false);
                lastProjectileHitMe = null;
            }

            if (gameMaster != null)
            {
                masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position, false, 0.5f);
                masterScript.treasureRoll(transform.position);
                masterScript.addPlayerScore(m_DeathScore);
            }
            if (m_IsEnemy)
            {
                AppMaster.OnEnemyDie(gameObject.name);
            }
            if (m_ExplodeWhenDie)
            {
                explodePool.TryGetNextObject(transform.position + m_ExplosionOffset, Quaternion.identity);
            }
            gameObject.SetActive(false);
        }
        // Removal at animation end gives no souls, treasure or score.
        if ((m_Anim_Finished) && (m_DieOnAnimEnd && !delayedReset && !resetThisFrame))
        {
            gameObject.SetActive(false);
        }
        if ((delayedReset) && (animLoaded) && (m_Anim.isInitialized))
        {
            m_Anim.SetBool("Reset", true);
            delayedReset = false;
            resetThisFrame = true;
        }
        if (resetThisFrame)
        {
            resetThisFrame = false;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Any "Weapon" or "WeaponThrown" tag counts as a hit; thrown ones are remembered so the
        // kill can deactivate them.
        if ((collision.tag == "Weapon") || (collision.tag == "WeaponThrown"))
        {
            m_overlapBad = true;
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
        // A projectile counts only if no weapon hit is already recorded and its Projectile script
        // reports it is not an enemy's.
        if ((collision.tag == "Projectile") && (!m_overlapBad))
        {
            Projectile projectileScript = collision.gameObject.GetComponent<Projectile>();
			if (projectileScript != null)
			{
					if (!projectileScript.isEnemy())
					{
						m_overlapBad = true;
						lastProjectileHitMe = collision.gameObject;
					}
			}
        }
    }
}
