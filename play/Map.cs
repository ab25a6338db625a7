using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The host's part: the world map scene, built in code with only the objects, children and field values
// the scripts look up. No game logic lives here.
public static class Map
{
    public const string Name = "map";
    public const string BridgeQuest = "Stg1-1Cmplt"; // the quest bool that unlocks the bridge

    // A map node under the holder (inactive until the map is laid out).
    static MapNode Node(GameObject holder, string name, int number, float x, float y)
    {
        // Every node starts as a sub node; only the stage node is set back to a full node below.
        return Level.Add<MapNode>(Level.Make(name, x, y, holder.transform), ("m_NodeNumber", number), ("m_isSubNode", true));
    }

    // The map: GameMaster (kept across loads), the nodes under one holder (a gate; the stage's node, which loads the
    // level; a bridge locked until the level is cleared; a path that walks the cursor on by itself up a hill; a warp pipe),
    // the map cursor with its Maddi character, and the box showing the level's name.
    public static void Build()
    {
        Level.Master();
        GameObject holder = Level.Make("MapNodes", 0f, 0f);
        MapNode gate = Node(holder, "Gate", 0, 0f, 0f);
        MapNode stage = Node(holder, "Graveyard", 1, 4f, 0f);
        MapNode bridge = Node(holder, "Bridge", 2, 4f, 4f);
        MapNode path = Node(holder, "Path", 3, 8f, 0f);
        MapNode hill = Node(holder, "Hill", 4, 8f, 4f);
        MapNode pipe = Node(holder, "Pipe", 5, 4f, -20f);
        Level.Set(gate, ("m_RightDir", stage));
        // The stage node is the hub: the gate is to its left, the bridge above, the path to its
        // right and the pipe below. Its CutsceneLevelSwitch on the same object loads the level
        // scene.
        Level.Set(stage, ("m_isSubNode", false), ("m_LevelName", "Graveyard"), ("m_LeftDir", gate), ("m_UpDir", bridge), ("m_RightDir", path), ("m_DownDir", pipe),
            ("m_ThisStage", Level.Add<CutsceneLevelSwitch>(stage.gameObject, ("m_SceneName", Level.Name))));
        Level.Set(bridge, ("m_IsLocked", true), ("m_UnlockIfQuestBools", new List<string> { BridgeQuest }), ("m_DownDir", stage));
        // The path does not stop the cursor. Coming in from the right it walks on to the hill, and
        // coming in from below it walks back to the stage, each with its own direction value.
        Level.Set(path, ("m_AutoMoveMaddi", true), ("m_NextNodeFromRight", hill), ("m_NextDirFromRight", 0), ("m_NextNodeFromDown", stage), ("m_NextDirFromDown", 2));
        Level.Set(hill, ("m_DownDir", path));
        Level.Set(pipe, ("m_IsWarpPipe", true), ("m_UpDir", stage));

        GameObject nameBox = Level.Make("LevelName", 0f, 0f);
        Text text = nameBox.AddComponent<Text>();
        GameObject cursor = Level.Make("MapCursor", 0f, 0f);
        GameObject character = Level.Make("MaddiMapChar", 0f, 0f, cursor.transform);
        SpriteRenderer sprite = character.AddComponent<SpriteRenderer>();
        Animator anim = character.AddComponent<Animator>();
        // No select animation plays on the stand-in, so the end its curve marks (m_AnimFinished) is reached at once.
        var finished = Level.Add<AnimationFinishedBoolSet>(character, ("m_AnimFinished", true));
        Level.Add<CursorMap>(cursor, ("m_MapNodeHolder", holder), ("m_TextBox", text), ("prefixText", "Stage: "),
            ("m_MaddiCharSprite", sprite), ("m_MaddiCharAnim", anim), ("m_MaddiCharBools", finished),
            ("m_LastSceneGoTo", new List<string> { Level.Name }), ("m_LastNodeGoTo", new List<MapNode> { stage }));

        // The true flag includes inactive objects, and the holder is in the list itself. So the
        // holder, every node and the cursor's character come on together, only after every link
        // and field above is set.
        foreach (Transform t in holder.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(true);
        foreach (Transform t in cursor.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(true);
        nameBox.SetActive(true);
    }
}
