using UnityEngine;
using UnityEngine.SceneManagement;
using EZObjectPools;
using Xunit;

// LevelSwitch with the level's ScreenFader, beside Maddi in the start's level.
public class LevelSwitchTests : MaddiTest
{
    /// <summary>
    /// The second scene is registered so the doors below can load it.
    /// </summary>
    public LevelSwitchTests() { Host.Scene(Level.Second, Level.BuildSecond); }

    // Maddi of the scene loaded now, and her camera's fader.
    Platformer Next { get { return GameObject.FindWithTag("Player").GetComponent<Platformer>(); } }
    ScreenFader Fader { get { return Next.gameObject.GetComponentInChildren<ScreenFader>(); } }
    float Alpha { get { return Fader.GetComponent<SpriteRenderer>().color.a; } }
    string Scene { get { return SceneManager.GetActiveScene().name; } }

    // A door where Maddi stands, to the second scene's spawn point 1, once the scene has faded in (or a door fired before has loaded).
    LevelSwitch Door(params (string field, object value)[] fields)
    {
        Host.Step(62);
        LevelSwitch door = Level.Door(Next.transform.position.x, Level.Second, 1, Fader);
        // The start delay is cleared before the caller's fields, so a caller can still give one.
        Level.Set(door, ("m_LevelStartDelay", 0f));
        Level.Set(door, fields);
        return door;
    }

    [Fact]
    public void AfterItsStartDelayTheSwitchFadesOutAndLoadsItsSceneWithMaddisDataAtHerSpawnPoint()
    {
        Door(("m_LevelStartDelay", 0.5f));
        maddi.addScore(70); maddi.setArmor(2); maddi.forceHP(3);
        Host.Step(30);
        Assert.True(Fader.isFadeIn());
        // Halfway through the fade out, alpha is 0.5 and the old scene is still loaded.
        Host.Step(31);
        Assert.Equal(0.5f, Alpha, 2);
        Assert.Equal(Level.Name, Scene);
        int weapon = maddi.getWeapon();
        Host.Step(31);
        Assert.Equal(Level.Second, Scene);
        // One step lets the new Maddi take the carried data.
        Host.Step();
        Platformer next = Next;
        Assert.Equal(new[] { 70, 3, weapon, 2, 1 }, new[] { next.getScore(), next.getHP(), next.getWeapon(), next.getArmor(), next.getSpawnPoint() });
        // Spawn point 1 of the second scene is at (2, 0).
        Assert.True(next.transform.position == new Vector3(2f, 0f, 0f));
    }

    [Fact]
    public void ADoorToASceneNameThatIsNotThereLeavesMaddiInTheCurrentScene()
    {
        Host.Step(62);
        // No scene by this name is registered.
        Level.Set(Level.Door(At.x, "stgae1", 1, Fader), ("m_LevelStartDelay", 0f));
        Host.Step(70);
        Assert.Equal(Level.Name, Scene);
        Assert.Same(maddi, Next);
    }

    [Fact]
    public void TheStartsLevelFadesInAndItsDoorAtTheRightWallLeadsToTheSecondSceneAndBack()
    {
        // The start's level begins fully faded, with alpha 1, and clears within 60 frames.
        Assert.Equal(1f, Alpha);
        Program.Step(60);
        Assert.Equal(0f, Alpha, 4);
        Hold("Horizontal", 1f, 200);
        int score = maddi.getScore(), weapon = maddi.getWeapon();
        Program.Step(60);
        Assert.Equal(Level.Second, Scene);
        Assert.True(Next.transform.position == new Vector3(2f, 0f, 0f));
        Assert.Equal(new[] { score, weapon }, new[] { Next.getScore(), Next.getWeapon() });
        Program.Step(180);
        Hold("Horizontal", -1f, 60);
        Program.Step(60);
        Assert.Equal(Level.Name, Scene);
        // Coming back puts her at (17, 0), by the right-wall door.
        Assert.True(Next.transform.position == new Vector3(17f, 0f, 0f));
    }

    // The fade runs by the cutscene clock: on in a cutscene, held while paused.
    [Fact]
    public void TheFadeRunsInACutsceneAndHoldsWhilePaused()
    {
        Door();
        Host.Step();
        EZObjectPool.setCutscene(true);
        Host.Step(30);
        Assert.Equal(0.5f, Alpha, 2);
        // Paused, the fade stops where it was.
        EZObjectPool.setPaused(true);
        Host.Step(60);
        Assert.Equal(0.5f, Alpha, 2);
    }

    // Each branch holds the door shut, then lets Maddi through once its condition is met.
    [Fact]
    public void TheDoorWaitsForDownForTheKeyWhichItUsesUpForKeyTriggerActivationAndForAnotherSpawnPoint()
    {
        Door(("m_RequireUpOrDownKeyInput", true));
        Hold("Vertical", 1f, 5);
        Assert.True(Fader.isFadeIn());
        // Up leaves the door shut; one frame of down opens it.
        Hold("Vertical", -1f, 1);
        Assert.False(Fader.isFadeIn());

        Door(("m_RequiresMaddiKey", true));
        Host.Step(5);
        Assert.True(Fader.isFadeIn());
        Host.Set(Next, "m_HasKey", true);
        Host.Step();
        Assert.False(Fader.isFadeIn());
        Assert.False(Next.hasKey());

        LevelSwitch door = Door(("m_ActivatedByKeyTrigger", true));
        Host.Step(5);
        Assert.True(Fader.isFadeIn());
        door.setActivated(true);
        Host.Step();
        Assert.False(Fader.isFadeIn());

        // With m_BlockReturnToTarget the door stays shut while her spawn point equals its target,
        // 1.
        Door(("m_BlockReturnToTarget", true));
        Next.setSpawnPoint(1);
        Host.Step(5);
        Assert.True(Fader.isFadeIn());
        Next.setSpawnPoint(0);
        Host.Step();
        Assert.False(Fader.isFadeIn());
    }

    [Fact]
    public void ADelayedFadeStartsAfterItsDelayAndGivesMaddiInvincibleTime()
    {
        Door(("m_DelayTheFade", true), ("m_DelayFadeTime", 0.5f));
        float invincible = (float)Get(maddi, "invincibleTimer");
        Host.Step();
        // The door adds 3.5 s of invincibility in its first step.
        Assert.Equal(invincible + 3.5f, (float)Get(maddi, "invincibleTimer"), 1);
        Host.Step(28);
        Assert.True(Fader.isFadeIn());
        // The fade holds for its 0.5 s delay: still faded in at 29 frames, started by 31.
        Host.Step(2);
        Assert.False(Fader.isFadeIn());
        Host.Step(61);
        Assert.Equal(Level.Second, Scene);
    }
}
