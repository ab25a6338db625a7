/*
 * Drives each motion and lifetime component in a stepped scene and checks positions, angles and
 * active state against values worked out by hand. Every test calls Clock first, because the pause,
 * cutscene, slow-motion and enemy-pause switches are static on EZObjectPool and so are shared by
 * every component and every test. The assertions treat each Host.Step as 1/60 s, so 60 steps make
 * one second. The helpers build a camera and an explosion pool for the destroy components to spawn
 * from, read angles in -180..180, and capture console output so logged messages can be checked.
 */
using System;
using System.IO;
using EZObjectPools;
using UnityEngine;
using Xunit;

public class MotionAndLifetimeTests : SceneTest
{
    // The game clock runs, as when Maddi's scripts set it each frame.
    static void Clock()
    {
        // A flag left set by an earlier test would freeze every component here, so all four are
        // cleared. UpdateDeltas then feeds the frame time to the pool's clock.
        EZObjectPool.setPaused(false); EZObjectPool.setCutscene(false);
        EZObjectPool.setSlowMo(false); EZObjectPool.setEnemyPaused(false);
        EZObjectPool.UpdateDeltas(Time.deltaTime);
    }

    static GameObject MainCamera()
    {
        var cam = Make("MainCamera");
        cam.transform.position = new Vector3(0f, 0f, -10f);
        // This gives a view 10 units high centred on the origin. The off-screen test takes its
        // half-width as 8.89.
        cam.AddComponent<Camera>().orthographicSize = 5f;
        return cam;
    }

    // A shared explosion pool, made from a Resources prefab "Boom" as the game master makes its pools.
    static void ExplodePool(string name)
    {
        var boom = new GameObject("Boom");
        // The prefab is registered under a Resources path and loaded back through Resources.Load
        // before the pool is built. The tests then look its spawned copies up by the name Boom.
        Resources.Add("SpecialFX/Boom", boom);
        EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/Boom"), name, 2, false, true, true);
    }

    // The z angle in -180..180.
    static float Angle(GameObject go) { float z = go.transform.localEulerAngles.z; return z > 180f ? z - 360f : z; }

    // SwayQARP's own curve.
    static float Qarp(float a, float b, float c, float t) => a + (b - a) * t + ((b + (c - b) * t) - (a + (b - a) * t)) * t;

    /// <summary>
    /// Swaps Console.Out for a StringWriter while run executes and restores it in finally, even if
    /// run throws. It returns everything written, which the tests search for pool, sprite and audio
    /// messages.
    /// </summary>
    static string Output(Action run)
    {
        TextWriter old = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try { run(); } finally { Console.SetOut(old); }
        return text.ToString();
    }

    [Fact]
    public void MoveSineSwingsItsObjectAlongItsAxis()
    {
        Clock();
        var cloud = Make("Cloud", 2f, 3f);
        Add<MoveSine>(cloud, ("m_UseFastSine", false), ("m_Period", 2f), ("m_Magnitude", 1.5f));
        var bob = Make("Bob", 0f, 1f);
        Add<MoveSine>(bob, ("m_MoveHorizontal", false), ("m_Offset", 0.125f));
        Host.Step(30);
        // 30 steps are 0.5 s, a quarter of the 2 s period, so x = 2 + 1.5 × sin(π/2) = 3.5. The
        // other axis stays at 3.
        Assert.Equal(3.5f, cloud.transform.position.x, 3);
        Assert.Equal(3f, cloud.transform.position.y, 4);
        Assert.Equal(0f, bob.transform.position.x, 4);
        // Bob moves only vertically. The expected phase of 1.25π covers the half second plus its
        // 0.125 offset.
        Assert.Equal(1f + FastSine.GetSin(1.25f * Mathf.PI, true, false), bob.transform.position.y, 3);
    }

    [Fact]
    public void MoveAngleMovesAtItsSpeedTowardItsAngle()
    {
        Clock();
        var dart = Make("Dart", 1f, 1f);
        Add<MoveAngle>(dart, ("m_Speed", 3f), ("m_Angle", 30f), ("m_MoveAtStart", true));
        Host.Step(60);
        float rad = 30f * Mathf.Deg2Rad;
        // One second at speed 3 along 30° moves the dart 3 × (cos 30°, sin 30°) from (1, 1). The
        // expected values use the same fast cosine and sine as the component.
        Assert.Equal(1f + 3f * FastSine.GetCos(rad, true, false), dart.transform.position.x, 3);
        Assert.Equal(1f + 3f * FastSine.GetSin(rad, true, false), dart.transform.position.y, 3);
    }

    [Fact]
    public void RotateAngleSpinsAtItsSpeed()
    {
        Clock();
        var wheel = Make("Wheel");
        Add<RotateAngle>(wheel, ("m_Speed", 90f));
        Host.Step(60);
        Assert.Equal(90f, Angle(wheel), 1);
        Host.Step(120);
        // 180 steps turn the wheel 270°, which Angle reports as -90.
        Assert.Equal(-90f, Angle(wheel), 1);
    }

    [Fact]
    public void AngleSineSwingsTheAngleAroundItsStartAngle()
    {
        Clock();
        var lamp = Make("Lamp");
        lamp.transform.localRotation = Quaternion.Euler(0f, 0f, 10f);
        Add<AngleSine>(lamp, ("m_UseFastSine", false), ("m_Magnitude", 20f));
        Host.Step(15);
        // 15 steps are a quarter second, which puts the peak at start 10 + magnitude 20 = 30.
        // Thirty steps later comes the trough at 10 − 20 = −10, so the assertions assume a
        // one-second period.
        Assert.Equal(30f, Angle(lamp), 2);
        Host.Step(30);
        Assert.Equal(-10f, Angle(lamp), 2);
    }

    [Fact]
    public void SwayQARPSwingsForwardWaitsAndSwingsBack()
    {
        Clock();
        var vine = Make("Vine");
        Add<SwayQARP>(vine, ("m_Randomized", false), ("m_MaxTSpd", 1f), ("m_MaxWaitTime", 0.5f),
            ("m_ForwardAngles", new Vector3(0f, 10f, 30f)), ("m_ReverseAngles", new Vector3(30f, 10f, 0f)));
        // Step 31 gives half a second of sway after the first frame: Qarp(0, 10, 30, 0.5) = 5 +
        // (20 − 5) × 0.5 = 12.5.
        Host.Step(31);
        Assert.Equal(12.5f, Angle(vine), 2);
        Host.Step(40);
        // By step 71 the forward swing (60 frames at m_MaxTSpd 1) has ended at 30, and the 0.5 s
        // wait is still holding it there.
        Assert.Equal(30f, Angle(vine), 2);
        Host.Step(100);
        // By step 171 the reverse swing through 10 back to 0 is finished.
        Assert.Equal(0f, Angle(vine), 2);
    }

    [Fact]
    public void MoveQARPLobsThroughItsMidOffsetToItsEndOffset()
    {
        Clock();
        var thrower = Make("Thrower", 1f, 1f);
        var rock = Make("Rock", 1.5f, 1f, thrower.transform);
        // The offsets are added to the rock's start (1.5, 1), so the curve runs from (1.5, 1)
        // through mid (3.5, 4) to end (5.5, 1).
        Add<MoveQARP>(rock, ("m_LobSpeed", 1f), ("midOffset", new Vector3(2f, 3f, 0f)), ("endOffset", new Vector3(4f, 0f, 0f)));
        Host.Step(31);
        // At t = 0.5, x = Qarp(1.5, 3.5, 5.5, 0.5) = 3.5 and y = Qarp(1, 4, 1, 0.5) = 2.5. With
        // m_LobSpeed 1 this point is reached after 30 frames of motion, and by step 71 the rock
        // rests at the end.
        Assert.Equal(3.5f, rock.transform.position.x, 3);
        Assert.Equal(2.5f, rock.transform.position.y, 3);
        Host.Step(40);
        Assert.Equal(5.5f, rock.transform.position.x, 3);
        Assert.Equal(1f, rock.transform.position.y, 3);
    }

    [Fact]
    public void Parallax2DScrollsByOneMinusItsRatio()
    {
        Clock();
        var cam = Make("Camera");
        var hills = Make("Hills", 10f, 2f);
        Add<Parallax2D>(hills, ("m_Scroll_With", cam), ("m_Scroll_X_Ratio", 0.25f), ("m_Scroll_Y_Ratio", 1f));
        Host.Step();
        cam.transform.position = new Vector3(8f, 6f, -10f);
        Host.Step();
        // The camera moved (8, 6), and the hills follow by one minus each ratio. On x that is 8 ×
        // 0.75 = 6, giving 16; on y it is 6 × 0 = 0, so y stays 2.
        Assert.Equal(16f, hills.transform.position.x, 4);
        Assert.Equal(2f, hills.transform.position.y, 4);
    }

    [Fact]
    public void Parallax2DRepositionedOnANewTrackedObjectScrollsFromWhereBothAre()
    {
        Clock();
        var cam = Make("Camera");
        var hills = Make("Hills", 10f, 2f);
        var parallax = Add<Parallax2D>(hills, ("m_Scroll_With", cam), ("m_Scroll_X_Ratio", 0.25f), ("m_Scroll_Y_Ratio", 1f));
        Host.Step();
        cam.transform.position = new Vector3(8f, 0f, 0f);
        Host.Step();
        var boss = Make("BossCamera", 40f, 0f);
        // Switching the tracked object with the flag set leaves the hills at 16 and scrolls from
        // the boss camera's current x of 40. Its move to 44 then adds 4 × 0.75 = 3, giving 19.
        parallax.NewTrackObj(boss, true);
        Host.Step();
        Assert.Equal(16f, hills.transform.position.x, 4);
        boss.transform.position = new Vector3(44f, 0f, 0f);
        Host.Step();
        Assert.Equal(19f, hills.transform.position.x, 4);
    }

    [Fact]
    public void DestroyAfterTimeDeactivatesAfterItsTimeAndExplodes()
    {
        Clock();
        ExplodePool("explode1");
        var bomb = Make("Bomb", 4f, 2f);
        // The bomb at (4, 2) with offset (0, 1) explodes at (4, 3). 0.5 s is 30 frames, so it is
        // still active after 28 steps and gone after 33.
        Add<DestroyAfterTime>(bomb, ("m_TimeToKill", 0.5f), ("m_ExplodeWhenDie", true), ("m_ExplosionOffset", new Vector3(0f, 1f, 0f)));
        Host.Step(28);
        Assert.True(bomb.activeSelf);
        Assert.Null(GameObject.Find("Boom"));
        Host.Step(5);
        Assert.False(bomb.activeSelf);
        Assert.Equal(new Vector3(4f, 3f, 0f), GameObject.Find("Boom").transform.position);
    }

    [Fact]
    public void DestroyAtDistanceDeactivatesBeyondItsDistanceFromThePlayerAndExplodes()
    {
        Clock();
        ExplodePool("explode1");
        var player = Make("Maddi");
        player.tag = "Player";
        var skele = Make("Skele", 3f, 0f);
        // The player starts 3 away on x, inside the limit of 5. Moving her to −6 makes the gap 9,
        // so with no grace time set the skeleton goes in one step and explodes where it stands.
        Add<DestroyAtDistance>(skele, ("m_TrackPlayer", true), ("m_MaxXDistance", 5f), ("m_MaxYDistance", 5f), ("m_ExplodeWhenDie", true));
        Host.Step(10);
        Assert.True(skele.activeSelf);
        player.transform.position = new Vector3(-6f, 0f, 0f);
        Host.Step();
        Assert.False(skele.activeSelf);
        Assert.Equal(new Vector3(3f, 0f, 0f), GameObject.Find("Boom").transform.position);
    }

    [Fact]
    public void DestroyOffScreenDeactivatesOffScreenAndSpawnsFromItsPool()
    {
        Clock();
        ExplodePool("explode1");
        MainCamera();
        var bat = Make("Bat", 3f, 0f);
        bat.AddComponent<SpriteRenderer>();
        Add<DestroyOffScreen>(bat, ("m_SpawnWhenDie", true), ("m_SpawnPool", "explode1"));
        Host.Step(10);
        bat.transform.position = new Vector3(9f, 0f, 0f); // its edge at 8.5 is inside the view's 8.89
        Host.Step();
        Assert.True(bat.activeSelf);
        // At x 9.5 the sprite's near edge is at 9, past the view's 8.89. The bat is deactivated
        // and explode1 spawns at its position.
        bat.transform.position = new Vector3(9.5f, 0f, 0f);
        Host.Step();
        Assert.False(bat.activeSelf);
        Assert.Equal(new Vector3(9.5f, 0f, 0f), GameObject.Find("Boom").transform.position);
    }

    [Fact]
    public void APausedOrCutsceneClockFreezesMotionAndCountdowns()
    {
        Clock();
        // The clock is paused for 30 steps, then in cutscene for 30 more. Neither state may
        // advance motion, angle or countdown, so the bomb's 0.1 s has not started.
        EZObjectPool.setPaused(true);
        var dart = Make("Dart");
        Add<MoveAngle>(dart, ("m_MoveAtStart", true));
        var wheel = Make("Wheel");
        Add<RotateAngle>(wheel, ("m_Speed", 90f));
        var lamp = Make("Lamp");
        Add<AngleSine>(lamp, ("m_Magnitude", 20f));
        var bomb = Make("Bomb");
        Add<DestroyAfterTime>(bomb, ("m_TimeToKill", 0.1f));
        Host.Step(30);
        EZObjectPool.setPaused(false);
        EZObjectPool.setCutscene(true);
        Host.Step(30);
        Assert.Equal(Vector3.zero, dart.transform.position);
        Assert.Equal(0f, Angle(wheel), 4);
        Assert.Equal(0f, Angle(lamp), 4);
        Assert.True(bomb.activeSelf);
        EZObjectPool.setCutscene(false);
        Host.Step(30);
        // After half a second of running, the dart at its defaults has gone 0.5 along x and the
        // wheel has turned 45° at 90°/s. The bomb's 0.1 s has run out.
        Assert.Equal(0.5f, dart.transform.position.x, 3);
        Assert.Equal(45f, Angle(wheel), 1);
        Assert.Equal(0f, Angle(lamp), 2); // half a period on
        Assert.False(bomb.activeSelf);
    }

    [Fact]
    public void SpriteMotionWaitsUntilOnScreenUnlessToldToStart()
    {
        Clock();
        var cam = MainCamera();
        var near = Make("NearCloud");
        near.AddComponent<SpriteRenderer>();
        // Sprites start moving only once they are seen. The near cloud is inside the view at the
        // origin, the flag at x 30 is not, and m_SwayAtStart makes the forced flag sway anyway.
        Add<MoveSine>(near, ("m_UseFastSine", false), ("m_Period", 2f));
        var flag = Make("Flag", 30f, 4f);
        flag.AddComponent<SpriteRenderer>();
        Add<SwayQARP>(flag, ("m_Randomized", false), ("m_MaxTSpd", 1f), ("m_ForwardAngles", new Vector3(0f, 10f, 30f)));
        var forced = Make("ForcedFlag", -30f, 0f);
        forced.AddComponent<SpriteRenderer>();
        Add<SwayQARP>(forced, ("m_SwayAtStart", true), ("m_Randomized", false), ("m_MaxTSpd", 1f), ("m_ForwardAngles", new Vector3(0f, 10f, 30f)));
        Host.Step(31); // seen at the end of the first frame, then 30 frames of motion
        // A quarter of the 2 s period after the first frame puts the near cloud at x 1.
        Assert.Equal(1f, near.transform.position.x, 3);
        Assert.Equal(0f, Angle(flag), 4);
        Assert.Equal(12.5f, Angle(forced), 2);
        // With the camera at x 30, the near cloud is off screen and must hold still while the flag
        // comes into view. The assertion expects 29 frames of the flag's sway out of the 31 steps
        // that follow.
        cam.transform.position = new Vector3(30f, 0f, -10f);
        Host.Step();
        float nearX = near.transform.position.x;
        Host.Step(30);
        Assert.Equal(nearX, near.transform.position.x);
        Assert.Equal(Qarp(0f, 10f, 30f, 29f / 60f), Angle(flag), 2);
    }

    [Fact]
    public void MoveAngleAndRotateAngleWaitForTheirSwitchAndRotateAnglePingPongsItsSpeed()
    {
        Clock();
        var dart = Make("Dart");
        // Neither the dart nor the wheel moves until allowMove and setEnabled are called.
        var move = Add<MoveAngle>(dart, ("m_Speed", 2f), ("m_Angle", 90f), ("m_UseFastSine", false));
        var wheel = Make("Wheel");
        var spin = Add<RotateAngle>(wheel, ("m_EnableAtStart", false), ("m_Speed", 0f), ("m_Acceleration", 60f),
            ("m_MaxSpeed", 30f), ("m_PingPong", true));
        Host.Step(30);
        Assert.Equal(Vector3.zero, dart.transform.position);
        Assert.Equal(0f, Angle(wheel), 4);
        move.allowMove(true);
        spin.setEnabled(true);
        Host.Step(60); // speed 1..30 deg/s then back down to 0: 900 / 60 degrees
        Assert.Equal(0f, dart.transform.position.x, 3);
        Assert.Equal(2f, dart.transform.position.y, 3);
        // Acceleration of 60°/s² adds 1°/s each frame. Climbing 1..30 sums 465 and falling 29..0
        // sums 435, a total of 900 degree-frames.
        Assert.Equal(15f, Angle(wheel), 1);
        Host.Step(30);
        // The next 30 frames climb 1..30 again, adding 465/60 ≈ 7.75° more.
        Assert.Equal(15f + 465f / 60f, Angle(wheel), 1);
    }

    [Fact]
    public void SwayQARPAnglesCanBeOffsetsAndStartReversed()
    {
        Clock();
        var sign = Make("Sign");
        sign.transform.localRotation = Quaternion.Euler(0f, 0f, 20f);
        Add<SwayQARP>(sign, ("m_Randomized", false), ("m_MaxTSpd", 1f), ("m_AnglesAreOffsets", true),
            ("m_ForwardAngles", new Vector3(0f, 10f, 30f)));
        var vine = Make("Vine");
        Add<SwayQARP>(vine, ("m_Randomized", false), ("m_MaxTSpd", 1f), ("m_StartReversed", true),
            ("m_ForwardAngles", new Vector3(0f, 10f, 30f)), ("m_ReverseAngles", new Vector3(0f, -10f, -30f)));
        Host.Step(31);
        // As offsets, the sign's start of 20 is added to Qarp's 12.5, giving 32.5. Starting
        // reversed runs the vine through (0, −10, −30), giving −12.5.
        Assert.Equal(32.5f, Angle(sign), 2);
        Assert.Equal(-12.5f, Angle(vine), 2);
    }

    [Fact]
    public void MoveQARPCanDisableAtTheEndOfItsLobAndRestartsWhenReEnabled()
    {
        Clock();
        var thrower = Make("Thrower", 1f, 1f);
        var rock = Make("Rock", 1f, 1f, thrower.transform);
        Add<MoveQARP>(rock, ("m_LobSpeed", 0.5f), ("midOffset", new Vector3(1f, 2f, 0f)), ("endOffset", new Vector3(2f, 0f, 0f)),
            ("m_ActuallyDisable", true));
        var pebble = Make("Pebble", -3f, 0f);
        Add<MoveQARP>(pebble, ("m_RelativeToParent", false), ("m_LobSpeed", 0.5f), ("endOffset", new Vector3(2f, 0f, 0f)));
        // Lob speed 0.5 ends the lob within about 30 frames, so both lobs finish between steps 25
        // and 35. Only the rock, with m_ActuallyDisable, is switched off; the pebble stays active
        // at its end, −3 + 2 = −1.
        Host.Step(25);
        Assert.True(rock.activeSelf);
        Host.Step(10);
        Assert.False(rock.activeSelf);
        Assert.True(pebble.activeSelf);
        Assert.Equal(new Vector3(-1f, 0f, 0f), pebble.transform.position);
        thrower.transform.position = new Vector3(5f, 5f, 0f);
        // Enabling the rock again restarts it from its parent's new position.
        rock.SetActive(true);
        Assert.Equal(new Vector3(5f, 5f, 0f), rock.transform.position);
    }

    [Fact]
    public void Parallax2DHoldsOutsideItsBordersAndCanLerp()
    {
        Clock();
        var cam = Make("Camera", 5f, 0f);
        var hills = Make("Hills", 10f, 0f);
        Add<Parallax2D>(hills, ("m_Scroll_With", cam), ("m_Scroll_X_Ratio", 0.5f), ("m_Use_Border_Check", true),
            ("m_Min_X", 0f), ("m_Max_X", 100f), ("m_Min_Y", -10f), ("m_Max_Y", 10f));
        var fog = Make("Fog", 10f, 0f);
        Add<Parallax2D>(fog, ("m_Scroll_With", cam), ("m_Scroll_X_Ratio", 0.5f), ("m_Use_Lerp", true), ("m_Lerp_Per_Second", 6f));
        Host.Step();
        // The hills scroll only while the camera is inside the borders. The jump to 200 and the
        // one back to 20 leave them at 10; the later move from 20 to 24 adds 4 × 0.5 = 2.
        cam.transform.position = new Vector3(200f, 0f, 0f);
        Host.Step();
        Assert.Equal(10f, hills.transform.position.x, 4);
        // The fog aims at 10 + 195 × 0.5 = 107.5 and closes 6/60 = 0.1 of the 97.5 gap in one
        // frame.
        Assert.Equal(10f + 0.1f * 97.5f, fog.transform.position.x, 3);
        cam.transform.position = new Vector3(20f, 0f, 0f);
        Host.Step();
        Assert.Equal(10f, hills.transform.position.x, 4);
        cam.transform.position = new Vector3(24f, 0f, 0f);
        Host.Step();
        Assert.Equal(12f, hills.transform.position.x, 4);
    }

    [Fact]
    public void DestroyAfterTimeWaitsForItsTriggerHoldsWhilePausedAndAnnouncesAnEnemy()
    {
        Clock();
        var skele = Make("Skele");
        // Without m_CountdownAtStart the timer waits for Trigger. After that, 10 frames, a
        // 30-frame pause that is not counted, and 10 more frames pass; 0.25 s (15 counted frames)
        // runs out during the last 10.
        var timer = Add<DestroyAfterTime>(skele, ("m_CountdownAtStart", false), ("m_TimeToKill", 0.25f), ("m_IsEnemy", true));
        Host.Step(30);
        Assert.True(skele.activeSelf);
        timer.Trigger();
        Host.Step(10);
        Host.Set(timer, "m_PauseTimer", true);
        Host.Step(30);
        Assert.True(skele.activeSelf);
        Host.Set(timer, "m_PauseTimer", false);
        string said = Output(() => Host.Step(10));
        Assert.False(skele.activeSelf);
        // m_IsEnemy makes the death play EnemyDie, which shows up in the captured console text.
        Assert.Contains("[audio] EnemyDie", said);
        // Once enabled again, it does not count down until it is triggered again.
        skele.SetActive(true);
        Host.Step(30);
        Assert.True(skele.activeSelf);
    }

    [Fact]
    public void DistanceAndOffScreenGraceTimeRestartsInRangeAndMissingPartsAreSkipped()
    {
        Clock();
        MainCamera();
        var player = Make("Maddi");
        var ghost = Make("Ghost");
        Add<DestroyAtDistance>(ghost, ("m_TrackedObj", player.transform), ("m_TimeToKill", 0.5f), ("m_MaxXDistance", 5f),
            ("m_MaxYDistance", 5f), ("m_ExplodeWhenDie", true), ("m_ExplodePool", "noSuchPool"));
        var bat = Make("Bat");
        bat.AddComponent<SpriteRenderer>();
        Add<DestroyOffScreen>(bat, ("m_TimeToKill", 0.5f));
        var blind = Make("Blind", 50f, 0f);
        Add<DestroyOffScreen>(blind);
        string said = Output(() => Host.Step());
        Assert.Contains("Pool noSuchPool not found!", said);
        Assert.Contains("Blind: NO SPRITE DETECTED!", said);
        // Each object is out of range or view for 20 frames, back in for one, then out again for
        // 20. Every spell is shorter than the 30-frame grace, and coming back restarts the count.
        // The 15 extra frames take the second spell to 35, so both objects go.
        foreach (float y in new[] { 8f, 0f, 8f })
        {
            ghost.transform.position = bat.transform.position = new Vector3(0f, y, 0f);
            Host.Step(y > 0f ? 20 : 1);
        }
        Assert.True(ghost.activeSelf);
        Assert.True(bat.activeSelf);
        Host.Step(15);
        Assert.False(ghost.activeSelf);
        Assert.False(bat.activeSelf);
        Assert.True(blind.activeSelf);
    }
}
