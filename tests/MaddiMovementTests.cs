/*
 * Checks Maddi's movement in the start's level: falling, jumps and the air jump, the jump-through
 * platform whose top at x = 6 is y = 3, ladders, a moving platform, kill zones and the spawn point
 * a new scene picks. Each test adds the tagged triggers it needs, teleports Maddi with Put, drives
 * input through Press and Hold, steps a fixed number of frames, then checks position, collision
 * flags, HP or sounds. Sounds() empties what it returns, so a bare call throws away earlier sounds
 * before the step under check.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Maddi's moves through the level: gravity, jumps, the jump-through platform, ladders, moving platforms, kill zones, spawn points.
public class MaddiMovementTests : MaddiTest
{
    // A trigger the level's scripts know by its tag.
    static GameObject Trigger(string name, float x, float y, float w, float h, string tag, Transform parent = null)
    {
        GameObject go = Level.Make(name, x, y, parent, tag);
        Box(go, w, h, true);
        go.SetActive(true);
        return go;
    }

    // A ladder at x = -4: its foot on the ground, its top 5 units up.
    static void Ladder()
    {
        // The foot's box spans y 0 to 1, so Maddi standing on the ground at y = 0 is inside it.
        Trigger("LadderBottom", -4f, 0.5f, 1f, 1f, "LadderBottom");
        Trigger("LadderTop", -4f, 5f, 1f, 1f, "LadderTop");
    }

    static void AssertAt(float x, float y, Vector3 at)
    {
        // Precision 2 rounds both sides to two decimals, so 6.004 still matches 6.
        Assert.Equal(x, at.x, 2);
        Assert.Equal(y, at.y, 2);
    }

    // Maddi's own sounds heard so far (the level's coins fly about at random and may be picked up).
    string[] MaddiSounds() { return Sounds().Where(s => s.StartsWith("Maddi")).ToArray(); }

    // Puts Maddi somewhere and lets her settle.
    void Put(float x, float y, int frames = 10)
    {
        maddi.transform.position = new Vector3(x, y, 0f);
        // Setting the transform teleports her; the frames after let gravity and collisions act
        // before anything is checked.
        Host.Step(frames);
    }

    [Fact]
    public void DroppedFromAHeightMaddiFallsAndLandsOnTheGround()
    {
        Host.Step(5);
        // Only 5 frames after the drop, so she is caught mid-fall; the 40 that follow are enough
        // to land.
        Put(2f, 5f, 5);
        Assert.True(At.y < 5f && !maddi.collisions.below, "falling at " + At.y);
        Host.Step(40);
        Assert.Equal(0f, At.y, 2);
        Assert.True(maddi.collisions.below);
    }

    [Fact]
    public void SheJumpsOnceOnTheGroundAndOnceMoreInTheAirButNoThirdTime()
    {
        Host.Step(10);
        Sounds();
        Press("Jump", 10);
        Assert.Equal(new[] { "MaddiJump" }, MaddiSounds());
        float firstJump = At.y;
        Press("Jump", 10);
        Assert.Equal(new[] { "MaddiJump" }, MaddiSounds());
        Assert.True(At.y > firstJump + 1f, "double jump rose from " + firstJump + " to " + At.y);
        // A third press in the air makes no jump sound; the 90 frames after bring her down to a
        // single landing sound.
        Press("Jump", 10);
        Assert.Empty(MaddiSounds());
        Host.Step(90);
        Assert.Equal(0f, At.y, 2);
        Assert.Equal(new[] { "MaddiLand" }, MaddiSounds());
    }

    [Fact]
    public void DownAndJumpDropHerThroughTheJumpThroughPlatform()
    {
        Host.Step(5);
        Put(6f, 3f);
        Assert.Equal(3f, At.y, 2);
        // Down must be held while Jump is pressed to drop through; it is set back to 0 so it does
        // not stay held.
        Input.SetAxis("Vertical", -1f);
        Press("Jump", 40);
        Input.SetAxis("Vertical", 0f);
        Assert.Equal(0f, At.y, 2);
        Assert.Equal(6f, At.x, 2);
    }

    [Fact]
    public void HoldingUpAtTheFootOfALadderClimbsIt()
    {
        Ladder();
        Host.Step(5);
        // x = -4.2 lies inside the foot's box (-4.5 to -3.5); the climb then snaps her to the
        // ladder's x of -4.
        Put(-4.2f, 0f);
        Hold("Vertical", 1f, 1);
        Assert.True(maddi.isOnLadder());
        maddi.GetComponent<Animator>().Play("climb");
        Hold("Vertical", 1f, 12);
        // 12 frames at 10 units a second, 60 frames a second: 12 × 10 / 60 = 2 units up.
        Assert.Equal(12 * 10f / 60f, At.y, 2);
        Assert.Equal(-4f, At.x, 2);
    }

    [Fact]
    public void AMovingPlatformCarriesHer()
    {
        GameObject platform = Make("Platform", -6f, 2f);
        Trigger("Ride", 0f, 0f, 3f, 0.5f, "movingPlatforms", platform.transform);
        // Waypoints are local to the platform: from its start at x = -6 to 6 units right, at speed
        // 2.
        Add<PlatformController>(platform, ("m_LocalWaypoints", new[] { Vector3.zero, new Vector3(6f, 0f, 0f) }), ("m_Speed", 2f));
        Host.Step(5);
        Put(-6f, 3f, 20);
        float start = platform.transform.position.x, from = At.x;
        Host.Step(60);
        // 60 frames is one second at speed 2, so platform and rider both move 2 units; one decimal
        // allows for the step.
        Assert.Equal(start + 2f, platform.transform.position.x, 1);
        Assert.Equal(from + 2f, At.x, 1);
        Assert.Equal(2f, At.y, 1);
        Assert.True(maddi.collisions.below);
    }

    [Fact]
    public void AKillZoneHurtsHerAndPutsHerBackOnSafeGroundAnInstantOneKillsHer()
    {
        Trigger("Pit", 15f, 0.25f, 2f, 0.5f, "KillZone");
        Trigger("Lava", -4f, 0.25f, 2f, 0.5f, "InstantKillZone");
        Host.Step(5);
        // Standing first on the platform at (6, 3) makes it the safe ground she is put back on.
        Put(6f, 3f, 30);
        Sounds();
        Put(15f, 0f, 30);
        // Within 30 frames in the pit she is only flagged as in the kill zone; the hurt and the
        // move back come in the 40 that follow.
        Assert.Equal(2, maddi.getHP());
        Assert.True(maddi.isInKillZone());
        Host.Step(40);
        Assert.Equal(1, maddi.getHP());
        AssertAt(6f, 3f, At);
        Assert.Contains("MaddiHurt", Sounds());

        // The instant zone takes her last HP within 2 frames, with no return to safe ground.
        Put(-4f, 0f, 2);
        Assert.Equal(0, maddi.getHP());
    }

    [Fact]
    public void SheStartsAtThePlayerSpawnNumberedByTheSpawnPointSavedInGameMaster()
    {
        Host.Scene("stage2", () =>
        {
            Level.Build();
            Add<PlayerSpawn>(Level.Make("PlayerSpawn1", -5f, 0f, null, "PlayerSpawn"), ("m_SpawnNumber", 1));
        });
        Host.Step(5);
        // Spawn point 1 is stored in GameMaster before leaving, and the loaded scene's Maddi reads
        // it back.
        maddi.saveToMaster(1);
        SceneManager.LoadScene("stage2");
        Host.Step(2);
        Platformer next = GameObject.FindWithTag("Player").GetComponent<Platformer>();
        Assert.Equal(1, next.getSpawnPoint());
        AssertAt(-5f, 0f, next.transform.position);
    }

    // The rules the moves rest on.

    [Fact]
    public void TheJumpThroughPlatformLetsHerUpFromBelowAndHoldsHerWhenOnlyDownIsHeld()
    {
        Host.Step(5);
        Put(6f, 0f);
        // From the ground under the platform the jump passes up through it and lands on its top
        // within 60 frames; Down alone afterwards leaves her there.
        Press("Jump", 60);
        Assert.Equal(3f, At.y, 2);
        Hold("Vertical", -1f, 30);
        Assert.Equal(3f, At.y, 2);
    }

    [Fact]
    public void WalkingOffALedgeLeavesHerOneJumpInTheAir()
    {
        Host.Step(5);
        // Near the platform's right end, so 15 frames walking right take her over the edge.
        Put(7f, 3f);
        Hold("Horizontal", 1f, 15);
        Assert.True(At.y < 3f && !maddi.collisions.below, "off the ledge at " + At);
        Sounds();
        Press("Jump", 5);
        Assert.Equal(new[] { "MaddiJump" }, MaddiSounds());
        // Walking off spent the ground jump, so only the air jump was left and this press is
        // silent.
        Press("Jump", 5);
        Assert.Empty(MaddiSounds());
    }

    [Fact]
    public void OnALadderJumpHopsHerOffAndTheTopEndsTheClimb()
    {
        Ladder();
        Animator anim = maddi.GetComponent<Animator>();
        Host.Step(5);
        Put(-4f, 0f);
        Hold("Vertical", 1f, 1);
        anim.Play("climb");
        Hold("Vertical", 1f, 6);
        Sounds();
        Press("Jump", 5);
        Assert.False(maddi.isOnLadder());
        Assert.Contains("MaddiJump", Sounds());
        Assert.True(At.y > 1.5f, "hopped up to " + At.y);
        Host.Step(60);
        Assert.Equal(0f, At.y, 2);

        Hold("Vertical", 1f, 1);
        Assert.True(maddi.isOnLadder());
        anim.Play("climb");
        // At the 2 units per 12 frames seen above, 30 frames would be 5 units, but the top trigger
        // ends the climb first and leaves her between 2.5 and 2.7.
        Hold("Vertical", 1f, 30);
        Assert.False(maddi.isOnLadder());
        Assert.InRange(At.y, 2.5f, 2.7f);
    }
}
