/*
 * Drives KeyTrigger doors around Maddi, together with the ConditionalGeneric checks and
 * ActionGeneric effects they carry. Door builds a 2 by 2 trigger box at her starting spot that
 * fires after its start delay once up has been held for half a second. HoldUp holds the vertical
 * axis, and each door reports through a counter, a sound or the triggers it is joined to. Holds
 * evaluates a single condition apart from any door, and actions run directly through
 * performAction. Before a given key counts as held, armorOn must play.
 */
using System;
using System.Collections.Generic;
using EZObjectPools;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// A key trigger where Maddi stands in the start's level, the conditions and actions it carries, and the
// zones and events it sets off.
public class KeyTriggerTests : DialogueTest
{
    // A door around Maddi: hold up in it for half a second, after its start delay of half a second.
    KeyTrigger Door(params (string field, object value)[] fields)
    {
        GameObject door = Make("Door", 0f, 1f);
        Box(door, 2f, 2f, true);
        // The caller's fields are added after these defaults.
        var all = new List<(string, object)> { ("m_CheckForTags", new List<string> { "Player" }), ("m_LevelStartDelay", 0.5f),
            ("m_HoldTime", 0.5f), ("m_ButtonsHeld", new List<string> { "UP" }) };
        all.AddRange(fields);
        return Add<KeyTrigger>(door, all.ToArray());
    }

    /// <summary>
    /// The axis stays held after this returns, until something sets it back to 0.
    /// </summary>
    void HoldUp(int frames) { Input.SetAxis("Vertical", 1f); Host.Step(frames); }

    [Fact]
    public void HoldingUpInTheDoorForItsTimeAfterItsDelayFiresWhatItIsJoinedTo()
    {
        Pool("Bat"); Pool("Rat");
        var spawn = Add<TriggerSpawn>(Make("BatCave", 5f, 1f), ("m_SpawnFromSharedPool", "Bat"));
        // The bell only listens for a tag nobody carries, so only the door can set it off; the
        // lid's animation is set up the same way.
        var interact = Add<InteractionTrigger>(Make("Bell", 5f, 5f), ("m_OnTagsOverlap", new List<string> { "Nobody" }), ("m_PlaySound", true), ("m_SoundToPlay", "Chime"));
        GameObject lid = Make("Lid", 8f, 1f);
        Box(lid, 1f, 1f, true);
        lid.AddComponent<Animator>();
        var anim = Add<TriggerAnimation>(lid, ("m_CheckForTags", new List<string> { "Nobody" }));
        var notify = Add<NotifyAppMaster>(Make("Jingle", 30f, 0f), ("m_EventName", "Jingle"));
        // Notified starts true so that the door resetting it to false can be seen.
        Host.Set(notify, "m_Notified", true);
        GameObject nest = Make("Nest", -5f, 1f);
        Box(nest, 1f, 1f, true);
        // Zero wait times let the nest spawn rats as soon as it is set off.
        var rats = Add<RandSpawnTrigger>(nest, ("m_SharedPools", new List<string> { "Rat" }), ("m_MinWaitTime", 0f), ("m_MaxWaitTime", 0f));
        var frenzy = Add<ArenaFrenzy>(Make("Arena"));
        var exit = Add<LevelSwitch>(Make("Exit", 15f, 0f), ("m_ActivatedByKeyTrigger", true));
        GameObject gate = Make("Gate", 2f, 1f);
        gate.SetActive(false);
        int[] calls = { 0 };
        Door(("m_TrigSpawn", spawn), ("m_InteracTrig", interact), ("m_AnimTrig", anim), ("m_NotifyApMasTrig", notify),
            ("m_RandomSpawner", rats), ("m_FrenzyActivate", frenzy), ("m_ActivateLevelTrigger", exit),
            ("m_GenericTriggers", Counted(calls)),
            ("m_GenericActions", new List<ActionGeneric> { new ActionGeneric { enableObjects = { gate } } }),
            ("m_SetQuestBools", Bools(new[] { "DoorOpened" }, true)), ("m_PlaySound", true), ("m_SoundToPlay", "DoorOpen"));
        Host.Step();
        Sounds();

        // After 56 frames in all, nothing has fired; ten more frames are enough. This brackets the
        // 60 frames of a half-second delay plus a half-second hold.
        HoldUp(55);
        Assert.Equal(0, calls[0]);
        Assert.False(frenzy.isActivated() || exit.getActivated() || gate.activeSelf);
        HoldUp(10);
        Input.SetAxis("Vertical", 0f);
        Host.Step();
        Assert.Equal(1, calls[0]);
        Assert.Single(Live("Bat"));
        Assert.NotEmpty(Live("Rat"));
        Assert.True(lid.GetComponent<Animator>().enabled);
        Assert.False((bool)Get(notify, "m_Notified"));
        Assert.True(frenzy.isActivated() && exit.getActivated() && gate.activeSelf && master.getQuestBool("DoorOpened"));
        // The door's own sound plays before the chime of the interaction trigger it sets off.
        Assert.Equal(new[] { "DoorOpen", "Chime" }, Sounds());
    }

    /// <summary>
    /// Builds a fresh condition, lets the caller fill it in, and returns its verdict, so each check
    /// starts from empty lists and unset flags.
    /// </summary>
    static bool Holds(Action<ConditionalGeneric> set)
    {
        var condition = new ConditionalGeneric();
        set(condition);
        return condition.checkResult();
    }

    // A townsperson standing in the level with its lines, and its talk icon hidden.
    TownFolk Folk(params CutSceneStage[] stages)
    {
        GameObject folk = Make("Villager", 4f, 1f);
        folk.SetActive(false);
        folk.AddComponent<SpriteRenderer>();
        folk.AddComponent<Animator>();
        // The talk icon is a child of the villager, so it can be found by name under it later.
        return Add<TownFolk>(folk, ("m_TalkIcon", Make("TalkIcon", 4f, 3f, folk.transform)), ("m_Cutscene", box), ("m_NPCStages", new List<CutSceneStage>(stages)));
    }

    [Fact]
    public void AConditionChecksMaddisHPMPGearQuestBoolsAndWhatFritzyCarries()
    {
        Host.Step();
        int hp = maddi.getHP(), weapon = maddi.getWeapon(), armour = maddi.getArmor();
        float mp = maddi.getMP();
        // Bounds are inclusive: a range of hp to hp holds, as does mp-1 to mp.
        Assert.True(Holds(c => { c.checkHP = true; c.greaterOrEqualHP = hp; c.lessOrEqualHP = hp; }));
        Assert.False(Holds(c => { c.checkHP = true; c.greaterOrEqualHP = hp + 1; c.lessOrEqualHP = 99; }));
        Assert.True(Holds(c => { c.checkMP = true; c.greaterOrEqualMP = mp - 1f; c.lessOrEqualMP = mp; }));
        Assert.False(Holds(c => { c.checkMP = true; c.greaterOrEqualMP = mp + 1f; c.lessOrEqualMP = mp + 9f; }));
        // Allowed lists pass only on a match, and disallowed lists fail on one.
        Assert.True(Holds(c => { c.allowedWeapons.Add(weapon); c.allowedArmors.Add(armour); }));
        Assert.False(Holds(c => c.allowedWeapons.Add(weapon + 1)));
        Assert.False(Holds(c => c.disallowedWeapons.Add(weapon)));
        Assert.False(Holds(c => c.allowedArmors.Add(armour + 1)));
        Assert.False(Holds(c => c.disallowedArmors.Add(armour)));
        // An unset quest bool passes the false-or-missing check; once set true, it fails.
        Assert.True(Holds(c => c.m_QuestBoolFalseOrNoExist.Add("BossBeaten")));
        master.setQuestBool("BossBeaten", true);
        Assert.False(Holds(c => c.m_QuestBoolFalseOrNoExist.Add("BossBeaten")));
        GameObject bone = Make("Bone");
        Assert.False(Holds(c => c.dogeCarryingOneOf.Add(bone)));
        // Once Fritzy holds the bone, the carrying check passes and the not-carrying check fails.
        maddi.tryGiveDogeObj(bone);
        Assert.True(Holds(c => c.dogeCarryingOneOf.Add(bone)));
        Assert.False(Holds(c => c.dogeNotCarryingOneOf.Add(bone)));
    }

    [Fact]
    public void AConditionChecksObjectsAnAnimatorAndTalkingTownsfolk()
    {
        GameObject on = Make("On"), off = Make("Off");
        off.SetActive(false);
        Animator lever = Make("Lever").AddComponent<Animator>();
        lever.SetStateTag("Pulled", "down");
        // The lever is put in its Pulled state, tagged down, with Lit on and Stuck never set.
        lever.Play("Pulled");
        lever.SetBool("Lit", true);
        TownFolk folk = Folk(Stage("Hi", "Hi."));
        Host.Step();
        Assert.True(Holds(c => { c.isActiveObjects.Add(on); c.isInactiveObjects.Add(off); }));
        // With allActive every listed object must be active, so adding the inactive one fails;
        // allInactive fails in the same way.
        Assert.False(Holds(c => { c.allActive = true; c.isActiveObjects.AddRange(new[] { on, off }); }));
        Assert.False(Holds(c => { c.allInactive = true; c.isInactiveObjects.AddRange(new[] { on, off }); }));
        Assert.True(Holds(c => { c.anim = lever; c.isAnimName.Add("Pulled"); c.isAnimTag.Add("down"); c.isAnimBools.Add("Lit"); c.isNotAnimBools.Add("Stuck"); }));
        Assert.False(Holds(c => { c.anim = lever; c.isAnimName.Add("Idle"); }));
        Assert.False(Holds(c => { c.anim = lever; c.isAnimTag.Add("up"); }));
        Assert.False(Holds(c => { c.anim = lever; c.isAnimBools.Add("Stuck"); }));
        Assert.False(Holds(c => { c.anim = lever; c.isNotAnimBools.Add("Lit"); }));
        // The villager is not talking until doTalk(true) is called.
        Assert.True(Holds(c => c.m_NotTalkingNPCs.Add(folk)));
        folk.doTalk(true);
        Assert.False(Holds(c => c.m_NotTalkingNPCs.Add(folk)));
    }

    [Fact]
    public void AnActionChangesMaddisHPMPGearKeyDollAndQuestBoolsAndGivesFritzyAnObject()
    {
        Host.Step();
        // HP forced to 1 means adding exactly 1 gives a known 2.
        maddi.forceHP(1);
        float mp = maddi.getMP();
        GameObject bone = Make("Bone");
        // Each random list holds one value, so the outcome is fixed at weapon 3 and armor 2. There
        // are three quest names but one value: GateOpen takes false and the other two are expected
        // true.
        new ActionGeneric { addHP = true, minAddHP = 1, maxAddHP = 1, addMP = true, minAddMP = -1f, maxAddMP = -1f,
            setWeapon = true, randomWeapon = { 3 }, setArmor = true, randomArmor = { 2 }, giveKey = true, giveDoll = true,
            setQuestBools = true, questBoolNames = { "GateOpen", "MetGuk", "SawGuk" }, questBoolValues = { false }, dogeHoldObj = bone }.performAction();
        Assert.Equal(2, maddi.getHP());
        Assert.Equal(mp - 1f, maddi.getMP());
        Assert.Equal(3, maddi.getWeapon());
        Assert.Equal(2, maddi.getArmor());
        // giveDoll is seen through the HasDoll1 quest bool.
        Assert.True(master.getQuestBool("HasDoll1"));
        Assert.True(master.questBoolExists("GateOpen") && !master.getQuestBool("GateOpen") && master.getQuestBool("MetGuk") && master.getQuestBool("SawGuk"));
        Assert.Equal(bone.GetInstanceID(), maddi.getDogeHoldID());
        // The given key is not held yet. It counts only after armorOn plays, which also plays
        // GotKey.
        Assert.False(maddi.hasKey());
        Anim.Play("armorOn");
        Host.Step();
        Assert.True(maddi.hasKey());
        Assert.Contains("GotKey", Sounds());
    }

    [Fact]
    public void AnActionSettingOnlyQuestBoolsFindsMaddiAndSavesThem()
    {
        // An action that only sets quest bools works when run from the door, and saveBoolsToDisk
        // writes them to the file that loadLines reads back.
        Door(("m_GenericActions", new List<ActionGeneric> { new ActionGeneric { setQuestBools = true, questBoolNames = { "MetChest" }, saveBoolsToDisk = true } }));
        HoldUp(65);
        Assert.True(master.getQuestBool("MetChest"));
        Assert.Contains("MetChest,True", AppMaster.loadLines("bpm.rom"));
    }

    [Fact]
    public void AnActionSwitchesAndMovesObjectsSetsAnimatorBoolsBreaksTilesAndMakesATownspersonTalk()
    {
        GameObject on = Make("On"), off = Make("Off"), crate = Make("Crate"), post = Make("Post", 7f, 2f);
        off.SetActive(false);
        Animator lever = Make("Lever").AddComponent<Animator>();
        lever.SetBool("Down", true);
        GameObject tile = Make("Tile", 9f, 0.5f);
        Box(tile, 1f, 1f);
        foreach (string stage in new[] { "1-2breakable01", "1-2breakable02" }) Make(stage, 0f, 0f, tile.transform);
        var breakable = Add<TileDestruct>(tile);
        TownFolk folk = Folk(Stage("First", "Hello."), Stage("Second", "You again."));
        Host.Step();
        // With a single random position the crate lands exactly there. npcSetCutNum 1 picks the
        // second stage, so the forced talk reads "You again."
        var action = new ActionGeneric { enableObjects = { off }, disableObjects = { on }, moveObjects = { crate }, randomPosition = { new Vector3(4f, 2f, 0f) },
            anim = lever, setAnimBoolsTrue = { "Lit" }, setAnimBoolsFalse = { "Down" }, tileBreak = true, tileDestructs = { breakable },
            npcScript = folk, npcShowQuestIcon = true, npcSetCutStg = true, npcSetCutNum = 1, npcForceTalk = true };
        action.performAction();
        Assert.True(off.activeSelf && !on.activeSelf);
        Assert.Equal(new Vector3(4f, 2f, 0f), crate.transform.position);
        Assert.True(lever.GetBool("Lit") && !lever.GetBool("Down"));
        Assert.True(folk.transform.Find("TalkIcon").gameObject.activeSelf);
        Host.Step();
        // The tile's collider goes off one step after the break.
        Assert.False(tile.GetComponent<BoxCollider2D>().enabled);
        ReadsThrough("You again.");
        // moveToObjsInstead sends the crate to the post's position, and tileRegrow turns the
        // collider back on after a step.
        new ActionGeneric { moveObjects = { crate }, moveToObjsInstead = true, moveObjsTo = { post.transform }, tileRegrow = true, tileDestructs = { breakable } }.performAction();
        Host.Step();
        Assert.Equal(post.transform.position, crate.transform.position);
        Assert.True(tile.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void AZoneSendsItsEventOnceWhenMaddiEntersAndAgainOnceReset()
    {
        GameObject zone = Make("JingleZone", 3f, 1f);
        Box(zone, 1f, 2f, true);
        var notify = Add<NotifyAppMaster>(zone, ("m_EventName", "Jingle"));
        // Thirty frames pass and are then drained, so only the walks are heard.
        Host.Step(30);
        Sounds();
        Hold("Horizontal", 1f, 40);
        Assert.True(At.x > 4f, "Maddi at " + At.x);
        Hold("Horizontal", -1f, 40);
        Hold("Horizontal", 1f, 40);
        // Three crossings of the 1-wide zone at x 3 give one Jingle, since the event is sent only
        // once.
        Assert.Single(Sounds(), "Jingle");
        // Reset re-arms the zone, so the next crossing sends the event again.
        notify.Reset();
        Hold("Horizontal", -1f, 40);
        Assert.Single(Sounds(), "Jingle");
    }

    /// <summary>
    /// Wraps one counter in the list that a door's generic triggers field takes.
    /// </summary>
    List<GenericTrigger> Counted(int[] calls) { return new List<GenericTrigger> { Counter(calls) }; }

    [Fact]
    public void WithoutTheKeyItNeedsTheDoorStaysShutAndOnceSheHasItTheKeyIsUsedUp()
    {
        int[] calls = { 0 };
        Door(("m_RequiresMaddiKey", true), ("m_GenericTriggers", Counted(calls)));
        // Without the key the door does not fire in 90 frames.
        HoldUp(90);
        Assert.Equal(0, calls[0]);
        maddi.giveKey();
        Anim.Play("armorOn");
        // Up is still held, so two frames after the key counts are enough, and the door then takes
        // the key.
        HoldUp(2);
        Assert.Equal(1, calls[0]);
        Assert.False(maddi.hasKey());
    }

    [Fact]
    public void ADoorForbiddingTheKeyWaitsTillItIsGoneAndOneNotRemovingItLeavesItWithHer()
    {
        int[] kept = { 0 }, forbidding = { 0 };
        maddi.giveKey();
        Anim.Play("armorOn");
        Door(("m_RequiresMaddiKey", true), ("m_RemoveKey", false), ("m_GenericTriggers", Counted(kept)));
        Door(("m_AntiReqMaddiKey", true), ("m_GenericTriggers", Counted(forbidding)));
        // With the key held, the door that keeps the key fires and leaves it with her, while the
        // forbidding door waits.
        HoldUp(90);
        Assert.Equal((1, 0), (kept[0], forbidding[0]));
        Assert.True(maddi.hasKey());
        // Once the key is used elsewhere, the forbidding door fires within two frames.
        maddi.useKey();
        HoldUp(2);
        Assert.Equal(1, forbidding[0]);
    }

    [Fact]
    public void AOneTimeDoorFiresOnceTillResetAndAnotherFiresAgainAfterItsCooldown()
    {
        int[] once = { 0 }, again = { 0 };
        // A door left at its defaults fires only once; the second door turns OneTime off and cools
        // down for half a second.
        KeyTrigger oneTime = Door(("m_GenericTriggers", Counted(once)));
        Door(("m_OneTime", false), ("m_CooldownTime", 0.5f), ("m_GenericTriggers", Counted(again)));
        HoldUp(65);
        Assert.Equal((1, 1), (once[0], again[0]));
        HoldUp(50);
        Assert.Equal((1, 1), (once[0], again[0]));
        // The second firing of the cooling door lands between frames 115 and 130.
        HoldUp(15);
        Assert.Equal((1, 2), (once[0], again[0]));
        // Reset re-arms the one-time door, which fires again within 65 frames.
        oneTime.Reset();
        HoldUp(65);
        Assert.Equal(2, once[0]);
    }

    [Fact]
    public void ADoorWantsAllItsButtonsUnlessAnyWillDoAndMaddiInItUnlessNotRequired()
    {
        int[] all = { 0 }, any = { 0 }, away = { 0 }, anywhere = { 0 };
        var buttons = new List<string> { "UP", "Action" };
        Door(("m_ButtonsHeld", buttons), ("m_GenericTriggers", Counted(all)));
        Door(("m_ButtonsHeld", buttons), ("m_HoldAnyButton", true), ("m_GenericTriggers", Counted(any)));
        KeyTrigger far = Door(("m_GenericTriggers", Counted(away)));
        KeyTrigger free = Door(("m_CollisionRequired", false), ("m_GenericTriggers", Counted(anywhere)));
        // Both moved doors stand away from Maddi: far needs her inside and stays silent, while
        // free does not and fires.
        far.transform.position = free.transform.position = new Vector3(15f, 1f, 0f);
        HoldUp(90);
        // Holding only up satisfies the any-button door but not the all-buttons one.
        Assert.Equal((0, 1, 0, 1), (all[0], any[0], away[0], anywhere[0]));
        // With Action also held, the all-buttons door fires too.
        Input.SetButton("Action", true);
        HoldUp(40);
        Input.SetButton("Action", false);
        Assert.Equal(1, all[0]);
    }

    [Fact]
    public void ConditionsHoldAllOrAnyInOrModeABlockCanBeAnOrOrTurnedOverAndQuestBoolsGateTheDoor()
    {
        Host.Step();
        int hp = maddi.getHP(), weapon = maddi.getWeapon();
        // This check fails for her current HP, because it wants at least one more.
        Action<ConditionalGeneric> hpFails = c => { c.checkHP = true; c.greaterOrEqualHP = hp + 1; c.lessOrEqualHP = 99; };
        // In an OR block one passing check, here the weapon, is enough; with none passing, the
        // block fails.
        Assert.True(Holds(c => { hpFails(c); c.allowedWeapons.Add(weapon); c.m_OrBlock = true; }));
        Assert.False(Holds(c => { hpFails(c); c.allowedWeapons.Add(weapon + 1); c.m_OrBlock = true; }));
        // InverseBlock turns the block's result over.
        Assert.True(Holds(c => { hpFails(c); c.m_InverseBlock = true; }));
        Assert.False(Holds(c => { c.allowedWeapons.Add(weapon); c.m_InverseBlock = true; }));

        int[] and = { 0 }, or = { 0 };
        var held = new ConditionalGeneric { allowedWeapons = { weapon } };
        var failed = new ConditionalGeneric { allowedWeapons = { weapon + 1 } };
        // A door combines its generic blocks by AND unless CondGenIsOR is set, so the failed block
        // stops the first door but not the second.
        Door(("m_ConditionalGenerics", new List<ConditionalGeneric> { failed, held }), ("m_GenericTriggers", Counted(and)));
        Door(("m_ConditionalGenerics", new List<ConditionalGeneric> { failed, held }), ("m_CondGenIsOR", true), ("m_GenericTriggers", Counted(or)));
        int[] quest = { 0 }, orQuest = { 0 };
        Door(("m_ConditionalBools", new List<ConditionalQuestBool> { new ConditionalQuestBool { m_CheckAgainstBools = Bools(new[] { "LeverPulled" }, true), m_OnAllBoolsTrue = true } }),
            ("m_GenericTriggers", Counted(quest)));
        Door(("m_ConditionalBools", new List<ConditionalQuestBool> { new ConditionalQuestBool { m_CheckAgainstBools = Bools(new[] { "GateOpen" }), m_OnAllBoolsTrue = true, m_OrBlock = true },
            new ConditionalQuestBool { m_CheckAgainstBools = Bools(new[] { "LeverPulled" }), m_OnAllBoolsTrue = true, m_OrBlock = true } }), ("m_GenericTriggers", Counted(orQuest)));
        HoldUp(90);
        Assert.Equal((0, 1, 0, 0), (and[0], or[0], quest[0], orQuest[0]));
        // Setting LeverPulled true lets the quest door fire, and the other door fire through its
        // second OR block; up is still held.
        master.setQuestBool("LeverPulled", true);
        HoldUp(2);
        Assert.Equal((1, 1), (quest[0], orQuest[0]));
    }
}
