/*
 * Sound, music, level tracking and save files are all held in static state that lasts for the
 * whole run. MakeAudio creates the persistent audio object on demand, and every playing path and
 * FakeUpdate call it first. OnNamedAudioEvent sends a request to one of three places by its kind:
 * the shared one-shot source, the looping music source, or a source kept for that kind. The music
 * choice depends on the arcade flag and the current track. UpdateLevel and PlayTheMusic tie the
 * track to the name of the level entered last.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/*
 * The game's bridge to sound, music and the save file.
 * Sound goes through AudioSources on one persistent object made here;
 * clips come from Resources ("Sounds/NAME", "Music/TRACK-Arcade" or "Music/TRACK-Orchestral").
 * Each On... hook plays the sound named after it; a name the caller gives
 * picks the source kept for that name, so one object's sounds don't cut another's.
 */
public static class AppMaster
{
    private static GameObject audioObj;
    private static AudioSource soundSource;
    private static AudioSource musicSource;
    private static Dictionary<string, AudioSource> kindSources = new Dictionary<string, AudioSource>();

    private static bool arcadeMusic;
    private static string currentTrack;
    private static string currentLevel = "";
    private static string lastLevel = "";

    private static int weapon;
    private static int armor;
    private static int hp;
    private static float mp;

    private static void MakeAudio()
    {
        // A non-null object means the sources exist. Once a load destroys the object, Unity's null
        // check is true and everything is built again.
        if (audioObj != null)
        {
            return;
        }
        audioObj = new GameObject("AppMasterAudio");
        // Keeping the object through scene loads lets music keep playing and lets sources stay in
        // kindSources between scenes.
        Object.DontDestroyOnLoad(audioObj);
        soundSource = audioObj.AddComponent<AudioSource>();
        musicSource = audioObj.AddComponent<AudioSource>();
        musicSource.loop = true;
        // Any sources cached earlier were components of the destroyed object, so they are dropped
        // with it.
        kindSources.Clear();
    }

    public static void OnNamedAudioEvent(string name, string kind)
    {
        MakeAudio();
        // "SOUND" and "MUSIC" are reserved kinds. Any other string, such as an enemy's name, gets
        // a source of its own.
        if (kind == "SOUND")
        {
            soundSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name));
        }
        else if (kind == "MUSIC")
        {
            PlayTrack(name);
        }
        else
        {
            AudioSource source;
            // The null check also catches a cached source whose component has been destroyed. A
            // replacement is then added and cached under the same kind.
            if (!kindSources.TryGetValue(kind, out source) || source == null)
            {
                source = audioObj.AddComponent<AudioSource>();
                kindSources[kind] = source;
            }
            source.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name));
        }
    }

    // Music: the current track in the chosen soundtrack, looping in place of the one playing.
    private static void PlayTrack(string track)
    {
        MakeAudio();
        currentTrack = track;
        musicSource.Stop();
        // For example, track "stage1" with the arcade flag off loads "Music/stage1-Orchestral".
        musicSource.clip = Resources.Load<AudioClip>("Music/" + track + (arcadeMusic ? "-Arcade" : "-Orchestral"));
        // Stopping first and then setting the clip restarts the track from its beginning, even
        // when it is the same one.
        musicSource.Play();
    }

    public static void SetIfArcadeMusic(bool arcade)
    {
        // This only sets the flag and does not reload anything, so the change is heard at the next
        // PlayTrack call.
        arcadeMusic = arcade;
    }

    public static void ArcadeMusic()
    {
        arcadeMusic = true;
        // Before any track has been played there is nothing to restart, so only the flag changes.
        if (currentTrack != null)
        {
            PlayTrack(currentTrack);
        }
    }

    public static void OrchestralMusic()
    {
        arcadeMusic = false;
        if (currentTrack != null)
        {
            PlayTrack(currentTrack);
        }
    }

    public static void UpdateLevel(string levelName)
    {
        // Calling again with the same name keeps lastLevel as it was. For example, going "title",
        // then "stage1", then "stage1" again leaves lastLevel as "title".
        if (levelName != currentLevel)
        {
            lastLevel = currentLevel;
            currentLevel = levelName;
        }
    }

    public static string GetLastLevel()
    {
        return lastLevel;
    }

    public static void PlayTheMusic()
    {
        // The music track is named after the level last passed to UpdateLevel.
        PlayTrack(currentLevel);
    }

    public static void UpdateWeapon(int newWeapon) { weapon = newWeapon; }
    public static void UpdateArmor(int newArmor) { armor = newArmor; }
    public static void UpdateHP(int newHP) { hp = newHP; }
    public static void UpdateMP(float newMP) { mp = newMP; }

    // Per-frame hook: keeps the sound object there after scene loads.
    public static void FakeUpdate()
    {
        // This runs on every call, so a sound object lost in a scene load comes back within one
        // frame.
        MakeAudio();
    }

    // Save file, in Application.persistentDataPath.
    public static void saveLines(List<string> lines, string file)
    {
        // The whole file is overwritten with the given lines.
        File.WriteAllLines(Path.Combine(Application.persistentDataPath, file), lines);
    }

    public static List<string> loadLines(string file)
    {
        string path = Path.Combine(Application.persistentDataPath, file);
        // A save that does not exist reads as an empty list, not as an error.
        if (!File.Exists(path))
        {
            return new List<string>();
        }
        return new List<string>(File.ReadAllLines(path));
    }

    public static void resetSave(string file)
    {
        // Under .NET's File.Delete, a missing file is not an error, so a save can be reset twice.
        File.Delete(Path.Combine(Application.persistentDataPath, file));
    }

    // Hooks: each plays the sound named after it.
    private static void Hook(string sound) { OnNamedAudioEvent(sound, "SOUND"); }
    /// <summary>
    /// The caller's name becomes the kind, so each named object plays through its own source. A
    /// name equal to "SOUND" or "MUSIC" would take the shared or music route instead.
    /// </summary>
    private static void Hook(string sound, string who) { OnNamedAudioEvent(sound, who); }

    public static void OnLevelStart() { Hook("LevelStart"); }
    public static void OnLevelRestart() { Hook("LevelRestart"); }
    public static void OnLevelComplete() { Hook("LevelComplete"); }
    public static void OnGamePaused() { Hook("GamePaused"); }
    public static void OnGameUnpaused() { Hook("GameUnpaused"); }
    public static void OnDataReset() { Hook("DataReset"); }
    public static void OnTitlePressStart() { Hook("TitlePressStart"); }
    public static void OnTitleGoBack() { Hook("TitleGoBack"); }
    public static void OnTitleMenuChangeSelect() { Hook("TitleMenuChangeSelect"); }
    public static void OnTitleMenuItemSelect() { Hook("TitleMenuItemSelect"); }
    public static void OnPauseMenuChangeSelect() { Hook("PauseMenuChangeSelect"); }
    public static void OnMapMove() { Hook("MapMove"); }
    public static void OnMapNoMove() { Hook("MapNoMove"); }
    public static void OnMapSelect() { Hook("MapSelect"); }
    public static void OnMapInvalid() { Hook("MapInvalid"); }
    public static void OnMaddiSpawn() { Hook("MaddiSpawn"); }
    /// <summary>
    /// The jump count does not change which sound plays.
    /// </summary>
    public static void OnMaddiJump(int jumpsTaken) { Hook("MaddiJump"); }
    public static void OnMaddiLand() { Hook("MaddiLand"); }
    public static void OnMaddiAttack() { Hook("MaddiAttack"); }
    public static void OnMaddiMagic() { Hook("MaddiMagic"); }
    public static void OnMaddiPogo() { Hook("MaddiPogo"); }
    public static void OnMaddiGroundSlam() { Hook("MaddiGroundSlam"); }
    public static void OnMaddiHurt() { Hook("MaddiHurt"); }
    public static void OnMaddiDie() { Hook("MaddiDie"); }
    public static void OnArmorOn() { Hook("ArmorOn"); }
    public static void OnArmorBreak() { Hook("ArmorBreak"); }
    public static void OnWeaponPickup() { Hook("WeaponPickup"); }
    public static void OnWeaponBreak() { Hook("WeaponBreak"); }
    /// <summary>
    /// For example, "Coin0" and "Coin1" play "Sounds/CoinPickup" on separate sources, so one pickup
    /// does not cut off the other.
    /// </summary>
    public static void OnCoinPickup(string coinName) { Hook("CoinPickup", coinName); }
    public static void OnSpawnSouls() { Hook("SpawnSouls"); }
    public static void OnSpawnExplode() { Hook("SpawnExplode"); }
    public static void OnDogTryChomp() { Hook("DogTryChomp"); }
    public static void OnDogChangePower() { Hook("DogChangePower"); }
    public static void OnEnemySpawn(string enemyName) { Hook("EnemySpawn", enemyName); }
    public static void OnEnemyShoot(string enemyName) { Hook("EnemyShoot", enemyName); }
    public static void OnEnemyHit(string enemyName) { Hook("EnemyHit", enemyName); }
    public static void OnEnemyDying(string enemyName) { Hook("EnemyDying", enemyName); }
    public static void OnEnemyDie(string enemyName) { Hook("EnemyDie", enemyName); }
    /// <summary>
    /// As with Maddi's jump, the jump count does not change the sound.
    /// </summary>
    public static void OnNPCJump(string npcName, int jumpsTaken) { Hook("NPCJump", npcName); }
    public static void OnNPCLand(string npcName) { Hook("NPCLand", npcName); }
    public static void OnNPCAttack(string npcName) { Hook("NPCAttack", npcName); }
    public static void OnNPCHurt(string npcName) { Hook("NPCHurt", npcName); }
    public static void OnNPCDie(string npcName) { Hook("NPCDie", npcName); }
}
