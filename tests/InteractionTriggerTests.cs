/*
 * Drives the trigger family beside a live Maddi. InteractionTrigger zones fire when a tagged
 * collider overlaps them, TriggerAnimation levers switch on an animator, TimedTrigger clocks set
 * off other triggers after random waits, and CutSceneTrigger queues lines into the shared dialogue
 * box. Maddi is moved by holding the horizontal axis, and most effects are observed through sound,
 * since Zone, Lever and Timer name each trigger after the sound it plays. Sounds() returns what
 * was heard since its last call, so spans are drained before they are checked; Heard turns this
 * into per-frame records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EZObjectPools;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// InteractionTrigger, TriggerAnimation, TimedTrigger and CutSceneTrigger on the start's level, beside Maddi.
public class InteractionTriggerTests : DialogueTest
{
    public InteractionTriggerTests()
    {
        Host.Step(); // Maddi's first frame: her Start hands her to the GameMaster the triggers find her through
        // Drains that first frame's sounds so a test's first Sounds call sees only its own.
        Sounds();
    }

    static List<string> Tags(params string[] tags) { return new List<string>(tags); }

    // A zone as a scene lays it out: a trigger box 3 wide standing on the ground at x, named after the sound it plays.
    static InteractionTrigger Zone(string sound, float x, params (string field, object value)[] fields)
    {
        GameObject go = Make(sound, x, 1f);
        Box(go, 3f, 2f, true);
        // The caller's fields follow the defaults of the Player tag and playing the zone's own
        // sound.
        var all = new (string, object)[] { ("m_OnTagsOverlap", Tags("Player")), ("m_PlaySound", true), ("m_SoundToPlay", sound) }.Concat(fields);
        return Add<InteractionTrigger>(go, all.ToArray());
    }

    // The frames (counted from 0) on which each named sound was heard, over the given frames.
    Dictionary<string, List<int>> Heard(int frames)
    {
        // Drains earlier sounds so that frame 0 is the first step taken here.
        Sounds();
        var heardAt = new Dictionary<string, List<int>>();
        for (int i = 0; i < frames; i++)
        {
            Host.Step();
            foreach (string s in Sounds())
            {
                if (!heardAt.ContainsKey(s)) heardAt[s] = new List<int>();
                heardAt[s].Add(i);
            }
        }
        return heardAt;
    }

    void WalkIn() { Hold("Horizontal", -1f, 40); }  // from x 0 to about -5.3, inside a zone at -4 (short of the spikes)
    void WalkOut() { Hold("Horizontal", 1f, 40); }  // back to about 0, outside it

    [Fact]
    public void ATaggedOverlapFiresItsEffects()
    {
        // With arcade music off, the Gate music is expected to be heard as Gate-Orchestral, after
        // the Gate sound.
        AppMaster.SetIfArcadeMusic(false);
        Pool("Spark");
        var other = Make("Bridge").AddComponent<Animator>();
        var multi = Make("Lamp").AddComponent<Animator>();
        GameObject boss = Make("Boss");
        GameObject hidden = Make("Hidden");
        hidden.SetActive(false);
        // A one-element array lets the counter and the assertion share a single count.
        int[] calls = { 0 };
        var sets = Bools(new[] { "GateOpen", "BossSeen" }, true, false);
        var gate = Zone("Gate", -4f, ("m_SpawnFromSharedPool", "Spark"), ("m_SetAnimBools", true), ("m_SetAnimBoolsOnSelf", true),
            ("m_SetAnimBoolsOnTriggered", true), ("m_SetAnimBoolsOnOther", other), ("m_SetAnimBoolsOnMulti", new List<Animator> { multi }),
            ("m_AnimBoolNames", Tags("Open", "Shut")), ("m_AnimBoolValues", new List<bool> { true }), ("m_DestroyOther", boss),
            ("m_PlayMusic", true), ("m_MusicToPlay", "Gate"), ("m_SetQuestBools", sets), ("m_GenericTriggers", new List<GenericTrigger> { Counter(calls) }),
            ("m_GenericActions", new List<ActionGeneric> { new ActionGeneric { enableObjects = { hidden } } }));
        // This animator on the zone itself receives the bools set on self.
        gate.gameObject.AddComponent<Animator>();
        // Shut is set true beforehand so that its change can be seen. The names Open and Shut have
        // only one value, true, and Shut is expected to end false on every animator.
        Anim.SetBool("Shut", true);
        WalkIn();
        // The spark from the shared pool appears at the zone's own position, (-4, 1).
        Assert.Equal(new Vector3(-4f, 1f, 0f), Live("Spark").Single().transform.position);
        foreach (Animator a in new[] { gate.GetComponent<Animator>(), Anim, other, multi })
        {
            Assert.True(a.GetBool("Open"));
            Assert.False(a.GetBool("Shut"));
        }
        // The boss is deactivated rather than removed, and the generic action switches the hidden
        // object on.
        Assert.False(boss.activeSelf);
        Assert.True(hidden.activeSelf);
        Assert.Equal(1, calls[0]);
        Assert.True(master.getQuestBool("GateOpen"));
        Assert.True(master.questBoolExists("BossSeen"));
        Assert.Equal(new[] { "Gate", "Gate-Orchestral" }, Sounds());
    }

    [Fact]
    public void ItSpawnsAtTheTriggeredObjectAnotherAndSeveralThenDeactivatesTheTriggered()
    {
        Pool("Spark");
        GameObject crate = Make("Crate", 10f, 0.5f);
        crate.tag = "Crate";
        Box(crate, 0.5f, 0.5f);
        crate.AddComponent<Rigidbody2D>().isKinematic = true;
        GameObject hidden = Make("Hidden", 16f, 0f);
        hidden.SetActive(false);
        Zone("Press", 10f, ("m_OnTagsOverlap", Tags("Crate")), ("m_SpawnFromSharedPool", "Spark"), ("m_SpawnAtTriggered", true),
            ("m_SpawnAtOther", Make("Other", 12f, 0f)), ("m_SpawnAtMulti", new List<GameObject> { Make("Multi", 14f, 0f), hidden }),
            ("m_SpawnOffset", new Vector3(0f, 1f, 0f)), ("m_DestroyTriggered", true));
        Host.Step(2);
        // The offset (0, 1) is added to each spawn point: the crate at (10, 0.5) gives (10, 1.5),
        // and Other and Multi at y 0 give y 1. The inactive Hidden at x 16 in the multi list gets
        // no spark, so only three are expected.
        Assert.Equal(new[] { new Vector3(10f, 1.5f, 0f), new Vector3(12f, 1f, 0f), new Vector3(14f, 1f, 0f) },
            Live("Spark").Select(s => s.transform.position).OrderBy(p => p.x));
        // DestroyTriggered deactivates the crate that set the zone off.
        Assert.False(crate.activeSelf);
        Assert.Equal(new[] { "Press" }, Sounds());
    }

    [Fact]
    public void ItFiresAfterItsDelayAndRepeatsItsNumberOfTimesOrOnceIfOneTime()
    {
        Zone("Chime", 0f, ("m_DelayEffectTime", 0.5f), ("m_RepeatsEffect", true), ("m_RepeatsNTimes", 2), ("m_RepeatEveryNSeconds", 1f));
        Zone("Bell", 0f, ("m_DelayEffectTime", 0.5f), ("m_OneTime", true));
        Dictionary<string, List<int>> heardAt = Heard(300);
        // The 0.5 s delay puts the first play on frame 30. Chime then repeats twice more, 61
        // frames apart, for three plays, while the one-time Bell plays just once.
        Assert.Equal(new List<int> { 30, 91, 152 }, heardAt["Chime"]);
        Assert.Equal(new List<int> { 30 }, heardAt["Bell"]);
    }

    [Fact]
    public void ItFiresOncePerEntryAndRepeatsWhileSheStaysUnlessOneTimeWithoutStopOnLeave()
    {
        var repeat = new (string, object)[] { ("m_RepeatsEffect", true), ("m_InfiniteRepeat", true), ("m_RepeatEveryNSeconds", 0.5f) };
        Zone("Door", -4f);
        Zone("First", -4f, ("m_PickFirstObject", true));
        Zone("Plain", -4f, repeat);
        Zone("Once", -4f, repeat.Append(("m_OneTime", true)).ToArray());
        Zone("OnceStop", -4f, repeat.Concat(new (string, object)[] { ("m_OneTime", true), ("m_PickFirstObject", true), ("m_StopOnTriggeredLeave", true) }).ToArray());
        // All five zones sit at -4. Door and First fire during the walk in, before the 60-frame
        // window, while Plain, Once and OnceStop repeat every half second and so play twice each
        // inside it.
        WalkIn();
        Dictionary<string, List<int>> inside = Heard(60);
        Assert.Equal(new[] { "Once", "OnceStop", "Plain" }, inside.Keys.OrderBy(k => k));
        Assert.All(inside.Values, frames => Assert.Equal(2, frames.Count));
        WalkOut();
        // Outside the zone, only the one-time zone without StopOnTriggeredLeave keeps repeating.
        Assert.Equal(new[] { "Once" }, Heard(60).Keys);
        WalkIn();
        // On re-entry Door and First fire again, each exactly once.
        string[] again = Sounds();
        Assert.Single(again, "Door");
        Assert.Single(again, "First");
    }

    [Fact]
    public void ItNeedsTheKeyItRequiresAndUsesItWhileAnAntiKeyZoneFiresOnlyWithout()
    {
        Zone("Locked", -4f, ("m_RequiresMaddiKey", true));
        Zone("Open", -2f, ("m_AntiReqMaddiKey", true)).GetComponent<BoxCollider2D>().size = new Vector2(1f, 2f); // she passes it first
        WalkIn();
        // Without the key only the anti-key zone plays, and Locked stays silent.
        Assert.Equal(new[] { "Open" }, Sounds());
        maddi.giveKey();
        // The key counts as held only after armorOn has played and a step has passed.
        Anim.Play("armorOn");
        Host.Step();
        Assert.True(maddi.hasKey());
        Anim.Play("Idle");
        WalkOut();
        // Drains the sounds of the walk out.
        Sounds();
        WalkIn();
        // With the key, Locked fires and uses it up, while Open stays silent.
        Assert.Equal(new[] { "Locked" }, Sounds());
        Assert.False(maddi.hasKey());
    }

    [Fact]
    public void ItFiresOnlyWhenItsQuestBoolAndGenericConditionsHold()
    {
        // A is true and B false; C is never set, so it does not exist.
        master.setQuestBool("A", true);
        master.setQuestBool("B", false);
        ConditionalQuestBool Cond(string[] names, bool allTrue = false, bool noneExist = false, bool or = false)
        {
            return new ConditionalQuestBool { m_CheckAgainstBools = Bools(names), m_OnAllBoolsTrue = allTrue, m_OnNoBoolsExist = noneExist, m_OrBlock = or };
        }
        (string, object) Conds(params ConditionalQuestBool[] c) { return ("m_ConditionalBools", c.ToList()); }
        (string, object) Gens(params int[] hpFrom) { return ("m_ConditionalGenerics", hpFrom.Select(hp => new ConditionalGeneric { checkHP = true, greaterOrEqualHP = hp, lessOrEqualHP = 100 }).ToList()); }
        Zone("AllTrue", 0f, Conds(Cond(new[] { "A" }, allTrue: true)));
        Zone("NotAllTrue", 0f, Conds(Cond(new[] { "A" }, allTrue: true), Cond(new[] { "A", "B" }, allTrue: true)));
        Zone("NoneExist", 0f, Conds(Cond(new[] { "C" }, noneExist: true)));
        Zone("SomeExist", 0f, Conds(Cond(new[] { "C", "B" }, noneExist: true)));
        Zone("OrBlock", 0f, Conds(Cond(new[] { "B" }, allTrue: true, or: true), Cond(new[] { "A" }, allTrue: true, or: true)));
        Zone("NoOrBlock", 0f, Conds(Cond(new[] { "B" }, allTrue: true, or: true), Cond(new[] { "A", "B" }, allTrue: true, or: true)));
        Zone("NoSetter", 0f, Conds(new ConditionalQuestBool { m_OnAllBoolsTrue = true }));
        // Each generic checks HP from the given value up to 100.
        Zone("HP", 0f, Gens(0, 1));
        Zone("NotHP", 0f, Gens(0, 50));
        Zone("OrHP", 0f, Gens(50, 0), ("m_CondGenIsOR", true));
        Zone("OrNotHP", 0f, Gens(50, 60), ("m_CondGenIsOR", true));
        Host.Step(3);
        // Blocks combine by AND unless marked OR. NotAllTrue fails on its A-and-B block, OrBlock
        // passes on A, and NoOrBlock fails on both. NoneExist passes because C is unset, SomeExist
        // fails because B exists, and a block with no bools does not pass. HP and OrHP passing
        // while NotHP and OrNotHP fail put Maddi's HP between 1 and 49.
        Assert.Equal(new[] { "AllTrue", "HP", "NoneExist", "OrBlock", "OrHP" }, Sounds().OrderBy(s => s, StringComparer.Ordinal));
    }

    // A lever as a scene lays it out: its trigger box 3 wide, its Animator, its TriggerAnimation.
    static TriggerAnimation Lever(string sound, float x, params (string field, object value)[] fields)
    {
        GameObject go = Make(sound, x, 1f);
        Box(go, 3f, 2f, true);
        go.AddComponent<Animator>();
        var all = new (string, object)[] { ("m_CheckForTags", Tags("Player")), ("m_PlaySound", true), ("m_SoundToPlay", sound) }.Concat(fields);
        return Add<TriggerAnimation>(go, all.ToArray());
    }

    // A timed trigger that waits between its least and most seconds, named after the sound it plays.
    static TimedTrigger Timer(string sound, float least, float most, params (string field, object value)[] fields)
    {
        var all = new (string, object)[] { ("m_MinWaitTime", least), ("m_MaxWaitTime", most), ("m_PlaySound", true), ("m_SoundToPlay", sound) }.Concat(fields);
        return Add<TimedTrigger>(Make(sound), all.ToArray());
    }

    [Fact]
    public void TriggerAnimationTurnsItsAnimatorOnAndReArmsAfterItsResetTime()
    {
        Animator anim = Lever("Lever", -4f, ("m_TriggerOnce", false), ("m_ResetAfterTimer", true), ("m_TriggerResetTime", 1f)).GetComponent<Animator>();
        Host.Step();
        // After its first step the animator is off until the lever fires.
        Assert.False(anim.enabled);
        WalkIn();
        Assert.True(anim.enabled);
        Assert.Equal(new[] { "Lever" }, Sounds());
        WalkOut();
        // The 40 frames of walking out plus 30 more pass the one-second reset time, so the Reset
        // bool is set.
        Host.Step(30);
        Assert.True(anim.GetBool("Reset"));
        // Playing NullAnim turns the animator off again, and the lever then fires on the next
        // entry.
        anim.Play("NullAnim");
        Host.Step();
        Assert.False(anim.enabled);
        WalkIn();
        Assert.True(anim.enabled);
        Assert.Equal(new[] { "Lever" }, Sounds());
    }

    [Fact]
    public void TimedTriggerFiresItsTargetsAfterEachRandomWait()
    {
        int[] calls = { 0 };
        // The lever, Bell and Gong all sit at x 30, far from Maddi, so only the timer can set them
        // off.
        Animator lever = Lever("Lever", 30f).GetComponent<Animator>();
        Timer("Tick", 1f, 2f, ("m_GenericTriggers", new List<GenericTrigger> { Counter(calls) }),
            ("m_InteractionTriggers", new List<InteractionTrigger> { Zone("Bell", 30f), Zone("Gong", 30f, ("m_OnTagsOverlap", Tags()), ("m_SkipTags", true)) }),
            ("m_AnimationTriggers", new List<TriggerAnimation> { lever.GetComponent<TriggerAnimation>() }));
        // Waits of 1 to 2 s are asserted as 60 to 122 frames between ticks, so 301 frames allow at
        // least 2 ticks and at most 5.
        Dictionary<string, List<int>> heard = Heard(301);
        List<int> ticks = heard["Tick"];
        Assert.InRange(ticks.Count, 2, 5);
        // Zip with Prepend(0) pairs each tick with the one before it, and the first tick with
        // frame 0, giving each wait.
        Assert.All(ticks.Zip(ticks.Prepend(0), (later, earlier) => later - earlier), wait => Assert.InRange(wait, 60, 122));
        Assert.Equal(ticks.Count, calls[0]);
        Assert.Equal(ticks.Count(t => t < 300), heard["Bell"].Count); // the zone, made first, is forced to fire on its next frame
        Assert.Equal(heard["Bell"], heard["Gong"]); // a zone that skips tags fires only when forced, with its effects
        // The lever's animator is on, so the timer set it off too.
        Assert.True(lever.enabled);
    }

    [Fact]
    public void CutSceneTriggerQueuesItsStagesIntoItsOwnBoxAndOpensIt()
    {
        var cut = Add<CutSceneTrigger>(Make("Cut"), ("m_Cutscene", box), ("m_Stages", new List<CutSceneStage> { Stage("S1", "Hello", "There"), Stage("S2", "Bye") }));
        Timer("Tick", 0.5f, 0.5f, ("m_CutSceneTriggers", new List<CutSceneTrigger> { cut }));
        // The half-second timer fires on frame 30, within the 31 steps, and opens the box on the
        // stages' lines in order.
        Host.Step(31);
        ReadsThrough("Hello", "There", "Bye");
    }

    [Fact]
    public void ATriggerWhileTheBoxIsOpenQueuesItsStagesAfterTheOpenOnes()
    {
        var cut = Add<CutSceneTrigger>(Make("Cut"), ("m_Cutscene", box), ("m_Stages", new List<CutSceneStage> { Stage("S1", "Hello", "There", "You", "Are"), Stage("S2", "Bye") }));
        Timer("Tick", 0.5f, 0.5f, ("m_CutSceneTriggers", new List<CutSceneTrigger> { cut }));
        Host.Step(31);
        foreach (string line in new[] { "Hello", "There", "You", "Are", "Bye", "Hello" }) // the timer fires again while "You" shows
        {
            Assert.Equal(line, text.text);
            Press("Jump", 10);
        }
    }

    [Fact]
    public void TimedTriggerHoldsItsClockByItsPauseRulesFiresOnceIfToldAndOnlyWhenItsConditionsHold()
    {
        string[] Fired() { return Heard(40).Keys.Where(k => !k.StartsWith("Maddi")).OrderBy(k => k).ToArray(); } // timers' sounds only
        var locked = new ConditionalQuestBool { m_CheckAgainstBools = Bools(new[] { "A" }), m_OnAllBoolsTrue = true };
        var orLocked = new List<ConditionalQuestBool> { new ConditionalQuestBool { m_CheckAgainstBools = Bools(new[] { "C" }), m_OnAllBoolsTrue = true, m_OrBlock = true },
            new ConditionalQuestBool { m_CheckAgainstBools = Bools(new[] { "A" }), m_OnAllBoolsTrue = true, m_OrBlock = true } };
        Timer("Always", 0.5f, 0.5f);
        Timer("Once", 0.5f, 0.5f, ("m_TriggerOnce", true));
        Timer("NoCutscene", 0.5f, 0.5f, ("m_PlayDuringCutscene", false));
        Timer("NoEnemyPause", 0.5f, 0.5f, ("m_PlayDuringEnemyPause", false));
        Timer("Locked", 0.5f, 0.5f, ("m_ConditionalBools", new List<ConditionalQuestBool> { locked }));
        Timer("OrLocked", 0.5f, 0.5f, ("m_ConditionalBools", orLocked)); // either C or A
        // Under both a cutscene and an enemy pause, only the timers allowed during both fire, and
        // Once fires its only time. Locked and OrLocked still wait for A.
        EZObjectPool.setCutscene(true);
        EZObjectPool.setEnemyPaused(true);
        Assert.Equal(new[] { "Always", "Once" }, Fired());
        EZObjectPool.setCutscene(false);
        EZObjectPool.setEnemyPaused(false);
        // A full pause holds every clock, so nothing fires in this window.
        EZObjectPool.setPaused(true);
        Assert.Empty(Fired());
        EZObjectPool.setPaused(false);
        Assert.Equal(new[] { "Always", "NoCutscene", "NoEnemyPause" }, Fired());
        // Setting A lets the single AND block and the OR pair pass.
        master.setQuestBool("A", true);
        Assert.Equal(new[] { "Always", "Locked", "NoCutscene", "NoEnemyPause", "OrLocked" }, Fired());
    }
}
