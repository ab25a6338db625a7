/*
 * Checks the shared services outside any level: the named object pools, the static clock flags and
 * deltas on EZObjectPool, FastSine, and AppMaster's save files and audio calls. Each test builds
 * only what it needs on top of SceneTest's fresh save folder. Pools are made from template objects
 * registered with Resources by path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EZObjectPools;
using UnityEngine;
using Xunit;

// The game's shared services: the object pool, the game clock and AppMaster.
public class ServicesTests : SceneTest
{
    /// <summary>
    /// Creates a template, registers it with Resources under path and gives it the tag, so pools
    /// made from it inherit that tag.
    /// </summary>
    static GameObject Prefab(string path, string tag = "Untagged")
    {
        var p = new GameObject(path);
        Resources.Add(path, p);
        p.tag = tag;
        return p;
    }

    [Fact]
    public void ASharedPoolIsReusedByNameAndGoesWithTheScene()
    {
        // Registers an empty "level" scene so that Host.Load can switch to it below. The switch is
        // expected to drop the shared pools.
        Host.Scene("level", () => { });
        var template = Prefab("Coin");
        EZObjectPool first = EZObjectPool.CreateObjectPool(template, "Coins", 2, false, true, true);
        // A second create under the same name is expected to return the existing pool, not a new
        // one of size 5.
        Assert.Same(first, EZObjectPool.CreateObjectPool(template, "Coins", 5, false, true, true));
        Assert.Same(first, EZObjectPool.GetSharedPool("Coins"));
        Assert.Null(EZObjectPool.GetSharedPool("Gems"));
        Host.Load("level");
        Assert.Null(EZObjectPool.GetSharedPool("Coins"));
    }

    [Fact]
    public void APoolPlacesCopiesBeforeActivatingThemAndRunsOutUnlessItResizes()
    {
        var template = Prefab("Spark", "Projectile");
        // With false as its fourth argument, this pool is expected to hand out only its 2 copies.
        // The "growing" pool below passes true and hands out a second copy from a size of 1.
        EZObjectPool fixedPool = EZObjectPool.CreateObjectPool(template, "Sparks", 2, false, true, true);
        Assert.True(fixedPool.TryGetNextObject(new Vector3(1f, 2f, 0f), Quaternion.identity, out GameObject a));
        Assert.True(a.activeSelf);
        Assert.Equal(new Vector3(1f, 2f, 0f), a.transform.position);
        Assert.True(fixedPool.TryGetNextObject(Vector3.zero, Quaternion.identity));
        // Both copies are active, so the third request fails and sets the out value to null.
        Assert.False(fixedPool.TryGetNextObject(Vector3.zero, Quaternion.identity, out GameObject none));
        Assert.Null(none);
        // Tag lookup is expected to ignore case: "projectile" matches the template's "Projectile"
        // tag, as "PROJECTILE" does below.
        Assert.Equal(2, EZObjectPool.GetNumByPoolTag("projectile"));
        a.SetActive(false);
        // Deactivating a copy frees it, so the next request returns the same object, moved to
        // Vector3.one.
        Assert.True(fixedPool.TryGetNextObject(Vector3.one, Quaternion.identity, out GameObject again));
        Assert.Same(a, again);

        EZObjectPool growing = EZObjectPool.CreateObjectPool(template, "MoreSparks", 1, true, false, false);
        Assert.True(growing.TryGetNextObject(Vector3.zero, Quaternion.identity));
        Assert.True(growing.TryGetNextObject(Vector3.zero, Quaternion.identity));
        // The count of 4 is the 2 "Sparks" copies plus the 2 "MoreSparks" copies, the second of
        // which was made when the pool's only copy was in use.
        Assert.Equal(4, EZObjectPool.GetObjsByPoolTag("PROJECTILE").Count);
        Assert.Empty(EZObjectPool.GetObjsByPoolTag("weapon"));
    }

    [Fact]
    public void TheClockStopsForPauseAndCutscenesAndSlowsForSlowMotion()
    {
        // The flags are static, so every flag is cleared first in case an earlier test left one
        // set.
        EZObjectPool.setPaused(false); EZObjectPool.setCutscene(false); EZObjectPool.setSlowMo(false);
        // Only the last delta fed in counts: after 0.1 and then 0.02, the object delta is 0.02.
        EZObjectPool.UpdateDeltas(0.1f);
        EZObjectPool.UpdateDeltas(0.02f);
        Assert.Equal(0.02f, EZObjectPool.getObjDelta());
        EZObjectPool.setSlowMoRatio(0.5f);
        EZObjectPool.setSlowMo(true);
        // Slow motion scales by the ratio: 0.02 × 0.5 = 0.01, compared to 6 decimal places to
        // allow for float rounding.
        Assert.Equal(0.01f, EZObjectPool.getObjDelta(), 6);
        Assert.Equal(0.01f, EZObjectPool.getMaddiDelta(), 6);
        EZObjectPool.setSlowMo(false);
        EZObjectPool.setCutscene(true);
        // A cutscene freezes the object clock at 0 while the cutscene clock still runs at the full
        // 0.02. Pause then stops both Maddi's clock and the cutscene clock.
        Assert.Equal(0f, EZObjectPool.getObjDelta());
        Assert.Equal(0.02f, EZObjectPool.getCutsceneDelta());
        Assert.True(EZObjectPool.isCutscene());
        EZObjectPool.setCutscene(false);
        EZObjectPool.setPaused(true);
        Assert.Equal(0f, EZObjectPool.getMaddiDelta());
        Assert.Equal(0f, EZObjectPool.getCutsceneDelta());
        EZObjectPool.setPaused(false);
        EZObjectPool.setEnemyPaused(true);
        Assert.True(EZObjectPool.isEnemyPaused());
        EZObjectPool.setEnemyPaused(false);
    }

    [Fact]
    public void FastSineStaysCloseToSineAndCosineForAnyAngle()
    {
        // Steps of 0.37 from -20 to 20 cover about three turns on either side of zero, so large
        // and negative angles are exercised.
        for (float rad = -20f; rad < 20f; rad += 0.37f)
        {
            // With (true, true), sine is expected within 0.002. Cosine with (true, false) is
            // expected within 0.06. Sine with (false, false) is expected to equal Mathf.Sin
            // exactly.
            Assert.InRange(FastSine.GetSin(rad, true, true) - Mathf.Sin(rad), -0.002f, 0.002f);
            Assert.InRange(FastSine.GetCos(rad, true, false) - Mathf.Cos(rad), -0.06f, 0.06f);
            Assert.Equal(Mathf.Sin(rad), FastSine.GetSin(rad, false, false));
        }
    }

    [Fact]
    public void AppMasterSavesLinesAndReadsAMissingFileAsEmpty()
    {
        // The fresh folder has no save yet, so loading is expected to give an empty result rather
        // than throw.
        Assert.Empty(AppMaster.loadLines("bpm.rom"));
        AppMaster.saveLines(new List<string> { "HasDoll1,True", "Coins,5" }, "bpm.rom");
        Assert.Equal(new[] { "HasDoll1,True", "Coins,5" }, AppMaster.loadLines("bpm.rom"));
        AppMaster.resetSave("bpm.rom");
        Assert.Empty(AppMaster.loadLines("bpm.rom"));
        // Removes the per-test folder that SceneTest created.
        Directory.Delete(Application.persistentDataPath, true);
    }

    [Fact]
    public void AppMasterPlaysSoundsAndTheLevelTrackInTheChosenSoundtrack()
    {
        // AppMaster's audio calls are captured from console output as one "[audio] " line each.
        // Console.Out is restored in finally, even if a call throws.
        var heard = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(heard);
        try
        {
            AppMaster.UpdateLevel("stage1");
            AppMaster.UpdateLevel("map");
            // GetLastLevel is expected to return the level set before the current one, so after
            // "map" it gives "stage1".
            Assert.Equal("stage1", AppMaster.GetLastLevel());
            AppMaster.SetIfArcadeMusic(true);
            AppMaster.PlayTheMusic();
            AppMaster.OrchestralMusic();
            AppMaster.OnMaddiJump(1);
            AppMaster.OnEnemyHit("Skele1");
            AppMaster.OnNamedAudioEvent("BossTheme", "MUSIC");
        }
        finally { Console.SetOut(console); }
        // Only five lines are expected, so UpdateLevel, GetLastLevel and SetIfArcadeMusic print
        // nothing. PlayTheMusic plays the current level in Arcade, and OrchestralMusic replays it
        // as Orchestral. The next music event uses the Orchestral suffix, and the enemy name
        // passed to OnEnemyHit does not appear.
        Assert.Equal(new[] { "[audio] map-Arcade", "[audio] map-Orchestral", "[audio] MaddiJump", "[audio] EnemyHit", "[audio] BossTheme-Orchestral" },
            heard.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }
}
