/*
 * Checks the level's breakable tiles, arenas, random and timed triggers, loot spawner and
 * DifficultyMasterAI with Maddi present. Helpers build each piece in its prefab's layout and fill
 * pools from templates registered through Resources. A small GenericSpawner subclass spawns on a
 * timer and reports its first spawn to the arena, so arena counting can be checked without
 * coffins. Tests step frames with Host.Step, move Maddi with Hold or Press, and assert on live
 * pool objects, tile stage sprites, colliders and scene state.
 */
using System.Collections.Generic;
using System.Linq;
using EZObjectPools;
using UnityEngine;
using Xunit;

// TileDestruct, ArenaFrenzy with its spawners, RandSpawnTrigger, ExplosionLootSpawner and DifficultyMasterAI in Maddi's level.
public class TilesAndSpawnersTests : MaddiTest
{
    // A spawner as stg1SkeleSpawn reports to its arena: every interval it spawns one from its pool, tells the arena it holds, then forgets it.
    class PeekSpawner : GenericSpawner
    {
        /// <summary>
        /// Seconds between spawn attempts, set per spawner by the Arena helper.
        /// </summary>
        [SerializeField] private float m_Interval = 0.5f;
        /// <summary>
        /// Held only until the first successful spawn has been reported to it. Spawns after that
        /// are not reported.
        /// </summary>
        private ArenaFrenzy m_Arena;
        private float m_Wait;

        void Update()
        {
            // Time.deltaTime accumulates until it reaches the interval, and the timer then
            // restarts at 0 rather than at the overshoot.
            m_Wait += Time.deltaTime;
            if (m_Wait < m_Interval) return;
            m_Wait = 0f;
            // The && short-circuits: if the pool has no free copy, nothing is reported and the
            // arena stays set for the next try.
            if (EZObjectPool.GetSharedPool("Skele1").TryGetNextObject(transform.position, Quaternion.identity) && m_Arena != null)
            {
                m_Arena.haveSpawned();
                m_Arena = null;
            }
        }

        /// <summary>
        /// Stores the arena, so the next successful spawn reports to it.
        /// </summary>
        public override void setArenaScript(ArenaFrenzy _arena) { m_Arena = _arena; }
    }

    // A prefab (kept out of the scene) and a shared pool of it.
    static void Pool(string prefab, string pool, int size)
    {
        var p = new GameObject(prefab) { tag = "Skele" };
        // Registered under "Test/" plus its name, and the pool is made at once from that same
        // object.
        Resources.Add("Test/" + prefab, p);
        EZObjectPool.CreateObjectPool(p, pool, size, false, true, true);
    }

    // An arena of its number of enemies (those tagged "Skele", its default pool tag), with spawners that spawn at their intervals.
    static ArenaFrenzy Arena(int enemies, out List<GenericSpawner> spawners, params float[] intervals)
    {
        // Eight copies in the "Skele1" pool, the pool PeekSpawner takes from.
        Pool("Skele", "Skele1", 8);
        spawners = new List<GenericSpawner>();
        // One spawner per interval, all at (8, 0.5), each with its interval set before it is
        // activated.
        foreach (float interval in intervals) spawners.Add(Level.Add<PeekSpawner>(Level.Make("Spawner", 8f, 0.5f), ("m_Interval", interval)));
        GameObject arena = Level.Make("Arena", 0f, 0f);
        var script = Level.Add<ArenaFrenzy>(arena, ("m_Spawners", spawners), ("m_NumEnemies", enemies));
        arena.SetActive(true);
        return script;
    }

    // A bat area: a box of RandSpawnTrigger spawning from the "Bats" pool.
    static RandSpawnTrigger BatArea()
    {
        Pool("Bat", "Bats", 20);
        GameObject area = Level.Make("BatArea", 8f, 4f);
        Level.Box(area, 4f, 2f, true);
        // Spawns come from the "Bats" pool, with waits between 0.5 and 1 second.
        var bats = Level.Add<RandSpawnTrigger>(area, ("m_SharedPools", new List<string> { "Bats" }), ("m_MinWaitTime", 0.5f), ("m_MaxWaitTime", 1f));
        area.SetActive(true);
        return bats;
    }

    // A breakable tile as its prefab is laid out: a solid block with one sprite child a stage, named as TileDestruct finds them,
    // and its default effects from the GameMaster's pools.
    static TileDestruct Tile(float x, params (string field, object value)[] fields)
    {
        GameObject tile = Level.Make("Tile", x, 0.5f);
        // A solid 1×1 box on the Level.Walls layer.
        tile.layer = Level.Walls;
        Level.Box(tile, 1f, 1f);
        // Creates children "1-2breakable01" and "1-2breakable02", which are the stage 1 and stage
        // 2 sprites. Shown reads them by child index 0 and 1.
        for (int i = 1; i <= 2; i++) Level.Make("1-2breakable0" + i, 0f, 0f, tile.transform).AddComponent<SpriteRenderer>();
        // The defaults regrow after exactly 1 second. Fields passed in are set afterwards and
        // override them.
        var td = Level.Add<TileDestruct>(tile, ("m_Regrow", true), ("m_MinRegrowTime", 1f), ("m_MaxRegrowTime", 1f));
        Level.Set(td, fields);
        tile.SetActive(true);
        return td;
    }

    // Which stage sprite shows (0 for none), and whether the block is solid.
    static (int, bool) Shown(TileDestruct tile)
    {
        Transform t = tile.transform;
        // Child 0 active means stage 1; otherwise child 1 active means stage 2; neither means
        // broken (0).
        int shown = t.GetChild(0).gameObject.activeSelf ? 1 : t.GetChild(1).gameObject.activeSelf ? 2 : 0;
        return (shown, tile.GetComponent<BoxCollider2D>().enabled);
    }

    /// <summary>
    /// Wraps the one object in an ActionGeneric that enables it when show is true and disables it
    /// otherwise.
    /// </summary>
    static ActionGeneric Shows(GameObject obj, bool show)
    {
        var objs = new List<GameObject> { obj };
        return show ? new ActionGeneric { enableObjects = objs } : new ActionGeneric { disableObjects = objs };
    }

    // A zone that fires its InteractionTrigger when Maddi walks into it.
    static InteractionTrigger Zone(float x, params (string field, object value)[] fields)
    {
        GameObject zone = Level.Make("Zone", x, 1f);
        Level.Box(zone, 1f, 2f, true);
        // Fires only for objects tagged "Player". The extra fields name what it sets off.
        var trigger = Level.Add<InteractionTrigger>(zone, ("m_OnTagsOverlap", new List<string> { "Player" }));
        Level.Set(trigger, fields);
        zone.SetActive(true);
        return trigger;
    }

    [Fact]
    public void SwordSwingsBreakATileStageByStageWithItsEffectsAndActionsAndItRegrows()
    {
        GameObject reward = Level.Make("Reward", 0f, 5f);
        // The break action shows the reward and the grow action hides it again.
        TileDestruct tile = Tile(1.9f, ("m_GenericActionsOnBreak", new List<ActionGeneric> { Shows(reward, true) }),
            ("m_GenericActionsOnGrow", new List<ActionGeneric> { Shows(reward, false) }));
        Host.Step();
        maddi.setWeapon(4);
        Host.Step(5);
        Assert.Equal((1, true), Shown(tile));
        Transform sword = maddi.transform.Find("Character/Sword2");
        void Swing() // the swing's animation reaches the sword into the tile, then back
        {
            Attack();
            // The sword's local position is set by hand: out to x = 1.5 into the tile for one
            // frame, then back to 0.8.
            sword.localPosition = new Vector3(1.5f, 1f, 0f);
            Host.Step();
            sword.localPosition = new Vector3(0.8f, 1f, 0f);
            Host.Step();
        }
        Swing();
        // One swing takes the tile down one stage, from 1 to 2, with one blockSmash effect.
        Assert.Equal((2, true), Shown(tile));
        Assert.Single(Live("blockSmash"));
        // After 30 frames, the second swing breaks it: no sprite, collider off, a second
        // blockSmash, one smallExplode, and the reward shown.
        Host.Step(30);
        Swing();
        Assert.Equal((0, false), Shown(tile));
        Assert.Equal(2, Live("blockSmash").Length);
        Assert.Single(Live("smallExplode"));
        Assert.True(reward.activeSelf);
        // With a 1 s regrow time, 65 frames bring it back at stage 2 with the reward still shown.
        // 60 more restore stage 1 and run the grow action that hides the reward.
        Host.Step(65);
        Assert.Equal((2, true), Shown(tile));
        Assert.True(reward.activeSelf);
        Host.Step(60);
        Assert.Equal((1, true), Shown(tile));
        Assert.False(reward.activeSelf);
    }

    [Fact]
    public void WalkingIntoTheArenaSetsItsSpawnersGoingTillItsNumberHasComeAndIsBeaten()
    {
        ArenaFrenzy arena = Arena(3, out List<GenericSpawner> spawners, 0.5f, 0.6f);
        // The zone at x = 3 is only reached once Maddi walks right, so nothing spawns before that.
        Zone(3f, ("m_FrenzyActivate", arena));
        Host.Step(60);
        Assert.False(arena.isActivated());
        Assert.Empty(Live("Skele"));
        Hold("Horizontal", 1f, 30);
        Assert.True(arena.isActivated());
        // Activation turns the spawners on. Once 3 skeletons have come, all spawners are off and
        // the arena waits for those 3 to be beaten.
        Assert.All(spawners, s => Assert.True(s.gameObject.activeSelf));
        Host.Step(120);
        Assert.Equal(3, Live("Skele").Length);
        Assert.All(spawners, s => Assert.False(s.gameObject.activeSelf));
        Assert.False(arena.isCompleted());
        // Deactivating the skeletons counts as beating them.
        foreach (GameObject skele in Live("Skele")) skele.SetActive(false);
        Assert.True(arena.isCompleted());
        Hold("Horizontal", -1f, 30);
        Hold("Horizontal", 1f, 30); // back in: the finished arena starts over
        Assert.False(arena.isCompleted());
        Host.Step(120);
        Assert.Equal(3, Live("Skele").Length);
    }

    [Fact]
    public void WalkingIntoItsZoneLetsARandSpawnTriggerSpawnInItsBoxAtRandomIntervals()
    {
        // The zone's trigger lets the bat area spawn only after Maddi enters it.
        Zone(3f, ("m_RandomSpawner", BatArea()));
        Host.Step(120);
        Assert.Empty(Live("Bat"));
        Hold("Horizontal", 1f, 30);
        Host.Step(240);
        GameObject[] live = Live("Bat");
        // Between 3 and 8 bats are expected from waits of 0.5 to 1 s.
        Assert.InRange(live.Length, 3, 8);
        // Every bat must lie inside the 4×2 box centred on (8, 4), that is within 2 of x = 8 and
        // within 1 of y = 4.
        Assert.All(live, b => Assert.True(Mathf.Abs(b.transform.position.x - 8f) <= 2f && Mathf.Abs(b.transform.position.y - 4f) <= 1f, "outside at " + b.transform.position));
        // More than one distinct position shows that places are picked at random.
        Assert.True(live.Select(b => b.transform.position).Distinct().Count() > 1);
    }

    [Fact]
    public void ATimedTriggerSetsOffAnExplosionLootSpawnerOnce()
    {
        GameObject chest = Level.Make("Chest", 5f, 1f);
        var loot = Level.Add<ExplosionLootSpawner>(chest, ("m_CoinAmount", 3));
        chest.SetActive(true);
        GameObject fuse = Level.Make("Fuse", 5f, 1f);
        // The fuse sits on the chest and fires after exactly 1 s. The loot is 3 coins.
        Level.Add<TimedTrigger>(fuse, ("m_MinWaitTime", 1f), ("m_MaxWaitTime", 1f), ("m_ExplosionLoots", new List<ExplosionLootSpawner> { loot }));
        fuse.SetActive(true);
        Host.Step(30);
        Assert.Empty(Live("Coin101"));
        Host.Step(40);
        Assert.Equal(3, Live("Coin101").Length);
        // All coins start at the chest's position, and one smallExplode plays.
        Assert.All(Live("Coin101"), c => Assert.Equal(chest.transform.position, c.transform.position));
        Assert.Single(Live("smallExplode"));
        Host.Step(180); // the trigger fires again; the loot came once
        Assert.Equal(3, Live("Coin101").Length);
        Assert.Single(Live("smallExplode"));
    }

    [Fact]
    public void DifficultyMasterAIFindsTheGameMasterAndSpawnAreas()
    {
        // The area carries the "randspawnarea" tag, which DifficultyMasterAI is expected to
        // collect.
        GameObject area = Level.Make("SpawnArea", 10f, 1f, null, "randspawnarea");
        Level.Box(area, 4f, 1f, true);
        area.SetActive(true);
        GameObject ai = Level.Make("DifficultyMaster", 0f, 0f);
        var difficulty = Level.Add<DifficultyMasterAI>(ai, ("m_Player", maddi.gameObject));
        ai.SetActive(true);
        Host.Step(60);
        // Get reads the private fields by reflection, walking base classes.
        Assert.Same(master, Get(difficulty, "masterScript"));
        Assert.Equal(new[] { area }, (List<GameObject>)Get(difficulty, "spawnerAreas"));
    }

    // A blast (tagged "radiusDamage", as thrown damage is) landing on a tile.
    static GameObject Blast(TileDestruct tile)
    {
        GameObject blast = Level.Make("Blast", tile.transform.position.x, 0.5f, null, "radiusDamage");
        Level.Box(blast, 0.5f, 0.5f, true);
        // A kinematic Rigidbody2D lets the trigger report contact with the tile's collider without
        // physics moving the blast.
        blast.AddComponent<Rigidbody2D>().isKinematic = true;
        blast.SetActive(true);
        // One step lets the contact happen before the blast is returned.
        Host.Step();
        return blast;
    }

    [Fact]
    public void ThrownHitsTakeOneHPEachAndAreUsedUpButAnInvincibleTileHolds()
    {
        // With 2 HP per stage, the first blast takes 1 HP and the tile stays at stage 1. The
        // second ends stage 1 and shows stage 2.
        TileDestruct tile = Tile(5f, ("m_HPPerStage", 2)), rock = Tile(8f, ("m_Invincible", true));
        Host.Step();
        // Each blast is expected to be used up, deactivated on the hit, even against the
        // invincible rock, which stays at stage 1.
        Assert.False(Blast(tile).activeSelf);
        Assert.Equal((1, true), Shown(tile));
        Blast(tile);
        Assert.Equal((2, true), Shown(tile));
        Assert.False(Blast(rock).activeSelf);
        Assert.Equal((1, true), Shown(rock));
    }

    [Fact]
    public void ActionsBreakAndRestoreATileWithItsBreakAndGrowActions()
    {
        GameObject reward = Level.Make("Reward", 0f, 5f);
        // Regrow is off, so only the actions below change this tile.
        TileDestruct tile = Tile(5f, ("m_Regrow", false), ("m_GenericActionsOnBreak", new List<ActionGeneric> { Shows(reward, true) }),
            ("m_GenericActionsOnGrow", new List<ActionGeneric> { Shows(reward, false) }));
        var tiles = new List<TileDestruct> { tile };
        Host.Step();
        // tileBreak is expected to break each listed tile and run its break actions. tileRegrow
        // restores stage 1 and runs its grow actions.
        new ActionGeneric { tileBreak = true, tileDestructs = tiles }.performAction();
        Host.Step();
        Assert.Equal((0, false), Shown(tile));
        Assert.True(reward.activeSelf);
        new ActionGeneric { tileRegrow = true, tileDestructs = tiles }.performAction();
        Host.Step();
        Assert.Equal((1, true), Shown(tile));
        Assert.False(reward.activeSelf);
    }

    [Fact]
    public void ATileStartingBrokenWaitsToRegrowWhileMaddiStandsInIt()
    {
        // It stays broken for 180 frames, well past its 1 s regrow time, while Maddi is in its
        // space. After she walks out, it is back at stage 2 within 70 frames.
        TileDestruct tile = Tile(0f, ("m_StartDestroyed", true));
        Host.Step(180);
        Assert.Equal((0, false), Shown(tile));
        Hold("Horizontal", 1f, 30);
        Host.Step(70);
        Assert.Equal((2, true), Shown(tile));
    }

    [Fact]
    public void ATimedTriggerStartsAnArenaOnceAndLeavesItFinished()
    {
        // One enemy from one spawner that spawns every 0.5 s. The timer fires after 0.5 s.
        ArenaFrenzy arena = Arena(1, out List<GenericSpawner> spawners, 0.5f);
        GameObject timer = Level.Make("Timer", 0f, 0f);
        Level.Add<TimedTrigger>(timer, ("m_MinWaitTime", 0.5f), ("m_MaxWaitTime", 0.5f), ("m_ArenaFrenzy", arena));
        timer.SetActive(true);
        Host.Step(20);
        // 20 frames are too soon for the timer to have fired.
        Assert.False(arena.isActivated());
        Host.Step(80);
        GameObject skele = Assert.Single(Live("Skele"));
        skele.SetActive(false);
        // Once the one skeleton is beaten the arena is complete. Though the timer may fire again,
        // the arena is not restarted and its spawner stays off.
        Host.Step(120);
        Assert.True(arena.isCompleted());
        Assert.Empty(Live("Skele"));
        Assert.False(spawners[0].gameObject.activeSelf);
    }

    [Fact]
    public void ARandSpawnTriggerHoldsItsSpawnsWhileTheGameIsPaused()
    {
        RandSpawnTrigger bats = BatArea();
        // AllowSpawn(true) enables spawning directly, without a zone.
        bats.AllowSpawn(true);
        // Pause is pressed twice. The first press stops the clock, so 120 frames bring no bats;
        // the second resumes it and bats appear within 60 frames.
        Press("Pause");
        Host.Step(120);
        Assert.Empty(Live("Bat"));
        Press("Pause");
        Host.Step(60);
        Assert.NotEmpty(Live("Bat"));
    }
}
