/*
 * Checks the screens around play: the title with its menus and options, the soundtrack choice and
 * info screens before it, and the level's pause menu. TitleTest registers the title, level and map
 * scenes and their prefabs so that loading and scene switches can reach them. Tests press and hold
 * inputs through Program, step frames, and read private menu fields by reflection to see which
 * item the highlight covers. Choices are checked in the GameMaster's quest bools, the save file's
 * lines and the sounds heard.
 */
using System;
using System.IO;
using System.Linq;
using EZObjectPools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The start's scenes registered as the start does, a fresh save folder, and the sounds heard kept.
public abstract class TitleTest : HeardTest
{
    protected TitleTest()
    {
        // Each scene is registered by name with its build method, so loading that name builds it.
        Host.Scene(Title.Name, Title.Build);
        Host.Scene(Level.Name, Level.Build);
        Host.Scene(Map.Name, Map.Build);
        Title.Prefabs();
        Level.Prefabs();
    }

    /// <summary>
    /// Found by tag on every use rather than kept, so it returns whichever GameMaster exists at
    /// that moment.
    /// </summary>
    protected static GameMaster Master { get { return GameObject.FindWithTag("GameMaster").GetComponent<GameMaster>(); } }
    protected static string Scene { get { return SceneManager.GetActiveScene().name; } }
    /// <summary>
    /// The file AppMaster saves to, inside the per-test folder SceneTest made.
    /// </summary>
    protected static string Save { get { return Path.Combine(Application.persistentDataPath, "bpm.rom"); } }

    // Holds a direction for a frame, then lets go for a frame.
    protected static void Tap(string axis, float value)
    {
        // One frame held and one frame released makes each tap a separate press, so a menu moves
        // one item per tap.
        Program.Hold(axis, value, 1);
        Host.Step();
    }

    public static void AssertOn(RectTransform patcher, RectTransform item)
    {
        // The highlight counts as on an item only when both its position and its size match.
        Assert.Equal(item.position, patcher.position);
        Assert.Equal(item.sizeDelta, patcher.sizeDelta);
    }

    // A GameMaster, as the title leaves one, with the quest bools given.
    protected static GameMaster MasterWith(params (string name, bool value)[] bools)
    {
        // Tagged so that lookups by the "GameMaster" tag, as in Master, find it.
        GameObject go = Make("GameMaster");
        go.tag = "GameMaster";
        var master = Add<GameMaster>(go);
        foreach (var (name, value) in bools) master.setQuestBool(name, value);
        return master;
    }

}

// The title screen as the start opens it (play/Title.cs).
public class TitleScreenTests : TitleTest
{
    TitleScreen screen;

    /// <summary>
    /// Reads a private field of the screen by reflection and casts it to T. A wrong type throws
    /// InvalidCastException.
    /// </summary>
    T Field<T>(string name) { return (T)Get(screen, name); }

    void Open()
    {
        Host.Load(Title.Name);
        Host.Step();
        // Single() fails unless the title scene built exactly one TitleScreen.
        screen = UnityEngine.Object.FindObjectsOfType<TitleScreen>().Single();
    }

    // Press start, then Options.
    void ToOptions()
    {
        Program.Press("Jump", 2);
        // Options is the item just below the first, so one tap down reaches it before confirming.
        Tap("Vertical", -1f);
        Program.Press("Jump", 2);
    }

    [Fact]
    public void MaddiMakesTheGameMasterAndPressStartOpensTheMainMenu()
    {
        Open();
        Assert.NotNull(GameObject.FindWithTag("GameMaster"));
        Assert.True(Field<GameObject>("m_PressStartObj").activeSelf);
        Assert.True(Field<GameObject>("m_TitleGraphicsHolder").activeSelf);
        Assert.False(Field<GameObject>("m_GameMenu").activeSelf);

        Program.Press("Jump", 2);
        Assert.False(Field<GameObject>("m_PressStartObj").activeSelf);
        Assert.True(Field<GameObject>("m_GameMenu").activeSelf);
        AssertOn(Field<RectTransform>("rectMainMenuPatcher"), Field<RectTransform>("rectStoryMode"));
        Assert.Contains("TitlePressStart", Sounds());
    }

    [Fact]
    public void MainMenuMovesOneItemAPressStopsAtExitAndExitSavesAndQuits()
    {
        Open();
        Program.Press("Jump", 2);
        // Held down for 5 frames, the highlight is expected to move only one item, from Story Mode
        // to the debug menu.
        Program.Hold("Vertical", -1f, 5);
        Host.Step();
        AssertOn(Field<RectTransform>("rectMainMenuPatcher"), Field<RectTransform>("rectDebugMenu"));
        Tap("Vertical", -1f);
        AssertOn(Field<RectTransform>("rectMainMenuPatcher"), Field<RectTransform>("rectExitButton"));
        Sounds();
        // At the last item, another tap down neither moves the highlight nor plays the change
        // sound.
        Tap("Vertical", -1f);
        Assert.DoesNotContain("TitleMenuChangeSelect", Sounds());
        Tap("Vertical", 1f);
        AssertOn(Field<RectTransform>("rectMainMenuPatcher"), Field<RectTransform>("rectDebugMenu"));

        Tap("Vertical", -1f);
        // Confirming Exit is expected to request a quit and write the save file.
        Program.Press("Jump", 1);
        Assert.True(Application.quitRequested);
        Assert.True(File.Exists(Save));
    }

    [Fact]
    public void OptionsToggleScanlinesAndSoundtrackResetDataAndGoBack()
    {
        Open();
        ToOptions();
        Assert.True(Field<GameObject>("m_Options").activeSelf);
        Assert.False(Field<GameObject>("m_GameMenu").activeSelf);
        AssertOn(Field<RectTransform>("rectOptionsPatcher"), Field<RectTransform>("rectScanLinesOnOff"));
        Assert.Equal("on", Field<Text>("m_ScanLinesText").text);

        // Confirming the scanline item turns it off, updates the GameMaster and saves
        // "UseScanLines,False" at once. A tap right turns it back on.
        Program.Press("Jump", 2);
        Assert.Equal("off", Field<Text>("m_ScanLinesText").text);
        Assert.False(Master.enableScanlines());
        Assert.Contains("UseScanLines,False", File.ReadAllLines(Save));
        Tap("Horizontal", 1f);
        Assert.Equal("on", Field<Text>("m_ScanLinesText").text);
        Assert.True(Master.enableScanlines());

        Tap("Vertical", -1f);
        Sounds();
        // Left on the soundtrack item picks orchestral, replays the title music as
        // "title-Orchestral" and saves the choice.
        Tap("Horizontal", -1f);
        Assert.Equal("orchestral", Field<Text>("m_Soundtrack").text);
        Assert.Contains("title-Orchestral", Sounds());
        Assert.Contains("UseArcadeMusic,False", File.ReadAllLines(Save));

        // A progress bool set beforehand shows that reset removes quest progress and deletes the
        // save file, while UseArcadeMusic is kept and set to false.
        Master.setQuestBool("Stg1-1Cmplt", true);
        Tap("Vertical", -1f);
        Program.Press("Jump", 1);
        Assert.False(File.Exists(Save));
        Assert.False(Master.questBoolExists("Stg1-1Cmplt"));
        Assert.True(Master.questBoolExists("UseArcadeMusic"));
        Assert.False(Master.getQuestBool("UseArcadeMusic"));
        Assert.Contains("DataReset", Sounds());

        // The item below reset goes back to the main menu.
        Tap("Vertical", -1f);
        Program.Press("Jump", 2);
        Assert.True(Field<GameObject>("m_GameMenu").activeSelf);
        Assert.False(Field<GameObject>("m_Options").activeSelf);
        Assert.Contains("TitleGoBack", Sounds());
    }

    [Theory]
    [InlineData(false, Level.Name)]
    [InlineData(true, Map.Name)]
    public void StoryGoesToTheFirstLevelOrOnceItIsCompleteToTheMap(bool stage1Done, string scene)
    {
        Open();
        Program.Press("Jump", 2);
        // Set after the menu opens and before Story Mode is confirmed, so the bool is in place
        // when the choice is made.
        if (stage1Done) Master.setQuestBool("Stg1-1Cmplt", true);
        Program.Press("Jump", 1);
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void TheEndOfStage1bSavesStage1CompleteAndStoryThenGoesToTheMap()
    {
        // After ClearStage1 the save holds "Stg1-1Cmplt,True", which the newly opened title reads
        // back.
        ClearStage1();
        Assert.Contains("Stg1-1Cmplt,True", File.ReadAllLines(Save));
        Open();
        Program.Press("Jump", 2);
        Program.Press("Jump", 1);
        Assert.Equal(Map.Name, Scene);
    }

    [Fact]
    public void SavedChoicesAreReadBack()
    {
        // Written before the title opens, so these choices are read as it starts.
        File.WriteAllLines(Save, new[] { "UseArcadeMusic,False", "UseScanLines,False" });
        Open();
        // One more step lets the title music start. It must be the orchestral track and never the
        // arcade one.
        Host.Step();
        Assert.False(Master.enableScanlines());
        string[] sounds = Sounds();
        Assert.Contains("title-Orchestral", sounds);
        Assert.DoesNotContain("title-Arcade", sounds);

        ToOptions();
        Assert.Equal("off", Field<Text>("m_ScanLinesText").text);
        Assert.Equal("orchestral", Field<Text>("m_Soundtrack").text);
    }
}

// The screens before the title: choosing the soundtrack, and the info screens that move on.
public class SoundtrackAndInfoScreenTests : TitleTest
{
    static CutsceneLevelSwitch Next(string scene)
    {
        // Registers an empty scene under the name and returns a switch to it, which the screen
        // under test uses to move on.
        Host.Scene(scene, () => { });
        return Level.Switch("GoTo" + scene, scene, null);
    }

    SelectSoundtrack Select()
    {
        GameObject go = Make("SelectSoundtrack");
        GameObject choose = Make("ChooseSoundtrack", 0f, 0f, go.transform);
        // Starts inactive, and the screen is expected to show it on its first step.
        choose.SetActive(false);
        // The highlight starts at (0, 4), on neither choice: Arcade is at (0, 3) and Orchestral at
        // (-1, 5).
        return Add<SelectSoundtrack>(go, ("m_ChooseSoundtrack", choose), ("rectSoundtrackPatcher", Level.Rect("Patcher", 0f, 4f, go.transform)),
            ("rectArcadeSoundtrack", Level.Rect("Arcade", 0f, 3f, go.transform)), ("rectOrchestralSoundtrack", Level.Rect("Orchestral", -1f, 5f, go.transform)),
            ("m_GoNextScn", Next("next")));
    }

    [Fact]
    public void SelectSoundtrackStoresTheChoiceAndMovesOn()
    {
        GameMaster master = MasterWith();
        SelectSoundtrack select = Select();
        Host.Step();
        Assert.True(((GameObject)Get(select, "m_ChooseSoundtrack")).activeSelf);
        Tap("Horizontal", 1f);
        AssertOn((RectTransform)Get(select, "rectSoundtrackPatcher"), (RectTransform)Get(select, "rectOrchestralSoundtrack"));

        Program.Press("Jump", 2);
        // Choosing Orchestral stores UseArcadeMusic as false in both the GameMaster and the save,
        // then moves to "next".
        Assert.False(master.getQuestBool("UseArcadeMusic"));
        Assert.Contains("UseArcadeMusic,False", File.ReadAllLines(Save));
        Assert.Equal("next", Scene);
    }

    [Theory]
    [InlineData(0f, "Arcade")]
    [InlineData(1f, "Orchestral")]
    public void TheChosenSoundtrackPlaysAtOnce(float right, string soundtrack)
    {
        // right != 0 is true exactly when Orchestral will be chosen. So right 1 starts on Arcade
        // and picks Orchestral, and right 0 starts on Orchestral and picks Arcade.
        AppMaster.SetIfArcadeMusic(right != 0f);   // the other one, from before
        MasterWith();
        Select();
        Host.Step();
        Tap("Horizontal", right);
        Program.Press("Jump", 2);
        // The result is discarded, so only the following music event is compared.
        Sounds();
        AppMaster.OnNamedAudioEvent("next", "MUSIC");
        Assert.Equal(new[] { "next-" + soundtrack }, Sounds());
    }

    [Fact]
    public void AChosenSoundtrackIsNotAskedAgain()
    {
        // With UseArcadeMusic already stored, the screen is expected to skip the choice and move
        // on at its first step.
        MasterWith(("UseArcadeMusic", true));
        Select();
        Host.Step();
        Assert.Equal("next", Scene);
    }

    InfoScreenPressKey Info(params (string field, object value)[] fields)
    {
        // Adds the switch to "next" after the given fields. The boxing to object makes the tuple
        // match the params element type.
        return Add<InfoScreenPressKey>(Make("InfoScreen"), fields.Append(("m_GoNextScene", (object)Next("next"))).ToArray());
    }

    [Fact]
    public void InfoScreenMovesOnByAKeyOnceItsCooldownIsOver()
    {
        MasterWith();
        Info();
        // Jump pressed during the first 30 frames does not move on. After 31 more frames, a single
        // Attack press does.
        Program.Press("Jump", 30);
        Assert.Equal("", Scene);
        Host.Step(31);
        Program.Press("Attack", 1);
        Assert.Equal("next", Scene);
    }

    [Fact]
    public void InfoScreenMovesOnAfterItsTime()
    {
        MasterWith();
        Info();
        // Still showing after 240 frames; 2 more frames move it on.
        Host.Step(240);
        Assert.Equal("", Scene);
        Host.Step(2);
        Assert.Equal("next", Scene);
    }

    [Fact]
    public void InfoScreenGoesToItsAlternativeOnceASoundtrackIsChosen()
    {
        MasterWith(("UseArcadeMusic", false), ("UseScanLines", false));
        // With a soundtrack already stored, the screen is expected to go to "alt". The stored
        // UseScanLines false leaves scanlines off.
        Info(("m_AltGoTo", Next("alt")), ("GoToAltIfSoundtrackSelect", true));
        Host.Step(300);
        Assert.Equal("alt", Scene);
        Assert.False(Master.enableScanlines());
    }
}

// The level's pause menu (play/Level.cs), opened by Maddi's Pause.
public class PauseMenuTests : MaddiTest
{
    public PauseMenuTests()
    {
        // Registers the title and map scenes so the pause menu can switch to them.
        Host.Scene(Title.Name, Title.Build);
        Host.Scene(Map.Name, Map.Build);
    }

    /// <summary>
    /// The menu is Maddi's private m_PauseMenu. Rect reads private fields of its PauseMenu by
    /// reflection.
    /// </summary>
    GameObject Menu { get { return (GameObject)Get(maddi, "m_PauseMenu"); } }
    RectTransform Rect(string field) { return (RectTransform)Get(Menu.GetComponent<PauseMenu>(), field); }

    [Fact]
    public void MaddisPauseOpensTheMenuAndStopsTheClock()
    {
        Sounds();
        Press("Pause");
        Assert.True(Menu.activeSelf);
        Assert.True(EZObjectPool.isPaused());
        Assert.Equal(0f, EZObjectPool.getObjDelta());
        Assert.Contains("GamePaused", Sounds());

        float x = At.x;
        // Holding right for 30 frames while paused must leave At.x unchanged.
        Hold("Horizontal", 1f, 30);
        Assert.Equal(x, At.x);
    }

    [Fact]
    public void ResumeOrPauseClosesTheMenuAndPauseOpensItAgain()
    {
        Press("Pause");
        // Jump on the menu's first item resumes play.
        Press("Jump");
        Assert.False(Menu.activeSelf);
        Assert.False(EZObjectPool.isPaused());
        Assert.Contains("GameUnpaused", Sounds());
        Hold("Horizontal", 1f, 30);
        // At.x is expected to be past 1 once play has resumed.
        Assert.True(At.x > 1f);

        // Pause alone toggles the menu in both directions.
        Press("Pause");
        Assert.True(Menu.activeSelf);
        Press("Pause");
        Assert.False(Menu.activeSelf);
        Press("Pause");
        Assert.True(Menu.activeSelf);
    }

    [Fact]
    public void QuitToTitleSkipsReturnToMapUntilStage1IsComplete()
    {
        Press("Pause");
        // Before stage 1 is complete the return-to-map item is hidden, so one step down from the
        // first item lands on quit to title.
        Assert.False(Rect("rectReturnMap").gameObject.activeSelf);
        Hold("Vertical", -1f, 1);
        TitleTest.AssertOn(Rect("rectPausePatcher"), Rect("rectQuitTitle"));
        Host.Step();
        Press("Jump");
        Assert.Equal(Title.Name, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ReturnToMapOnceStage1IsComplete()
    {
        // With stage 1 complete the return-to-map item is shown, and one step down from the first
        // item lands on it.
        master.setQuestBool("Stg1-1Cmplt", true);
        Press("Pause", 2);
        Assert.True(Rect("rectReturnMap").gameObject.activeSelf);
        Hold("Vertical", -1f, 1);
        TitleTest.AssertOn(Rect("rectPausePatcher"), Rect("rectReturnMap"));
        Host.Step();
        Press("Jump");
        Assert.Equal(Map.Name, SceneManager.GetActiveScene().name);
    }
}
