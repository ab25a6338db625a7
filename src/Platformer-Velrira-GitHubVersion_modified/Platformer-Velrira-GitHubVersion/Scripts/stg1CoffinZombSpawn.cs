using UnityEngine;

public class stg1CoffinZombSpawn : GenericSpawner {

    // Spawns Skele1 or Skele4 from Long pool, followed by it's own pool data.

    // Coffin Zombie Spawner. Invokes a peeping animation on the coffin lid, that actually opens
    // (which is AI-driven with SkeleZomb1Input.cs), spawning a skeleton serf upon animation completion.
    // This spawner's primary purpose is to be for static background enemies spawned in large batches,
    // and to play around with the skeleton serf AI.
    
    [SerializeField] private int m_peekAnim = 1; // Which animation we start with. 1, 2, or 3. Peek1, Peek2, or Peek3 respectively.

    [SerializeField] private float m_spawnWaitTime = 1;     // Initial setup for the spawn wait timer.
    [SerializeField] private float m_randSpawnWait = 1.5f;  // Initial spawned timer can be different each time after randomness is applied.

    [SerializeField] private float m_spawnCooldown = 2; // Initial setup for the cooldown before spawning again.
    [SerializeField] private float m_randSpawnCool = 1; // Same setup, but for the cooldown due to randomness. Cooldown to next chance of spawn.

    [SerializeField] private string m_enemyName = "Skele1"; // Which entity we spawn from this slot.

    [SerializeField] private bool m_SpawnOncePerOnScreen = true;    // Even if it's off screen and back on, it won't try to re-spawn.
    [SerializeField] private bool m_SkipAnimOnForced = true;        // We can choose to skip the 'peek' part and spawn the skeleton serf if forced.

    [SerializeField] private bool m_Anim_Finished = false;        // Has the current animation finished, all the way, (to prevent loopback)?
    [SerializeField] private GameObject m_Player;                 // Who to set the skeleton serf's target at?
    [SerializeField] private int m_DeathScore = 100;              // Accounting for points before we set them on the GM.
    [SerializeField] private bool m_DestroyOnSpawn = false;       // Should we remove this prefab after spawning?
    [SerializeField] private bool m_DontSpawnOnPlayer = true;     // For gauntlets, cancel spawn if player in a specified zone.
    [SerializeField] private bool m_ForceSpawn = false;           // So for example, the rope-swing platform does not spawn until got to that point.

    [SerializeField] private bool m_Killable = false;                 // Should we kill off this filler spawner with certain weapons?

    private GameObject gameMaster;
    private GameMaster masterScript;

    private SpriteRenderer m_Sprite;
    private Animator m_Anim;
    private AnimatorStateInfo m_A;

    private EZObjectPools.EZObjectPool myPool;
    private EZObjectPools.EZObjectPool diePool;

    private bool wasThrown = false;
    private GameObject lastWeaponHitMe;

    private bool m_overlapPlayer;
    private bool m_overlapBad; // Weapon that damages this.

    private bool m_OnScreen;
    private float m_SpawnTimer;    // Time to start peeping out.
    private float m_SpawnCool;     // Every X seconds after peeping, chance to try and see out again.
    private bool m_isSpawning;     // Currently peeking out, or done peeking out and has spawned enemy?
    private bool m_trySpawn;       // Did we roll a '1' on the exposed spawn wait timer (if randamized)?
    private bool m_HaveSpawnedBefore; // (This, m_ForceSpawnOnce, or m_DestroyOnSpawn)

    private Transform spawnPoint;  // For where to spawn at, if -at all-.

    private bool m_DieAfterSpawn = false;
    private DamageStatus m_Status;
    private ArenaFrenzy m_Arena;


    private void Awake() {
        string WhichType = string.Empty;
        // A trailing "b" on the enemy name picks the matching death-cloud pool, so "Skele1b" draws
        // its clouds from the "skeleExp1b" pool instead of "skeleExp1".
        if (m_enemyName.EndsWith("b")) {WhichType = "b";} // encoded 'b' at end of names, means blue death pool.
        EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/" + "Skele1"), "Skele1", 32, false, true, true);
        EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/" + "Skele4"), "Skele4", 32, false, true, true);
        EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/" + "Skele2"), "Skele2", 32, false, true, true);
        EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/" + "Skele3"), "Skele3", 32, false, true, true);
        EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/" + "CoffinZomb1"), "CoffinZomb1", 32, false, true, true);

        diePool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/" + "skeleExp1" + WhichType), "skeleExp1" + WhichType, 18, false, true, true);
        m_overlapBad = false;
        m_overlapPlayer = false;
        wasThrown = false;
        lastWeaponHitMe = null;
    }

    void OnEnable() {
        m_overlapBad = false;
        m_overlapPlayer = false;
        wasThrown = false;
        lastWeaponHitMe = null;

        if (m_Anim == null) 
        {
            m_Anim = GetComponent <Animator>();
        }
        // Rebinding an uninitialized Animator before use avoids reading an invalid state on the
        // first Update.
        if (m_Anim != null && m_Anim.isInitialized == false) 
        {
            m_Anim.Rebind();
        }
    }

    // Use this for initialization
    void Start () {
        
        if (m_Anim == null) 
        {
            m_Anim = GetComponent <Animator>();
        }
        if (m_Anim != null && m_Anim.isInitialized == false) 
        {
            m_Anim.Rebind();
        }
        m_Anim.SetInteger("PeekNum", m_peekAnim);

        spawnPoint = transform.Find("SpawnOff");

        m_Sprite = GetComponent<SpriteRenderer>();
        // For example, with a wait of 1 and a random part of 1.5 the first peek comes 1 to 2.5
        // seconds after start.
        m_SpawnTimer = m_spawnWaitTime + Random.Range(0, m_randSpawnWait);
        m_Status = GetComponent<DamageStatus>();
    }
	
	// Update is called once per frame
	void Update () {
        // Timers below use the pool delta rather than Time.deltaTime directly.
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);
        if (gameMaster == null)
        {
            gameMaster = GameObject.FindWithTag("GameMaster");
            if (gameMaster == null) {Debug.Log("No GameMaster tagged object detected! Has Maddi's character created it in Start() ?");}
            else {masterScript = gameMaster.GetComponent<GameMaster>();}
        }

        // Read once per frame; every state check below uses this same snapshot.
        m_A = m_Anim.GetCurrentAnimatorStateInfo(0);

        // A chomp or pogo kills a killable spawner in any state, with the same rewards as a weapon
        // kill.
        if (m_Status != null && m_Killable) // Anything we touch will die if it's full health remaining.
        {
            if (m_Status.getChomped() || m_Status.getPogod()) {
                m_Anim.SetBool("DoPeek", false);
                m_Anim.SetBool("Death", true);
                m_Anim_Finished = false;

                m_overlapBad = false;
                wasThrown = false;
                lastWeaponHitMe = null;
                m_isSpawning = false;
                m_SpawnCool = 0;
                m_SpawnTimer = 0;
                // Clearing this lets a spawner that is not spawn-once peek again after being
                // killed; a spawn-once spawner stays spent until it leaves the screen.
                if (!m_SpawnOncePerOnScreen) {m_HaveSpawnedBefore = false;}
                if (diePool != null)
                {
                    diePool.TryGetNextObject(transform.position, Quaternion.identity); // spawn a DIE clouds.
                }
                if (gameMaster != null)
                {
                    masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position);
                    masterScript.treasureRoll(transform.position);
                    masterScript.addPlayerScore(m_DeathScore);
                }

                AppMaster.OnEnemyDie(gameObject.name);
            }
        }

        // Weapon kills only apply while a peek is running and before it has finished, so an
        // already-spawned serf is never cancelled from here.
        if (m_overlapBad && m_isSpawning && !m_Anim_Finished && m_Killable) {
        // If killable and a filler static enemy, if it gets killed anytime near the player, immediately kill off (the air makes 'em brittle).
        // Otherwise, if it's killed AFTER having spawned, let the thing die howeer 'tis.
            if (wasThrown && lastWeaponHitMe != null) {lastWeaponHitMe.SetActive(false);}

            m_Anim.SetBool("DoPeek", false);
            m_Anim.SetBool("Death", true);
            m_Anim_Finished = false;

            m_overlapBad = false;
            wasThrown = false;
            lastWeaponHitMe = null;
            m_isSpawning = false;
            m_SpawnCool = 0;
            m_SpawnTimer = 0;
            if (!m_SpawnOncePerOnScreen) {m_HaveSpawnedBefore = false;}
            if (diePool != null)
            {
                diePool.TryGetNextObject(transform.position, Quaternion.identity); // spawn a DIE clouds.
            }
            if (gameMaster != null)
            {
                masterScript.spawnSouls(m_Sprite.bounds.size.y, transform.position);
                masterScript.treasureRoll(transform.position);
                masterScript.addPlayerScore(m_DeathScore);
            }

            AppMaster.OnEnemyDie(gameObject.name);
        }

        if (m_OnScreen && !m_overlapBad && m_A.IsName("default")) { // If onscreen, idle, and can try to spawn a skeleton guy.
            // Cannot go inside to where we don't try to spawn if overlapping a bad object, as it must reset it's spawner CD consistently.
            // (leaving m_trySpawn set to true after spawning a skeleton guy, and it's killed off before finishing, we must reset this.
            // if the player cannot visibly see the spawner for a set amount of time (ie, spawner's Visibility = false), to properly 
            // act again upon being back on screen.
            if (!m_trySpawn) // wait for timer till not '0'.
            {
                // The peek is asked for only once the wait timer has run down; m_trySpawn then
                // stays true until the cooldown ends.
                if (m_SpawnTimer <= 0)
                {
                    if (!m_SpawnOncePerOnScreen || !m_HaveSpawnedBefore) // Unless we FLAG_SpawnOncePerOnScreen and we HaveSpawnedBefore. Then don't spawn.
                    {
                        if (!m_overlapPlayer || !m_DontSpawnOnPlayer) // Okay, if it's over player and stg1 unless we dont Spawn OnPlayer, okay to continue
                        {
                            if (m_Sprite.isVisible) // If it's onscreen, it can stay on. if not, it goes off.
                            {
                                m_trySpawn = true;
                                m_Anim.SetBool("DoPeek", true);
                            }
                        }
                        else // We can basically have a gauntlet, where it will still spawn n-times offscreen if player is here 24/7, and it will spawn
                        // on player on re-entry so long as at the time of the spawn, we aren't overlapping with the player's space.
                        // This only matters if we DestroyOnStart or DieAfterSpawn, (to persist in a gauntlet, and still spawn on player re-entry).
                        {
                            // Marking it as spawned lets the check at the end of Update deactivate
                            // the object this frame instead of waiting for another attempt.
                            if (m_DieAfterSpawn || m_DestroyOnSpawn) // if we were going to turn off after attempting to spawn...
                            {
                                m_HaveSpawnedBefore = true; // just exit early and turn off the script. (no need to wait for second 'sweep' to disable obj).
                            }
                        }
                    }
                }
                // The timer is clamped at zero so it never runs negative while waiting.
                m_SpawnTimer = Mathf.Max(0, m_SpawnTimer - EZObjectPools.EZObjectPool.getObjDelta());
            }
            else // If we are set to spawn a skeleguy...
            {
                // When the cooldown reaches zero, prepSpawner clears m_trySpawn and rerolls both
                // timers, which restarts the wait before the next peek.
                if (m_SpawnCool <= 0) {prepSpawner();} // As long as the cooldown timer is now 'zero
                // The cooldown only counts down while the animator is in "default", so the time
                // spent peeking does not use it up.
                m_SpawnCool = Mathf.Max(0, m_SpawnCool - EZObjectPools.EZObjectPool.getObjDelta()); // Wait for cooldown timer to approach 'zero'
            }
        }

        if (m_ForceSpawn && !m_SkipAnimOnForced) {
            if (!m_SpawnOncePerOnScreen || !m_HaveSpawnedBefore)
            {
                if (!m_overlapPlayer || !m_DontSpawnOnPlayer) // Okay if it's over player and stg1 unless we dont Spawn OnPlayer, okay to continue
                {
                    m_trySpawn = true;
                    m_Anim.SetBool("DoPeek", true);
                }
                else // If player is in the middle of us right now...and 'forces' we won't do anything, but still turn off because we've spawned before.
                {
                    if (m_DieAfterSpawn || m_DestroyOnSpawn) // if we were going to turn off after attempting to spawn...
                    {
                        m_HaveSpawnedBefore = true; // just exit early and turn off the script. (no need to wait for second 'sweep' to disable obj).
                    }
                }
            }
            // Cleared here so a forced peek is requested only once.
            m_ForceSpawn = false;
        }

        // ANIM FINISHED (ROAM)
        if (m_Anim_Finished) { // if Anim_Finished is digital TRUE
            if (m_isSpawning) {
                if (m_A.IsName("peek") || m_A.IsName("peek2") || m_A.IsName("peek3") || m_A.IsName("peekaRoo")) { //LAST KEY-FRAME
                    // The shared pool is looked up by m_enemyName, so the name must match a pool
                    // created under that exact key, such as "Skele1" to "Skele3", "Skele4" or
                    // "CoffinZomb1".
                    myPool = EZObjectPools.EZObjectPool.GetSharedPool(m_enemyName);
                    GameObject spawnGuy;
                    myPool.TryGetNextObject(spawnPoint.position, Quaternion.identity, out spawnGuy);

                    if (spawnGuy != null) {
                        SkeleZomb1Input skeleInput = spawnGuy.GetComponent<SkeleZomb1Input>();
                        skeleInput.setPlayer(m_Player);
                        // The arena is told only once, and the reference is dropped so it is not
                        // told again.
                        if (m_Arena != null) {
                            m_Arena.haveSpawned();
                            m_Arena = null;
                        }
                    }
                    // This is set even when the pool returns no object, so a spawn-once or
                    // die-after-spawn spawner still counts the attempt as its spawn.
                    m_HaveSpawnedBefore = true;
                }
            }
            m_Anim.SetBool("DoPeek", false);
            m_Anim.SetBool("Death", false);
        }
        else // Anim_Finished is digital FALSE
        {
            if (m_A.IsName("peek") || m_A.IsName("peek2") || m_A.IsName("peek3") || m_A.IsName("peekaRoo")) 
            {
                // The spawn event is reported only on the frame the animator first enters a peek
                // state, so each peek is reported once however long it runs.
                if (!m_isSpawning) {AppMaster.OnEnemySpawn(gameObject.name);}
                m_isSpawning = true;
            }
            else 
            {m_isSpawning = false;}
        }

        // A forced spawn with the animation skipped spawns at once and does not notify the arena.
        if (m_ForceSpawn && m_SkipAnimOnForced)
        {
            myPool = EZObjectPools.EZObjectPool.GetSharedPool(m_enemyName);
            GameObject spawnGuy;
            myPool.TryGetNextObject(spawnPoint.position, Quaternion.identity, out spawnGuy);
            if (spawnGuy != null) {
                SkeleZomb1Input skeleInput = spawnGuy.GetComponent<SkeleZomb1Input>();
                skeleInput.setPlayer(m_Player);
            }
            m_HaveSpawnedBefore = true;
            m_Anim.SetBool("DoPeek", false);
            m_Anim.SetBool("Death", false);
            m_ForceSpawn = false;
        }

        // Both flags are cleared before deactivating, so a re-enabled spawner does not switch
        // itself off again on its first frame.
        if (m_HaveSpawnedBefore) {
            if (m_DestroyOnSpawn || m_DieAfterSpawn) {
                m_Arena = null;
                m_DestroyOnSpawn = false; // making sure we don't proc multiple times.
                m_DieAfterSpawn = false;

                gameObject.SetActive(false);
            }
        }
    }

    void prepSpawner() {
        m_trySpawn = false;
        m_SpawnTimer = m_spawnWaitTime + Random.Range(0, m_randSpawnWait);
        // For example, with a cooldown of 2 and a random part of 1 the next try comes 2 to 3
        // seconds later.
        m_SpawnCool = m_spawnCooldown + Random.Range(0, m_randSpawnCool);
    }

    /// <summary>
    /// Every return to screen rerolls the wait and cooldown, so peeks do not fire the moment the
    /// spawner reappears.
    /// </summary>
    void OnBecameVisible()
    {
        m_OnScreen = true;
        prepSpawner();
    }

    /// <summary>
    /// Leaving the screen resets the spawn-once flag, so "once" means once per visit on screen.
    /// </summary>
    void OnBecameInvisible()
    {
        m_OnScreen = false;
        m_SpawnTimer = 0;
        m_SpawnCool = 0;
        m_trySpawn = false;
        m_HaveSpawnedBefore = false;
    }

    // Trigger on screen: for player on stg1 or with m_SpawnCondition.
    void OnTriggerExit2D(Collider2D collision) {

        if (collision.tag == "Player")
        {
            m_overlapPlayer = false;
        }

        // While peeking, a weapon leaving does not clear the overlap, so a hit that lands during
        // the peek still kills it on a later frame.
        if (!m_isSpawning) {
            if (collision.tag == "Weapon" || collision.tag == "WeaponThrown") {
                m_overlapBad = false;
                wasThrown = false;
                lastWeaponHitMe = null;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision) {

        if (collision.tag == "Player")
        {
            m_overlapPlayer = true;
        }

        // Only killable spawners record weapon overlaps, so others ignore weapons entirely.
        if (m_Killable) {
            if (collision.tag == "Weapon" || collision.tag == "WeaponThrown") {
                m_overlapBad = true;
                if (collision.tag == "WeaponThrown") {
                    wasThrown = true;
                    lastWeaponHitMe = collision.gameObject;
                }
                else {
                    wasThrown = false;
                    lastWeaponHitMe = null;
                }
            }
        }
    }

    // BELOW FUNCTIONS FOR VARIOUS PURPOSES: SPECIAL CONTROLLED SPAWNS.

    public override void spawnerSetup(GameObject _player, string enemyName, bool destroyOnSpawn = true) {
        m_Anim = GetComponent <Animator>();
        // Controlled spawns always use the third peek animation.
        m_peekAnim = 3;
        m_Anim.SetInteger("PeekNum", m_peekAnim);
        spawnPoint = transform.Find("SpawnOff");
        m_spawnWaitTime = 0;
        m_randSpawnWait = 1.5f;
        // With no fixed wait this gives a first peek within 0 to 1.5 seconds.
        m_SpawnTimer = m_spawnWaitTime + Random.Range(0, m_randSpawnWait);
        m_Anim_Finished = false;
        // An empty name keeps the name already set on the spawner.
        if (enemyName != string.Empty) {m_enemyName = enemyName;} // default value if empty string.
        m_Player = _player;
        m_SpawnOncePerOnScreen = true;
        m_DestroyOnSpawn = destroyOnSpawn; // keep on stage1/2 if would overlap with others.
        // Treated as on screen right away, without waiting for OnBecameVisible.
        m_OnScreen = true;
        prepSpawner();
    }

    public override bool isSpawning() {return m_isSpawning;}

    public override bool isVisible() {return m_Sprite.isVisible;}

    public override bool overlapPlayer() {return m_overlapPlayer;}

    // Setting these functions allow us to spawn only when touching the player, and die afterwards.
    // Both are for special enemies that should not persist.
    // Both are a way to properly setup coffin spawners and/or ocean bomb spawners without hardcoding the basic variables.
    public override void spawnOnOverlapPlayer(bool _tf)  {m_DontSpawnOnPlayer = _tf;}

    /// <summary>
    /// Combined with spawning on overlap, this lets a spawner fire once and then deactivate itself.
    /// </summary>
    public override void dieAfterSpawn(bool _tf)        {m_DieAfterSpawn = _tf;}

    public override void setArenaScript(ArenaFrenzy _arena) {m_Arena = _arena;}

}
