/*
 * Xunit tests that build small scenes in code, step them frame by frame, and check what the game's
 * triggers, spawners, pickups, snow storms and enemy shots leave behind: positions, velocities,
 * sprite alpha, active state and printed audio names. Helpers make pooled prefabs, list live
 * objects by name sorted by x, and capture console output with the "[audio] " prefix stripped. The
 * constructor clears the static pause, cutscene, slow-motion, enemy-pause and arcade-music flags
 * first, so every test starts from the same shared state whatever the previous test set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EZObjectPools;
using UnityEngine;
using Xunit;

public class TriggersAndPickupsTests : SceneTest
{
    public TriggersAndPickupsTests()
    {
        // These setters are static, so their values outlive a test; resetting them here keeps one
        // test's cutscene or pause from changing another's results.
        EZObjectPool.setPaused(false);
        EZObjectPool.setCutscene(false);
        EZObjectPool.setSlowMo(false);
        EZObjectPool.setEnemyPaused(false);
        AppMaster.SetIfArcadeMusic(false);
    }

    // A prefab built in code (registered, so kept out of the scene) and a shared pool of it, made as the game's code makes them.
    static GameObject Pool(string prefab, string pool, int size, bool body = false)
    {
        // Tests find spawned copies with Live by this name, so they depend on pooled instances
        // keeping the prefab's name.
        var p = new GameObject(prefab);
        Resources.Add(prefab, p);
        // The Rigidbody2D is only needed where a test asserts the velocity a spawner gives.
        if (body) p.AddComponent<Rigidbody2D>();
        // The size caps how many objects can be live at once; the exhausted-pool test uses a size
        // of 2 to make a spawner run out.
        EZObjectPool.CreateObjectPool(p, pool, size, false, true, true);
        return p;
    }

    // The active objects of that name, left to right.
    static List<GameObject> Live(string name)
    {
        // FindObjectsOfType skips inactive objects, so pooled objects that are put away drop out;
        // sorting by x makes indexed asserts such as bats[0] stable.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(g => g.name == name).OrderBy(g => g.transform.position.x).ToList();
    }

    // What the action printed: "[audio] NAME" lines give NAME, other lines stay whole.
    static List<string> Output(Action act)
    {
        // Console.Out is restored in finally so a failing action cannot leave later tests writing
        // into a discarded StringWriter.
        TextWriter old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { act(); } finally { Console.SetOut(old); }
        // Example: "[audio] Chime\r\n[audio] Cave-Orchestral\n" becomes ["Chime",
        // "Cave-Orchestral"]; Trim removes the '\r', blank lines are dropped, and Substring(8)
        // cuts the 8-character "[audio] " prefix.
        return w.ToString().Split('\n').Select(l => l.Trim()).Where(l => l != "")
            .Select(l => l.StartsWith("[audio] ") ? l.Substring(8) : l).ToList();
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + " but was " + actual);
    }

    [Fact]
    public void TriggerSpawnPlacesPooledObjectsAtItsPointsWithItsVelocity()
    {
        Pool("Bat", "Bats", 4, body: true);
        var perch = Make("Perch", 10f, 0f);
        var ledge = Make("Ledge", 20f, 0f);
        var hidden = Make("Hidden", 30f, 0f);
        hidden.SetActive(false);
        // Expected points: the cave itself (2,1) plus offset (0,1) gives (2,2); perch (10,0) gives
        // (10,1); ledge gives (20,1); the inactive hidden point gets no bat, so three bats.
        // m_FlipXDir turns velocity (3,4) into (-3,4).
        var cave = Add<TriggerSpawn>(Make("BatCave", 2f, 1f), ("m_SpawnFromSharedPool", "Bats"), ("m_SpawnAtOther", perch),
            ("m_SpawnAtMulti", new List<GameObject> { ledge, hidden }), ("m_SpawnOffset", new Vector3(0f, 1f, 0f)),
            ("m_AddRigidbodyVel", true), ("m_Vel", new Vector2(3f, 4f)), ("m_FlipXDir", true),
            ("m_PlaySound", true), ("m_SoundToPlay", "BatScreech"));
        // Nothing is live after a plain step, so spawning happens on Trigger, not on start.
        Host.Step();
        Assert.Empty(Live("Bat"));
        // The trigger and the next step both run inside Output so the screech is captured.
        var heard = Output(() => { cave.Trigger(); Host.Step(); });
        var bats = Live("Bat");
        Assert.Equal(3, bats.Count);
        Near(new Vector3(2f, 2f, 0f), bats[0].transform.position);
        Near(new Vector3(10f, 1f, 0f), bats[1].transform.position);
        Near(new Vector3(20f, 1f, 0f), bats[2].transform.position);
        Assert.All(bats, b => Assert.Equal(new Vector2(-3f, 4f), b.GetComponent<Rigidbody2D>().velocity));
        Assert.Equal(new[] { "BatScreech" }, heard);
    }

    [Fact]
    public void TriggerMultiSpawnPlacesOneFromEachPoolAtEachPoint()
    {
        Pool("Coin", "Coins", 3, body: true);
        Pool("Gem", "Gems", 3, body: true);
        var lid = Make("Lid", -5f, 0f);
        // With random spawning off, each pool places one object at each point; the points are the
        // chest (x 0) and the lid (x -5), so Coin and Gem each appear at -5 and 0.
        var chest = Add<TriggerMultiSpawn>(Make("Chest", 0f, 0f), ("m_SpawnFromSharedPools", new List<string> { "Coins", "Gems" }),
            ("m_SpawnRandomly", false), ("m_SpawnAtOther", lid), ("m_AddRigidbodyVel", true), ("m_Vel", new Vector2(2f, 6f)));
        Host.Step();
        chest.Trigger();
        Host.Step();
        // HasTriggered reports a completed spawn; the missing-pool test shows it staying false.
        Assert.True(chest.HasTriggered());
        foreach (string loot in new[] { "Coin", "Gem" })
        {
            var found = Live(loot);
            Assert.Equal(new[] { -5f, 0f }, found.Select(g => g.transform.position.x));
            Assert.All(found, g => Assert.Equal(new Vector2(2f, 6f), g.GetComponent<Rigidbody2D>().velocity));
        }
    }

    [Fact]
    public void TriggerSoundOrMusicEventPlaysItsSoundsOnceUntilReset()
    {
        var bell = Add<TriggerSoundOrMusicEvent>(Make("Bell"), ("m_PlaySound", true), ("m_SoundToPlay", "Chime"),
            ("m_PlayMusic", true), ("m_MusicToPlay", "Cave"));
        var heard = Output(() =>
        {
            Host.Step();
            // The second ActivateTrigger comes while the event has already fired, so it is held
            // rather than played; the three extra steps show nothing more is printed.
            bell.ActivateTrigger();
            Host.Step();
            bell.ActivateTrigger();
            Host.Step(3);
        });
        // The music prints as "Cave-Orchestral", the name the test expects while arcade music is
        // off from the constructor.
        Assert.Equal(new[] { "Chime", "Cave-Orchestral" }, heard);
        // Setting m_Reset re-arms the event, and the held second trigger then plays both sound and
        // music again.
        heard = Output(() => { Host.Set(bell, "m_Reset", true); Host.Step(); });
        Assert.Equal(new[] { "Chime", "Cave-Orchestral" }, heard); // the held second trigger goes off once reset
    }

    [Fact]
    public void WeaponPickupLandsSettlesFlashesAndDisappears()
    {
        Box(Make("Ground", 0f, 0f), 10f, 1f);
        var sword = Make("Sword", 0f, 2f);
        var sprite = sword.AddComponent<SpriteRenderer>();
        Box(sword, 0.5f, 0.5f);
        var body = sword.AddComponent<Rigidbody2D>();
        // Timings for the flash and removal; the steps below check the result: settled and opaque
        // after 110 steps, transparent 15 steps later, opaque 10 later, inactive 60 after that.
        var pickup = Add<WeaponPickup>(sword, ("m_FlashTime", 2f), ("m_FlashDelay", 0.15f), ("m_DieTime", 3f));
        // The pickup sits on the PhysicsGroundCheck layer while airborne; once settled it is layer
        // 0 and kinematic.
        Assert.Equal(LayerMask.NameToLayer("PhysicsGroundCheck"), sword.layer);
        pickup.SetVel(0f, 4f);
        Host.Step(30);
        Assert.True(sword.transform.position.y > 2.5f, "tossed up");
        Assert.False(body.isKinematic);
        Host.Step(80);
        // 0.75 matches a 1-high ground centred at 0 (top at 0.5) plus half the 0.5-high sword.
        Assert.Equal(0.75f, sword.transform.position.y, 3);
        Assert.True(body.isKinematic);
        Assert.Equal(0, sword.layer);
        Assert.Equal(1f, sprite.color.a);
        Host.Step(15);
        Assert.Equal(0f, sprite.color.a);
        Host.Step(10);
        Assert.Equal(1f, sprite.color.a);
        Assert.True(sword.activeSelf);
        Host.Step(60);
        Assert.False(sword.activeSelf);

        // Re-enabling must restart the flash cycle: 125 steps later the sprite is again at alpha
        // 0.
        sword.SetActive(true); // handed out again, as a pool reuses it
        Host.Step(125);
        Assert.Equal(0f, sprite.color.a);
        // Disabling while flashed out and re-enabling must bring alpha back to 1 on the next step,
        // or a reused sword could come back invisible.
        sword.SetActive(false); // put away while flashed out
        sword.SetActive(true);
        Host.Step();
        Assert.Equal(1f, sprite.color.a);
    }

    [Fact]
    public void CoinPickupScattersFallsIsRemovedWithAnExplosionAndJumpsAgainWhenReused()
    {
        // The camera at y 4 with size 10 keeps the coin at x 0 on screen; the later test shows an
        // off-screen coin falls instead of jumping.
        Make("Camera", 0f, 4f).AddComponent<Camera>().orthographicSize = 10f;
        Pool("Puff", "pickupExplode1", 2);
        Box(Make("Ground", 0f, 0f), 200f, 1f);
        var coinObj = Make("Coin", 0f, 0.75f);
        coinObj.AddComponent<SpriteRenderer>();
        Box(coinObj, 0.5f, 0.5f);
        var body = coinObj.AddComponent<Rigidbody2D>();
        var anim = coinObj.AddComponent<Animator>();
        var coin = Add<CoinPickup>(coinObj, ("m_SpawnMaxVel", new Vector2(2f, 15f)));
        anim.Play("default");
        Host.Step();
        // The expected launch is exactly 10 upward with a random x inside ±2.
        Assert.Equal(10f, body.velocity.y, 3);
        Assert.InRange(body.velocity.x, -2f, 2f);
        Host.Step(20);
        Assert.True(coinObj.transform.position.y > 3f, "jumped");
        // After landing the Fall flag is set, but no Puff appears yet: removal waits for the fall
        // animation to end.
        Host.Step(450);
        Assert.True(anim.GetBool("Fall"));
        Assert.Empty(Live("Puff"));
        anim.Play("fell");
        // Marking the "fell" animation finished makes the coin disable itself and take a Puff from
        // pickupExplode1 at its position.
        Host.Set(coin, "m_Anim_Finished", true);
        Host.Step();
        Assert.False(coinObj.activeSelf);
        Near(coinObj.transform.position, Assert.Single(Live("Puff")).transform.position);

        // A reused coin must jump again with the same launch velocity.
        coinObj.transform.position = new Vector3(0f, 0.75f, 0f); // handed out again, as a pool reuses it
        coinObj.SetActive(true);
        anim.Play("default");
        Host.Step();
        Assert.Equal(10f, body.velocity.y, 3);
        Assert.InRange(body.velocity.x, -2f, 2f);
    }

    // The snowflake prefab the storms load: a WeatherFXObj with its "sprite" child.
    static void SnowflakePrefab(params (string field, object value)[] fields)
    {
        var flake = new GameObject("snowfx");
        // The path under Resources is the one the storms load the flake from.
        Resources.Add("WeatherFX/snowfx", flake);
        flake.AddComponent<SpriteRenderer>();
        // Tests look this child up by the name "sprite" to check whether it is still drawn.
        Make("sprite", parent: flake.transform).AddComponent<SpriteRenderer>();
        Add<WeatherFXObj>(flake, fields);
    }

    /// <summary>
    /// Only active flakes are found, so counts are of live flakes.
    /// </summary>
    static List<WeatherFXObj> Flakes() { return UnityEngine.Object.FindObjectsOfType<WeatherFXObj>().ToList(); }

    [Fact]
    public void SnowStormSpawnsFlakesUpToItsCapAndTheFlakesStopOnTheGround()
    {
        SnowflakePrefab(("m_WhatIsGround", (LayerMask)LayerMask.GetMask("Ground")), ("m_SlowAngle", 40f));
        var ground = Make("Ground", 0f, 0f);
        ground.layer = LayerMask.NameToLayer("Ground");
        Box(ground, 100f, 1f);
        var cam = Make("Camera", 0f, 0f);
        // The span runs from x -2 to 2 around the tracked camera, flakes start at y 3, and at most
        // 20 exist; the first step gives 7 to 16 flakes at y 3, later steps fill to exactly 20.
        Add<SnowStormFX>(Make("Storm", 0f, 0f), ("m_Left_X", 2f), ("m_Right_X", 2f), ("m_Top_Y", 3f), ("m_Start_Top_Y", 3f),
            ("m_Start_Layers", 1), ("m_MaxSnowObjs", 20), ("trackObj", cam));
        Host.Step();
        Assert.InRange(Flakes().Count, 7, 16);
        Assert.All(Flakes(), f => Assert.InRange(f.transform.position.x, -2f, 2f));
        Assert.All(Flakes(), f => Assert.Equal(3f, f.transform.position.y, 3));
        Host.Step(100);
        var flakes = Flakes();
        Assert.Equal(20, flakes.Count);
        var landed = flakes.Select(f => f.transform.position).ToList();
        // Landed flakes lie near the ground's top at 0.5, and the following 10 steps neither move
        // them nor add any.
        Assert.All(landed, p => Assert.InRange(p.y, 0.4f, 0.61f));
        Host.Step(10);
        Assert.Equal(landed, flakes.Select(f => f.transform.position));
        Assert.Equal(20, Flakes().Count);
    }

    // An enemy shot prefab with its hit point, pooled like the game's shooters do, and the hit-spark pool it breaks into.
    static EnemyProjectile Shoot(float x, int dir)
    {
        // The first call in a test builds the shot prefab and both pools; later calls reuse the
        // EnemyShots pool.
        if (EZObjectPool.GetSharedPool("EnemyShots") == null)
        {
            var shot = new GameObject("Shot");
            Resources.Add("Shot", shot);
            shot.AddComponent<SpriteRenderer>();
            Box(shot, 0.5f, 0.5f, trigger: true);
            shot.AddComponent<Rigidbody2D>().isKinematic = true;
            // The WepHit child sits 0.3 ahead of the shot.
            Make("WepHit", 0.3f, 0f, shot.transform);
            Add<EnemyProjectile>(shot, ("m_SpawnBrokenOnDie", true));
            EZObjectPool.CreateObjectPool(shot, "EnemyShots", 3, false, true, true);
            Pool("Spark", "WeaponHit", 3);
        }
        EZObjectPool.GetSharedPool("EnemyShots").TryGetNextObject(new Vector3(x, 0f, 0f), Quaternion.identity, out GameObject obj);
        var projectile = obj.GetComponent<EnemyProjectile>();
        // Direction 0 flies toward +x and 1 toward -x, as the two shots in the test show.
        projectile.SetupProjectile(dir, false);
        return projectile;
    }

    [Fact]
    public void EnemyProjectileFliesDiesOnAWallAndPlaysItsDeathSoundInAKillZone()
    {
        var wall = Make("Wall", 5f, 0f);
        wall.layer = LayerMask.NameToLayer("Walls");
        Box(wall, 1f, 4f);
        var shot = Shoot(0f, 0);
        Host.Step(4);
        // Four steps carry the shot from 0 to 2.
        Assert.Equal(2f, shot.transform.position.x, 3);
        Host.Step(6);
        Assert.False(shot.gameObject.activeSelf);
        // The shot dies on the wall and breaks into one Spark at (4.8, 0).
        Near(new Vector3(4.8f, 0f, 0f), Assert.Single(Live("Spark")).transform.position);

        var pit = Make("Pit", -3f, 0f);
        // A trigger box tagged KillZone at x -3 stops the left-flying shot, prints ENEMYPROJDIE,
        // and leaves a second Spark.
        pit.tag = "KillZone";
        Box(pit, 1f, 4f, trigger: true);
        var heard = Output(() => { shot = Shoot(0f, 1); Host.Step(10); });
        Assert.False(shot.gameObject.activeSelf);
        Assert.True(shot.transform.position.x < -2f);
        Assert.Equal(new[] { "ENEMYPROJDIE" }, heard);
        Assert.Equal(2, Live("Spark").Count);
    }

    // ---- rules and branches the jobs rest on ----

    [Fact]
    public void TriggerSpawnFiresOnceUntilResetOrEveryTimeWhenRepeating()
    {
        Pool("Bat", "Bats", 10, body: true);
        var once = Add<TriggerSpawn>(Make("Once", 0f, 0f), ("m_SpawnFromSharedPool", "Bats"));
        // With m_TriggerOnce off, this spawner fires on every Trigger.
        var again = Add<TriggerSpawn>(Make("Again", 50f, 0f), ("m_SpawnFromSharedPool", "Bats"), ("m_TriggerOnce", false));
        var chest = Add<TriggerMultiSpawn>(Make("Chest", 100f, 0f), ("m_SpawnFromSharedPools", new List<string> { "Bats" }), ("m_SpawnRandomly", false));
        Host.Step();
        // Three rounds: once spawns 1 at x 0, again spawns 3 at x 50, the chest spawns 1 at x 100.
        for (int i = 0; i < 3; i++)
        {
            once.Trigger();
            again.Trigger();
            chest.Trigger();
            Host.Step();
        }
        Assert.Single(Live("Bat"), b => b.transform.position.x == 0f);
        Assert.Equal(3, Live("Bat").Count(b => b.transform.position.x == 50f));
        // m_ResetTrigger re-arms the one-shot spawner for a second bat.
        Host.Set(once, "m_ResetTrigger", true);
        Host.Step();
        once.Trigger();
        Host.Step();
        Assert.Equal(2, Live("Bat").Count(b => b.transform.position.x == 0f));
        // Disabling and re-enabling re-arms it too, giving a third.
        once.gameObject.SetActive(false);
        once.gameObject.SetActive(true);
        once.Trigger();
        Host.Step();
        Assert.Equal(3, Live("Bat").Count(b => b.transform.position.x == 0f));
        // Trigger(true) bypasses once-only for both spawners: a fourth bat at 0 and a second at
        // 100.
        once.Trigger(true); // told to ignore its trigger-once, each spawns again
        chest.Trigger(true);
        Host.Step();
        Assert.Equal(4, Live("Bat").Count(b => b.transform.position.x == 0f));
        Assert.Equal(2, Live("Bat").Count(b => b.transform.position.x == 100f));
    }

    [Fact]
    public void SpawnersPlaceOnlyWhatAnExhaustedPoolHasAndNothingFromAMissingPool()
    {
        Pool("Bat", "Bats", 2, body: true);
        var points = new List<GameObject> { Make("P1", 10f, 0f), Make("P2", 20f, 0f) };
        // The cave and two points want three bats from a pool of two, so the expected result is
        // bats at x 0 and 10 only.
        var cave = Add<TriggerSpawn>(Make("Cave", 0f, 0f), ("m_SpawnFromSharedPool", "Bats"), ("m_SpawnAtMulti", points),
            ("m_AddRigidbodyVel", true), ("m_TriggerOnce", false));
        var lost = Add<TriggerSpawn>(Make("Lost"), ("m_SpawnFromSharedPool", "Nope"));
        var chest = Add<TriggerMultiSpawn>(Make("Chest"), ("m_SpawnFromSharedPools", new List<string> { "Bats", "Nope" }), ("m_SpawnRandomly", false));
        var log = Output(() => Host.Step());
        // The first step prints one error each for the two spawners naming the missing pool
        // "Nope".
        Assert.Equal(new[] { "ERROR: No existing pool found for Nope", "ERROR: No existing pool found for Nope" }, log);
        lost.Trigger();
        chest.Trigger();
        cave.Trigger();
        Host.Step();
        Assert.Equal(new[] { 0f, 10f }, Live("Bat").Select(b => b.transform.position.x));
        // The chest lists "Nope" among its pools, and it is expected not to count as triggered.
        Assert.False(chest.HasTriggered());
        // Putting a bat away frees it, and the repeating cave places it again, so positions stay 0
        // and 10.
        Live("Bat")[0].SetActive(false);
        cave.Trigger();
        Host.Step();
        Assert.Equal(new[] { 0f, 10f }, Live("Bat").Select(b => b.transform.position.x));
    }

    [Fact]
    public void TriggerMultiSpawnRandomlySpawnsFromMinimumToMaximum()
    {
        Pool("Coin", "Coins", 10, body: true);
        Pool("Gem", "Gems", 10, body: true);
        // With minimum and maximum both 3, random mode spawns exactly three items across both
        // pools.
        var chest = Add<TriggerMultiSpawn>(Make("Chest"), ("m_SpawnFromSharedPools", new List<string> { "Coins", "Gems" }),
            ("m_MinimumSpawn", 3), ("m_MaximumSpawn", 3));
        Host.Step();
        chest.Trigger();
        Host.Step();
        Assert.Equal(3, Live("Coin").Count + Live("Gem").Count);
    }

    [Fact]
    public void TriggerSoundOrMusicEventWaitsOutACutsceneAndItsCooldown()
    {
        var door = Add<TriggerSoundOrMusicEvent>(Make("Door"), ("m_PlayOtherAudio", true), ("m_OtherFile", "Creak"),
            ("m_OtherType", "Door"), ("m_PauseOnCutscene", true), ("m_ResetOnCooldown", true), ("m_Cooldown", 0.5f));
        var heard = Output(() =>
        {
            // A trigger during a cutscene plays nothing while m_PauseOnCutscene holds it; the
            // first step after the cutscene ends prints one line.
            EZObjectPool.setCutscene(true);
            door.ActivateTrigger();
            Host.Step(5);
            EZObjectPool.setCutscene(false);
        });
        Assert.Empty(heard);
        Assert.Single(Output(() => Host.Step()));
        door.ActivateTrigger();
        Assert.Empty(Output(() => Host.Step())); // the cooldown runs from the first trigger too
        // A trigger still in cooldown is held: nothing for 20 steps, then Creak within the next
        // 20.
        door.ActivateTrigger();
        Assert.Empty(Output(() => Host.Step(20)));
        Assert.Equal(new[] { "Creak" }, Output(() => Host.Step(20)));
    }

    [Fact]
    public void CoinPickupFallsAtOnceWhenItMayNotJumpAndGoesWhenItStraysTooFar()
    {
        Pool("Puff", "pickupExplode1", 2);
        GameObject MakeCoin(float x, params (string, object)[] fields)
        {
            var go = Make("Coin", x, 0f);
            go.AddComponent<SpriteRenderer>();
            // A kinematic body keeps each coin where it is made unless its own code moves it.
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            var anim = go.AddComponent<Animator>();
            Add<CoinPickup>(go, fields);
            anim.Play("default");
            return go;
        }
        Make("Camera").AddComponent<Camera>();
        // With m_Jumps off the coin falls on the first step with no vertical velocity.
        var still = MakeCoin(0f, ("m_Jumps", false));
        // At x 60 the coin is off the default camera's view and falls at once as well.
        var offScreen = MakeCoin(60f);
        var stray = MakeCoin(1f, ("m_MaxDistFromStart", 5f), ("m_ExplodeOnDeath", false));
        Host.Step();
        Assert.True(still.GetComponent<Animator>().GetBool("Fall"));
        Assert.Equal(0f, still.GetComponent<Rigidbody2D>().velocity.y);
        Assert.True(offScreen.GetComponent<Animator>().GetBool("Fall"));
        Assert.False(stray.GetComponent<Animator>().GetBool("Fall"));
        // Moving the coin from 1 to 7 puts it 6 from its start, past m_MaxDistFromStart 5, so it
        // is removed; m_ExplodeOnDeath off means no Puff.
        stray.transform.position = new Vector3(7f, 0f, 0f);
        Host.Step();
        Assert.False(stray.activeSelf);
        Assert.Empty(Live("Puff"));
    }

    [Fact]
    public void OldSnowStormSpawnsEveryFrameAndFastSnowSpawnsMoreFromANarrowerSpan()
    {
        SnowflakePrefab(("m_Detect_On_Floor", false));
        var cam = Make("Camera", 0f, 0f);
        var storm = Add<SnowStormFXOLD>(Make("Storm", 0f, 0f), ("m_Left_X", 10f), ("m_Right_X", 10f), ("m_Top_Y", 5f),
            ("m_Spawn_On_Start", false), ("m_Fast_Fall", true), ("m_Fast_Spawn_Amount", 3), ("m_Fast_Shrink_X", 15f), ("trackObj", cam));
        Host.Step(50);
        // Fast fall spawns m_Fast_Spawn_Amount 3 flakes each step: 50 steps give 150.
        Assert.Equal(150, Flakes().Count);
        Host.Step();
        var newest = Flakes().Skip(150).ToList();
        Assert.Equal(3, newest.Count);
        // The expected range for the newest three is x 5 to 10.
        Assert.All(newest, f => Assert.InRange(f.transform.position.x, 5f, 10f));
        storm.TriggerSnow();
        Host.Step();
        // The bounds, 192 to 246, allow TriggerSnow's burst plus that step's three regular flakes
        // on top of 153.
        Assert.InRange(Flakes().Count, 153 + 6 * 6 + 3, 153 + 6 * 15 + 3);
    }

    [Fact]
    public void SnowflakesFallThroughThePlayerAndTriggersAndVanishAfterLanding()
    {
        // Slow angle 90 and zero sway make the flake fall straight down.
        SnowflakePrefab(("m_WhatIsGround", (LayerMask)LayerMask.GetMask("Ground")), ("m_SlowAngle", 90f), ("m_MaxSway", 0f));
        int ground = LayerMask.NameToLayer("Ground");
        var player = Make("Maddi", 0f, 2f);
        player.tag = "Player";
        var water = Make("Water", 0f, 1f);
        var floor = Make("Floor", 0f, 0f);
        foreach (var go in new[] { player, water, floor })
        {
            go.layer = ground;
            // All three boxes are on the Ground layer, but the flake must pass the Player-tagged
            // box and the trigger water box and stop only on the floor.
            Box(go, 4f, 0.2f, trigger: go == water);
        }
        var storm = Add<SnowStormFXOLD>(Make("Storm", 0f, 0f), ("m_Left_X", 0f), ("m_Right_X", 0f), ("m_Top_Y", 3f),
            ("m_Spawn_On_Start", false), ("m_C2_Style_Snow", false));
        Host.Step();
        // Disabling the storm after one step leaves exactly one flake to follow.
        storm.enabled = false;
        var flake = Assert.Single(Flakes());
        var sprite = flake.transform.Find("sprite").GetComponent<SpriteRenderer>();
        Host.Step(60);
        // The expected rest height is around the floor's top at 0.1, and 130 steps later its
        // sprite child is no longer drawn.
        Assert.InRange(flake.transform.position.y, 0.1f, 0.21f);
        Assert.True(sprite.enabled);
        Host.Step(130);
        Assert.False(sprite.enabled);
    }
}
