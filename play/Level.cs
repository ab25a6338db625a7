using UnityEngine;

// The host's part: the level scene and prefabs, built in code with only the objects, children,
// tags, layers and field values the scripts look up. No game logic lives here.
public static class Level
{
    public const string Name = "stage1";
    public const string Second = "stage1b"; // the scene behind the level's door

    public static int Ground { get { return LayerMask.NameToLayer("AnyGrounds"); } }
    public static int Walls { get { return LayerMask.NameToLayer("Walls"); } }

    public static GameObject Make(string name, float x, float y, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.tag = tag;
        return go;
    }

    public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        return box;
    }

    public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    // Sets serialized fields by name, as a scene file would.
    public static void Set(Component c, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields) Host.Set(c, field, value);
    }

    // A block of ground (or wall) on its layer.
    public static GameObject Block(string name, float x, float y, float w, float h, int layer, string tag = "Untagged")
    {
        GameObject go = Make(name, x, y, null, tag);
        go.layer = layer;
        Box(go, w, h);
        go.SetActive(true);
        return go;
    }

    // Registers the prefabs the level's scripts load by path.
    public static void Prefabs()
    {
        for (int n = 1; n <= 21; n++)
        {
            Shot<WeaponThrown>("ThrowWep" + n, "WeaponThrown");

            var pickup = new GameObject("WepPickup" + n);
            Resources.Add("Pickups/WepPickup" + n, pickup);
            pickup.tag = "Pickup";
            pickup.AddComponent<SpriteRenderer>();
            Box(pickup, 0.8f, 0.8f, true);
            Box(pickup, 0.8f, 0.8f);
            pickup.AddComponent<Rigidbody2D>();
            Add<WeaponPickup>(pickup, ("m_WepNum", n));
        }
        foreach (string wand in new[] { "Wand1Projectile", "Wand2Projectile", "Wand3Projectile", "Doge1Projectile", "Doge2Projectile", "Doge3Projectile" })
            Shot<Projectile>(wand, "Projectile");
    }

    // A flying prefab: a sprite with a trigger on a kinematic body, moved by its script.
    static void Shot<T>(string path, string tag) where T : Component
    {
        var shot = new GameObject(path);
        Resources.Add(path, shot);
        shot.tag = tag;
        shot.AddComponent<SpriteRenderer>();
        Box(shot, 0.5f, 0.5f, true);
        shot.AddComponent<Rigidbody2D>().isKinematic = true;
        shot.AddComponent<T>();
    }

    // A UI element: a RectTransform of a width, one unit high, at a height in its parent.
    public static RectTransform Rect(string name, float y, float width, Transform parent)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        rect.anchoredPosition = new Vector2(0f, y);
        rect.sizeDelta = new Vector2(width, 1f);
        return rect;
    }

    // A switch to the named scene.
    public static CutsceneLevelSwitch Switch(string name, string scene, Transform parent)
    {
        GameObject go = Make(name, 0f, 0f, parent);
        var levelSwitch = Add<CutsceneLevelSwitch>(go, ("m_SceneName", scene));
        go.SetActive(true);
        return levelSwitch;
    }

    // Maddi as her prefab is laid out: the children Platformer finds, on the layers it rays against; read by MaddiInput unless a scene drives her.
    public static Platformer Maddi(float x, float y, DogeScript fritzy, GameObject keyHud, bool input = true)
    {
        GameObject maddi = Make("Maddi", x, y, null, "Player");
        maddi.AddComponent<Animator>();
        Box(maddi, 1f, 2f).offset = new Vector2(0f, 1f);
        maddi.AddComponent<Rigidbody2D>().isKinematic = true;
        Transform character = Make("Character", 0f, 0f, maddi.transform).transform;
        foreach (string child in new[] { "GroundCheck", "CeilingCheck", "Hand", "jumpFX", "RessurectLightningBro" })
            Make(child, 0f, child == "Hand" ? 1f : 0f, character);
        GameObject cape = Make("MaddiCape01", 0f, 0f, character);
        cape.AddComponent<SpriteRenderer>();
        cape.AddComponent<Animator>();
        cape.AddComponent<CapeDiem>();
        Box(Make("PushBlock", 0.5f, 1f, character), 0.5f, 1.5f, true);
        for (int i = 0; i < 7; i++) Make("Armor" + i, 0f, 0f, character).AddComponent<SpriteRenderer>();
        foreach (string melee in new[] { "Sword1", "MorningStar1", "Wand1", "Sword2", "Wand2", "Sword3", "Wand3" })
        {
            GameObject wep = Make(melee, 0.8f, 1f, character);
            wep.AddComponent<SpriteRenderer>();
            Box(wep, 1f, 0.5f, true);
            wep.AddComponent<MeleeWeaponReport>();
        }
        foreach (Transform t in character.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(true);
        var platformer = Add<Platformer>(maddi, ("m_Num_Armor", 7), ("m_Fritzy", fritzy), ("m_KeyHud", keyHud),
            ("collisionMask", (LayerMask)((1 << Ground) | (1 << Walls))), ("levelList", new System.Collections.Generic.List<string> { Name }));
        if (input) maddi.AddComponent<MaddiInput>();
        return platformer;
    }

    // Fritzy, and the key HUD Maddi shows her key on.
    public static DogeScript Fritzy(out GameObject keyHud)
    {
        keyHud = Make("KeyHUD", 0f, 0f);
        GameObject doge = Make("Fritzy", -1f, 0.5f, null, "Doge");
        var fritzy = doge.AddComponent<DogeScript>();
        doge.SetActive(true);
        keyHud.SetActive(true);
        return fritzy;
    }

    // The GameMaster, made by the first scene that finds none; it keeps itself across loads.
    public static void Master()
    {
        if (GameObject.FindWithTag("GameMaster") != null) return;
        GameObject master = Make("GameMaster", 0f, 0f, null, "GameMaster");
        master.AddComponent<GameMaster>();
        master.SetActive(true);
    }

    // The level: GameMaster (kept across loads), Maddi and Fritzy, ground, walls, a jump-through platform, spikes, coins, a weapon pickup,
    // a camera with the screen fader, the pause menu, a door at the right wall to the second scene, and a skeleton turtle on top of the left wall.
    public static void Build()
    {
        Master();
        Block("Ground", 0f, -0.5f, 60f, 1f, Ground);
        Block("WallLeft", -10.5f, 3f, 1f, 8f, Walls);
        Block("WallRight", 20.5f, 3f, 1f, 8f, Walls);
        Block("JumpThrough", 6f, 2.75f, 3f, 0.5f, Ground, "JumpThrough");

        GameObject spikes = Make("Spikes", -7f, 0.25f, null, "Trap");
        Box(spikes, 1f, 0.5f, true);
        spikes.SetActive(true);

        Spawn(0f, 0f, 0);
        Spawn(17f, 0f, 2);

        DogeScript fritzy = Fritzy(out GameObject keyHud);
        GameObject pauseMenu = PauseMenu();
        Platformer maddi = Maddi(0f, 0f, fritzy, keyHud);
        Host.Set(maddi, "m_PauseMenu", pauseMenu);
        Door(19.5f, Second, 1, Cam(maddi));
        Turtle(-10.5f, 7f, maddi.gameObject);

        for (int i = 0; i < 3; i++) Coin("Coin" + i, 3f + i, 0.5f);
        GameObject wepPickup = (GameObject)Object.Instantiate(Resources.Load("Pickups/WepPickup2"), new Vector3(12f, 0.5f, 0f), Quaternion.identity);
        wepPickup.name = "WepPickup2";
        Host.Set(wepPickup.GetComponent<WeaponPickup>(), "m_FlashWhenDying", false);
        Host.Set(wepPickup.GetComponent<WeaponPickup>(), "m_DieTime", float.MaxValue);

        maddi.gameObject.SetActive(true);
    }

    // The scene behind the door: GameMaster, ground, Maddi and Fritzy at spawn point 1, the camera with the fader,
    // a door back to the level's spawn point 2 beside its door, and the stage's end near the far right.
    public static void BuildSecond()
    {
        Master();
        Block("Ground", 0f, -0.5f, 30f, 1f, Ground);
        Spawn(2f, 0f, 1);
        DogeScript fritzy = Fritzy(out GameObject keyHud);
        Platformer maddi = Maddi(0f, 0f, fritzy, keyHud);
        Door(-4f, Name, 2, Cam(maddi));
        StageEnd(12f);
        maddi.gameObject.SetActive(true);
    }

    // The end of stage 1: a key trigger Maddi holds up in, whose action sets the stage's quest bool and saves it.
    static void StageEnd(float x)
    {
        GameObject end = Make("Stage1End", x, 1f);
        Box(end, 2f, 2f, true);
        Add<KeyTrigger>(end, ("m_CheckForTags", new System.Collections.Generic.List<string> { "Player" }), ("m_ButtonsHeld", new System.Collections.Generic.List<string> { "UP" }), ("m_LevelStartDelay", 0f),
            ("m_GenericActions", new System.Collections.Generic.List<ActionGeneric> { new ActionGeneric { setQuestBools = true,
                questBoolNames = { "Stg1-1Cmplt" }, questBoolValues = { true }, saveBoolsToDisk = true } }));
        end.SetActive(true);
    }

    // A spawn point: Maddi, come in with its number, appears there.
    public static void Spawn(float x, float y, int number)
    {
        GameObject spawn = Make("PlayerSpawn" + number, x, y, null, "PlayerSpawn");
        Add<PlayerSpawn>(spawn, ("m_SpawnNumber", number));
        spawn.SetActive(true);
    }

    // The camera on Maddi, and its full-screen black sprite whose ScreenFader fades the level in.
    public static ScreenFader Cam(Platformer maddi)
    {
        GameObject cam = Make("Main Camera", 0f, 1f, maddi.transform, "MainCamera");
        cam.AddComponent<Camera>();
        GameObject screen = Make("ScreenFader", 0f, 0f, cam.transform);
        screen.transform.localScale = new Vector3(20f, 12f, 1f);
        screen.AddComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 1f);
        var fader = screen.AddComponent<ScreenFader>();
        screen.SetActive(true);
        cam.SetActive(true);
        return fader;
    }

    // A door on the ground: a trigger that, once Maddi is in it, fades out and loads the scene, sending her to its spawn point there.
    public static LevelSwitch Door(float x, string scene, int spawnPoint, ScreenFader fader)
    {
        GameObject door = Make("Door", x, 1f);
        Box(door, 1f, 2f, true);
        var levelSwitch = Add<LevelSwitch>(door, ("levelName", scene), ("LevelScreenFader", fader), ("GoToSpawnPoint", spawnPoint));
        door.SetActive(true);
        return levelSwitch;
    }

    // The pause menu Maddi's pause opens: its items, the switches to the map and the title, and the map
    // allowed once stage 1 is complete. Built before Maddi, it reads the Pause button first on the frame it closes.
    static GameObject PauseMenu()
    {
        GameObject menu = Make("PauseMenu", 0f, 0f);
        GameObject allow = Make("AllowReturnToMap", 0f, 0f, menu.transform);
        var bools = Add<QuestGetSetter>(allow, ("m_BoolNames", new System.Collections.Generic.List<string> { "Stg1-1Cmplt" }));
        allow.SetActive(true);
        Add<PauseMenu>(menu, ("rectPausePatcher", Rect("PausePatcher", 0f, 4f, menu.transform)),
            ("rectResume", Rect("Resume", 1f, 3f, menu.transform)), ("rectReturnMap", Rect("ReturnMap", 0f, 5f, menu.transform)),
            ("rectQuitTitle", Rect("QuitTitle", -1f, 4f, menu.transform)), ("rectQuitDesktop", Rect("QuitDesktop", -2f, 6f, menu.transform)),
            ("m_GoToMap", Switch("GoToMap", Map.Name, menu.transform)), ("m_GoToTitle", Switch("GoToTitle", Title.Name, menu.transform)),
            ("m_BlockReturnToMap", true), ("m_AllowReturnToMapIfBools", bools));
        return menu;
    }

    // An enemy on the raycast enemy motor (PlatformerEnemy or a body built on it), as its prefab is laid out: the animator, box and
    // a kinematic body for its triggers on the root; under "Character" the sprite, the children the motor finds, and its hit zone
    // tagged "Enemy" that hurts Maddi. Left inactive for its brain and fields.
    public static T Enemy<T>(string name, float x, float y, string tag = "Enemy") where T : PlatformerEnemy
    {
        GameObject enemy = Make(name, x, y, null, tag);
        enemy.AddComponent<Animator>();
        Box(enemy, 1f, 2f).offset = new Vector2(0f, 1f);
        enemy.AddComponent<Rigidbody2D>().isKinematic = true;
        enemy.AddComponent<DamageStatus>();
        GameObject character = Make("Character", 0f, 0f, enemy.transform);
        character.AddComponent<SpriteRenderer>();
        foreach (string child in new[] { "GroundCheck", "CeilingCheck", "Hand" })
            Make(child, 0f, child == "Hand" ? 1f : 0f, character.transform);
        Box(Make("EnemyHitZone", 0f, 1f, character.transform, "Enemy"), 1f, 2f, true);
        foreach (Transform t in character.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(true);
        return Add<T>(enemy, ("collisionMask", (LayerMask)((1 << Ground) | (1 << Walls))));
    }

    // A skeleton turtle, in its shell (the sprite on its root, which tells it when it is on screen) until it is on screen
    // and on the ground; then it comes out, walks slowly and hunts the player.
    public static SkeleTurtle1Input Turtle(float x, float y, GameObject player)
    {
        PlatformerEnemy body = Enemy<PlatformerEnemy>("SkeleTurtle1", x, y);
        body.gameObject.AddComponent<SpriteRenderer>();
        Set(body, ("moveSpeed", 2f), ("m_HP", 2));
        var turtle = Add<SkeleTurtle1Input>(body.gameObject, ("m_Player", player), ("m_Hunt_Player", true));
        body.gameObject.SetActive(true);
        return turtle;
    }

    // A coin placed in the level (it hops in place): the script on the parent, the "Coin" trigger on a child.
    public static CoinPickup Coin(string name, float x, float y)
    {
        GameObject coin = Make(name, x, y);
        coin.AddComponent<SpriteRenderer>();
        coin.AddComponent<Animator>();
        coin.AddComponent<Rigidbody2D>();
        Box(coin, 0.5f, 0.5f);
        var script = coin.AddComponent<CoinPickup>();
        Host.Set(script, "m_SpawnMaxVel", Vector2.zero);
        GameObject hit = Make("CoinHit", 0f, 0f, coin.transform, "Coin");
        Box(hit, 0.5f, 0.5f, true);
        hit.SetActive(true);
        coin.SetActive(true);
        return script;
    }
}
