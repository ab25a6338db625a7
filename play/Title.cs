using UnityEngine;
using UnityEngine.UI;

// The host's part: the title scene, built in code with only the objects, rects, texts and field values
// its scripts look up. No game logic lives here.
public static class Title
{
    public const string Name = "title";

    // The GameMaster prefab Maddi makes when she finds none: she fills it and reads the save into it.
    public static void Prefabs()
    {
        var master = new GameObject("GameMaster");
        Resources.Add("GameMaster", master);
        master.tag = "GameMaster";
        master.AddComponent<GameMaster>();
    }

    // The title: Maddi (not played) with Fritzy, who makes the GameMaster, and the TitleScreen with its
    // menus and the switches to the first level and the map.
    public static void Build()
    {
        DogeScript fritzy = Level.Fritzy(out GameObject keyHud);
        Level.Maddi(0f, 0f, fritzy, keyHud, false).gameObject.SetActive(true);

        GameObject title = Level.Make("TitleScreen", 0f, 0f);
        GameObject menu = Level.Make("GameMenu", 0f, 0f, title.transform);
        GameObject options = Level.Make("Options", 0f, 0f, title.transform);
        Level.Add<TitleScreen>(title, ("m_ChooseSoundtrack", Level.Make("ChooseSoundtrack", 0f, 0f, title.transform)),
            ("m_PressStartObj", Level.Make("PressStart", 0f, 0f, title.transform)),
            ("m_TitleGraphicsHolder", Level.Make("TitleGraphics", 0f, 0f, title.transform)),
            ("m_GameMenu", menu), ("rectMainMenuPatcher", Level.Rect("MenuPatcher", 0f, 4f, menu.transform)),
            ("rectStoryMode", Level.Rect("StoryMode", 0f, 4f, menu.transform)), ("rectDebugMenu", Level.Rect("OptionsItem", -1f, 3f, menu.transform)),
            ("rectExitButton", Level.Rect("Exit", -2f, 2f, menu.transform)),
            ("m_Options", options), ("rectOptionsPatcher", Level.Rect("OptionsPatcher", 0f, 4f, options.transform)),
            ("rectScanLinesOnOff", Level.Rect("ScanLines", 0f, 4f, options.transform)),
            ("m_ScanLinesText", Level.Rect("ScanLinesValue", 0f, 1f, options.transform).gameObject.AddComponent<Text>()),
            ("rectSoundtrack", Level.Rect("Soundtrack", -1f, 5f, options.transform)),
            ("m_Soundtrack", Level.Rect("SoundtrackValue", -1f, 2f, options.transform).gameObject.AddComponent<Text>()),
            ("rectResetData", Level.Rect("ResetData", -2f, 3f, options.transform)), ("rectBackButton", Level.Rect("Back", -3f, 2f, options.transform)),
            ("m_GoToStg0Cut", Level.Switch("GoToStage0", Level.Name, null)), ("m_GoToMap", Level.Switch("GoToMap", Map.Name, null)));
        title.SetActive(true);
    }
}
