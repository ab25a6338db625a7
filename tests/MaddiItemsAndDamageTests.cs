using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Maddi's pickups, her hurts, her death and Fritzy's MP, on the start's level.
public class MaddiItemsAndDamageTests : MaddiTest
{
    /// <summary>
    /// At 60 steps a second, the 3 s are 180 steps and the extra one lets the timer run out.
    /// </summary>
    const int StartInvincible = 181;   // m_Fade_Invincible_Time (3 s) and a frame


    /// <summary>
    /// A bare trigger box that the scripts know only by its tag. It is active at once.
    /// </summary>
    static GameObject Trigger(string name, string tag, float x, float y, float w = 1f, float h = 1f)
    {
        GameObject go = Level.Make(name, x, y, null, tag);
        Level.Box(go, w, h, true);
        go.SetActive(true);
        return go;
    }

    // An armour pickup as its prefab is laid out: a solid box it lands on, the trigger Maddi touches.
    static GameObject ArmourPickup(float x, int armour, int hp)
    {
        GameObject go = Level.Make("ArmPickup" + armour, x, 0.5f, null, "Pickup");
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Rigidbody2D>();
        Level.Box(go, 0.8f, 0.8f);
        Level.Box(go, 0.8f, 0.8f, true);
        var pickup = go.AddComponent<ArmorPickup>();
        // The fields are set while the object is still inactive, so its scripts start with these
        // values.
        Host.Set(pickup, "m_ArmNum", armour);
        Host.Set(pickup, "m_HP", hp);
        go.SetActive(true);
        return go;
    }

    // A doll as its prefab is laid out: the "Doll" trigger with its DollPickup on a child.
    static GameObject Doll(float x, float y, string questBool, bool forceSave = false)
    {
        GameObject doll = Level.Make("Doll", x, y);
        GameObject hit = Level.Make("DollHit", 0f, 0f, doll.transform, "Doll");
        Level.Box(hit, 0.5f, 0.5f, true);
        DollPickup pickup = hit.AddComponent<DollPickup>();
        Host.Set(pickup, "m_DollQuestBool", questBool);
        Host.Set(pickup, "m_ForceRamSave", forceSave);
        hit.SetActive(true);
        doll.SetActive(true);
        return doll;
    }

    // Started, with her start invincibility cut short.
    void StartOpen()
    {
        Host.Step();
        // She is left open at once, so the first hit counts without waiting StartInvincible steps.
        maddi.setInvincibleTime(0f);
    }

    // With 1 HP, an enemy kills her; the host plays her death to its last frame.
    void DieToTheLastFrame()
    {
        maddi.forceHP(1);
        // One step lets her take the forced HP before the enemy comes, so its single hit brings
        // her to 0.
        Host.Step();
        Trigger("Enemy", "Enemy", At.x, 1f);
        Host.Step();
        Assert.Equal(0, maddi.getHP());
        Assert.True(Anim.GetBool("Dead"));
        // Her death state, tagged "dead", is entered by hand as the animation would enter it.
        Anim.SetStateTag("die", "dead");
        Anim.Play("die");
        Host.Step();
        Assert.Contains("MaddiDie", Sounds());
        // This is the last frame's flag. The revive and restart countdowns in the tests below are
        // counted from this step.
        Host.Set(maddi, "m_Anim_Finished", true);
    }

    [Fact]
    public void ACoinAddsItsValueToHerScore()
    {
        // the level's own coins hop off at random speeds (CoinPickup.Start): put them away so only this one counts
        foreach (CoinPickup levelCoin in Object.FindObjectsOfType<CoinPickup>()) levelCoin.gameObject.SetActive(false);
        Host.Step();
        CoinPickup coin = Level.Coin("Coin100", At.x, 1f);
        Host.Set(coin, "m_CoinVal", 100);
        Host.Step();
        Assert.Equal(100, maddi.getScore());
        Assert.False(coin.gameObject.activeSelf);
        Assert.Contains("CoinPickup", Sounds());
    }

    [Fact]
    public void AWeaponPickupSwapsHerWeaponAndDropsTheOldOne()
    {
        Host.Step();
        maddi.setArmor(0);   // in plain clothes a weapon keeps its own number (armour 1 turns 1 into 9, 2 into 10)
        Host.Step();
        Assert.Equal(1, maddi.getWeapon());
        WeaponPickup pickup = Object.FindObjectsOfType<WeaponPickup>().Single();
        Level.Box(pickup.gameObject, 0.8f, 0.8f);   // the solid box it lands on (the level's prefab has only its trigger)
        // 100 steps right is enough to reach the level's own weapon pickup.
        Hold("Horizontal", 1f, 100);
        Assert.Equal(2, maddi.getWeapon());
        // The swap is written through to GameMaster at once, and index 3 of its Maddi data is the
        // weapon.
        Assert.Equal(2, master.getMaddiData()[3]);
        Assert.False(pickup.gameObject.activeSelf);
        WeaponPickup dropped = Object.FindObjectsOfType<WeaponPickup>().Single();
        // The dropped pickup is a fresh copy of the old weapon's prefab, not the one she walked
        // into.
        Assert.Equal("WepPickup1(Clone)", dropped.name);
        Assert.Equal(1, dropped.GetWepNum());
        Assert.Contains("WeaponPickup", Sounds());
    }

    [Fact]
    public void ADollSetsItsQuestBoolInGameMaster()
    {
        Host.Step();
        GameObject doll = Doll(At.x, 1f, "HasDoll3");
        Host.Step();
        Assert.True(master.getQuestBool("HasDoll3"));
        Assert.False(doll.activeSelf);
        // The doll's sound waits for the armorOn state to play.
        Anim.Play("armorOn");
        Host.Step();
        Assert.Contains("GotDoll", Sounds());
    }

    [Fact]
    public void ASettledArmourPickupDressesHerWhenTheArmourOnStepPlays()
    {
        Host.Step();
        GameObject pickup = ArmourPickup(At.x + 2f, 2, 3);
        // 70 steps let the pickup fall onto its box and settle. An unsettled one is walked
        // through.
        Host.Step(70);
        Hold("Horizontal", 1f, 20);
        Assert.False(pickup.activeSelf);
        // Touching it only raises ArmorOnAnim, and she keeps armour 1 until the armorOn state
        // plays.
        Assert.Equal(1, maddi.getArmor());
        Assert.True(Anim.GetBool("ArmorOnAnim"));
        Anim.Play("armorOn");
        Host.Step();
        Assert.Equal(2, maddi.getArmor());
        // HP is set to the pickup's m_HP (3), not added to the 2 she started with.
        Assert.Equal(3, maddi.getHP());
        Assert.Contains("ArmorOn", Sounds());
    }

    [Fact]
    public void AnEnemyHurtsHerAndKnocksHerBack()
    {
        // The start invincibility is waited out here rather than cut, so this also shows that it
        // ends.
        Host.Step(StartInvincible);
        maddi.forceHP(3);
        Vector3 before = At;
        Trigger("Enemy", "Enemy", At.x, 1f);
        Host.Step();
        Assert.Equal(2, maddi.getHP());
        Assert.True(Anim.GetBool("Knockback"));
        Assert.Contains("MaddiHurt", Sounds());
        Host.Step(20);
        // Within 20 steps she is thrown more than a unit to the left and more than a unit up.
        Assert.True(At.x < before.x - 1f && At.y > before.y + 1f, "knocked to " + At);
        // A hit that leaves her above 1 HP keeps her armour.
        Assert.Equal(1, maddi.getArmor());
    }

    [Fact]
    public void AHitDownToOneHPBreaksHerArmour()
    {
        StartOpen();
        Trigger("Enemy", "Enemy", At.x, 1f);
        Host.Step(2);
        Assert.Equal(1, maddi.getHP());
        // From her start HP of 2, one hit leaves 1, and armour 4 is the broken look that replaces
        // Armor1's sprite.
        Assert.Equal(4, maddi.getArmor());
        Assert.Equal(1, maddi.getWeapon());   // armour 1's weapon 9 goes with it
        Assert.True(maddi.transform.Find("Character/Armor4").GetComponent<SpriteRenderer>().enabled);
        Assert.False(maddi.transform.Find("Character/Armor1").GetComponent<SpriteRenderer>().enabled);
        Assert.Contains("ArmorBreak", Sounds());
    }

    [Fact]
    public void DeadSheIsRevivedWithFritzysMP()
    {
        StartOpen();
        DieToTheLastFrame();
        Host.Step(100);   // m_Respawn_Countdown_Time
        Assert.Equal(2, maddi.getHP());
        Assert.Equal(0, maddi.getArmor());
        // A revive takes 14 from Fritzy's full 36, leaving 22.
        Assert.Equal(36f - 14f, maddi.getMP());
        Assert.False(Anim.GetBool("Dead"));
        Assert.Contains("MaddiSpawn", Sounds());
    }

    [Fact]
    public void DeadWithoutEnoughMPTheLevelIsBuiltAgain()
    {
        StartOpen();
        // 36 - 30 leaves 6, which is short of the 14 a revive takes.
        Fritzy.subLifeMeter(30f);
        DieToTheLastFrame();
        Host.Step(90);   // m_Restart_Countdown_Time, then the load at the frame's end
        Assert.Contains("LevelRestart", Sounds());
        // The old Maddi went with the old scene, and Unity compares a destroyed object equal to
        // null.
        Assert.True(maddi == null);
        Platformer again = GameObject.FindWithTag("Player").GetComponent<Platformer>();
        Host.Step();
        Assert.Equal(2, again.getHP());
        Assert.Equal(36f, again.getMP());   // GameMaster refills Fritzy for the new try
        // The one GameMaster outlives the reload, and no second one is made.
        Assert.Same(master, GameObject.FindGameObjectsWithTag("GameMaster").Single().GetComponent<GameMaster>());
    }

    [Fact]
    public void FritzyTakesHisMPFromGameMasterAndGivesItBack()
    {
        // Set before the first step, so Fritzy reads it when he starts.
        master.setFritzyData(20f, 40f);
        Host.Step();
        Assert.Equal(20f, maddi.getMP());
        Assert.Equal(40f, Fritzy.getMaxLife());
        maddi.addMP(-5f);
        // 20 - 5 is written back as 15, with the max of 40 unchanged.
        maddi.saveToMaster(0);
        Assert.Equal(new[] { 15f, 40f }, master.getFritzyData());
    }

    [Fact]
    public void PickupsWaitToSettleAndAreTakenOnlyWhenNew()
    {
        Host.Step();
        // an armour pickup still settling is walked through
        GameObject armour = ArmourPickup(At.x + 1.5f, 2, 3);
        Hold("Horizontal", 1f, 20);
        Assert.True(armour.activeSelf);
        Assert.False(Anim.GetBool("ArmorOnAnim"));

        // a settled pickup of the weapon she holds stays where it is
        var same = (GameObject)Object.Instantiate(Resources.Load("Pickups/WepPickup9"), At + Vector3.up, Quaternion.identity);
        // Kinematic, so it stays beside her and has nothing to settle.
        same.GetComponent<Rigidbody2D>().isKinematic = true;
        Host.Step();
        Assert.True(same.activeSelf);
        // In armour 1 her weapon 1 is 9, the same as this pickup's.
        Assert.Equal(9, maddi.getWeapon());
        Assert.DoesNotContain("WeaponPickup", Sounds());

        // a doll that forces a save writes the quest bools to the save file
        Doll(At.x, 1f, "HasDoll4", forceSave: true);
        Host.Step();
        // The save file keeps each quest bool as a "name,value" line.
        Assert.Contains("HasDoll4,True", File.ReadAllLines(Path.Combine(Application.persistentDataPath, "bpm.rom")));
    }

    [Fact]
    public void OnlyAnEnemyBesideHerHurtsAndOnlyOnceSheIsOpen()
    {
        // in her start invincibility
        GameObject early = Trigger("Enemy", "Enemy", At.x, 1f);
        // 10 steps inside the start invincibility, then the enemy is gone before it ends, so the
        // later checks start from 2 HP.
        Host.Step(10);
        Object.Destroy(early);
        Host.Step(StartInvincible);
        Assert.Equal(2, maddi.getHP());

        // an enemy well under her (she lands on it from above)
        GameObject under = Trigger("Enemy", "Enemy", At.x, -4f, 1f, 10f);
        Host.Step();
        Assert.Equal(2, maddi.getHP());
        Object.Destroy(under);
        Host.Step();

        // an enemy's thrown weapon hurts and is put away
        GameObject thrown = Trigger("Axe", "EnemyWeapon", At.x, 1f);
        Host.Step();
        Assert.Equal(1, maddi.getHP());
        Assert.False(thrown.activeSelf);

        // knocked back, she takes no second hit
        Trigger("Enemy", "Enemy", At.x, 1f);
        Host.Step();
        Assert.Equal(1, maddi.getHP());
    }

    [Fact]
    public void FritzysMeterStaysInRangeAndAStrayLevelFillsTheMasterItMakes()
    {
        DogeScript fritzy = Fritzy;
        fritzy.addLifeMeter(100f);
        // Both ends clamp: +100 stops at the max and -100 stops at 0.
        Assert.Equal(fritzy.getMaxLife(), fritzy.getLifeMeter());
        fritzy.subLifeMeter(100f);
        Assert.Equal(0f, fritzy.getLifeMeter());

        // the level played without the title screen: Maddi makes the GameMaster and Fritzy fills it
        Object.DestroyImmediate(master.gameObject);
        GameObject prefab = Level.Make("GameMaster", 0f, 0f, null, "GameMaster");
        prefab.AddComponent<GameMaster>();
        Resources.Add("GameMaster", prefab);
        prefab.SetActive(true);
        // Fritzy's current meter of 20 is what the made master must carry, next to his max of 36.
        Host.Set(fritzy, "m_LifeMeter", 20f);
        Host.Step();
        GameMaster made = GameObject.FindGameObjectsWithTag("GameMaster").Single().GetComponent<GameMaster>();
        Assert.Equal(new[] { 20f, 36f }, made.getFritzyData());
        Assert.Equal(20f, maddi.getMP());
    }
}
