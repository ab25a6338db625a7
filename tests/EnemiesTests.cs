/*
 * Exercises several enemy scripts beside the real Maddi in the start's level, each test laying out
 * one or two foes with Foe and then driving time with Host.Step, where each step is one 1/60 s
 * frame, so 60 steps make a second. Foe adds every component the script reads before the script
 * itself and activates the object last, so the script first runs with its player and fields
 * already set. Maddi's own attacks go through Throw, while HitOnce puts a single sword or shot on
 * a foe and returns its HP once the flash is over. A bare Sounds() call clears the heard names
 * before an action, so the next call holds only that action's sounds.
 */
using Type = System.Type;
using System.Linq;
using EZObjectPools;
using UnityEngine;
using Xunit;

// The flying, shooting, one-hit and worm enemies, each beside the real Maddi in the start's level:
// RegularFlyer, SwoopingFlyer, MovingDamageEnemy, DieAnimEndOrDamage, PlanterShooter1 with StaticShooter, stg1Worm.
public class EnemiesTests : MaddiTest
{

    // An enemy as its prefab is laid out beside her: tagged "Enemy", a sprite, an animator, a trigger, its DamageStatus,
    // the child its script looks up, then the script with Maddi as its player and its fields.
    static Component Foe(Type script, string name, float x, float y, string child, params (string field, object value)[] fields)
    {
        // The order of steps matters: the tag, sprite, animator, trigger box, DamageStatus and
        // named child all exist before the script is added, and SetActive comes last, after
        // m_Player and the field values are set.
        GameObject go = Level.Make(name, x, y, null, "Enemy");
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        Level.Box(go, 1f, 1f, true);
        go.AddComponent<DamageStatus>();
        // The child sits 0.5 above the foe's origin; a bat made at y 1 rises to 1.5 when it
        // launches, and a plant at y 0.5 fires from y 1.
        if (child != null) Level.Make(child, 0f, 0.5f, go.transform).SetActive(true);
        Component c = go.AddComponent(script);
        // Only a script whose type has a non-public instance field m_Player gets her object, found
        // by the Player tag; for any other script this is skipped.
        if (script.GetField("m_Player", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
            Host.Set(c, "m_Player", GameObject.FindWithTag("Player"));
        Level.Set(c, fields);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// A typed wrapper that only casts the component the untyped Foe returns.
    /// </summary>
    static T Foe<T>(string name, float x, float y, string child, params (string field, object value)[] fields) where T : Component
    {
        return (T)Foe(typeof(T), name, x, y, child, fields);
    }

    // Maddi attacks as her animation would, at its throw frame: she throws her weapon (or shoots her wand) ahead.
    // Another attack needs her back out of the attack state for a while first.
    void Throw(int idleFrames = 0)
    {
        // The first attack needs no wait, so idleFrames defaults to 0; a follow-up attack passes
        // 20 so she stays out of the attack state long enough.
        Anim.Play("Idle"); Host.Step(idleFrames);
        Attack();
    }


    /// <summary>
    /// The two starting x values set when each flyer wakes: 15 is just beyond her 14-unit reach,
    /// and 11.5 is just out of view.
    /// </summary>
    [Theory]
    [InlineData(typeof(RegularFlyer), 15f)]  // wakes when she comes within 14 across
    [InlineData(typeof(SwoopingFlyer), 11.5f)] // wakes when it comes into view
    public void AFlyerWakesAsMaddiNearsLaunchesSwoopsAtHerAndDiesToHerWeaponWithSoulsTreasureAndScore(Type type, float x)
    {
        Transform bat = Foe(type, "Bat", x, 1f, "LaunchOffset").transform;
        Animator anim = bat.GetComponent<Animator>();
        Host.Step();
        Assert.False(anim.GetBool("Awake"));
        Hold("Horizontal", 1f, 20);
        Host.Step(20);
        Assert.True(anim.GetBool("Awake"));
        anim.Play("launch");
        // 122 frames is a little over the 120 frames of its 2 s launch time.
        Host.Step(122); // its launch time, 2 s
        Assert.Equal(x, bat.position.x);
        Assert.Equal(1.5f, bat.position.y, 3); // up to its launch offset
        anim.Play("fly");
        Host.Step(30);
        Assert.True(anim.GetBool("Fly"));
        Assert.InRange(bat.position.x, x - 4.5f, x - 3.5f);
        Assert.InRange(bat.position.y, 0.9f, 1.2f); // dipping along its curve
        int score = maddi.getScore();
        Sounds();
        Throw();
        Host.Step(20);
        Assert.True(anim.GetBool("Death"), type.Name + " at " + bat.position + " maddi " + At);
        Assert.Equal("Untagged", bat.tag);
        Assert.Equal(new[] { "MaddiAttack", "EnemyDying" }, Sounds());
        // Seeding Random fixes the treasure roll, so the soul and the one to three small coins
        // asserted below always come out the same.
        Random.InitState(1); // a treasure roll of small coins
        // 42 frames is 0.7 s at 60 frames a second.
        Host.Step(42); // its death time, 0.7 s
        Assert.False(bat.gameObject.activeSelf);
        Assert.Equal(score + 100, maddi.getScore());
        Assert.Equal(new[] { "SpawnSouls", "EnemyDie" }, Sounds());
        Assert.Single(Live("Soul1"));
        Assert.InRange(Live("Coin101").Length, 1, 3);
    }

    [Fact]
    public void MovingDamageEnemyMovesOnceSeenAndNearFlashesAndLosesHPPerHitAndDiesAfterItsDeathTime()
    {
        // Two HP make the second hit the killing one, and a sleep distance of 11 with the ghost at
        // 11.5 keeps it still until she walks nearer.
        var ghost = Foe<MovingDamageEnemy>("Ghost", 11.5f, 1f, null, ("m_HP", 2), ("m_DeathTime", 0.5f), ("m_Flash_Time", 0.5f),
            ("m_HasMoveSine", false), ("m_Disable_At_Distance", true), ("m_Sleep_Distance", 11f));
        Host.Set(ghost.GetComponent<MoveAngle>(), "m_Angle", 180f);
        SpriteRenderer sprite = ghost.GetComponent<SpriteRenderer>();
        Host.Step(10);
        Assert.Equal(11.5f, ghost.transform.position.x); // not yet seen
        Hold("Horizontal", 1f, 20);
        Host.Step(10);
        Assert.True(ghost.transform.position.x < 11.45f, "moves toward her from " + ghost.transform.position.x);
        Sounds();
        Throw();
        Host.Step(25);
        Assert.Equal(1, Get(ghost, "m_HP"));
        Assert.Equal("Untagged", ghost.tag);
        Assert.Equal(new[] { "MaddiAttack", "EnemyHit" }, Sounds());
        var alphas = new System.Collections.Generic.HashSet<float>();
        // Sampling alpha over 20 frames collects exactly 0 and 1, so the flash switches between
        // fully hidden and fully shown with nothing in between.
        for (int i = 0; i < 20; i++) { Host.Step(); alphas.Add(sprite.color.a); }
        Assert.Equal(new[] { 0f, 1f }, alphas.OrderBy(a => a)); // flashing
        Host.Step(20);
        Assert.Equal("Enemy", ghost.tag);
        Assert.Equal(1f, sprite.color.a);
        int score = maddi.getScore();
        Throw(20);
        Host.Step(25);
        Assert.Equal(0, Get(ghost, "m_HP"));
        Assert.True(ghost.GetComponent<Animator>().GetBool("Death"));
        Assert.False(ghost.GetComponent<MoveAngle>().isMoving());
        Assert.Contains("EnemyDying", Sounds());
        // 30 frames is its 0.5 s death time; score and the soul and die sounds only come once that
        // time is up.
        Host.Step(30); // its death time, 0.5 s
        Assert.False(ghost.gameObject.activeSelf);
        Assert.Equal(score + 100, maddi.getScore());
        Assert.Equal(new[] { "SpawnSouls", "EnemyDie" }, Sounds());
    }

    [Fact]
    public void DieAnimEndOrDamageDiesAtOnceToAHitWithItsExplosionOrVanishesAtItsAnimationsEnd()
    {
        // Pop stands in front of her at x 3, so her throw hits it; Puff stands behind her at -3
        // and is never hit.
        var pop = Foe<DieAnimEndOrDamage>("Pop", 3f, 1f, null);
        var puff = Foe<DieAnimEndOrDamage>("Puff", -3f, 1f, null);
        Host.Step(2);
        int score = maddi.getScore();
        Sounds();
        Throw();
        Host.Step(8);
        Assert.False(pop.gameObject.activeSelf);
        Assert.Equal(score + 100, maddi.getScore());
        Assert.Equal(new[] { "MaddiAttack", "SpawnSouls", "EnemyDie" }, Sounds());
        Transform boom = Assert.Single(Live("explode1")).transform;
        Assert.Equal(new Vector3(3f, 0.5f, 0f), boom.position);
        Assert.True(puff.gameObject.activeSelf);
        // Setting the flag that its animation's end sets makes Puff vanish with no score and no
        // sound, unlike Pop, which was killed by a hit.
        Host.Set(puff, "m_Anim_Finished", true);
        Host.Step();
        Assert.False(puff.gameObject.activeSelf);
        Assert.Equal(score + 100, maddi.getScore());
        Assert.Empty(Sounds());
    }

    [Fact]
    public void PlanterShooterUncoilsWhenMaddiIsInRangeTurnsToHerAndFiresItsPooledShotAtItsAngle()
    {
        // The shot prefab is built here and given to Resources.Add, which keeps it out of the
        // scene; the single live copy asserted later comes from it.
        GameObject shotPrefab = Level.Make("stg1PlantShot", 0f, 0f);
        Level.Box(shotPrefab, 0.5f, 0.5f, true);
        shotPrefab.AddComponent<Rigidbody2D>().isKinematic = true;
        foreach (Type t in new[] { typeof(SpriteRenderer), typeof(EnemyProjectile) }) shotPrefab.AddComponent(t);
        Resources.Add("stg1PlantShot", shotPrefab);
        // The plant at x -5 has a 4.5 sleep distance, so it stays coiled until she walks left for
        // 10 frames.
        var plant = Foe<PlanterShooter1>("Plant", -5f, 0.5f, "ShootOrigin", ("m_Disable_At_Distance", true), ("m_Sleep_Distance", 4.5f));
        StaticShooter shooter = plant.GetComponent<StaticShooter>();
        Host.Set(shooter, "m_Atk_Spawn_Weapon", true);
        Animator anim = plant.GetComponent<Animator>();
        Host.Step(2);
        Assert.True(anim.GetBool("Coiled"));
        Hold("Horizontal", -1f, 10);
        Host.Step(10);
        Assert.False(anim.GetBool("Coiled"));
        anim.Play("left");
        Host.Step(3);
        Assert.True(shooter.facingRight());
        Assert.False(anim.GetBool("FacingLeft"));
        // Facing right toward her, it aims at 315 degrees, down and to the right, which the shot's
        // path at the end of the test confirms.
        Assert.Equal(315f, shooter.getAngle());
        // The 115 steps stay short of its 2.5 s (150 frame) uncoil delay, and the 30 steps after
        // them pass it.
        Host.Step(115);
        Assert.False(anim.GetBool("Shoot")); // its uncoil delay is 2.5 s
        Host.Step(30);
        Assert.True(anim.GetBool("Shoot"));
        // Tagging the shoot state "atk" and playing it clears the Shoot flag; m_Can_Throw is then
        // set as the throw frame would set it, and the shot spawns one step later.
        anim.SetStateTag("shoot", "atk");
        anim.Play("shoot");
        Host.Step();
        Assert.False(anim.GetBool("Shoot"));
        Sounds();
        Host.Set(shooter, "m_Can_Throw", true);
        Host.Step();
        Transform shot = Assert.Single(Live("stg1PlantShot")).transform;
        Assert.Equal(new Vector3(-5f, 1f, 0f), shot.position);
        Assert.Equal(new[] { "EnemyShoot" }, Sounds());
        Host.Step(3);
        Assert.True(shot.position.x > -4.8f && shot.position.y < 0.8f, "flies down to her right: " + shot.position);
    }

    [Fact]
    public void TheWormBobsGrabsMaddiInReachHoldsHerInItsMouthAndKillsHerWhenItDives()
    {
        Host.Step();
        // The layer mask holds only her layer, one bit shifted by her layer number.
        var worm = Foe<stg1Worm>("Worm", -4.5f, 0f, "Mouth", ("m_PlayerLayer", (LayerMask)(1 << maddi.gameObject.layer)));
        MoveSine sine = worm.GetComponent<MoveSine>();
        Host.Set(sine, "m_MoveHorizontal", false);
        Host.Set(sine, "m_MoveAtStart", true);
        // Vertical only, starting at once with a 2 s period, so within 15 frames the worm has
        // bobbed above 0.3.
        Host.Set(sine, "m_Period", 2f);
        Transform mouth = worm.transform.Find("Mouth");
        Host.Step(15);
        Assert.True(worm.transform.position.y > 0.3f, "bobs up to " + worm.transform.position.y);
        Assert.False(maddi.isOverrided());
        Hold("Horizontal", -1f, 25);
        Assert.True(maddi.isOverrided());
        Assert.True(worm.GetComponent<Animator>().GetBool("HasPlayer"));
        Host.Step(25);
        // While held she is kept exactly at the mouth child's position, and she goes down with the
        // worm as it dives.
        Assert.Equal(mouth.position, At);
        Assert.True(worm.transform.position.y < 0f, "going down with her");
        Host.Step(25);
        Assert.False(maddi.isOverrided());
        Assert.Equal(0, maddi.getHP());
        Assert.True(Anim.GetBool("Dead"));
    }

    // The rules the jobs rest on.

    [Fact]
    public void AHitDuringTheFlashCountsOnlyWhenItEndsAndAnInvincibleEnemyKeepsItsHP()
    {
        // Speed 0 keeps the ghost in reach of both throws, and a 1 s flash is long enough for the
        // second throw to land inside it.
        var ghost = Foe<MovingDamageEnemy>("Ghost", 3.5f, 1f, null, ("m_HP", 3), ("m_HasMoveSine", false), ("m_Flash_Time", 1f));
        Host.Set(ghost.GetComponent<MoveAngle>(), "m_Speed", 0f);
        var wall = Foe<StaticShooter>("Stump", -3f, 1f, null, ("m_Invincible", true));
        Host.Step();
        Throw();
        Host.Step(15);
        Assert.Equal(2, Get(ghost, "m_HP"));
        Throw(20);
        Host.Step(15);
        // 15 + 20 + 15 frames is 50, which falls inside the 60-frame flash, so HP stays at 2; at
        // 80 frames the held hit counts and a new flash begins.
        Assert.Equal(2, Get(ghost, "m_HP")); // hit again while flashing
        Host.Step(30);
        Assert.Equal(1, Get(ghost, "m_HP")); // counted once the flash ended
        Assert.Equal("Untagged", ghost.tag); // and flashing again

        // Both a chomp of 3 and a pogo leave the invincible stump's HP at 1, and it stays alive
        // and active.
        wall.GetComponent<DamageStatus>().setChomped(true, 3);
        wall.GetComponent<DamageStatus>().setPogod(true);
        Host.Step();
        Assert.Equal(1, Get(wall, "m_HP"));
        Assert.False(wall.isDead());
        Assert.True(wall.gameObject.activeSelf);
    }

    // Puts her sword (a trigger tagged "Weapon", on a body) or a shot of her wand on the foe for a frame, takes it away and waits out
    // the foe's flash: the foe's HP after.
    static int HitOnce(Component foe, string name, bool shot, bool magic = false)
    {
        // The hit sits right on the foe for exactly one frame; the 60 frames after that are longer
        // than the 0.5 s flash the tests give it, so any pending hit has counted by the time HP is
        // read.
        Vector3 at = foe.transform.position;
        GameObject hit = shot ? (GameObject)Object.Instantiate(Resources.Load("Wand2Projectile"), at, Quaternion.identity)
            : Level.Box(Level.Make(name, at.x, at.y, null, "Weapon"), 1f, 0.5f, true).gameObject;
        // A shot comes from the Wand2Projectile prefab with its magic flag set here, while a sword
        // is a 1 by 0.5 trigger tagged Weapon.
        if (shot) hit.GetComponent<Projectile>().setMagic(magic);
        else hit.AddComponent<Rigidbody2D>().isKinematic = true; // as on her body
        hit.SetActive(true);
        Host.Step();
        hit.SetActive(false);
        Host.Step(60);
        return (int)Get(foe, "m_HP");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ASwordOrShotHittingTheGhostOnceCostsItOneHPAndNoMoreOnceItsFlashEnds(bool shot)
    {
        // Each HitOnce costs one HP, 3 to 2 and then 2 to 1; the hit being gone before the flash
        // ends adds nothing more.
        var ghost = Foe<MovingDamageEnemy>("Ghost", 3.5f, 1f, null, ("m_HP", 3), ("m_HasMoveSine", false), ("m_Flash_Time", 0.5f));
        Host.Set(ghost.GetComponent<MoveAngle>(), "m_Speed", 0f);
        Host.Step();
        Assert.Equal(2, HitOnce(ghost, "Sword", shot));
        Assert.Equal(1, HitOnce(ghost, "Sword", shot));
    }

    [Theory]
    [InlineData(typeof(MovingDamageEnemy), null)]
    [InlineData(typeof(RegularFlyer), "LaunchOffset")]
    public void OnlyHerMagicShotOrMagicSwordHurtsAFoeOnlyMagicHurtsAndHerOtherShotsAndThrownWeaponArePutAway(Type type, string child)
    {
        // With m_OnlyMagicHurts set, her thrown weapon is put away and leaves HP at 3, as do the
        // plain sword and a non-magic shot; a magic shot makes it 2, and the sword named
        // MagicSword makes it 1.
        Component foe = Foe(type, "Ghost", 3.5f, 1f, child, ("m_HP", 3), ("m_OnlyMagicHurts", true), ("m_Flash_Time", 0.5f));
        if (foe is MovingDamageEnemy) { Host.Set(foe, "m_HasMoveSine", false); Host.Set(foe.GetComponent<MoveAngle>(), "m_Speed", 0f); }
        Host.Step();
        Throw();
        Host.Step(15);
        Assert.Equal(3, Get(foe, "m_HP"));
        Assert.Empty(Live("ThrowWep" + maddi.getWeapon()));
        Assert.Equal(3, HitOnce(foe, "Sword", false));
        Assert.Equal(3, HitOnce(foe, null, true));
        Assert.Equal(2, HitOnce(foe, null, true, magic: true));
        Assert.Equal(1, HitOnce(foe, "MagicSword", false));
    }

    [Fact]
    public void ASwoopingFlyerGoesWithoutRewardAsItsSwoopEnds()
    {
        // Short times keep the test quick: a launch of 0.05 s, a swoop of 0.5 s (about 32 frames)
        // and a death of 0.1 s (about 7 frames).
        var bat = Foe<SwoopingFlyer>("Bat", 5f, 1f, "LaunchOffset", ("m_LaunchTime", 0.05f), ("m_SwoopTime", 0.5f), ("m_DeathTime", 0.1f));
        Animator anim = bat.GetComponent<Animator>();
        Host.Step(2);
        Assert.True(anim.GetBool("Awake"));
        anim.Play("launch");
        Host.Step(5);
        anim.Play("fly");
        Host.Step();
        int score = maddi.getScore();
        Sounds();
        Host.Step(32); // its swoop time, 0.5 s
        Assert.Equal(-35f, bat.transform.position.x, 3); // at the end of its curve
        Assert.True(anim.GetBool("Death"));
        Host.Step(7);
        Assert.False(bat.gameObject.activeSelf);
        Assert.Equal(score, maddi.getScore());
        Assert.Empty(Sounds());
    }

    [Fact]
    public void DeathRewardsOnceAfterItsTimeAFlyerLeavingHerRangeGoesWithoutRewardAndAOneHitEnemyWaitsForItsReset()
    {
        var bat = Foe<RegularFlyer>("Bat", 5f, 1f, "LaunchOffset", ("m_DeathTime", 0.5f));
        // A speed of 2000 carries the stray far past her within 10 frames, and it then goes
        // without any score or sound.
        var stray = Foe<RegularFlyer>("Stray", -5f, 1f, "LaunchOffset", ("m_LaunchTime", 0.05f), ("m_SwoopTime", 0.05f), ("m_Speed", 2000f));
        var puff = Foe<DieAnimEndOrDamage>("Puff", 3f, 3f, null, ("m_Anim_Finished", true));
        Host.Step();
        // A foe made with its finished flag already set still needs one frame before it goes.
        Assert.True(puff.gameObject.activeSelf); // its animator is only now told to reset
        Host.Step();
        Assert.False(puff.gameObject.activeSelf);

        int score = maddi.getScore();
        Sounds();
        bat.GetComponent<DamageStatus>().setChomped(true, 3);
        Host.Step();
        Assert.Equal(new[] { "EnemyDying" }, Sounds());
        // 25 frames fall short of the 0.5 s (30 frame) death time, so the bat is still active;
        // after 5 more it is gone and the reward is paid once.
        Host.Step(25);
        Assert.True(bat.gameObject.activeSelf);
        Host.Step(5); // its death time, 0.5 s
        Assert.False(bat.gameObject.activeSelf);
        Assert.Equal(score + 100, maddi.getScore());
        Assert.Equal(new[] { "SpawnSouls", "EnemyDie" }, Sounds());

        Animator anim = stray.GetComponent<Animator>();
        anim.Play("launch");
        Host.Step(5);
        anim.Play("fly");
        Host.Step(10);
        Assert.True(stray.transform.position.x > 95f, "flew off to " + stray.transform.position.x); // flipped toward her, then on past
        Host.Step(45);
        Assert.False(stray.gameObject.activeSelf);
        Assert.Equal(score + 100, maddi.getScore());
        Assert.Empty(Sounds());
    }

    [Fact]
    public void OnlyMagicHurtsTheWormWhichFadesAsItDies()
    {
        var worm = Foe<stg1Worm>("Worm", 7f, 0.5f, "Mouth", ("m_HP", 2), ("m_DeathTime", 0.5f), ("m_Flash_Time", 0.2f));
        // A magnitude of 0 keeps the worm still, so every throw lands on the same spot.
        Host.Set(worm.GetComponent<MoveSine>(), "m_Magnitude", 0f);
        Host.Step(2);
        Throw();
        Host.Step(25);
        Assert.Equal(2, Get(worm, "m_HP"));
        Assert.Empty(Live("ThrowWep" + maddi.getWeapon())); // taken off its body
        // Weapon 7 makes her attacks wand shots, which appear as live Wand2Projectile objects that
        // are made magic right after each throw.
        maddi.setWeapon(7);
        // Each magic shot costs one HP: 2 to 1, then 1 to 0, and the worm starts dying.
        for (int hp = 1; hp >= 0; hp--)
        {
            Throw(20);
            foreach (GameObject shot in Live("Wand2Projectile")) shot.GetComponent<Projectile>().setMagic(true); // as the wand's prefab has it
            Host.Step(15);
            Assert.Equal(hp, Get(worm, "m_HP"));
        }
        Assert.True(worm.GetComponent<Animator>().GetBool("Death"));
        Assert.True(worm.GetComponent<SpriteRenderer>().color.r < 1f, "fading");
        Assert.False(worm.GetComponent<MoveSine>().enabled);
        int score = maddi.getScore();
        Host.Step(30);
        Assert.False(worm.gameObject.activeSelf);
        Assert.Equal(score + 100, maddi.getScore());
        // Only names starting with Enemy, plus SpawnSouls, are kept, which checks the order of the
        // one hit, the dying, the souls and the final death.
        Assert.Equal(new[] { "EnemyHit", "EnemyDying", "SpawnSouls", "EnemyDie" }, Sounds().Where(n => n.StartsWith("Enemy") || n == "SpawnSouls"));
    }

    [Fact]
    public void AWormGoingAwayWhileItHoldsMaddiKillsHer()
    {
        Host.Step();
        // Placed at -2.5 with m_Start_On_Screen off, the worm acts at once and has grabbed her
        // within 5 frames; deactivating it while it holds her releases her with 0 HP and in the
        // kill zone.
        var worm = Foe<stg1Worm>("Worm", -2.5f, 0f, "Mouth", ("m_PlayerLayer", (LayerMask)(1 << maddi.gameObject.layer)), ("m_Start_On_Screen", false));
        Host.Step(5);
        Assert.True(maddi.isOverrided());
        worm.gameObject.SetActive(false);
        Assert.False(maddi.isOverrided());
        Assert.Equal(0, maddi.getHP());
        Assert.True(maddi.isInKillZone());
    }
}
