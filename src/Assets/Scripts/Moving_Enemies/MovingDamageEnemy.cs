/*
 * Runs a moving enemy that takes hits, flashes during knockback, and on death gives rewards
 * through the GameMaster. OnTriggerEnter2D only records a hit in fields (m_overlapBad, wasThrown,
 * lastWeaponHitMe, lastProjectileHitMe, projDamage). Update reads those fields, applies damage,
 * and clears them. Update also handles the flash timer, the hold and chomp and pogo effects from
 * DamageStatus, and the death countdown. Movement through MoveAngle is switched back on only when
 * the enemy is within m_Sleep_Distance of the player, and, if m_Start_On_Screen is set, only after
 * OnBecameVisible has fired.
 */
using UnityEngine;

[RequireComponent(typeof(MoveAngle))]
public class MovingDamageEnemy : MonoBehaviour {

	[SerializeField]
	private int m_HP = 1; //Hit Points
	[SerializeField]
	private bool m_Invincible;

	[SerializeField]
	private float m_DeathTime;
    [SerializeField]
    private float m_Flash_Time = 2;
    [SerializeField]
    private float m_FlashDelay = 0.15f;

    [SerializeField]
    private bool m_HurtPlayer_WhileFlash;

    [SerializeField]
    private bool m_HasAngleSine;
    [SerializeField]
    private bool m_HasMoveSine = true;

    private bool m_FacingRight = false;  // For determining which way the enemy is currently facing.

    private Animator m_Anim;            // Reference to the enemy's animator component.

    private AnimatorStateInfo m_A;

    /// <summary>
    /// Set by a trigger hit that passes the magic filter, and consumed by Update.
    /// </summary>
    private bool m_overlapBad = false;

    private bool m_Knocked_Back;
    private float knockbackTime;

    private float flashTimePassed;
    private bool flashHidden;


    GameObject gameMaster;
    GameMaster masterScript;

    private SpriteRenderer m_Sprite;

    private bool wasThrown;
    private GameObject lastWeaponHitMe;

    /// <summary>
    /// Start sets this false when m_Start_On_Screen is true, and OnBecameVisible sets it back to
    /// true. Movement waits for that.
    /// </summary>
    private bool m_Started_Yet = true;
    [SerializeField]
    private bool m_Start_On_Screen = true;

    [SerializeField]
    private GameObject m_Player;
    [SerializeField]
    private bool m_Disable_At_Distance;
    [SerializeField]
    private float m_Sleep_Distance = 40;
    private MoveAngle m_Character;

    private GameObject lastProjectileHitMe;
    /// <summary>
    /// Damage of the last player projectile, reset to 1 once it has been used.
    /// </summary>
    private int projDamage;

    private Platformer m_PlayerScript;

    [SerializeField]
    private int m_DeathScore = 100;
    private bool m_SpawnedSouls;

    [SerializeField]
    private bool m_OnlyMagicHurts;
    /// <summary>
    /// Set by any hit that passes the m_OnlyMagicHurts filter, so when that flag is off every
    /// weapon hit sets it.
    /// </summary>
    private bool wasHitByMagic;


    private DamageStatus m_Status;

    private bool heldByDog;
    /// <summary>
    /// Makes sure OnEnemyDying fires only once.
    /// </summary>
    private bool playedDead;


    void Start ()
	{
        // Setting up references.
        m_Character = GetComponent<MoveAngle>();
        if (m_Start_On_Screen)
        {
            m_Started_Yet = false;
        }
        m_Sprite = GetComponent<SpriteRenderer>();
        m_Anim = GetComponent<Animator>();
        // m_Player must be assigned in the inspector, or this line and the position reads in
        // Update throw.
        m_PlayerScript = m_Player.GetComponent<Platformer>();
        flashHidden = false;

        m_Status = GetComponent<DamageStatus>();

        projDamage = 1;
        lastProjectileHitMe = null;

        playedDead = false;
    }


	void Update ()
	{
        // Refreshes the delta that every timer below reads through getObjDelta.
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);
        // Searched for each frame until found, since it may not exist yet when Start runs. If it
        // is never found, the enemy still dies but gives no souls, treasure or score.
        if (gameMaster == null)
        {
            gameMaster = GameObject.FindWithTag("GameMaster");
            if( gameMaster == null){
                Debug.Log("No GameMaster tagged object detected! Has Lantenia's character created it in Start() ?");
            }
            else {
                masterScript = gameMaster.GetComponent<GameMaster>();
            }
        }
        float x = m_Player.transform.position.x;
        float y = m_Player.transform.position.y;

        bool asleep = false;
        // For example, a player 45 units away with the default distance of 40 puts the enemy to
        // sleep. Sleep only skips re-enabling movement, and damage and death are still processed.
        if (m_Disable_At_Distance)
        {
            if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(x, y)) >= m_Sleep_Distance)
            {
                asleep = true;
            }
        }
        if (!asleep)
        {
            if (!m_Start_On_Screen || m_Started_Yet)
            {
                if (m_HP > 0 && (!m_Character.isMoving()))
                {
                    m_Character.allowMove(true);
                }
            }
        }





        // When only magic hurts, a non-magic weapon or projectile that touched the enemy is
        // deactivated without dealing damage.
        if (wasThrown && lastWeaponHitMe != null && !wasHitByMagic && m_OnlyMagicHurts)
        {
            lastWeaponHitMe.SetActive(false);
            wasThrown = false;
            lastWeaponHitMe = null;
            wasHitByMagic = false;
        }



        if (lastProjectileHitMe != null && !wasHitByMagic && m_OnlyMagicHurts)
        {
            lastProjectileHitMe.SetActive(false);
            projDamage = 1;
            lastProjectileHitMe = null;
            wasHitByMagic = false;
        }
        // While the knockback timer runs, alpha toggles between 0 and 1 every m_FlashDelay
        // seconds. Once it stops, full opacity is restored.
        if (knockbackTime > 0 && m_Knocked_Back)
        {
            flashTimePassed += EZObjectPools.EZObjectPool.getObjDelta();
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
                flashTimePassed = 0;
            }
        }
        else if (flashHidden)
        {
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1);
            flashHidden = false;
        }
        // Knockback ends only while alive. A dying enemy keeps its tag as "Untagged".
        if (m_Knocked_Back && (knockbackTime <= 0) && m_HP > 0)
        {
            m_Knocked_Back = false;
            if (!m_HurtPlayer_WhileFlash)
            {
                transform.gameObject.tag = "Enemy";
            }
        }

        if (m_Status != null)
        {
            // Sine movement is paused while held. heldByDog makes sure it is re-enabled once, on
            // the frame of release.
            if (m_Status.getHeld())
            {
                heldByDog = true;
                if (m_HasMoveSine)
                {
                    GetComponent<MoveSine>().enabled = false;
                }
                if (m_HasAngleSine)
                {
                    GetComponent<AngleSine>().enabled = false;
                }
            }
            else if (heldByDog)
            {
                heldByDog = false;
                if (m_HasMoveSine)
                {
                    GetComponent<MoveSine>().enabled = true;
                }
                if (m_HasAngleSine)
                {
                    GetComponent<AngleSine>().enabled = true;
                }
            }

            // Chomp damage applies on every frame that getChomped reports true. The hit event is
            // raised only if the enemy survives.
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
            if (m_Status.getPogod())
            {
                m_HP -= m_PlayerScript.getDamage();
                if (m_HP < 0)
                {
                    m_HP = 0;
                }
                
            }
        }

        if (m_Invincible)
        {
            m_Knocked_Back = false;
            m_Anim.SetBool("Knockback", false);
            if (m_HP <= 0)
            {
                m_HP = 1;
            }
        }
        else
        {
            // If the any of the colliders are overlapping...
            if (!m_Knocked_Back && m_overlapBad && m_HP > 0)
            {
                if (lastProjectileHitMe != null)
                {
                    m_HP -= projDamage;
                }
                else
                {
                    m_HP -= m_PlayerScript.getDamage();
                }
                knockbackTime = m_Flash_Time;
                m_Knocked_Back = true;
                if (m_HP > 0)
                {
                    AppMaster.OnEnemyHit(gameObject.name);
                }
                if (!m_HurtPlayer_WhileFlash)
                {
                    transform.gameObject.tag = "Untagged";
                }
                // A thrown weapon or a projectile is deactivated when it lands, so it can't hit
                // again.
                if (wasThrown && lastWeaponHitMe != null)
                {
                    lastWeaponHitMe.SetActive(false);
                    m_overlapBad = false;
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
            }
        }

        // Floored at 0, so the knockback test above sees exactly 0 once the time runs out.
        knockbackTime = Mathf.Max(0, knockbackTime - 1f * EZObjectPools.EZObjectPool.getObjDelta());

                
        // Death sequence. It runs every frame until m_DeathTime expires, holding the Death
        // animation and stopping movement.
        if (m_HP <= 0 && !m_Invincible)
        {
            if (flashHidden)
            {
                m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1);
                flashHidden = false;
            }
            m_HP = 0;
            if (!playedDead)
            {
                AppMaster.OnEnemyDying(gameObject.name);
                playedDead = true;
            }
            m_Anim.SetBool("Death", true);
            transform.gameObject.tag = "Untagged";


            m_Character.allowMove(false);

            if (m_HasMoveSine)
            {
                GetComponent<MoveSine>().enabled = false;
                m_HasMoveSine = false;
            }

            if (m_HasAngleSine)
            {
                GetComponent<AngleSine>().enabled = false;
                m_HasAngleSine = false;
            }
            

            // For example, an m_DeathTime of 1.5 gives about 1.5 seconds of death animation before
            // deactivation.
            m_DeathTime = Mathf.Max(0, m_DeathTime - 1f * EZObjectPools.EZObjectPool.getObjDelta());

            if (m_DeathTime <= 0)
            {
                // Spawn and calculation stuff goes in here
                if (!m_SpawnedSouls)
                {
                    if (gameMaster != null)
                    {
                        // The spawned souls are scaled by the sprite height. m_SpawnedSouls keeps
                        // the rewards to one payout.
                        masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position, false, 0.5f);
                        masterScript.treasureRoll(transform.position);
                        masterScript.addPlayerScore(m_DeathScore);
                    }
                    m_SpawnedSouls = true;
                }
                AppMaster.OnEnemyDie(gameObject.name);
                gameObject.SetActive(false);
            }

            

        }

    }

    /// <summary>
    /// Releases the start-on-screen gate on the first time the enemy is rendered.
    /// </summary>
    void OnBecameVisible()
    {
        if (m_Start_On_Screen && !m_Started_Yet)
        {
            m_Started_Yet = true;
        }
    }

    private void Flip()
    {
        // Switch the way the enemy is labelled as facing.
        m_FacingRight = !m_FacingRight;

        // Multiply the enemy's x local scale by -1.
        Vector3 theScale = transform.localScale;
        // Negating the x scale mirrors the sprite and all of its children.
        theScale.x *= -1;
        transform.localScale = theScale;
    }


    void OnTriggerEnter2D(Collider2D collision)
    {

        // A weapon counts only if m_OnlyMagicHurts is off or its object name contains "Magic". Any
        // weapon still records whether it was thrown, so Update can deactivate it.
        if (collision.tag == "Weapon" || collision.tag == "WeaponThrown")
        {
            if ((m_OnlyMagicHurts && collision.name.Contains("Magic")) || !m_OnlyMagicHurts)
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
        else if (collision.tag == "Projectile" && !m_overlapBad)
        {
            // test to see if it's an enemy shot first
            Projectile projScript = collision.gameObject.GetComponent<Projectile>();
            // Enemy shots are ignored. projDamage and lastProjectileHitMe are recorded even when
            // the magic filter rejects the hit, so Update can discard that projectile.
            if( ( projScript != null ) && (!projScript.isEnemy()) ){
                projDamage = projScript.getDmg();
                if ((m_OnlyMagicHurts && projScript.isMagic()) || !m_OnlyMagicHurts)
                {
                    m_overlapBad = true;
                    wasHitByMagic = true;
                }
                lastProjectileHitMe = collision.gameObject;
            }
        }

    }

}
