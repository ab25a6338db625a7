using System.Linq;
using UnityEngine;
using Xunit;

// The stage-1 boss (firstBossInput on firstBoss) in the start's level, Maddi at x 0: it turns to her, hops toward her, stomps,
// pokes its coffins awake (coffinDropSpawn) and is hurt through its weak point (firstBossWeakpoint). No animator controller exists:
// the tests enter its states ("idle", "turn", "hop", "land", "stomp", "atk") and set what its curves set.
public class FirstBossTests : MaddiTest
{
    firstBoss boss;
    firstBossInput brain;
    Animator anim;

    // The boss (10 HP) as its prefab is laid out, standing at (x, y) in its "idle" state; its first thought comes after 1 s
    // (no random part). Its coffins "Coffin0".."Coffin2" hand out the "Enemies/Skele1" skeletons; its weak point is a trigger
    // on its head, on a kinematic body of its own, so what touches it reaches the boss only through firstBossWeakpoint.
    void Boss(float x, float y, params (string field, object value)[] fields)
    {
        SkeletonPrefab();
        boss = Level.Enemy<firstBoss>("Boss", x, y);
        Level.Set(boss, ("m_HP", 10));
        for (int i = 0; i < 3; i++)
        {
            GameObject coffin = Level.Make("Coffin" + i, 0f, 0f, boss.transform);
            coffin.AddComponent<SpriteRenderer>().enabled = false;
            Level.Add<coffinDropSpawn>(coffin, ("m_GroundMask", (LayerMask)(1 << Level.Ground)));
            // Each object is activated only after its components and their fields are in place, so
            // what runs on activation sees the laid-out values.
            coffin.SetActive(true);
        }
        GameObject head = Level.Make("Weakpoint", 0f, 2.6f, boss.transform);
        Level.Box(head, 1f, 1f, true);
        head.AddComponent<Rigidbody2D>().isKinematic = true;
        head.AddComponent<firstBossWeakpoint>();
        head.SetActive(true);
        brain = Level.Add<firstBossInput>(boss.gameObject, ("m_Player", maddi.gameObject), ("m_IdleRandCooldown", 0f));
        Level.Set(brain, fields);
        anim = boss.GetComponent<Animator>();
        boss.gameObject.SetActive(true);
        State("idle");
    }

    /// <summary>
    /// The tag and the state share one name, so code checking either one sees the same state.
    /// </summary>
    void State(string tag) { anim.SetStateTag(tag, tag); anim.Play(tag); }
    float X { get { return boss.transform.position.x; } }
    /// <summary>
    /// Its localScale.x tells its facing: 1 faces left, -1 faces right.
    /// </summary>
    Transform Body { get { return boss.transform.Find("Character"); } }

    [Fact]
    public void TheBossTurnsToMaddiBehindItOnceItsTurnEnds()
    {
        Boss(-6f, 0f);
        // Maddi at x 0 is behind it (it stands at -6 facing left), so it asks to turn on its first
        // frame without waiting for its first thought.
        Host.Step();
        Assert.True(anim.GetBool("Turn"));
        State("turn");
        Host.Step(10);
        Assert.Equal(1f, Body.localScale.x); // still facing left while its turn plays
        // This stands for the end of the turn clip, and only then does it flip.
        Host.Set(boss, "m_Anim_Finished", true);
        Host.Step();
        Assert.False(anim.GetBool("Turn"));
        Assert.Equal(-1f, Body.localScale.x);
        Assert.True((bool)Get(boss, "m_FacingRight"));
    }

    [Fact]
    public void TheBossHopsTowardFarMaddiTwiceThenRethinks()
    {
        // It is far from Maddi with no chance to poke, so its only choice is to hop.
        Boss(18.4f, 0f, ("m_PokeChance", 0f));
        // Sixty frames make its 1 s wait for a first thought, and the extra frame lets it act on
        // it.
        Host.Step(61);
        Assert.Equal(9f, boss.getMoveSpd()); // its first thought: hop, at its hop speed
        Host.Step();
        Assert.True(anim.GetBool("Hop"));
        for (int hop = 0; hop < 2; hop++)
        {
            Assert.True(boss.transform.position.y > 0f, "jumped");
            State("hop");
            float x = X;
            Host.Step(50);
            Assert.False(anim.GetBool("Hop"));
            Assert.Equal(0f, boss.transform.position.y, 3);
            // Each hop carries it 5.5 to 7 to the left, so two hops bring it from 18.4 to between
            // 4.4 and 7.4, in stomp reach.
            Assert.InRange(X, x - 7f, x - 5.5f);
            State("land");
            Host.Step();
            // It hops again after the first landing only: two hops, then a fresh thought.
            Assert.Equal(hop == 0, anim.GetBool("Hop"));
        }
        // After hops, as after stomps, it settles back to 8.
        Assert.Equal(8f, boss.getMoveSpd());
        State("idle");
        Host.Step(61); // she is near now: it stomps
        Assert.True(anim.GetBool("Stomp"));
    }

    [Theory]
    [InlineData(2, -1.3f)]   // its stomps are done: it slides to a stop
    [InlineData(99, -9.5f)]  // stomps left: it stops at the wall
    public void TheBossStompsTowardNearMaddiAtItsStompSpeedUntilItsStompsAreDoneOrItHitsAWall(int stomps, float stop)
    {
        // At 3.5 Maddi is in stomp reach.
        Boss(3.5f, 0f, ("m_MaxStomps", stomps));
        Host.Step(61);
        Assert.True(anim.GetBool("Stomp"));
        Assert.Equal(10f, boss.getMoveSpd());
        State("stomp");
        Host.Step(20);
        float x = X;
        // Six frames at 10 a second is 1 unit.
        Host.Step(6);
        Assert.Equal(x - 1f, X, 1); // 10 a second
        // Its stomp flag goes true, false, true, giving two separate feet-downs, so m_MaxStomps 2
        // is used up and Stomp clears.
        for (int i = 0; i < 3; i++) { Host.Set(brain, "m_StompFinished", i != 1); Host.Step(); } // its feet come down twice
        Assert.Equal(stomps == 2, !anim.GetBool("Stomp"));
        // Two seconds are enough for it to slide to a stop or reach the wall at -9.5.
        Host.Step(120);
        Assert.False(anim.GetBool("Stomp"));
        Assert.Equal(8f, boss.getMoveSpd());
        Assert.Equal(stop, X, 1);
    }

    [Fact]
    public void TheBossPokesItsCoffinsAwakeWhenFewSkeletonsAreAboutAndEachDropsASkeletonThatHuntsMaddi()
    {
        // This ledge sits under the boss so it stands at y 3, and its coffins start 3 above the
        // floor and must fall.
        Level.Block("Ledge", 18f, 2.5f, 4f, 1f, Level.Ground);
        // This fixes the poke roll and where in -6..-3 each coffin lands.
        Random.InitState(1);
        Boss(18.5f, 3f, ("m_PokeChance", 100f), ("m_MinCoffinX", -6f), ("m_MaxCoffinX", -3f));
        Host.Step(61);
        Assert.True(anim.GetBool("Poke"));
        // This stands for the animation event that sends the coffins out.
        Host.Set(brain, "m_CanSpawn", true); // the poke's frame
        Host.Step();
        Assert.False(anim.GetBool("Poke"));
        Transform[] coffins = Enumerable.Range(0, 3).Select(i => GameObject.Find("Coffin" + i).transform).ToArray();
        foreach (Transform coffin in coffins)
        {
            // While out and falling, a coffin hangs under no parent; once landed it goes back
            // under the boss.
            Assert.Null(coffin.parent);
            Assert.True(coffin.GetComponent<SpriteRenderer>().enabled);
            Assert.InRange(coffin.position.x, -6f, -3f);
            Assert.Equal(3f, coffin.position.y, 3); // from the boss's height
        }
        Sounds();
        // Ten frames let each coffin fall 3 units, drop its skeleton and hide again.
        Host.Step(10);
        GameObject[] skeles = Live("Skele1");
        Assert.Equal(3, skeles.Length);
        Assert.Equal(new[] { "EnemySpawn", "EnemySpawn", "EnemySpawn" }, Sounds());
        foreach (Transform coffin in coffins)
        {
            Assert.Equal(boss.transform, coffin.parent);
            Assert.False(coffin.GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(0f, coffin.position.y, 3);
        }
        // Each skeleton appears at its own coffin's x.
        Assert.Equal(coffins.Select(c => c.position.x).OrderBy(x => x), skeles.Select(s => s.transform.position.x).OrderBy(x => x));
        float[] from = skeles.Select(s => s.transform.position.x).ToArray();
        // Ten plus 51 frames after the poke make up its next 1 s thought.
        Host.Step(51); // its next thought: with skeletons about it hops instead
        // The skeletons stand left of Maddi, so moving toward her is +x.
        Assert.All(skeles.Select((s, i) => s.transform.position.x - from[i]), moved => Assert.True(moved > 0.5f, "toward her " + moved));
        Assert.True(anim.GetBool("Hop"));
    }

    [Fact]
    public void TheBossIsHurtThroughItsWeakPointByAPlayerWeaponTouchingItsHead()
    {
        Boss(10f, 0f);
        Host.Step(5);
        Sounds();
        // (10, 2.6) is the weak point's centre, 2.6 above the boss.
        var shot = (GameObject)Object.Instantiate(Resources.Load("ThrowWep1"), new Vector3(10f, 2.6f, 0f), Quaternion.identity);
        Host.Step();
        Assert.Equal(9, boss.getHP());
        Assert.True(anim.GetBool("Knockback"));
        Assert.Equal(new[] { "EnemyHit" }, Sounds());
        Assert.False(shot.activeSelf);
        Host.Step(10);
        Assert.Equal(0f, Body.GetComponent<SpriteRenderer>().color.a); // flashing
    }

    [Fact]
    public void TheBossAttacksMaddiBetweenItsStompAndAttackReachAndStompsAfterThoughSheIsOutOfStompReach()
    {
        Boss(10f, 0f);
        // At 10 units Maddi is past its stomp reach but within its attack reach.
        Host.Step(62);
        Assert.True(anim.GetBool("Attack"));
        Assert.False(anim.GetBool("Stomp"));
        State("atk");
        Host.Step();
        Assert.False(anim.GetBool("Attack"));
        State("idle");
        Host.Step(61);
        // After an attack it stomps even though she is still out of stomp reach.
        Assert.True(anim.GetBool("Stomp"));
        Assert.Equal(10f, boss.getMoveSpd());
    }

    [Fact]
    public void TheBossAtItsArenaEdgeWithMaddiNearHopsBackAwayFromHerInsteadOfStomping()
    {
        Boss(-6f, 0f); // its edge is x 0
        Host.Step();
        State("turn");
        Host.Set(boss, "m_Anim_Finished", true);
        Host.Step();
        State("idle");
        Host.Step(61);
        Assert.True(anim.GetBool("Hop"));
        Assert.False(anim.GetBool("Stomp"));
        State("hop");
        Host.Step(20);
        // Hopping away from Maddi takes it left, past -7.
        Assert.True(X < -7f, "away from her to " + X);
    }
}
