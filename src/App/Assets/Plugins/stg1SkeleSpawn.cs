/*
 * While on screen, this spawner waits a randomized delay and plays a peek animation. Once the
 * animation is flagged finished, it takes an enemy from a shared object pool at the "SpawnOff"
 * child and gives that enemy the player reference. Update runs the stages in a fixed order each
 * frame: death checks, the wait and cooldown cycle, forced spawns, the spawn itself, and
 * self-deactivation for one-shot spawners. Visibility and 2D trigger callbacks set the flags that
 * Update reads. The overrides let outside code configure the spawner and query its state.
 */
using UnityEngine;
using System;

using EZObjectPools;

public class stg1SkeleSpawn : GenericSpawner {

    private EZObjectPool myPool;
    private EZObjectPool diePool;
    /// <summary>
    /// Only cleared in this class, yet a spawn waits for it to be true. Because it is serialized,
    /// the inspector or an animation clip can set it.
    /// </summary>
    [SerializeField] private bool m_Anim_Finished;
    [SerializeField] private GameObject m_Player;
    /// <summary>
    /// Written to the Animator integer "PeekNum" before every peek request.
    /// </summary>
    [SerializeField] private int m_peekAnim = 1;
    /// <summary>
    /// The wait is m_spawnWaitTime plus Random.Range(0, m_randSpawnWait). With the defaults this
    /// gives 1 to 2.5 seconds.
    /// </summary>
    [SerializeField] private float m_spawnWaitTime = 1f;
    [SerializeField] private float m_randSpawnWait = 1.5f;
    /// <summary>
    /// The cooldown is m_spawnCooldown plus Random.Range(0, m_randSpawnCool). With the defaults
    /// this gives 2 to 3 seconds after a peek is requested.
    /// </summary>
    [SerializeField] private float m_spawnCooldown = 2f;
    [SerializeField] private float m_randSpawnCool = 1f;
    /// <summary>
    /// Name of the shared pool to spawn from. It must match one of the pools that Awake creates.
    /// </summary>
    [SerializeField] private string m_enemyName = "Skele1";
    [SerializeField] private bool m_DestroyOnSpawn;
    [SerializeField] private bool m_ForceSpawn;
    [SerializeField] private bool m_Killable;
    /// <summary>
    /// When true, m_HaveSpawnedBefore blocks further timed spawns until the spawner goes off
    /// screen, which clears the flag.
    /// </summary>
    [SerializeField] private bool m_SpawnOncePerOnScreen = true;
    [SerializeField] private bool m_SkipAnimOnForced = true;
    [SerializeField] private int m_DeathScore = 100;
    /// <summary>
    /// When true, a player overlapping the trigger blocks the spawn.
    /// </summary>
    [SerializeField] private bool m_DontSpawnOnPlayer = true;
    /// <summary>
    /// Polls the sprite's visibility in Update and performs the same resets as OnBecameVisible and
    /// OnBecameInvisible.
    /// </summary>
    [SerializeField] private bool m_ResetIfInvisibleQuickHax;
    [SerializeField] private bool alwaysTryPeek = false;
    [SerializeField] private bool dontCareAboutMahSprite = true;
    private GameObject gameMaster;
    private GameMaster masterScript;
    private SpriteRenderer m_Sprite;
    private Animator m_Anim;
    private AnimatorStateInfo m_A;
    private bool wasThrown;
    private GameObject lastWeaponHitMe;
    private bool m_overlapPlayer;
    private bool m_overlapBad;
    private bool m_OnScreen;
    private float m_SpawnTimer;
    private float m_SpawnCool;
    private bool m_isSpawning;
    private bool m_trySpawn;
    private bool m_HaveSpawnedBefore;
    private bool m_DieAfterSpawn = false;
    private Transform spawnPoint;
    private DamageStatus m_Status;
    private ArenaFrenzy m_Arena;
    private bool wasVisible = false;

    // Use this for initialization
    void Awake() {

        string diePoolName = string.Empty;
        // An enemy name ending in "b" selects the "b" death effect. For example, "Skele1b" uses
        // the pool "skeleExp1b".
        if (m_enemyName.LastIndexOf("b") == m_enemyName.Length - 1) {
            diePoolName = "b";
        }

        // Every enemy pool is created up front with 32 objects. This lets m_enemyName be switched
        // later, for example by spawnerSetup, and GetSharedPool can still find the pool by that
        // name.
        EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/Skele1"), "Skele1",
                                        32, false, true, true);
        EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/Skele2"), "Skele2",
                                        32, false, true, true);
        EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/Skele3"), "Skele3",
                                        32, false, true, true);
        EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/Skele4"), "Skele4",
                                        32, false, true, true);
        EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/SkeleArmor1"), "SkeleArmor1",
                                        32, false, true, true);
        EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/CoffinZomb1"), "CoffinZomb1",
                                        32, false, true, true);
        // Only the death-effect pool is kept as a field. Enemy pools are looked up by name at
        // spawn time.
        diePool = EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/skeleExp1" + diePoolName), "skeleExp1" + diePoolName,
                                        18, false, true, true);

        m_overlapBad = false;
        m_overlapPlayer = false;
        wasThrown = false;
        lastWeaponHitMe = null;
        wasVisible = false;
        m_HaveSpawnedBefore = false;
    }

    /// <summary>
    /// Clears per-activation state so that a spawner switched off after spawning starts a fresh
    /// cycle when it is re-enabled.
    /// </summary>
    void OnEnable() {
        m_overlapBad = false;
        m_overlapPlayer = false;
        wasThrown = false;
        lastWeaponHitMe = null;
        wasVisible = false;
        m_HaveSpawnedBefore = false;
        if (m_Anim == null) {
            m_Anim = GetComponent<Animator>();
        }
        if (m_Anim != null) {
            if (!m_Anim.isInitialized) {
                m_Anim.Rebind();
            }
        }
        m_Anim.SetInteger("PeekNum", m_peekAnim);
        // The first wait is rolled here, and again in Start and in prepSpawner.
        m_SpawnTimer = m_spawnWaitTime + UnityEngine.Random.Range(0f, m_randSpawnWait);
    }

    /// <summary>
    /// Drops timers and flags so that reactivation never resumes a half-finished cycle.
    /// </summary>
    void OnDisable() {
        m_OnScreen = false;
        m_SpawnTimer = 0f;
        m_SpawnCool = 0f;
        m_trySpawn = false;
        m_HaveSpawnedBefore = false;
        wasVisible = false;
    }

    void Start() {
        if (m_Anim == null) {
            m_Anim = GetComponent<Animator>();
        }
        if (m_Anim != null) {
            if (!m_Anim.isInitialized) {
                m_Anim.Rebind();
            }
        }
        m_Anim.SetInteger("PeekNum", m_peekAnim);
        // Spawned enemies appear at this child's position. Both spawn paths read
        // spawnPoint.position.
        spawnPoint = transform.Find("SpawnOff");
        m_Sprite = GetComponent<SpriteRenderer>();
        m_SpawnTimer = m_spawnWaitTime + UnityEngine.Random.Range(0f, m_randSpawnWait);
        // DamageStatus is optional. Update skips the chomp and pogo death check when it is
        // missing.
        m_Status = GetComponent<DamageStatus>();
    }

    // Update is called once per frame
    void Update() {
        // Feeds the frame time to the pool. The countdowns below subtract
        // EZObjectPool.getObjDelta() rather than Time.deltaTime.
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // The GameMaster is searched for every frame until found. Until then, score, souls and
        // treasure are skipped on death.
        if (gameMaster == null) {
            gameMaster = GameObject.FindWithTag("GameMaster");
            if (gameMaster == null) {
                Debug.Log("No GameMaster tagged object detected! Has Tamsin's character created it in Start() ?");
            } else {
                masterScript = gameMaster.GetComponent<GameMaster>();
            }
        }

        if (m_ResetIfInvisibleQuickHax) {
            // wasVisible turns both checks into edge triggers, so each reset or prepSpawner runs
            // once per visibility change.
            if (wasVisible && !m_Sprite.isVisible) {
                m_OnScreen = false;
                m_SpawnTimer = 0f;
                m_SpawnCool = 0f;
                m_trySpawn = false;
                m_HaveSpawnedBefore = false;
                wasVisible = false;
            }
            if (m_Sprite.isVisible && !wasVisible) {
                m_OnScreen = true;
                prepSpawner();
                wasVisible = true;
            }
        }

        // Read once per frame and reused by the "default" check and the peek-state checks below.
        m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
        if (m_Status != null) {
            // When a chomp or pogo kills the spawner, the Animator is switched to Death and the
            // spawn state is cleared so nothing spawns from this peek. The death effect, souls,
            // treasure and score are then emitted, and AppMaster is told.
            if (m_Killable && (m_Status.getChomped() || m_Status.getPogod())) {
                m_Anim.SetBool("DoPeek", false);
                m_Anim.SetBool("Death", true);

                m_Anim_Finished = false;
                m_overlapBad = false;
                wasThrown = false;
                lastWeaponHitMe = null;
                m_isSpawning = false;
                m_SpawnCool = 0f;
                m_SpawnTimer = 0f;
                // When repeat spawns are allowed, the spent flag is cleared so the cycle can run
                // again. Otherwise the flag is left as it is.
                if (!m_SpawnOncePerOnScreen) {
                    m_HaveSpawnedBefore = false;
                }
                if (diePool != null) {
                    diePool.TryGetNextObject(transform.position, Quaternion.identity);
                }
                if (gameMaster != null) {
                    // Soul spawning is given the sprite's height from its bounds.
                    masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position, false, 0.5f);
                    masterScript.treasureRoll(transform.position);
                    masterScript.addPlayerScore(m_DeathScore);
                }
                AppMaster.OnEnemyDie(this.gameObject.name);
            }
        }

        // A weapon overlap kills only while a peek state plays and before the animation is flagged
        // finished. A thrown weapon is switched off after the kill, and the rest mirrors the chomp
        // and pogo death above.
        if (m_overlapBad && m_isSpawning && !m_Anim_Finished && m_Killable) {
            if (wasThrown) {
                if (lastWeaponHitMe != null) {
                    lastWeaponHitMe.SetActive(false);
                }
            }
            m_Anim.SetBool("DoPeek", false);
            m_Anim.SetBool("Death", true);

            m_Anim_Finished = false;
            m_overlapBad = false;
            wasThrown = false;
            lastWeaponHitMe = null;
            m_isSpawning = false;
            m_SpawnCool = 0f;
            m_SpawnTimer = 0f;
            if (!m_SpawnOncePerOnScreen) {
                m_HaveSpawnedBefore = false;
            }
            if (diePool != null) {
                diePool.TryGetNextObject(transform.position, Quaternion.identity);
            }
            if (gameMaster != null) {
                masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position, false, 0.5f);
                masterScript.treasureRoll(transform.position);
                masterScript.addPlayerScore(m_DeathScore);
            }
            AppMaster.OnEnemyDie(this.gameObject.name);
        }

        if (wasVisible || m_Sprite.isVisible) {
            // Requests a peek every frame while visible, without waiting for the timer, the
            // cooldown or the overlap checks.
            if (alwaysTryPeek) {
                m_trySpawn = true;
                m_Anim.SetInteger("PeekNum", m_peekAnim);
                m_Anim.SetBool("DoPeek", true);
            }
        }

        // Timed cycle, which only runs in the "default" state. When the timer reaches zero and the
        // once-per-screen, player-overlap and sprite guards pass, a peek is requested. The
        // cooldown then counts down, and at zero prepSpawner clears m_trySpawn and rolls a new
        // wait and cooldown.
        if (m_OnScreen) {
            if (!m_overlapBad) {
                if (m_A.IsName("default")) {
                    if (!m_trySpawn) {
                        if (m_SpawnTimer <= 0f) {
                            if (!m_SpawnOncePerOnScreen || !m_HaveSpawnedBefore) {
                                if (!m_overlapPlayer || !m_DontSpawnOnPlayer) {
                                    if (m_Sprite.isVisible || dontCareAboutMahSprite) {
                                        m_trySpawn = true;
                                        m_Anim.SetInteger("PeekNum", m_peekAnim);
                                        m_Anim.SetBool("DoPeek", true);
                                    }
                                } else {
                                    // If the player blocks a one-shot spawner, it is marked as
                                    // spent so that the end of Update switches it off.
                                    if (m_DieAfterSpawn || m_DestroyOnSpawn) {
                                        m_HaveSpawnedBefore = true;
                                    }
                                }
                            }
                        }
                        // The timer is checked before this decrement, so it reaches zero one frame
                        // and fires the next. Mathf.Max keeps it from going negative.
                        m_SpawnTimer = Mathf.Max(0, m_SpawnTimer - EZObjectPool.getObjDelta());
                    } else {
                        if (m_SpawnCool <= 0f) {
                            prepSpawner();
                        }
                        m_SpawnCool = Mathf.Max(0, m_SpawnCool - EZObjectPool.getObjDelta());
                    }
                }
            }
        }

        if (m_ForceSpawn) {
            // This forced spawn goes through the peek animation. It uses the timed path's
            // once-per-screen and overlap guards but ignores the timer and visibility. The flag is
            // cleared even when a guard blocks the peek.
            if (!m_SkipAnimOnForced) {
                if (!m_SpawnOncePerOnScreen || !m_HaveSpawnedBefore) {
                    if (!m_overlapPlayer || !m_DontSpawnOnPlayer) {
                        m_trySpawn = true;
                        m_Anim.SetInteger("PeekNum", m_peekAnim);
                        m_Anim.SetBool("DoPeek", true);
                    } else {
                        if (m_DieAfterSpawn || m_DestroyOnSpawn) {
                            m_HaveSpawnedBefore = true;
                        }
                    }
                }
                m_ForceSpawn = false;
            }
        }

        // Spawns only when the animation is flagged finished, the spawner is in its spawning
        // phase, and a peek state is still current.
        if (m_Anim_Finished) {
            if (m_isSpawning) {
                if (m_A.IsName("peek") || m_A.IsName("peek2") || m_A.IsName("peek3") || m_A.IsName("peekaRoo")) {
                    myPool = EZObjectPool.GetSharedPool(m_enemyName);
                    GameObject whoDat;
                    // If the pool yields no object, whoDat stays null and the spawner is still
                    // marked as spent.
                    myPool.TryGetNextObject(spawnPoint.position, Quaternion.identity, out whoDat);
                    if (whoDat != null) {
                        SkeleZomb1Input skeleInput = whoDat.GetComponent<SkeleZomb1Input>();
                        skeleInput.setPlayer(m_Player);
                        if (m_Arena != null) {
                            m_Arena.haveSpawned();
                            // The arena is told about the first spawn only, because the reference
                            // is dropped right after.
                            m_Arena = null;
                        }
                    }
                    m_trySpawn = false;
                    m_HaveSpawnedBefore = true;
                    m_Anim.SetBool("DoPeek", false);
                    m_Anim.SetBool("Death", false);
                }
            }
        } else {
            // Tracks whether a peek state is playing. OnEnemySpawn fires only on the frame
            // m_isSpawning turns true.
            if (m_A.IsName("peek") || m_A.IsName("peek2") || m_A.IsName("peek3") || m_A.IsName("peekaRoo")) {
                if (!m_isSpawning) {
                    AppMaster.OnEnemySpawn(this.gameObject.name);
                }
                m_isSpawning = true;
            } else {
                m_isSpawning = false;
            }
        }

        if (m_ForceSpawn) {
            // This path spawns immediately without animation. It skips the once-per-screen and
            // player-overlap checks and does not call m_Arena.
            if (m_SkipAnimOnForced) {
                myPool = EZObjectPool.GetSharedPool(m_enemyName);
                GameObject whoDat;
                myPool.TryGetNextObject(spawnPoint.position, Quaternion.identity, out whoDat);
                if (whoDat != null) {
                    SkeleZomb1Input skeleInput = whoDat.GetComponent<SkeleZomb1Input>();
                    skeleInput.setPlayer(m_Player);
                }
                m_trySpawn = false;
                m_HaveSpawnedBefore = true;
                m_Anim.SetBool("DoPeek", false);
                m_Anim.SetBool("Death", false);
                m_ForceSpawn = false;
            }
        }

        if (m_HaveSpawnedBefore) {
            // One-shot spawners switch themselves off once spent. Both flags are cleared first, so
            // a reactivated spawner repeats unless it is set up again.
            if (m_DestroyOnSpawn || m_DieAfterSpawn) {
                m_Arena = null;
                m_DestroyOnSpawn = false;
                m_DieAfterSpawn = false;
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Starts a new wait. For example, with spawnerSetup's values (wait 0, random 1.5), the timer
    /// lands between 0 and 1.5 seconds.
    /// </summary>
    private void prepSpawner() {
        m_trySpawn = false;
        m_SpawnTimer = m_spawnWaitTime + UnityEngine.Random.Range(0f, m_randSpawnWait);
        m_SpawnCool = m_spawnCooldown + UnityEngine.Random.Range(0f, m_randSpawnCool);
    }

    void OnBecameVisible() {
        m_OnScreen = true;
        prepSpawner();
        wasVisible = true;
    }

    /// <summary>
    /// Leaving the screen clears the spent flag, which lets a once-per-screen spawner spawn again
    /// on its next appearance.
    /// </summary>
    void OnBecameInvisible() {
        m_OnScreen = false;
        m_SpawnTimer = 0f;
        m_SpawnCool = 0f;
        m_trySpawn = false;
        m_HaveSpawnedBefore = false;
        wasVisible = false;
    }

    void OnTriggerExit2D(Collider2D collision) {
        if (collision.tag == "Player") {
            m_overlapPlayer = false;
        }
        // While a peek plays, a weapon leaving the trigger does not clear m_overlapBad, so Update
        // still sees the hit.
        if (!m_isSpawning) {
            if (collision.tag == "Weapon" || collision.tag == "WeaponThrown") {
                m_overlapBad = false;
                wasThrown = false;
                lastWeaponHitMe = null;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.tag == "Player") {
            m_overlapPlayer = true;
        }
        // Weapon contacts are recorded only for killable spawners. Only thrown weapons are stored
        // for later deactivation.
        if (m_Killable) {
            if (collision.tag == "Weapon" || collision.tag == "WeaponThrown") {
                m_overlapBad = true;
                if (collision.tag == "WeaponThrown") {
                    wasThrown = true;
                    lastWeaponHitMe = collision.gameObject;
                } else {
                    wasThrown = false;
                    lastWeaponHitMe = null;
                }
            }
        }
    }


    /// <summary>
    /// Configures a spawner placed at runtime: peek animation 3, a wait of 0 to 1.5 seconds, and
    /// on-screen from the start. An empty enemyName keeps the current pool name. With
    /// destroyOnSpawn true, the spawner switches itself off after its first spawn.
    /// </summary>
    override public void spawnerSetup(GameObject _player, string enemyName, bool destroyOnSpawn = true) {
        m_Anim = GetComponent<Animator>();
        m_peekAnim = 3;
        m_Anim.SetInteger("PeekNum", m_peekAnim);
        spawnPoint = transform.Find("SpawnOff");
        m_spawnWaitTime = 0f;
        m_randSpawnWait = 1.5f;
        // prepSpawner below rolls this timer again with the same values.
        m_SpawnTimer = m_spawnWaitTime + UnityEngine.Random.Range(0f, m_randSpawnWait);
        m_Anim_Finished = false;
        if (enemyName != string.Empty) {
            m_enemyName = enemyName;
        }
        m_Player = _player;
        m_SpawnOncePerOnScreen = true;
        m_DestroyOnSpawn = destroyOnSpawn;
        m_OnScreen = true;
        prepSpawner();
    }

    override public bool isSpawning() {
        return m_isSpawning;
    }

    override public bool isVisible() {
        return m_Sprite.isVisible;
    }

    override public bool overlapPlayer() {
        return m_overlapPlayer;
    }

    /// <summary>
    /// True blocks spawning while the player overlaps the trigger.
    /// </summary>
    override public void spawnOnOverlapPlayer(bool _tf) {
        m_DontSpawnOnPlayer = _tf;
    }

    /// <summary>
    /// When true, the spawner switches off after its spawn, the same as m_DestroyOnSpawn.
    /// </summary>
    override public void dieAfterSpawn(bool _tf) {
        m_DieAfterSpawn = _tf;
    }

    /// <summary>
    /// Receives haveSpawned() after the next animated spawn, and then the reference is dropped.
    /// </summary>
    override public void setArenaScript(ArenaFrenzy _arena) {
        m_Arena = _arena;
    }
}
