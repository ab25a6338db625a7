using System;
using System.IO;
using System.Linq;
using EZObjectPools;
using UnityEngine;

// The sounds the stand-in prints kept for the test to read.
public abstract class HeardTest : SceneTest, IDisposable
{
    protected readonly StringWriter heard = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected HeardTest()
    {
        // Printed sound events go into heard until Dispose puts the console back.
        Console.SetOut(heard);
    }

    // The named sound events heard so far, then forgotten.
    protected string[] Sounds()
    {
        // The flush keeps anything still buffered from being missed.
        Console.Out.Flush();
        string[] sounds = Program.Sounds(heard.ToString());
        // The buffer is cleared so each call returns only what was heard since the last one.
        heard.GetStringBuilder().Clear();
        return sounds;
    }

    public void Dispose() { Console.SetOut(console); }

    // Loads stage1b and walks Maddi to its end, where holding up completes stage 1 and saves it.
    protected static void ClearStage1()
    {
        Host.Scene(Level.Second, Level.BuildSecond);
        Host.Load(Level.Second);
        // 60 steps to settle, 90 steps walking right to the stage's end, then 70 steps holding up
        // there.
        Program.Step(60);
        Program.Hold("Horizontal", 1f, 90);
        Program.Hold("Vertical", 1f, 70);
    }
}

// Loads the start's level (play/Level.cs) for a test and holds on to Maddi, as the start joins her.
public abstract class MaddiTest : HeardTest
{
    protected readonly Platformer maddi;
    protected readonly GameMaster master;

    protected MaddiTest()
    {
        // The pool flags are static and would carry over from an earlier test, so they are reset
        // before the level loads.
        EZObjectPool.setPaused(false); EZObjectPool.setCutscene(false); EZObjectPool.setSlowMo(false); EZObjectPool.setEnemyPaused(false);
        Host.Scene(Level.Name, Level.Build);
        // The prefabs are registered before the load, so they are there when the level starts.
        Level.Prefabs();
        Host.Load(Level.Name);
        // This field keeps the Maddi of this load, and after a reload it still points at the old
        // one.
        maddi = GameObject.FindWithTag("Player").GetComponent<Platformer>();
        master = GameObject.FindWithTag("GameMaster").GetComponent<GameMaster>();
    }

    protected Vector3 At { get { return maddi.transform.position; } }
    protected Animator Anim { get { return maddi.GetComponent<Animator>(); } }
    protected DogeScript Fritzy { get { return GameObject.FindWithTag("Doge").GetComponent<DogeScript>(); } }

    protected void Hold(string axis, float value, int frames) { Program.Hold(axis, value, frames); }

    protected void Press(string button, int framesAfter = 1)
    {
        // The button is down for exactly one step, then released, followed by framesAfter steps (0
        // allowed).
        Input.SetButton(button, true);
        Host.Step();
        Input.SetButton(button, false);
        Host.Step(framesAfter);
    }

    // Presses Attack and enters the attack state as its animation would, up to its throw frame if asked.
    protected void Attack(bool throwFrame = true)
    {
        Press("Attack", 0);
        Anim.SetStateTag("shootRegular", "atk");
        Anim.Play("shootRegular");
        // This is set as the animation's throw frame would set it.
        Host.Set(maddi, "m_Can_Throw", throwFrame);
        Host.Step();
    }

    // The skeleton prefab the coffin spawners and the boss's coffins pool ("Enemies/Skele1"): the enemy motor with its brain, its root tagged "Skele".
    protected static void SkeletonPrefab()
    {
        PlatformerEnemy skele = Level.Enemy<PlatformerEnemy>("Skele1", 0f, 0f, "Skele");
        skele.gameObject.AddComponent<SkeleZomb1Input>();
        Resources.Add("Enemies/Skele1", skele.gameObject);
    }

    // The live copies a pool has handed out (the pool's own object carries its name too).
    protected static GameObject[] Live(string pool)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(g => g.name == pool && g.GetComponent<EZObjectPool>() == null).ToArray();
    }
}
