/*
 * Scene tests for the map, the dialogue box, the doll shelf and townsfolk. MapTests opens the map
 * after the start's level has made the GameMaster and checks cursor moves, locked and unlocked
 * paths, a warp, stage selection and the node the map reopens on. DialogueTest adds a
 * CutsceneController with an inactive window and a Text, plus helpers that build stages,
 * quest-bool lists, counting triggers and pools; ReadsThrough checks that Jump pages each line and
 * that closing clears the shared cutscene flag. ShelfTests and TownFolkTests build on it: a shelf
 * cursor drags Maddi and opens doll cutscenes, and a townsperson walks between two points and
 * talks when Up is held beside it with its icon showing.
 */
using System.Collections.Generic;
using EZObjectPools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The start's map scene (play/Map.cs), opened as the title's "Story" opens it: after a scene that made the GameMaster.
public class MapTests : MaddiTest
{
    public MapTests()
    {
        Host.Scene(Map.Name, Map.Build);
        // An empty name means no level was played last, so the map opens on its starting node at
        // the origin.
        AppMaster.UpdateLevel(""); // no level played before
        Host.Load(Map.Name);
        Host.Step();
    }

    /// <summary>
    /// Both look their object up by name on each read, so they follow a map scene reloaded by
    /// Host.Load.
    /// </summary>
    static Vector3 Cursor { get { return GameObject.Find("MapCursor").transform.position; } }
    static string Shown { get { return GameObject.Find("LevelName").GetComponent<Text>().text; } }

    // Holds a direction one frame, then waits.
    void Go(string axis, float value, int wait)
    {
        // One frame of input starts a move; the cursor keeps going by itself through the wait.
        Hold(axis, value, 1);
        Host.Step(wait);
    }

    [Fact]
    public void TheCursorWalksToANodeRefusesTheLockedOneAutoMovesAlongAPathAndWarps()
    {
        Assert.Equal(new Vector3(0f, 0f, 0f), Cursor);
        Go("Horizontal", 1f, 30);
        // Partway after 30 frames, and on the stage node at (4, 0) after 70 more.
        Assert.InRange(Cursor.x, 1f, 3f);
        Host.Step(70);
        Assert.Equal(new Vector3(4f, 0f, 0f), Cursor);
        Assert.Equal("Stage: Graveyard", Shown);
        Assert.Contains("MapMove", Sounds());

        // Up from the stage node is locked: the cursor stays and only MapInvalid sounds.
        Go("Vertical", 1f, 30);
        Assert.Equal(new Vector3(4f, 0f, 0f), Cursor);
        Assert.Equal(new[] { "MapInvalid" }, Sounds());

        // Right from the stage node follows a path by itself to (8, 4); Down brings it back.
        Go("Horizontal", 1f, 160);
        Assert.Equal(new Vector3(8f, 4f, 0f), Cursor);
        Go("Vertical", -1f, 160);
        Assert.Equal(new Vector3(4f, 0f, 0f), Cursor);

        // A second Down from the stage node warps to (4, -20) within a frame; the three moves
        // since MapInvalid each made one MapMove.
        Go("Vertical", -1f, 0);
        Host.Step();
        Assert.Equal(new Vector3(4f, -20f, 0f), Cursor);
        Assert.Equal(new[] { "MapMove", "MapMove", "MapMove" }, Sounds());
    }

    [Fact]
    public void SelectingTheStageNodeLoadsTheLevelAndTheMapReopensOnThatNode()
    {
        Go("Horizontal", 1f, 100);
        // With no wait after the press the level is already active, and GameMaster holds node 1 as
        // the last map node.
        Press("Jump", 0);
        Assert.Equal(Level.Name, SceneManager.GetActiveScene().name);
        Assert.Contains("MapSelect", Sounds());
        Assert.Equal(1, master.getLastMapNode());
        Host.Step(10);
        Host.Load(Map.Name); // the level's exit
        Host.Step();
        Assert.Equal(new Vector3(4f, 0f, 0f), Cursor);
        Assert.Equal("Stage: Graveyard", Shown);
    }

    [Fact]
    public void TheQuestBoolUnlocksTheBridge()
    {
        Go("Horizontal", 1f, 100);
        // Set after reaching the stage node, so the Up refused in the walk test now reaches (4,
        // 4).
        master.setQuestBool(Map.BridgeQuest, true);
        Go("Vertical", 1f, 70);
        Assert.Equal(new Vector3(4f, 4f, 0f), Cursor);
    }

    [Fact]
    public void TheEndOfStage1UnlocksTheBridge()
    {
        // Clearing stage 1 unlocks the bridge with no quest bool set by the test.
        ClearStage1();
        Host.Load(Map.Name);
        Host.Step();
        Go("Horizontal", 1f, 100);
        Go("Vertical", 1f, 70);
        Assert.Equal(new Vector3(4f, 4f, 0f), Cursor);
    }

    [Fact]
    public void ComingBackFromAnUnlistedSceneOpensOnTheGameMastersLastNode()
    {
        // Node 4 is the one at (8, 4); with no level recorded as last played, the map opens on
        // GameMaster's node.
        master.setLastMapNode(4);
        Host.Load(Map.Name);
        Host.Step();
        Assert.Equal(new Vector3(8f, 4f, 0f), Cursor);
    }

    [Fact]
    public void ASubNodeCannotBeSelectedAndTheStageWaitsForTheSelectAnimationsEnd()
    {
        // The starting node is a sub node, so Jump there selects nothing.
        Press("Jump");
        Assert.DoesNotContain("MapSelect", Sounds());
        var finished = Object.FindObjectsOfType<AnimationFinishedBoolSet>()[0];
        // Holding the flag false keeps the select animation unfinished, so the stage is not loaded
        // yet; once it is set true, the next frame loads the level.
        Host.Set(finished, "m_AnimFinished", false);
        Go("Horizontal", 1f, 100);
        Press("Jump", 30);
        Assert.Equal(Map.Name, SceneManager.GetActiveScene().name);
        Assert.True(finished.GetComponent<Animator>().GetBool("Select"));
        Host.Set(finished, "m_AnimFinished", true);
        Host.Step();
        Assert.Equal(Level.Name, SceneManager.GetActiveScene().name);
    }
}

// The dialogue box, with one stage of lines built as a scene holds them.
public abstract class DialogueTest : MaddiTest
{
    protected readonly CutsceneController box;
    protected readonly Text text;

    protected DialogueTest()
    {
        GameObject window = Make("DialogueBox");
        window.SetActive(false);
        text = Add<Text>(Make("DialogueText"));
        // The window starts inactive; the controller is given it and the Text it writes lines
        // into.
        box = Add<CutsceneController>(Make("Cutscene"), ("m_Box", window), ("m_Text", text));
    }

    // A shared pool of plain objects, made as the game's code makes one.
    protected static void Pool(string name)
    {
        var template = new GameObject(name);
        // The template goes into Resources under the pool's name before the pool is made from it.
        Resources.Add(name, template);
        EZObjectPool.CreateObjectPool(template, name, 4, false, true, true);
    }

    // A trigger's event with a call that counts its calls, as a scene wires it.
    protected static GenericTrigger Counter(int[] count)
    {
        var ev = new UnityEngine.Events.UnityEvent();
        // The listener bumps count[0], so the array lets the test read how many times the trigger
        // fired.
        ev.AddListener(() => count[0]++);
        return Add<GenericTrigger>(Make("Generic"), ("m_OnTrigger", ev));
    }

    // The quest bools a condition or a setter names, with their values.
    protected static QuestGetSetter Bools(string[] names, params bool[] values)
    {
        // Names and values are parallel lists: the i-th value goes with the i-th name.
        return Add<QuestGetSetter>(Make("QuestBools"), ("m_BoolNames", new List<string>(names)), ("m_BoolValues", new List<bool>(values)));
    }

    protected static CutSceneStage Stage(string name, params string[] lines)
    {
        return Add<CutSceneStage>(Make(name), ("m_Lines", lines));
    }

    // Shows each line after the first with Jump; the last Jump closes the box.
    protected void ReadsThrough(params string[] lines)
    {
        Assert.True(box.isOpened());
        Assert.True(EZObjectPool.isCutscene());
        foreach (string line in lines)
        {
            // Each line must be on screen before the Jump that moves past it, so the last Jump is
            // the one that closes the box.
            Assert.Equal(line, text.text);
            Press("Jump");
        }
        Assert.False(box.isOpened());
        Assert.False(EZObjectPool.isCutscene());
    }
}

// The doll shelf: a cursor Maddi follows along the shelf, whose dolls open their cutscenes.
public class ShelfTests : DialogueTest
{
    readonly GameObject border;
    readonly CursorSelect cursor;
    readonly ShelfItem had, missing;

    public ShelfTests()
    {
        // MaddiInput is removed so only the cursor moves her.
        Object.DestroyImmediate(maddi.GetComponent<MaddiInput>()); // the cursor moves her
        border = Make("SelectBorder");
        // Doll1 at x = 8 is owned through HASDOLL1 set below; Doll2 at x = 10 has no bool and so
        // counts as missing.
        had = Doll("Doll1", 1, 8f);
        missing = Doll("Doll2", 2, 10f);
        master.setQuestBool("HASDOLL1", true);
        GameObject c = Make("ShelfCursor", 0f, 3f);
        c.SetActive(false);
        // No gravity, so the cursor stays at y = 3, level with the doll stands.
        c.AddComponent<Rigidbody2D>().gravityScale = 0f;
        Box(c, 0.5f, 0.5f, true);
        cursor = Add<CursorSelect>(c, ("m_Cutscene", box), ("m_MaddiObj", maddi.gameObject), ("m_MaddiPlatformer", maddi),
            ("m_LeftEdgeX", -9f), ("m_RightEdgeX", 19f), ("m_SelectBorder", border), ("m_NoDoll", Stage("NoDoll", "No doll here yet.")));
        Host.Step();
    }

    static ShelfItem Doll(string name, int number, float x, QuestGetSetter shownWhen = null)
    {
        GameObject stand = Make(name, x, 3f);
        stand.tag = "DollStand";
        // Tagged DollStand with a trigger box for the cursor to overlap; its locked and unlocked
        // sprites are children.
        Box(stand, 1f, 1f, true);
        var locked = Add<SpriteRenderer>(Make("Locked", x, 3f, stand.transform));
        var unlocked = Add<SpriteRenderer>(Make("Unlocked", x, 3f, stand.transform));
        return Add<ShelfItem>(stand, ("m_DollNumber", number), ("m_DollCutScene", Stage(name + "Scene", "A doll!", "It is yours.")),
            ("m_LockedSprite", locked), ("m_UnlockedSprite", unlocked), ("m_EnableSpriteWhen", shownWhen));
    }

    [Fact]
    public void TheCursorMovesMaddiFollowsAndTheDollsOpenTheirCutscenesOrTheNoDollOne()
    {
        // Held 48 frames, the cursor travels from x = 0 to Doll1 at x = 8; the 30 after let Maddi
        // follow and the border settle.
        Hold("Horizontal", 1f, 48);
        Host.Step(30);
        Assert.Equal(8f, cursor.transform.position.x, 0);
        Assert.True(At.x > 2f, "Maddi followed to " + At.x);
        Assert.True(border.activeSelf);
        Assert.Equal(had.transform.position, border.transform.position);
        Press("Jump");
        ReadsThrough("A doll!", "It is yours.");

        // 12 more frames carry the cursor the 2 units to Doll2, which plays the shelf's NoDoll
        // stage.
        Hold("Horizontal", 1f, 12);
        Host.Step(30);
        Assert.Equal(missing.transform.position, border.transform.position);
        Press("Jump");
        ReadsThrough("No doll here yet.");
    }

    [Fact]
    public void ADollItsQuestBoolsUnlockShowsItsUnlockedSpriteAndOpensWithoutTheHasDollBool()
    {
        master.setQuestBool("GOTDOLL3", true);
        // Only GOTDOLL3 is named and no HASDOLL3 bool is set, yet Jump still opens its own
        // cutscene.
        ShelfItem third = Doll("Doll3", 3, -4f, Add<QuestGetSetter>(Make("Doll3Quest"), ("m_BoolNames", new List<string> { "GOTDOLL3" })));
        Host.Step();
        Assert.True(third.getUnlockSprite().enabled);
        Assert.False(third.getLockSprite().enabled);
        // 24 frames left take the cursor from x = 0 to Doll3 at x = -4.
        Hold("Horizontal", -1f, 24);
        Press("Jump");
        ReadsThrough("A doll!", "It is yours.");
    }
}

// A townsperson walking between its two points in Maddi's level, who talks when Maddi presses up beside it.
public class TownFolkTests : DialogueTest
{
    TownFolk Folk(float x, float left, float right, params CutSceneStage[] stages)
    {
        GameObject folk = Make("Villager", x, 1f);
        folk.SetActive(false);
        folk.AddComponent<SpriteRenderer>();
        folk.AddComponent<Animator>();
        Box(folk, 1f, 2f, true);
        // walkPosA is put at the right point and walkPosB at the left one; the icon is a child two
        // units above.
        return Add<TownFolk>(folk, ("walkSpd", 2f), ("walkPosA", Make("PointA", right, 1f).transform), ("walkPosB", Make("PointB", left, 1f).transform),
            ("m_TalkIcon", Make("TalkIcon", x, 3f, folk.transform)), ("m_Cutscene", box), ("m_NPCStages", new List<CutSceneStage>(stages)));
    }

    [Fact]
    public void ATownspersonWalksToOnePointStandsThenWalksBackToTheOther()
    {
        TownFolk folk = Folk(4f, 2f, 6f);
        float far = 4f, near = 4f;
        // Tracks the farthest x reached; ending there as well shows it stands at point A (x = 6)
        // after walking.
        for (int i = 0; i < 120; i++) { Host.Step(); far = Mathf.Max(far, folk.transform.position.x); }
        Assert.InRange(far, 6f, 6.3f);
        Assert.Equal(far, folk.transform.position.x);
        // Then it heads back to point B at x = 2; the range leaves room for a slight overshoot.
        for (int i = 0; i < 180; i++) { Host.Step(); near = Mathf.Min(near, folk.transform.position.x); }
        Assert.InRange(near, 1.7f, 2f);
    }

    [Fact]
    public void ATownspersonPutAwayAndBroughtBackWalksAgain()
    {
        TownFolk folk = Folk(4f, 2f, 6f);
        Host.Step(30);
        folk.gameObject.SetActive(false); // as a pool puts it away and hands it out again
        Host.Step();
        folk.gameObject.SetActive(true);
        float x = folk.transform.position.x;
        Host.Step(30);
        // At speed 2, 30 frames would cover one unit; more than half of that counts as walking
        // again.
        Assert.True(folk.transform.position.x > x + 0.5f, "walked from " + x + " to " + folk.transform.position.x);
    }

    [Fact]
    public void PressingUpBesideATownspersonShowsItsLinesWhichJumpPagesWithoutMaddiJumping()
    {
        TownFolk folk = Folk(0.5f, -2f, 3f, Stage("Hello", "Hello, Maddi.", "Lovely night."));
        Host.Step();
        // Up only starts talk once the icon shows, and talking hides the icon.
        folk.showIcon(); // as the key trigger around it does
        Hold("Vertical", 1f, 2);
        Assert.True(folk.isTalk());
        Assert.False(folk.transform.Find("TalkIcon").gameObject.activeSelf);
        Vector3 stood = folk.transform.position;
        // While talking it stands still with its Stand bool set.
        Host.Step(30);
        Assert.Equal(stood, folk.transform.position);
        Assert.True(folk.GetComponent<Animator>().GetBool("Stand"));
        float ground = At.y;
        Sounds();
        // Jump pages the lines, and 20 frames later she has neither jumped nor left the ground.
        ReadsThrough("Hello, Maddi.", "Lovely night.");
        Assert.False(folk.isTalk());
        Host.Step(20);
        Assert.DoesNotContain("MaddiJump", Sounds());
        Assert.Equal(ground, At.y, 2);
    }

    [Fact]
    public void UpDoesNotTalkWithoutTheIconOrAwayFromMaddi()
    {
        // Walk points equal to its x keep each one in place: one beside Maddi with no icon, one
        // five units off with its icon shown.
        TownFolk beside = Folk(0.5f, 0.5f, 0.5f, Stage("Hi", "Hi."));
        TownFolk away = Folk(5f, 5f, 5f, Stage("Yo", "Yo."));
        Host.Step();
        Hold("Vertical", 1f, 2);
        away.showIcon();
        Hold("Vertical", 1f, 2);
        Assert.False(beside.isTalk() || away.isTalk() || box.isOpened());
    }
}
