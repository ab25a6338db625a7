using System.Collections.Generic;
using System.IO;
using System.Linq;
using EZObjectPools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Maddi's attacks (thrown weapons, wand shots, melee, pogo), Fritzy's shots, chomps and carrying,
// the MP HUD, ProjectileShooter and the GameMaster's pools, save file, treasure and debug level skipping.
public class MaddiAttacksAndMasterTests : MaddiTest
{


    // With the wand, jumps past the top, holds down and Attack, and enters the pogo as its animation would,
    // the wand held under her feet; then an enemy appears just under the wand.
    DamageStatus PogoOnto(string enemy)
    {
        // The wand is placed under her feet so its trigger reaches the enemy below.
        maddi.transform.Find("Character/Wand2").localPosition = new Vector3(0f, -0.3f, 0f);
        Press("Jump", 30);
        Input.SetAxis("Vertical", -1f);
        Input.SetButton("Attack", true);
        Host.Step();
        // The tag and state are set as the pogo animation would leave them.
        Anim.SetStateTag("pogo", "atk");
        Anim.Play("pogo");
        Sounds();
        // The enemy is 0.6 tall and centred 0.6 under her, touching the wand.
        return Enemy(enemy, At.x, At.y - 0.6f, 0.6f);
    }


    // An enemy as its prefab is laid out: tagged "Enemy", its trigger, its DamageStatus, and the script that lets it die if asked.
    static DamageStatus Enemy(string name, float x, float y, float h = 1f, bool dies = false)
    {
        GameObject go = Level.Make(name, x, y, null, "Enemy");
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        Level.Box(go, 1f, h, true);
        var status = go.AddComponent<DamageStatus>();
        // Without DieAnimEndOrDamage the enemy doesn't die when hit.
        if (dies) go.AddComponent<DieAnimEndOrDamage>();
        // Activated last, once every component is on it.
        go.SetActive(true);
        return status;
    }

    [Fact]
    public void AThrownWeaponFliesFromHerHandAndAWallEndsIt()
    {
        // The pillar is in the wall layer, 1 wide and centred at x 4.5.
        Level.Block("Pillar", 4.5f, 2f, 1f, 4f, Level.Walls);
        Host.Step(5);
        Attack();
        GameObject thrown = Assert.Single(Live("ThrowWep" + maddi.getWeapon()));
        Assert.Equal(1f, thrown.transform.position.y, 2);
        Assert.Contains("MaddiAttack", Sounds());
        Host.Step(5);
        Assert.True(thrown.transform.position.x > 1f, "flew right to " + thrown.transform.position.x);
        Host.Step(10);
        Assert.False(thrown.activeSelf);
        Assert.True(thrown.transform.position.x < 4.5f, "gone on the pillar at " + thrown.transform.position.x);
    }

    [Fact]
    public void AWandShootsAProjectileFromItsPool()
    {
        Host.Step();
        maddi.setWeapon(7);
        Host.Step(5);
        Assert.Equal(14, maddi.getWeapon()); // armour 1 raises the first wand to the second
        Attack();
        GameObject shot = Assert.Single(Live("Wand2Projectile"));
        // The wand fires its projectile instead of a thrown weapon.
        Assert.Empty(Live("ThrowWep14"));
        Assert.Contains("MaddiAttack", Sounds()); // the swing's sound goes first, so the magic one never plays
        float x = shot.transform.position.x;
        Host.Step(5);
        Assert.True(shot.transform.position.x > x + 1f, "flew right to " + shot.transform.position.x);
    }

    // One of the first wand's shots, handed out by its pool at (x, y), nothing set yet.
    static Projectile WandShot(float x, float y)
    {
        EZObjectPool.GetSharedPool("Wand1Projectile").TryGetNextObject(new Vector3(x, y, 0f), Quaternion.identity, out GameObject shot);
        return shot.GetComponent<Projectile>();
    }

    [Fact]
    public void AWandShotBreaksOnceOnAWallAndNotAtAllWhenItLeavesTheScreen()
    {
        Level.Block("Pillar", 4.5f, 2f, 1f, 4f, Level.Walls);
        Host.Step();
        // Direction 0 sends it right into the pillar; direction 2 sends it up and off screen.
        WandShot(1f, 1f).setDir(0);
        Host.Step(10);
        Assert.Single(Live("WeaponHit"));
        Sounds();
        Projectile up = WandShot(-3f, 1f);
        up.setDir(2);
        Host.Step(20);
        Assert.False(up.gameObject.activeSelf);
        // The only hit is still the one from the wall.
        Assert.Single(Live("WeaponHit"));
        Assert.DoesNotContain("WeaponBreak", Sounds());
    }

    [Fact]
    public void AShotConfiguredAsThePoolHandsItOutFliesAsToldAndKeepsItsMagic()
    {
        Host.Step();
        Projectile left = WandShot(0f, 3f), lob = WandShot(0f, 3f), angled = WandShot(0f, 3f);
        left.configProjectile(1, 1);
        lob.configProjectile(new Vector3(2f, 2f, 0f), new Vector3(4f, -4f, 0f), isMagic: true, capYOff: true, yCap: -1f);
        angled.configProjectile(1, true, 45f, isMagic: true);
        Assert.True(lob.isMagic());
        Assert.True(angled.isMagic());
        Host.Step(10);
        Assert.True(left.transform.position.x < -3f, "flew left to " + left.transform.position.x);
        Assert.True(lob.transform.position.y > 3.2f, "rose to " + lob.transform.position.y);
        Host.Step(40);
        Assert.Equal(2f, lob.transform.position.y, 3); // its fall held at the cap, 1 below its start
    }

    [Fact]
    public void AMeleeSwingIsArmedWhileSheAttacksAndKillsTheEnemyItTouches()
    {
        Host.Step();
        maddi.setWeapon(4);
        Host.Step(5);
        Transform sword = maddi.transform.Find("Character/Sword2");
        Assert.True(sword.GetComponent<SpriteRenderer>().enabled);
        // The sword is only tagged "Weapon" during an attack, and that tag is what hits.
        Assert.Equal("Untagged", sword.tag);
        Attack();
        Assert.Equal("Weapon", sword.tag);
        Enemy("Skele", 1.5f, 1f, 1f, dies: true);
        int score = maddi.getScore();
        Host.Step(2);
        Assert.Null(GameObject.Find("Skele"));
        // A kill is worth 100.
        Assert.Equal(score + 100, maddi.getScore());
        Assert.Contains("EnemyDie", Sounds());
    }

    [Fact]
    public void APogoOnAnEnemyBelowMarksItAndBouncesHerUp()
    {
        Host.Step();
        maddi.setWeapon(7);
        Host.Step(5);
        DamageStatus bat = PogoOnto("Bat");
        float y = At.y;
        Host.Step(5);
        Assert.True(bat.getPogod());
        Assert.Contains("MaddiPogo", Sounds());
        Assert.True(At.y > y + 0.5f, "bounced from " + y + " to " + At.y);
    }

    [Fact]
    public void FritzyShootsWithHisShotPowerWhileMaddiAttacks()
    {
        Host.Step();
        // One power unlocked; RB then selects it.
        Host.Set(maddi, "m_UnlockedDogePowers", 1);
        Press("RB");
        Assert.Equal(1, maddi.getDogePower());
        Attack();
        GameObject shot = Assert.Single(Live("Doge2Projectile")); // armour 1 gives him the second shot
        Assert.Equal(Fritzy.transform.position.x, shot.transform.position.x, 2);
        Assert.True(Fritzy.isAttacking());
        Host.Step(5);
        Assert.True(shot.transform.position.x > Fritzy.transform.position.x + 1f);
    }

    [Fact]
    public void FritzyChompsTheNearestEnemyInReachWhenMaddiReleasesAFullCharge()
    {
        // Near is 2 from her, Far 2.5 and Away 4. Only the nearest is chomped, though Far lies
        // just 0.5 beyond it.
        DamageStatus near = Enemy("Near", -2f, 0.5f), far = Enemy("Far", -2.5f, 0.5f), away = Enemy("Away", -4f, 0.5f);
        Host.Step();
        Input.SetButton("Attack", true);
        // 125 frames of holding Attack build the full charge; releasing it sets off the chomp.
        Host.Step(125);
        Input.SetButton("Attack", false);
        Host.Step();
        Assert.True(near.getChomped());
        Assert.False(far.getChomped());
        Assert.False(away.getChomped());
        Assert.True(Fritzy.isChomping());
        Assert.Contains("DogTryChomp", Sounds());
    }

    [Fact]
    public void FritzyHoldsWhatMaddiGivesHimAndCarriesIt()
    {
        Host.Step();
        DamageStatus bone = Enemy("Bone", 4f, 0.5f), key = Enemy("Key", 5f, 0.5f);
        maddi.tryGiveDogeObj(bone.gameObject);
        Host.Step();
        Assert.True(bone.getHeld());
        Assert.Equal(bone.gameObject.GetInstanceID(), maddi.getDogeHoldID());
        Assert.Equal(Fritzy.transform.position + new Vector3(0f, 0.5f, 0f), bone.transform.position);
        // Giving a second object drops the first.
        maddi.tryGiveDogeObj(key.gameObject);
        Assert.False(bone.getHeld());
        Assert.True(key.getHeld());
        Assert.Same(key.gameObject, maddi.getDogeHoldObj());
    }

    [Fact]
    public void DogeHUDShowsFritzysMPAsItsWidthAndText()
    {
        GameObject hud = Make("DogeMP");
        Text text = Make("MPText").AddComponent<Text>();
        Add<DogeHUD>(hud, ("m_DoggoMP", text));
        Host.Step();
        Assert.Equal("MP:36/36", text.text);
        // The width is MP / 4: 36 gives 9 and 9 gives 2.25. The text pads MP to two digits.
        Assert.Equal(9f, hud.transform.localScale.x, 3);
        maddi.addMP(-27f);
        Host.Step();
        Assert.Equal("MP:09/36", text.text);
        Assert.Equal(2.25f, hud.transform.localScale.x, 3);
        Assert.Equal(1f, hud.transform.localScale.y);
    }

    [Fact]
    public void ProjectileShooterFiresOnceFromItsPoolAndDrawsFritzysMP()
    {
        var shooter = Add<ProjectileShooter>(Make("ManaShot", 2f, 1f), ("drainsMP", true),
            ("m_ProjectileType", "Wand1Projectile"), ("m_MPCost", 4f), ("m_ShootSound", "ManaShot"));
        Host.Step();
        shooter.TryFire();
        GameObject shot = Assert.Single(Live("Wand1Projectile"));
        Assert.Equal(new Vector3(2f, 1f, 0f), shot.transform.position);
        // A cost of 4 takes MP from 36 to 32.
        Assert.Equal(32f, maddi.getMP());
        Assert.Contains("ManaShot", Sounds());
        // Within its reset time a second try fires nothing.
        shooter.TryFire();
        Assert.Single(Live("Wand1Projectile"));
        Host.Step(62); // its reset time, 1 s
        shooter.TryFire();
        Assert.Equal(28f, maddi.getMP());
    }

    [Fact]
    public void GameMasterMakesItsPoolsAndRemakesThemAfterASceneLoad()
    {
        Host.Step();
        EZObjectPool souls = EZObjectPool.GetSharedPool("Soul1");
        Assert.NotNull(souls);
        Assert.Contains(souls, (List<EZObjectPool>)Get(master, "myPools"));
        SceneManager.LoadScene(Level.Name);
        Host.Step();
        // Unity's == reports a destroyed object as null, which a reference check wouldn't.
        Assert.True(souls == null, "the old pool went with its scene");
        // The master itself survives the load.
        Assert.Same(master, GameObject.FindWithTag("GameMaster").GetComponent<GameMaster>());
        EZObjectPool again = EZObjectPool.GetSharedPool("Soul1");
        Assert.NotNull(again);
        Assert.Contains(again, (List<EZObjectPool>)Get(master, "myPools"));
    }

    [Fact]
    public void QuestBoolsAreSavedToTheRomFileAndLoadedBack()
    {
        Host.Step();
        maddi.giveQuestBool("BridgeDown", true);
        maddi.giveQuestBool("BossBeaten", false, true);
        string rom = Path.Combine(Application.persistentDataPath, "bpm.rom");
        // The save writes every bool set so far, not only the one given with the third argument.
        Assert.Equal(new[] { "BridgeDown,True", "BossBeaten,False" }, File.ReadAllLines(rom));
        maddi.giveQuestBool("BridgeDown", false);
        maddi.giveQuestBool("Unsaved", true);
        // Loading replaces what is held with the file: BridgeDown is true again and Unsaved is
        // gone.
        master.loadRam();
        Assert.True(maddi.checkQuestBool("BridgeDown"));
        Assert.False(maddi.checkQuestBoolExist("Unsaved"));
        File.Delete(rom);
        // With no file, loading leaves the bools as they were.
        master.loadRam();
        Assert.True(maddi.checkQuestBool("BridgeDown"));
        Assert.True(maddi.checkQuestBoolExist("BossBeaten"));
    }

    [Fact]
    public void SoulsAndTreasureComeFromThePoolsNearThePosition()
    {
        Host.Step();
        var at = new Vector3(5f, 2f, 0f);
        // For 4 the pools give one Soul1 and three Soul2, each within 3.2 of the position.
        master.spawnSouls(4f, at, true, 0.25f);
        Assert.Single(Live("Soul1"));
        Assert.Equal(3, Live("Soul2").Length);
        Assert.All(Live("Soul1").Concat(Live("Soul2")), s => Assert.True(Mathf.Abs(s.transform.position.x - at.x) <= 3.2f && Mathf.Abs(s.transform.position.y - at.y) <= 3.2f));
        Assert.Contains("SpawnSouls", Sounds());
        master.spawnTreasure(3, 2, at);
        Assert.Equal(2, Live("Coinbag1000").Length);
        Assert.All(Live("Coinbag1000"), b => Assert.Equal(at, b.transform.position));

        // each roll gives nothing, 1-3 small coins, as many more big ones as well, or one bag
        var seen = new HashSet<string>();
        // A fixed seed makes the 40 rolls repeat the same way, and they cover all four outcomes.
        Random.InitState(7);
        for (int roll = 0; roll < 40; roll++)
        {
            // The last roll's coins are cleared so each count is per roll.
            foreach (var old in new[] { "Coin101", "Coin100", "Coinbag1000" }.SelectMany(Live)) old.SetActive(false);
            master.treasureRoll(at);
            int small = Live("Coin101").Length, big = Live("Coin100").Length, bags = Live("Coinbag1000").Length;
            Assert.True(small <= 3 && big <= 3 && bags <= 1);
            Assert.True(big == 0 || small > 0);
            Assert.True(bags == 0 || small == 0);
            seen.Add(bags > 0 ? "bag" : big > 0 ? "both" : small > 0 ? "coins" : "none");
        }
        Assert.Equal(4, seen.Count);
    }

    [Fact]
    public void DebugModeKeysSkipThroughTheLevelList()
    {
        // stage2 is registered with the same level layout.
        Host.Scene("stage2", Level.Build);
        Host.Step();
        master.setLevelData(0, new List<string> { Level.Name, "stage2" });
        Host.Set(master, "debugMode", true);
        maddi.addScore(50);
        Key("k");
        Assert.Equal("stage2", SceneManager.GetActiveScene().name);
        Assert.Equal(1, master.getLevelIndex());
        Platformer next = GameObject.FindWithTag("Player").GetComponent<Platformer>();
        Assert.Equal(50, next.getScore());
        Key("k");
        Assert.Same(next, GameObject.FindWithTag("Player").GetComponent<Platformer>()); // no level after the last
        Key("j");
        Assert.Equal(Level.Name, SceneManager.GetActiveScene().name);
        Assert.Equal(0, master.getLevelIndex());
    }

    [Fact]
    public void ThrowsWaitForTheThrowFrameComeOncePerAttackAndFollowHerFacingAndWeapon()
    {
        Host.Step(5);
        // Without the throw frame nothing is thrown until m_Can_Throw is set.
        Attack(throwFrame: false);
        Host.Step(2);
        Assert.Empty(Live("ThrowWep9"));
        Host.Set(maddi, "m_Can_Throw", true);
        Host.Step(3);
        GameObject first = Assert.Single(Live("ThrowWep9"));

        // Back to Idle so the next Attack starts a new attack; one throw comes per attack.
        Anim.Play("Idle");
        Hold("Horizontal", -1f, 2);
        Host.Step(20);
        Attack();
        GameObject left = Assert.Single(Live("ThrowWep9"), w => w != first);
        float x = left.transform.position.x;
        Host.Step(3);
        Assert.True(left.transform.position.x < x - 0.5f, "flew left to " + left.transform.position.x);

        maddi.setWeapon(3); // raised to 11 by armour 1: three at once, 30 degrees apart
        Anim.Play("Idle");
        Host.Step(20);
        Attack();
        float[] angles = Live("ThrowWep11").Select(w => w.transform.eulerAngles.z).OrderBy(a => a).ToArray();
        // Facing left is 180 degrees, with the other two at 30 on either side.
        Assert.Equal(new[] { 150f, 180f, 210f }, angles.Select(a => (float)System.Math.Round(a)));
    }

    [Fact]
    public void WandShotsKeepToTheLiveLimitThePogoSparesItsListAndTheLastWandShootsThree()
    {
        Host.Step();
        maddi.setWeapon(7);
        // A limit of 0 lets no wand shot out.
        Host.Set(maddi, "m_MaxProjs", 0);
        // "Ghost" is on the no-pogo list, so she keeps falling through it.
        Host.Set(maddi, "m_CantPogoOn", new List<string> { "Ghost" });
        Host.Step(5);
        Attack();
        Assert.Empty(Live("Wand2Projectile"));

        Anim.Play("Idle");
        DamageStatus ghost = PogoOnto("Ghost");
        float y = At.y;
        Host.Step(5);
        Assert.False(ghost.getPogod());
        Assert.DoesNotContain("MaddiPogo", Sounds());
        Assert.True(At.y < y, "kept falling from " + y + " to " + At.y);
        Input.SetAxis("Vertical", 0f);
        Input.SetButton("Attack", false);

        Host.Set(maddi, "m_MaxProjs", 16);
        maddi.setArmor(2); // raises the wand to the last one
        Anim.Play("Idle");
        // The armour change needs these frames to raise the wand to weapon 20.
        Host.Step(60);
        Assert.Equal(20, maddi.getWeapon());
        Attack();
        Assert.Equal(3, Live("Wand3Projectile").Length);
    }

    [Fact]
    public void FritzyAndProjectileShooterKeepToTheirCooldownsAndMP()
    {
        Host.Step();
        Fritzy.tryShoot(1);
        // The second try falls within the cooldown and fires nothing.
        Fritzy.tryShoot(1);
        Assert.Single(Live("Doge1Projectile"));
        Host.Step(31);
        foreach (GameObject p in Live("Doge1Projectile")) p.SetActive(false);
        Fritzy.tryShoot(1);
        Assert.Single(Live("Doge1Projectile"));
        // Giving null clears the held object, and the ID reads 0.
        maddi.tryGiveDogeObj(null);
        Assert.Equal(0, maddi.getDogeHoldID());

        // A cost of 40 is over her 36 MP, so nothing fires and MP stays put.
        var poor = Add<ProjectileShooter>(Make("Poor", 2f, 1f), ("drainsMP", true), ("m_ProjectileType", "Wand1Projectile"), ("m_MPCost", 40f));
        var spread = Add<ProjectileShooter>(Make("Spread", 2f, 2f), ("m_ProjectileType", "Wand2Projectile"), ("isSingleShot", false));
        var auto = Add<ProjectileShooter>(Make("Auto", 2f, 3f), ("m_ProjectileType", "Wand3Projectile"), ("m_AutoFire", true),
            ("m_AutoFireTime", 0f), ("m_ResetTime", 0f), ("m_MaxProjs", 2));
        Host.Step();
        poor.TryFire();
        Assert.Empty(Live("Wand1Projectile"));
        Assert.Equal(36f, maddi.getMP());
        spread.TryFire();
        float[] angles = Live("Wand2Projectile").Select(p => (float)Get(p.GetComponent<Projectile>(), "m_Angle")).OrderBy(a => a).ToArray();
        // The spread sends three shots at -30, 0 and 30 degrees.
        Assert.Equal(new[] { -30f, 0f, 30f }, angles);
        Host.Step(5);
        Assert.Empty(Live("Wand3Projectile")); // already 2+ live projectiles
        foreach (GameObject p in Live("Wand2Projectile").Concat(Live("Doge1Projectile"))) p.SetActive(false);
        Host.Step(5);
        Assert.Equal(2, Live("Wand3Projectile").Length);
    }

    [Fact]
    public void GameMasterRefillsMPOnLoadReadsTheRomAsWrittenAndKeepsToItsAmountsAndLevels()
    {
        Host.Scene("stage2", Level.Build);
        Host.Step();
        master.setLevelData(0, new List<string> { Level.Name, "stage2" });
        // Outside debug mode the key does nothing.
        Key("k"); // not in debug mode
        Host.Set(master, "debugMode", true);
        Key("j"); // no level before the first
        Assert.Same(maddi, GameObject.FindWithTag("Player").GetComponent<Platformer>());
        Assert.Equal(0, master.getLevelIndex());

        var at = new Vector3(5f, 2f, 0f);
        master.spawnTreasure(4, 2, at);
        // Kind 4 gives no treasure.
        Assert.Empty(new[] { "Coin101", "Coin100", "Coinbag1000" }.SelectMany(Live));
        for (int i = 0; i < 10; i++) master.spawnTreasure(1, 3, at, randomizeAmount: true);
        // With randomizeAmount each call gives 1 to 3 coins, so ten calls give 10 to 30.
        Assert.InRange(Live("Coin101").Length, 10, 30);
        master.spawnSouls(3f, at);
        Assert.InRange(Live("Soul1").Length, 1, 3);
        Assert.InRange(Live("Soul2").Length, 1, 3);

        // This name is not written to the file.
        master.setQuestBool("", true);
        master.setQuestBool("Kept", true);
        master.saveRam();
        string rom = Path.Combine(Application.persistentDataPath, "bpm.rom");
        Assert.Equal(new[] { "Kept,True" }, File.ReadAllLines(rom));
        // "true" in lower case reads as true and "yes" reads as false. The line with an empty
        // first field is dropped. Loading replaces Kept, which isn't in the file.
        File.WriteAllLines(rom, new[] { "Door,true", ",Broken,True", "Gate,yes" });
        master.loadRam();
        Assert.True(master.getQuestBool("Door"));
        Assert.True(master.questBoolExists("Gate"));
        Assert.False(master.getQuestBool("Gate"));
        Assert.False(master.questBoolExists("Kept"));
        Assert.False(master.questBoolExists("Broken"));

        maddi.addMP(-30f);
        maddi.saveToMaster(0);
        SceneManager.LoadScene(Level.Name);
        Host.Step(2);
        // The load refills Fritzy's MP to 36, whatever was saved.
        Assert.Equal(36f, Fritzy.getLifeMeter());
    }

    static void Key(string key)
    {
        // The key is down for one step and up for the next.
        Input.SetKey(key, true);
        Host.Step();
        Input.SetKey(key, false);
        Host.Step();
    }
}
