/*
 * Registers the four scene builders and the prefabs, loads the title and runs its first frame. It
 * then turns each typed command into held axes or pressed buttons over a number of frames. During
 * loading and during each command, console output goes to a StringWriter, and Report turns that
 * text into a summary. Step advances the game one frame at a time. After each frame it moves
 * Maddi's and every skeleton turtle's Animator between states and sets the finished and throw
 * flags their scripts wait for.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: registers the game's scenes (built in code), loads the first and runs frames
// from typed commands, printing after each what changed.
public static class Program
{
    // The host's part for Maddi's Animator (her controller asset in Unity), in frames of the start's choosing.
    const int AttackThrowFrame = 6, AttackFrames = 18, DieFrames = 40;
    // and for the skeleton turtle's.
    const int ShellFrames = 30, TurtleAttackFrames = 30;

    const string Help = "commands: right N, left N, up N, down N, jump, attack, pause, wait N, quit";

    public static void Main()
    {
        // Scenes are registered by name before Host.Load, which looks them up. Prefabs are
        // registered before any scene builds, because the scenes' scripts load them by path.
        Host.Scene(Title.Name, Title.Build);
        Host.Scene(Level.Name, Level.Build);
        Host.Scene(Map.Name, Map.Build);
        Host.Scene(Level.Second, Level.BuildSecond);
        Title.Prefabs();
        Level.Prefabs();
        TextWriter console = Console.Out;
        var heard = new StringWriter();
        // Output from loading and the first frame is captured, so Report can separate "[audio] "
        // lines from log lines. The real console is restored before the help and summary are
        // printed.
        Console.SetOut(heard);
        Host.Load(Title.Name);
        Host.Step();
        Console.SetOut(console);
        Console.WriteLine(Help);
        Report(heard.ToString());

        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Input is lowercased, so "Right 5" works. Runs of spaces collapse, and a blank line
            // is skipped.
            string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // The second word is the frame count, or 1 if it is missing or not a number. "right
            // 10" gives 10, "right x" gives 1, and "wait -3" makes Step's loop run zero times.
            int frames = words.Length > 1 && int.TryParse(words[1], out int n) ? n : 1;
            heard = new StringWriter();
            Console.SetOut(heard);
            switch (words[0])
            {
                case "right": Hold("Horizontal", 1f, frames); break;
                case "left": Hold("Horizontal", -1f, frames); break;
                case "up": Hold("Vertical", 1f, frames); break;
                case "down": Hold("Vertical", -1f, frames); break;
                case "jump": Press("Jump", frames); break;
                case "attack": Press("Attack", frames); break;
                case "pause": Press("Pause", frames); break;
                case "wait": Step(frames); break;
                case "quit": Application.Quit(); break;
                // Help for an unknown command goes to the saved console, not the capture, so it
                // prints before that command's summary.
                default: console.WriteLine(Help); break;
            }
            Console.SetOut(console);
            Report(heard.ToString());
        }
    }

    public static void Hold(string axis, float value, int frames)
    {
        // The axis stays set for every frame and is then zeroed, so the next command starts from
        // neutral input.
        Input.SetAxis(axis, value);
        Step(frames);
        Input.SetAxis(axis, 0f);
    }

    /// <summary>
    /// The button is down only for the first frame, so scripts see one press. "jump 5" gives 1
    /// pressed frame and 4 plain ones. Zero or negative counts still press for one frame.
    /// </summary>
    public static void Press(string button, int frames)
    {
        Input.SetButton(button, true);
        Step(1);
        Input.SetButton(button, false);
        Step(Math.Max(0, frames - 1));
    }

    // Runs frames, after each playing Maddi's attack and death states and the skeleton turtles' shell and attack states as their animator controllers would.
    public static void Step(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Host.Step();
            // Turtles are driven before Maddi on each frame.
            foreach (SkeleTurtle1Input turtle in UnityEngine.Object.FindObjectsOfType<SkeleTurtle1Input>()) Turtle(turtle.GetComponent<PlatformerEnemy>());
            GameObject maddiObj = GameObject.FindWithTag("Player");
            Platformer maddi = maddiObj == null ? null : maddiObj.GetComponent<Platformer>();
            // With no Player, as on the map, the Animator handling is skipped, but the remaining
            // frames still run.
            if (maddi == null) continue;
            Animator anim = maddi.GetComponent<Animator>();
            AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
            // normalizedTime is read as frames at 60 per unit. For example, 0.1 gives 6, the throw
            // frame, and 0.3 gives 18, the end of the attack.
            int frame = Mathf.RoundToInt(state.normalizedTime * 60f);
            if (anim.GetBool("Dead"))
            {
                // The die state is entered once, tagged "dead". After DieFrames (40),
                // m_Anim_Finished tells Platformer the death has played.
                if (!state.IsTag("dead")) Enter(anim, "die", "dead");
                else if (frame >= DieFrames) Host.Set(maddi, "m_Anim_Finished", true);
            }
            else if (state.IsTag("dead"))
            {
                // When Dead is cleared while still in a dead-tagged state, she returns to Idle and
                // the finished flag resets.
                anim.Play("Idle");
                Host.Set(maddi, "m_Anim_Finished", false);
            }
            else if (anim.GetBool("Attack") && !state.IsTag("atk")) Enter(anim, "shootRegular", "atk");
            else if (state.IsName("shootRegular") && frame >= AttackFrames)
            {
                // The frame-18 check comes before the frame-6 check, so a finished attack ends and
                // clears m_Can_Throw instead of setting it again.
                anim.Play("Idle");
                Host.Set(maddi, "m_Can_Throw", false);
            }
            else if (state.IsName("shootRegular") && frame >= AttackThrowFrame) Host.Set(maddi, "m_Can_Throw", true);
        }
    }

    // The skeleton turtle's animator: it comes out of its shell and goes back in (finishing at the end), and attacks.
    static void Turtle(PlatformerEnemy turtle)
    {
        Animator anim = turtle.GetComponent<Animator>();
        AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
        int frame = Mathf.RoundToInt(state.normalizedTime * 60f);
        // EnterShell wins if both shell bools are set.
        string shell = anim.GetBool("EnterShell") ? "enterShell" : anim.GetBool("LeaveShell") ? "leaveShell" : null;
        if (shell != null && !state.IsName(shell))
        {
            anim.Play(shell);
            // Switching into a shell state clears m_Anim_Finished. It is set again only after
            // ShellFrames (30) in that state.
            Host.Set(turtle, "m_Anim_Finished", false);
        }
        else if (shell != null && frame >= ShellFrames) Host.Set(turtle, "m_Anim_Finished", true);
        else if (shell == null && state.IsName("leaveShell"))
        {
            // With neither shell bool set, a turtle still in leaveShell goes back to Idle.
            anim.Play("Idle");
            Host.Set(turtle, "m_Anim_Finished", false);
        }
        else if (anim.GetBool("Attack") && !state.IsTag("atk")) Enter(anim, "attack", "atk");
        else if (state.IsName("attack") && frame >= TurtleAttackFrames) anim.Play("Idle");
    }

    static void Enter(Animator anim, string state, string tag)
    {
        // The tag is set before Play, so the IsTag checks on later frames see the state as entered
        // and do not restart it every frame.
        anim.SetStateTag(state, tag);
        anim.Play(state);
    }

    // The named sound and music events in what the stand-in printed.
    public static string[] Sounds(string heard)
    {
        // Only lines beginning "[audio] " count. The 8-character prefix is cut off.
        return heard.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[audio] ")).Select(l => l.Substring(8)).ToArray();
    }

    static void Report(string heard)
    {
        string[] sounds = Sounds(heard);
        GameObject maddiObj = GameObject.FindWithTag("Player");
        string maddi = "Maddi: none";
        if (maddiObj != null)
        {
            Platformer p = maddiObj.GetComponent<Platformer>();
            Vector3 pos = maddiObj.transform.position;
            // Only projectiles whose names start with "Wand" are counted. The pool keeps the
            // template's name, so Doge projectiles are left out.
            maddi = string.Format("Maddi at ({0:0.00}, {1:0.00}) HP {2} MP {3:0} score {4} weapon {5} armour {6} thrown {7} wand shots {8}",
                pos.x, pos.y, p.getHP(), p.getMP(), p.getScore(), p.getWeapon(), p.getArmor(),
                UnityEngine.Object.FindObjectsOfType<WeaponThrown>().Length, UnityEngine.Object.FindObjectsOfType<Projectile>().Count(s => s.name.StartsWith("Wand")));
        }
        Console.WriteLine("[" + SceneManager.GetActiveScene().name + "] " + maddi);
        if (sounds.Length > 0) Console.WriteLine("  sounds: " + string.Join(", ", sounds));
        // At most five distinct non-audio, non-blank log lines are shown per command.
        foreach (string other in heard.Split('\n').Select(l => l.TrimEnd()).Where(l => l.Length > 0 && !l.StartsWith("[audio] ")).Distinct().Take(5))
            Console.WriteLine("  log: " + other);
    }
}
