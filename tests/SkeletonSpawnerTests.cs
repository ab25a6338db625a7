/*
 * Checks the skeleton turtle and both coffin spawner types in the level Maddi starts in. Frames
 * are driven through Program.Step, and Maddi's input goes through the MaddiTest helpers. Coffins
 * are assembled in the order their prefab lays out their parts. Run plays each coffin's animator
 * from the parameters the spawner sets and reports the end of a peek back through m_Anim_Finished.
 * Each coffin test runs once per spawner type, covering peeks, spawns, kills, score, sounds, and
 * the arena and difficulty-master setups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The skeleton turtle (SkeleTurtle1Input) and the coffin spawners (stg1SkeleSpawn, stg1CoffinZombSpawn) with the skeletons
// (SkeleZomb1Input) they spawn, beside the real Maddi in the start's level.
public class SkeletonSpawnerTests : MaddiTest
{
    /// <summary>
    /// The length of a peek in frames. Run marks a peek finished when normalizedTime × 60 reaches
    /// it, which is a normalizedTime of 0.5 (0.5 × 60 = 30).
    /// </summary>
    const int PeekFrames = 30;

    /// <summary>
    /// Runs before each test builds a coffin that spawns from that prefab.
    /// </summary>
    public SkeletonSpawnerTests() { SkeletonPrefab(); }

    // A coffin spawner standing on the ground as its prefab is laid out: its sprite, animator, trigger, DamageStatus
    // and the "SpawnOff" point at its foot, then the script with Maddi as its player and its fields.
    static GenericSpawner Coffin(Type type, float x, params (string field, object value)[] fields)
    {
        GameObject coffin = Level.Make("Coffin", x, 1f);
        coffin.AddComponent<SpriteRenderer>();
        coffin.AddComponent<Animator>();
        Level.Box(coffin, 1f, 2f, true);
        coffin.AddComponent<DamageStatus>();
        Level.Make("SpawnOff", 0f, -1f, coffin.transform).SetActive(true);
        var spawner = (GenericSpawner)coffin.AddComponent(type);
        // Looks up the object tagged "Player" for the spawner's m_Player, before the given fields
        // are set.
        Level.Set(spawner, ("m_Player", GameObject.FindWithTag("Player")));
        Level.Set(spawner, fields);
        // Activated only after the script and all its fields are in place, so its first callbacks
        // see them.
        coffin.SetActive(true);
        return spawner;
    }

    // Runs frames as the start does (till a condition holds), playing the spawners' animator as its controller would:
    // "default" first; on DoPeek the peek of its PeekNum, finished at its end; back to "default" when DoPeek is off; "death" on Death.
    // Returns the frames run.
    static int Run(int frames, Func<bool> until = null)
    {
        int i = 0;
        // The until condition is checked before each frame, so the count returned is the number of
        // frames run before it held. Without until, all frames run.
        for (; i < frames && (until == null || !until()); i++)
        {
            Program.Step(1);
            foreach (GenericSpawner s in UnityEngine.Object.FindObjectsOfType<GenericSpawner>())
            {
                Animator anim = s.GetComponent<Animator>();
                AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
                int num = anim.GetInteger("PeekNum");
                // A PeekNum of 0 or 1 plays "peek"; 2 plays "peek2", and so on.
                string peek = num > 1 ? "peek" + num : "peek";
                // Death takes priority over DoPeek. With DoPeek off, the state returns to
                // "default" and m_Anim_Finished is cleared, so the next peek starts unfinished.
                if (anim.GetBool("Death")) { if (!state.IsName("death")) anim.Play("death"); }
                else if (!anim.GetBool("DoPeek"))
                {
                    if (!state.IsName("default")) anim.Play("default");
                    Host.Set(s, "m_Anim_Finished", false);
                }
                else if (!state.IsName(peek)) anim.Play(peek);
                else if (state.normalizedTime * 60f >= PeekFrames) Host.Set(s, "m_Anim_Finished", true);
            }
        }
        return i;
    }

    /// <summary>
    /// True only for the "peek" state, not for "peek2" and above.
    /// </summary>
    static bool Peeking(GenericSpawner s) { return s.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("peek"); }

    [Fact]
    public void TheTurtleLeavesItsShellOnceSeenAndGroundedHuntsMaddiAndGoesBackInWhenSheIsOutOfRange()
    {
        // Single() fails the test unless the level holds exactly one turtle.
        SkeleTurtle1Input onWall = UnityEngine.Object.FindObjectsOfType<SkeleTurtle1Input>().Single(); // the level's, out of view
        SkeleTurtle1Input turtle = Level.Turtle(-5f, 4f, maddi.gameObject);
        // With a range of 6, holding right for 40 frames below is expected to take Maddi far
        // enough that the turtle goes back into its shell.
        Level.Set(turtle, ("m_SleepXFromPlayer", 6f));
        Animator anim = turtle.GetComponent<Animator>();
        SpriteRenderer body = turtle.transform.Find("Character").GetComponent<SpriteRenderer>();
        Program.Step(5); // on screen, falling
        Assert.False(anim.GetBool("LeaveShell"));
        Assert.False(body.enabled);
        Program.Step(40); // landed: coming out
        Assert.True(anim.GetBool("LeaveShell"));
        Assert.True(body.enabled);
        // Started at y = 4, it is expected to land at y = 0, checked to 2 decimal places.
        Assert.Equal(0f, turtle.transform.position.y, 2);
        Program.Step(90);
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Assert.InRange(turtle.transform.position.x, -4.5f, -3f); // walking to her
        Hold("Horizontal", 1f, 40);
        Assert.True(anim.GetBool("EnterShell"));
        Program.Step(40);
        Assert.False(turtle.gameObject.activeSelf);
        // Once inactive, it leaves exactly one live shell at its own position, within 0.01.
        Assert.InRange(Vector3.Distance(turtle.transform.position, Assert.Single(Live("SkeleTurtle1Shell")).transform.position), 0f, 0.01f);
        Assert.False(onWall.GetComponent<Animator>().GetBool("LeaveShell")); // grounded, but never seen
        Assert.False(onWall.transform.Find("Character").GetComponent<SpriteRenderer>().enabled);
    }

    [Theory]
    [InlineData(typeof(stg1SkeleSpawn))]
    [InlineData(typeof(stg1CoffinZombSpawn))]
    public void OnScreenACoffinPeeksThenSpawnsASkeletonThatHuntsMaddiAndDiesToHerWeapon(Type type)
    {
        GenericSpawner coffin = Coffin(type, 10f);
        Animator anim = coffin.GetComponent<Animator>();
        Run(200);
        Assert.False(anim.GetBool("DoPeek"));
        Hold("Horizontal", 1f, 10); // it comes on screen
        // Counts the frames until the coffin, now on screen, starts peeking. The wait is expected
        // to be between 58 and 155 frames.
        Assert.InRange(Run(200, () => anim.GetBool("DoPeek")), 58, 155);
        Run(PeekFrames);
        Assert.True(Peeking(coffin));
        // A full peek has played and no skeleton exists yet. One appears within the next 2 frames,
        // as DoPeek goes off.
        Assert.Empty(Live("Skele1"));
        Run(2);
        GameObject skele = Assert.Single(Live("Skele1"));
        Assert.False(anim.GetBool("DoPeek"));
        Run(30);
        // After 30 frames the skeleton is expected between At.x + 1 and 9, left of the coffin at x
        // = 10.
        Assert.InRange(skele.transform.position.x, At.x + 1f, 9f);
        int score = maddi.getScore();
        // The result is discarded, so the check below only sees the sounds heard after the attack.
        Sounds();
        Attack();
        Run(30);
        Assert.False(skele.activeSelf);
        // A kill is expected to add exactly 100 to the score.
        Assert.Equal(score + 100, maddi.getScore());
        Assert.Contains("EnemyDie", Sounds());
        Run(300);
        // A coffin spawns once per time on screen, so 300 more frames bring no new skeleton.
        Assert.Empty(Live("Skele1")); // once a time on screen
    }

    [Theory]
    [InlineData(typeof(stg1SkeleSpawn))]
    [InlineData(typeof(stg1CoffinZombSpawn))]
    public void AKillableCoffinDiesToAWeaponWhilePeekingButNotWhileWaiting(Type type)
    {
        // At x = 3 the coffin is within reach of Maddi's attack, and m_Killable lets weapons hurt
        // it.
        GenericSpawner coffin = Coffin(type, 3f, ("m_Killable", true));
        Animator anim = coffin.GetComponent<Animator>();
        Run(10);
        Attack();
        Run(30);
        // Hit while not peeking, the coffin is expected to take no harm.
        Assert.False(anim.GetBool("Death"));
        Run(200, () => Peeking(coffin));
        int score = maddi.getScore();
        Sounds();
        Attack();
        Run(10);
        Assert.True(anim.GetBool("Death"));
        // The weapon is used up on the coffin, so no WeaponThrown remains.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<WeaponThrown>());
        Assert.Equal(score + 100, maddi.getScore());
        // Other sounds are filtered out. SpawnSouls must come before EnemyDie, once each.
        Assert.Equal(new[] { "SpawnSouls", "EnemyDie" }, Sounds().Where(s => s == "SpawnSouls" || s == "EnemyDie"));
        Assert.Single(Live("Soul1"));
        // Two peeks' worth of frames later, the dead coffin has still spawned no skeleton.
        Run(PeekFrames * 2);
        Assert.Empty(Live("Skele1"));
    }

    [Theory]
    [InlineData(typeof(stg1SkeleSpawn))]
    [InlineData(typeof(stg1CoffinZombSpawn))]
    public void SetUpAsTheDifficultyMasterDoesACoffinSpawnsOnceAndGoesButOverMaddiItGoesWithoutSpawning(Type type)
    {
        GenericSpawner away = Coffin(type, 4f), over = Coffin(type, 0f);
        // Both coffins get the same setup calls, and only the coffin at x = 0 overlaps Maddi.
        foreach (GenericSpawner s in new[] { away, over })
        {
            s.spawnerSetup(maddi.gameObject, string.Empty, true);
            s.spawnOnOverlapPlayer(true);
            s.dieAfterSpawn(true);
        }
        // Runs for at most 150 frames, until both coffins have gone. Only the coffin away from
        // Maddi spawns, so exactly one skeleton lives.
        Run(150, () => !over.gameObject.activeSelf && !away.gameObject.activeSelf);
        Assert.False(over.gameObject.activeSelf);
        Assert.False(away.gameObject.activeSelf);
        Assert.Single(Live("Skele1"));
    }

    [Theory]
    [InlineData(typeof(stg1SkeleSpawn))]
    [InlineData(typeof(stg1CoffinZombSpawn))]
    public void AnArenaCountsWhatItsCoffinSpawnsStopsItAndIsCompletedWhenMaddiKillsTheSkeleton(Type type)
    {
        GenericSpawner coffin = Coffin(type, 4f);
        GameObject go = Level.Make("Arena", 0f, 0f);
        // The arena waits for one enemy from its one coffin.
        var arena = Level.Add<ArenaFrenzy>(go, ("m_Spawners", new List<GenericSpawner> { coffin }), ("m_NumEnemies", 1));
        go.SetActive(true);
        arena.ActivateFrenzy();
        // Waits for the first skeleton, then 2 more frames for the arena to turn the coffin off.
        Run(300, () => Live("Skele1").Length > 0);
        Run(2);
        Assert.False(coffin.gameObject.activeSelf);
        Assert.False(arena.isCompleted());
        Attack();
        Run(30);
        Assert.Empty(Live("Skele1"));
        // Killing the one skeleton the arena counted completes it.
        Assert.True(arena.isCompleted());
    }
}
