/*
 * Runs a worm enemy that moves through a MoveSine component, opens its mouth when the player is
 * near and can swallow the player. FixedUpdate captures the player when the open mouth's circle
 * overlaps them, setting the player's override. Update then holds the player at the mouth, stops
 * camera tracking partway through the sine travel, and kills the player near its end or when the
 * worm dies. Trigger callbacks only record pending hits in fields; Update applies them as damage,
 * runs a knockback flash, and plays a fading death that grants souls, treasure and score once
 * before deactivating. OnDisable repeats the player release so a captured player is not left held.
 */
using System;
using UnityEngine;
using EZObjectPools;

[RequireComponent(typeof(MoveSine))]
public class stg1Worm : MonoBehaviour
{
    // Trying to copy logic of knilch
    [SerializeField] private bool m_Invincible;
    private bool m_FacingRight;
    [SerializeField] private int m_HP = 1;
    /// <summary>
    /// Seconds the death animation plays after HP reaches 0 before the object deactivates; the
    /// value is used up as it counts down.
    /// </summary>
    [SerializeField] private float m_DeathTime;
    [SerializeField] private float m_Flash_Time = 2.0f;
    /// <summary>
    /// The sprite's alpha toggles each time this many seconds pass during knockback: 2 s at 0.15 s
    /// gives about 13 toggles.
    /// </summary>
    [SerializeField] private float m_FlashDelay = 0.15f;
    /// <summary>
    /// When false, the tag becomes Untagged during knockback and goes back to Enemy afterwards.
    /// </summary>
    [SerializeField] private bool m_HurtPlayer_WhileFlash;

    private Animator m_Anim;
    private AnimatorStateInfo m_A;
    /// <summary>
    /// Pending hit, set by trigger callbacks and cleared only when Update applies damage.
    /// </summary>
    private bool m_overlapBad;
    private bool m_Knocked_Back;
    private float knockbackTime;
    private float flashTimePassed;
    private bool flashHidden;

    private bool m_Started_Yet = true;
    [SerializeField] private bool m_Start_On_Screen = true;
    /// <summary>
    /// An unstarted worm can also start when the player comes within m_Start_X_Distance
    /// horizontally, not only by becoming visible.
    /// </summary>
    [SerializeField] private bool m_Or_Start_X_Dist = true;
    [SerializeField] private float m_Start_X_Distance = 10.0f;
    /// <summary>
    /// Used only with m_Disable_At_Distance: beyond this distance and not visible, the worm's
    /// MoveSine is turned off.
    /// </summary>
    [SerializeField] private float m_Sleep_Distance = 40.0f;

    private GameObject gameMaster;
    private GameMaster masterScript;
    private SpriteRenderer m_Sprite;

    private bool wasThrown;
    private GameObject lastWeaponHitMe;
    private GameObject lastProjectileHitMe;
    /// <summary>
    /// Damage from the last recorded projectile; it falls back to 1 whenever that projectile is
    /// consumed.
    /// </summary>
    private int projDamage;

    [SerializeField] private GameObject m_Player;
    [SerializeField] private bool m_Disable_At_Distance;
    [SerializeField] private bool m_CheckChompFromMouthPos;
    /// <summary>
    /// Measured from the mouth or from the body, depending on m_CheckChompFromMouthPos.
    /// </summary>
    [SerializeField] private float m_ChompingMinDist = 6.4f;
    /// <summary>
    /// Amount per second taken from each color channel while dying: at 0.5 a white sprite reaches
    /// black in 2 seconds.
    /// </summary>
    [SerializeField] private float m_DieColorFadeSpd = 0.5f;
    [SerializeField] private float m_MouthCheckRadius = 2.0f;
    [SerializeField] private LayerMask m_PlayerLayer;
    [SerializeField] private bool m_OnlyMagicHurts = true;

    MoveSine m_Character;
    /// <summary>
    /// Fetched from the same player object as m_PlayerScript in Start.
    /// </summary>
    Platformer m_PlayerChar;
    Transform m_Mouth;

    /// <summary>
    /// Written by Update and read by FixedUpdate to decide whether the mouth may grab the player.
    /// </summary>
    bool chompTime;
    /// <summary>
    /// True only while this worm holds the player; the player's own override flag can be cleared
    /// elsewhere.
    /// </summary>
    bool overridingThePlayer;
    private Platformer m_PlayerScript;

    /// <summary>
    /// Makes sure rewards and the death event fire only once.
    /// </summary>
    private bool m_SpawnedSouls;
    [SerializeField] private int m_DeathScore=100;
    private bool playedDeath;

    // Start is called before the first frame update
    void Start()
    {
        m_Character = GetComponent<MoveSine>();
        // A worm that starts on screen keeps its movement off until it is started.
        if (m_Start_On_Screen)
        {
            m_Started_Yet = false;
            m_Character.enabled = false;
        }
        m_Sprite = GetComponent<SpriteRenderer>();
        m_Anim = GetComponent<Animator>();
        m_PlayerScript = m_Player.GetComponent<Platformer>();

        // A child named "Mouth" must exist; both capture and holding use its position.
        m_Mouth = this.transform.Find("Mouth");

        flashHidden = false;

        m_PlayerChar = m_Player.GetComponent<Platformer>();
        projDamage = 1;
        lastProjectileHitMe = null;
        playedDeath = false;
    }

    void OnDisable()
    {
        // failsafe
        if (overridingThePlayer && m_PlayerChar.isOverrided())
        {
            m_PlayerChar.setOverride(false);
            m_PlayerChar.forceInvincibleDie();
            m_PlayerChar.forceHP(0);
            m_PlayerChar.resetCanTrackMe();
            m_PlayerChar.forceKillzoned();
            overridingThePlayer = false;
        }
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Unity's Time.deltaTime reports the fixed time step.
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // check to see if mouth is open, if so and it hits the player. Bad for player:
        if (chompTime && !overridingThePlayer && !m_PlayerChar.isOverrided() && m_HP > 0 && m_Character.getCurrVal() > -0.8)
        {
            //mouth circle check overlap, only happens when chomping bool
            Collider2D[] hitColliders = Physics2D.OverlapCircleAll(m_Mouth.position, m_MouthCheckRadius, m_PlayerLayer);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                // Only a collider tagged Player on m_PlayerLayer counts, and the loop stops at the
                // first one.
                if (hitColliders[i].tag == "Player")
                {
                    m_PlayerChar.setOverride(true);
                    overridingThePlayer = true;
                    break;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Must be always at start of the frame, makes sure internal time tracking is correct
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // The lookup is retried every frame until a GameMaster is found; masterScript is set only
        // then.
        if (gameMaster == null)
        {
            gameMaster = GameObject.FindWithTag("GameMaster");
            if (gameMaster == null)
            {
                Debug.Log("No GameMaster tagged object detected! Has Tamsin's character created it in Start() ?");
            }
            else
            {
                masterScript = gameMaster.GetComponent<GameMaster>();
            }
        }

        float playerX = m_Player.transform.position.x;
        float playerY = m_Player.transform.position.y;

        // If too far away and off screen, we disable. Without playing spawn sound
        bool noSpawn = false;

        if (m_Disable_At_Distance)
        {
            // The sleep applies only while the sprite is off screen, and it also skips this
            // frame's chomp and start logic.
            if (Vector2.Distance(new Vector2(this.transform.position.x, this.transform.position.y), new Vector2(playerX, playerY)) >= m_Sleep_Distance
                && !m_Sprite.isVisible)
            {
                noSpawn = true;
                m_Character.enabled = false;
            }
        }

        if (!noSpawn && !m_Started_Yet && m_Or_Start_X_Dist)
        {
            // Example: with a distance of 10, a worm at x 50 starts once the player is at any x
            // from 40 to 60.
            if (Mathf.Abs(this.transform.position.x - playerX) <= m_Start_X_Distance)
            {
                m_Started_Yet = true;
            }
        }

        // if the player is currently held inside, keep it there until released
        if (overridingThePlayer)
        {
            if (m_PlayerChar.isOverrided())
            {
                // hold the player's position INSIDE the worm
                if (m_Character.getCurrVal() > -0.9)
                {
                    m_Player.transform.position = m_Mouth.transform.position;
                }
                // stop the camera from tracking the player (currVal -0.5 to -1.0 means traversing)
                if (m_Character.getCurrVal() <= -0.5)
                {
                    m_PlayerChar.forceCamNoTrack();
                }

                if (m_Character.getCurrVal() <= -0.9 || m_HP <= 0)
                {
                    m_PlayerChar.setOverride(false);
                    m_PlayerChar.forceInvincibleDie();
                    m_PlayerChar.forceHP(0);
                    m_PlayerChar.resetCanTrackMe();
                    m_PlayerChar.forceKillzoned();
                    overridingThePlayer = false;
                }
            }
            else
            {
                overridingThePlayer = false;
            }
        }

        if (!noSpawn)
        {
            if (!m_Start_On_Screen || m_Started_Yet)
            {
                // check whether the player is within close range
                if (m_HP > 0) // did not die
                {
                    // Turns movement back on after a start delay or a distance sleep.
                    if (!m_Character.enabled)
                    {
                        m_Character.enabled = true;
                    }

                    float chompX;
                    float chompY;

                    if (m_CheckChompFromMouthPos)
                    {
                        chompX = m_Mouth.position.x;
                        chompY = m_Mouth.position.y;
                    }
                    else
                    {
                        chompX = transform.position.x;
                        chompY = transform.position.y;
                    }

                    float distance = Vector2.Distance(new Vector2(chompX, chompY), new Vector2(playerX, playerY));

                    // Check if chomp bool should be on or off:
                    if (distance <= m_ChompingMinDist)
                    {
                        chompTime = true;
                    }
                    else
                    {
                        chompTime = false;
                    }
                    m_Anim.SetBool("Chomp", chompTime);
                    m_Anim.SetBool("HasPlayer", overridingThePlayer);

                }
            }
        }


        // Destroy projectiles we overlapped if not overlapping anymore and this is a magic only death
        if (wasThrown && lastWeaponHitMe != null)
        {
            if (!m_overlapBad && m_OnlyMagicHurts)
            {
                lastWeaponHitMe.SetActive(false);
                wasThrown = false;
                lastWeaponHitMe = null;
            }
        }
        if (lastProjectileHitMe != null)
        {
            if (!m_overlapBad && m_OnlyMagicHurts)
            {
                lastProjectileHitMe.SetActive(false);
                projDamage = 1;
                lastProjectileHitMe = null;
            }
        }



        // Flash on hurt
        if (knockbackTime > 0 && m_Knocked_Back)
        {
            flashTimePassed += EZObjectPool.getObjDelta();
            if (flashTimePassed >= m_FlashDelay)
            {
                if (flashHidden)
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1f);
                    flashHidden = false;
                }
                else
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 0f);
                    flashHidden = true;
                }
                flashTimePassed = 0;
            }
        }
        // Unflash if we're not invincible from hurt, we need to be seen now...
        else if (flashHidden)
        {
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1f);
            flashHidden = false;
        }


        if (m_Knocked_Back && knockbackTime <= 0 && m_HP > 0) // hurt status effect end         
        {
            m_Knocked_Back = false;
            if (!m_HurtPlayer_WhileFlash)
            {
                transform.gameObject.tag = "Enemy";
            }
        }

        // Runs before damage, so pending hits are thrown away without lowering HP, though
        // m_overlapBad itself stays set.
        if (m_Invincible)
        {
            m_Knocked_Back = false;
            m_Anim.SetBool("Knockback", false);
            if (m_HP <= 0)
            {
                m_HP = 1;
            }

            // Destroy projectiles we overlapped and ignore damage
            if (wasThrown && lastWeaponHitMe != null)
            {
                lastWeaponHitMe.SetActive(false);
                wasThrown = false;
                lastWeaponHitMe = null;
            }

            if (lastProjectileHitMe != null)
            {
                lastProjectileHitMe.SetActive(false);
                projDamage = 1;
                lastProjectileHitMe = null;
            }
        }
        // Regular hurt (no Death animation onhurt)
        else if (!m_Knocked_Back && m_overlapBad && m_HP > 0)
        {
            // A recorded projectile uses its own damage; otherwise the player's melee damage
            // applies. For example, HP 3 with projDamage 2 leaves 1.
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
            
            // Only non-lethal hits raise the hit event; the death block raises the dying event.
            if (m_HP > 0)
            {
                AppMaster.OnEnemyHit(this.gameObject.name);
            }

            if (!m_HurtPlayer_WhileFlash)
            {
                transform.gameObject.tag = "Untagged";
            }


            if (wasThrown && lastWeaponHitMe != null)
            {
                lastWeaponHitMe.SetActive(false);
                wasThrown = false;
                lastWeaponHitMe = null;
            }

            if (lastProjectileHitMe != null)
            {
                lastProjectileHitMe.SetActive(false);
                projDamage = 1;
                lastProjectileHitMe = null;
            }

            m_overlapBad = false;
        }

        //hurt timer
        knockbackTime = Mathf.Max(0, knockbackTime - 1f * EZObjectPool.getObjDelta());

        // Death
        if (m_HP <= 0)
        {
            if (!m_Invincible)
            {
                // Extra color logic we need
                if (flashHidden)
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1f);
                    flashHidden = false;
                }

                // Each channel is lowered by the same amount; once red would reach 0 the color
                // stops changing.
                float colorLost = m_DieColorFadeSpd * EZObjectPool.getObjDelta();
                float newRed = Mathf.Max(0, m_Sprite.color.r - colorLost);
                float newGreen = Mathf.Max(0, m_Sprite.color.g - colorLost);
                float newBlue = Mathf.Max(0, m_Sprite.color.b - colorLost);

                if (newRed > 0)
                {
                    m_Sprite.color = new Color(newRed, newGreen, newBlue, 1f);
                }
                                
                m_HP = 0; // So it's not negative

                // Keeps the dying event from firing on every death frame.
                if (!playedDeath)
                {
                    AppMaster.OnEnemyDying(this.gameObject.name);
                    playedDeath = true;
                }

                m_Anim.SetBool("Death", true);
                transform.gameObject.tag = "Untagged";


                m_Character.enabled = false;

                // Death animation delay
                m_DeathTime = Mathf.Max(0, m_DeathTime - 1f * EZObjectPool.getObjDelta());
                if (m_DeathTime <= 0)
                {
                    // Souls, treasure and score need a GameMaster, but OnEnemyDie fires either
                    // way.
                    if (!m_SpawnedSouls)
                    {
                        if (gameMaster != null)
                        {
                            masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position, false, 0.5f);

                            masterScript.treasureRoll(transform.position);

                            m_PlayerChar.addScore(m_DeathScore);
                        }

                        AppMaster.OnEnemyDie(this.gameObject.name);
                       
                        m_SpawnedSouls = true;
                    }

                    // Deactivating triggers OnDisable, but by now Update has already released any
                    // held player because HP is 0.
                    gameObject.SetActive(false);
                }
            }
        }
    }

    void OnBecameVisible()
    {
        if (m_Start_On_Screen && !m_Started_Yet)
        {
            m_Started_Yet = true;
        }
    }


    /// <summary>
    /// Mirrors the worm horizontally by negating the x scale and inverts m_FacingRight.
    /// </summary>
    private void Flip()
    {
        m_FacingRight = !m_FacingRight;
        Vector3 theScale = transform.localScale;
        theScale.x *= -1;
        transform.localScale = theScale;
    }


    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Weapon" || collision.tag == "WeaponThrown")
        {
            // Only thrown weapons are remembered so they can be deactivated later; a melee hit
            // clears any earlier thrown reference.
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

            // do not hurt if settings say use magic only
            if (m_OnlyMagicHurts && collision.name.Contains("Magic"))
            {
                m_overlapBad = true;
            }
            else if (!m_OnlyMagicHurts)
            {
                m_overlapBad = true;
            }            

        }
        if (collision.tag == "Projectile")
        {
            // A projectile is ignored while a hit is already pending, and also when it has no
            // Projectile component or belongs to an enemy.
            if (!m_overlapBad)
            {
                Projectile projectScript = collision.gameObject.GetComponent<Projectile>();
                // Projectiles might not even have scripts on them
                if (projectScript != null)
                {
                    // if is an enemy projectile, don't hurt!
                    if (!projectScript.isEnemy())
                    {
                        projDamage = projectScript.getDmg();

                        // do not hurt if settings say use magic only
                        if (m_OnlyMagicHurts && projectScript.isMagic())
                        {
                            m_overlapBad = true;
                        }
                        else if (!m_OnlyMagicHurts)
                        {
                            m_overlapBad = true;
                        }

                        // Recorded even when it causes no hit, so Update's cleanup can deactivate
                        // a non-magic projectile.
                        lastProjectileHitMe = collision.gameObject;
                    }
                }
            }
        }
    }
}
