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
        Host.Step(); // the triggers find Maddi through the GameMaster from their second frame
        Sounds();
    }

    static List<string> Tags(params string[] tags) { return new List<string>(tags); }

    // A zone as a scene lays it out: a trigger box 3 wide standing on the ground at x, named after the sound it plays.
    static InteractionTrigger Zone(string sound, float x, params (string field, object value)[] fields)
    {
        GameObject go = Make(sound, x, 1f);
        Box(go, 3f, 2f, true);
        var all = fields.Concat(new (string, object)[] { ("m_OnTagsOverlap", Tags("Player")), ("m_PlaySound", true), ("m_SoundToPlay", sound) });
        return Add<InteractionTrigger>(go, all.ToArray());
    }

    // The quest bools a condition or a setter names, with their values.
    static QuestGetSetter Bools(string[] names, params bool[] values)
    {
        return Add<QuestGetSetter>(Make("QuestBools"), ("m_BoolNames", names.ToList()), ("m_BoolValues", values.ToList()));
    }

    // A shared pool of plain objects, made as the game's code makes one.
    static void Pool(string name)
    {
        var template = new GameObject(name);
        Resources.Add(name, template);
        EZObjectPool.CreateObjectPool(template, name, 4, false, true, true);
    }

    // A trigger's event with a call that counts its calls, as a scene wires it.
    static GenericTrigger Counting(int[] count)
    {
        var ev = new UnityEvent();
        ev.AddListener(() => count[0]++);
        return Add<GenericTrigger>(Make("Generic"), ("m_OnTrigger", ev));
    }

    // The frames (counted from 0) on which each named sound was heard, over the given frames.
    Dictionary<string, List<int>> Heard(int frames)
    {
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
        Pool("Spark");
        var other = Make("Bridge").AddComponent<Animator>();
        var multi = Make("Lamp").AddComponent<Animator>();
        GameObject boss = Make("Boss");
        GameObject hidden = Make("Hidden");
        hidden.SetActive(false);
        int[] calls = { 0 };
        var sets = Bools(new[] { "GateOpen", "BossSeen" }, true, false);
        var gate = Zone("Gate", -4f, ("m_SpawnFromSharedPool", "Spark"), ("m_SetAnimBools", true), ("m_SetAnimBoolsOnSelf", true),
            ("m_SetAnimBoolsOnTriggered", true), ("m_SetAnimBoolsOnOther", other), ("m_SetAnimBoolsOnMulti", new List<Animator> { multi }),
            ("m_AnimBoolNames", Tags("Open", "Shut")), ("m_AnimBoolValues", new List<bool> { true }), ("m_DestroyOther", boss),
            ("m_PlayMusic", true), ("m_MusicToPlay", "Gate"), ("m_SetQuestBools", sets), ("m_GenericTriggers", new List<GenericTrigger> { Counting(calls) }),
            ("m_GenericActions", new List<ActionGeneric> { new ActionGeneric { enableObjects = { hidden } } }));
        gate.gameObject.AddComponent<Animator>();
        Anim.SetBool("Shut", true);
        WalkIn();
        Assert.Equal(new Vector3(-4f, 1f, 0f), Live("Spark").Single().transform.position);
        foreach (Animator a in new[] { gate.GetComponent<Animator>(), Anim, other, multi })
        {
            Assert.True(a.GetBool("Open"));
            Assert.False(a.GetBool("Shut"));
        }
        Assert.False(boss.activeSelf);
        Assert.True(hidden.activeSelf);
        Assert.Equal(1, calls[0]);
        Assert.True(master.getQuestBool("GateOpen"));
        Assert.True(master.questBoolExists("BossSeen"));
        Assert.Equal(new[] { "Gate", "Gate-Orchestral" }, Sounds());
    }
}
