using System;
using System.IO;
using EZObjectPools;
using UnityEngine;

// Loads the start's level (play/Level.cs) for a test and holds on to Maddi, as the start joins her.
public abstract class MaddiTest : SceneTest, IDisposable
{
    protected readonly Platformer maddi;
    protected readonly GameMaster master;
    protected readonly StringWriter heard = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected MaddiTest()
    {
        EZObjectPool.setPaused(false); EZObjectPool.setCutscene(false); EZObjectPool.setSlowMo(false); EZObjectPool.setEnemyPaused(false);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "maddi-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        Host.Scene(Level.Name, Level.Build);
        Level.Prefabs();
        Console.SetOut(heard);
        Host.Load(Level.Name);
        maddi = GameObject.FindWithTag("Player").GetComponent<Platformer>();
        master = GameObject.FindWithTag("GameMaster").GetComponent<GameMaster>();
    }

    protected Vector3 At { get { return maddi.transform.position; } }

    protected void Hold(string axis, float value, int frames) { Program.Hold(axis, value, frames); }

    protected void Press(string button, int framesAfter = 1)
    {
        Input.SetButton(button, true);
        Host.Step();
        Input.SetButton(button, false);
        Host.Step(framesAfter);
    }

    // The named sound events heard so far, then forgotten.
    protected string[] Sounds()
    {
        Console.Out.Flush();
        string[] sounds = Program.Sounds(heard.ToString());
        heard.GetStringBuilder().Clear();
        return sounds;
    }

    public void Dispose() { Console.SetOut(console); }
}
