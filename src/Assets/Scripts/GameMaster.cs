/*
 * Keeps one persistent game-wide object that carries player stats, level position and named
 * true/false flags from scene to scene, builds the object pools used for pickups and effects, and
 * offers spawn and distance helpers to other scripts. Awake and OnLevelWasLoaded rebuild the pools
 * and reset per-scene state. The first Update after a load then starts level music through
 * AppMaster, and every later Update forwards the player's weapon, armor, HP and MP to it. Flags
 * live in memory in ramSave until saveRam writes them to the "bpm.rom" file through AppMaster, and
 * loadRam reads them back. The spawn methods look a pool up again by name when their cached field
 * is null, so pool names must match those given in SetupPools.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;


/// <summary>
/// Carries data across scene loads, so one instance lives for the whole run and other scripts read
/// and write its state through the getter and setter methods below.
/// </summary>
public class GameMaster : MonoBehaviour
{

    //Stores our pools for later global access by other scripts.

    private List<EZObjectPools.EZObjectPool> myPools;

    //PICKUPS
    private EZObjectPools.EZObjectPool soulPool;
    /// <summary>
    /// Each pool field is assigned in SetupPools. spawnSouls, spawnExplode1, treasureRoll and
    /// spawnTreasure use the matching name with GetSharedPool to fill a field again when it is
    /// found null.
    /// </summary>
    private EZObjectPools.EZObjectPool soulPool2;
    private EZObjectPools.EZObjectPool coinPool;
    private EZObjectPools.EZObjectPool coinPool2;
    private EZObjectPools.EZObjectPool coinbagPool;
    private EZObjectPools.EZObjectPool pickup1Pool;
    private EZObjectPools.EZObjectPool pickup2Pool;
    private EZObjectPools.EZObjectPool pickup3Pool;
    private EZObjectPools.EZObjectPool pickup4Pool;
    private EZObjectPools.EZObjectPool pickup5Pool;
    private EZObjectPools.EZObjectPool pickup6Pool;
    private EZObjectPools.EZObjectPool pickup7Pool;
    private EZObjectPools.EZObjectPool pickup8Pool;
    private EZObjectPools.EZObjectPool pickup9Pool;
    private EZObjectPools.EZObjectPool pickup10Pool;
    private EZObjectPools.EZObjectPool pickup11Pool;
    private EZObjectPools.EZObjectPool pickup12Pool;
    private EZObjectPools.EZObjectPool pickup13Pool;
    private EZObjectPools.EZObjectPool pickup14Pool;
    private EZObjectPools.EZObjectPool pickup15Pool;
    private EZObjectPools.EZObjectPool pickup16Pool;
    private EZObjectPools.EZObjectPool pickup17Pool;
    private EZObjectPools.EZObjectPool pickup18Pool;
    private EZObjectPools.EZObjectPool pickup19Pool;
    private EZObjectPools.EZObjectPool pickup20Pool;
    private EZObjectPools.EZObjectPool pickup21Pool;
    private EZObjectPools.EZObjectPool broken1Pool;
    private EZObjectPools.EZObjectPool broken3Pool;
    private EZObjectPools.EZObjectPool pickupexp1Pool;
    private EZObjectPools.EZObjectPool pickupexp2Pool;
    private EZObjectPools.EZObjectPool pickupexp3Pool;
    private EZObjectPools.EZObjectPool armexp1Pool;
    private EZObjectPools.EZObjectPool armexp2Pool;
    private EZObjectPools.EZObjectPool armexp3Pool;

    private EZObjectPools.EZObjectPool smexplode1Pool;
    private EZObjectPools.EZObjectPool smexplode2Pool;

    private EZObjectPools.EZObjectPool armpickup1Pool;
    private EZObjectPools.EZObjectPool armpickup2Pool;
    private EZObjectPools.EZObjectPool armpickup0Pool;

    private EZObjectPools.EZObjectPool swampSplashPool;

    private EZObjectPools.EZObjectPool particles2Pool;
    private EZObjectPools.EZObjectPool particles3Pool;

    private EZObjectPools.EZObjectPool blockSmashPool;

    private EZObjectPools.EZObjectPool explode1bluePool;
    private EZObjectPools.EZObjectPool birdExp1;

    private EZObjectPools.EZObjectPool CoffinExplode;

    private EZObjectPools.EZObjectPool armorOnEffect;

    private EZObjectPools.EZObjectPool doll1pool;
    private EZObjectPools.EZObjectPool doll2pool;
    private EZObjectPools.EZObjectPool doll3pool;
    private EZObjectPools.EZObjectPool doll4pool;
    private EZObjectPools.EZObjectPool doll5pool;
    private EZObjectPools.EZObjectPool doll6pool;
    private EZObjectPools.EZObjectPool doll7pool;
    private EZObjectPools.EZObjectPool doll8pool;
    private EZObjectPools.EZObjectPool doll9pool;
    private EZObjectPools.EZObjectPool doll10pool;

    //END PICKUPS

    [SerializeField]
    private int maddi_HP = 2;

    /// <summary>
    /// Whenever a scene loads, ResetMaddiArmor changes this value from 4 to 0 and from 5 to 3. It
    /// can also be overwritten wholesale by setMaddiData.
    /// </summary>
    [SerializeField]
    private int maddi_Armor = 1;

    [SerializeField]
    private int maddi_Weapon = 1;

    /// <summary>
    /// The Maddi fields are set together by setMaddiData and read back together by getMaddiData as
    /// one eight-element array.
    /// </summary>
    [SerializeField]
    private int maddi_WeaponDamage = 1;

    [SerializeField]
    private int maddi_DogePower = 0;

    [SerializeField]
    private int maddi_UnlockedPower = 0;

    [SerializeField]
    private int maddi_Score = 0;



    /// <summary>
    /// When refillMagicAtStart is set, this is reset to fritzy_MaxLife on every scene load.
    /// getFritzyData returns it at index 0.
    /// </summary>
    [SerializeField]
    private float fritzy_LifeMeter = 36.0f;

    [SerializeField]
    private float fritzy_MaxLife = 36.0f;


    /// <summary>
    /// Index 5 in the array from getMaddiData. It can also be set on its own with setSpawnPoint.
    /// </summary>
    [SerializeField]
    private int maddi_SpawnPoint = 0;

    /// <summary>
    /// This stays null until setPlayerScript is called. Update skips the stat forwarding and debug
    /// keys while it is null. The score wrapper methods dereference it without a check, so they
    /// need it to be set first.
    /// </summary>
    private Platformer playerScript;
    private Transform playerTransform;

    /// <summary>
    /// This is the index into levelList, written by setLevelData. The debug keys in Update step it
    /// by one, and it stays within 0 and levelList.Count - 1.
    /// </summary>
    private int currentLevelIndex = 0;
    /// <summary>
    /// This holds the value currentLevelIndex had just before the last setLevelData call. The debug
    /// keys in Update do not change it.
    /// </summary>
    private int lastLevelindex = 0;

    /// <summary>
    /// This is the list of scene names that the debug keys load by index. It is only set by
    /// setLevelData.
    /// </summary>
    private List<string> levelList;

    /// <summary>
    /// This maps named flags to true/false values in memory. It survives scene loads with this
    /// object and reaches disk only when saveRam is called.
    /// </summary>
    private Dictionary<string, bool> ramSave = new Dictionary<string, bool>();

    /// <summary>
    /// Flipped by the L key in Update and by setScanLineOn. enableScanlines reports it.
    /// </summary>
    [SerializeField]
    private bool scanlineOn = false;

    /// <summary>
    /// When true, Update lets the J and K keys load the previous or next scene in levelList.
    /// </summary>
    [SerializeField]
    private bool debugMode = false;

    [SerializeField]
    private float numsplodes = 3;

    /// <summary>
    /// When true, OnLevelWasLoaded refills fritzy_LifeMeter to fritzy_MaxLife on every scene load.
    /// </summary>
    [SerializeField]
    private bool refillMagicAtStart = true;

    /// <summary>
    /// Cleared on Awake and on each scene load, so the AppMaster level-start and music calls in
    /// Update run only once per scene.
    /// </summary>
    private bool playedTheMusYet;

    /// <summary>
    /// Stored and returned as is through setLastMapNode and getLastMapNode. Nothing else in this
    /// class reads it.
    /// </summary>
    private int m_LastMapNode = 0;

    /// <summary>
    /// The pool list must exist before SetupPools runs, because SetupPools appends to it.
    /// </summary>
    void Awake()
    {
        this.myPools = new List<EZObjectPools.EZObjectPool>();
        this.SetupPools();

        // This keeps the object alive across SceneManager.LoadScene calls, so the stat, level and
        // flag fields outlast each scene.
        DontDestroyOnLoad(transform.gameObject);
        playedTheMusYet = false;      
        
    }

    /// <summary>
    /// Unity calls this after each scene load. Because this object persists, the same instance sees
    /// every load and resets its per-scene state here.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {

        // A fresh list is made so the list only holds the pools built for the new scene and not
        // those from the previous one.
        this.myPools = new List<EZObjectPools.EZObjectPool>();

        this.SetupPools();

        // The stored HP and armor are adjusted before the new scene's player reads them, per the
        // comment below.
        ResetMaddiArmor();
        //Player stuff is set and loaded in from the player.

        playedTheMusYet = false;


        // These static pool flags are cleared here so a pause, cutscene or slow motion left active
        // in one scene does not carry into the next.
        EZObjectPools.EZObjectPool.setEnemyPaused(false);
        EZObjectPools.EZObjectPool.setCutscene(false);
        EZObjectPools.EZObjectPool.setPaused(false);

        EZObjectPools.EZObjectPool.setSlowMo(false);

        // Example: with fritzy_MaxLife 36 and the meter at 10 when leaving a scene, the next scene
        // starts at 36.
        if (refillMagicAtStart)
        {
            fritzy_LifeMeter = fritzy_MaxLife;
        }

    }

    /// <summary>
    /// The work runs in this order each frame: the one-time scene start, the AppMaster tick, the
    /// player stat push, the debug level keys and then the scanline toggle.
    /// </summary>
    void Update()
    {
        // This runs on the first Update after Awake or a scene load, so AppMaster is given the
        // active scene name before OnLevelStart and PlayTheMusic are called.
        if (!playedTheMusYet)
        {
            AppMaster.UpdateLevel(SceneManager.GetActiveScene().name);
            AppMaster.OnLevelStart();
            AppMaster.PlayTheMusic();
            playedTheMusYet = true;
        }

        // This is called every frame, whether or not a player is registered.
        AppMaster.FakeUpdate();


        // Player values are pushed to AppMaster every frame instead of on change, so AppMaster
        // always sees the current weapon, armor, HP and MP.
        if (playerScript != null)
        {

            AppMaster.UpdateWeapon(playerScript.getWeapon());
            AppMaster.UpdateArmor(playerScript.getArmor());
            AppMaster.UpdateHP(playerScript.getHP());
            AppMaster.UpdateMP(playerScript.getMP());
            
            // If J and K are both pressed in the same frame, the index moves down and back up, so
            // it ends where it started but the scene still reloads.
            bool loadBool = false;
            if (debugMode)
            {
                
                if (Input.GetKeyDown("j"))
                {
                    if (currentLevelIndex > 0)
                    {
                        currentLevelIndex--;
                        loadBool = true;
                    }
                }
                if (Input.GetKeyDown("k"))
                {
                    // The bound check stops K on the last entry. Example: with 5 levels and index
                    // 4, 5 > 5 is false, so nothing loads.
                    if (levelList.Count > currentLevelIndex + 1)
                    {
                        currentLevelIndex++;
                        loadBool = true;
                    }
                }
                if (loadBool)
                {
                    // The player's state is written back to this object before the load, because
                    // the loaded scene's player reads its stats from here.
                    playerScript.saveToMaster(0);
                    SceneManager.LoadScene(levelList[currentLevelIndex]);
                }
            }


        }

        // The L key works in every mode, not only when debugMode is set.
        if (Input.GetKeyDown(KeyCode.L))
        {
            if (scanlineOn)
            {
                scanlineOn = false;
            }
            else
            {
                scanlineOn = true;
            }
        }

    }

    /// <summary>
    /// Each pool is made from a prefab loaded with Resources.Load and is given a name and a size,
    /// and is then added to myPools. The names given here are the keys that the spawn methods pass
    /// to GetSharedPool, so renaming one here breaks that lookup.
    /// </summary>
    private void SetupPools()
    {


        //Pick-Ups

        // Souls

        this.soulPool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Soul1"), "Soul1", 100, false, true, true);
        myPools.Add(soulPool);

        this.soulPool2 = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Soul2"), "Soul2", 100, false, true, true);
        myPools.Add(soulPool2);

        // Coins - 101 100
        // 48
        this.coinPool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Coin101"), "Coin101", 48, false, true, true);
        // The sizes in these calls are 48 for each coin, 32 for coin bags, 8 for each weapon,
        // armor and doll pickup, and between 3 and 100 for the effects.
        myPools.Add(coinPool);
        this.coinPool2 = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Coin100"), "Coin100", 48, false, true, true);
        myPools.Add(coinPool2);

        // Coin Bags - 1000
        // 32


        this.coinbagPool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Coinbag1000"), "Coinbag1000", 32, false, true, true);
        myPools.Add(coinbagPool);

        // Main Weapon Pick-Ups - 1 - 21

        // 8 each

        this.pickup1Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup1"), "WepPickup1", 8, false, true, true);
        // The WepPickup pools run from 1 to 21, each loaded from "Pickups/WepPickupN" under the
        // name "WepPickupN".
        myPools.Add(pickup1Pool);
        this.pickup2Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup2"), "WepPickup2", 8, false, true, true);
        myPools.Add(pickup2Pool);
        this.pickup3Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup3"), "WepPickup3", 8, false, true, true);
        myPools.Add(pickup3Pool);
        this.pickup4Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup4"), "WepPickup4", 8, false, true, true);
        myPools.Add(pickup4Pool);
        this.pickup5Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup5"), "WepPickup5", 8, false, true, true);
        myPools.Add(pickup5Pool);
        this.pickup6Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup6"), "WepPickup6", 8, false, true, true);
        myPools.Add(pickup6Pool);
        this.pickup7Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup7"), "WepPickup7", 8, false, true, true);
        myPools.Add(pickup7Pool);
        this.pickup8Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup8"), "WepPickup8", 8, false, true, true);
        myPools.Add(pickup8Pool);
        this.pickup9Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup9"), "WepPickup9", 8, false, true, true);
        myPools.Add(pickup9Pool);
        this.pickup10Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup10"), "WepPickup10", 8, false, true, true);
        myPools.Add(pickup10Pool);
        this.pickup11Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup11"), "WepPickup11", 8, false, true, true);
        myPools.Add(pickup11Pool);
        this.pickup12Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup12"), "WepPickup12", 8, false, true, true);
        myPools.Add(pickup12Pool);
        this.pickup13Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup13"), "WepPickup13", 8, false, true, true);
        myPools.Add(pickup13Pool);
        this.pickup14Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup14"), "WepPickup14", 8, false, true, true);
        myPools.Add(pickup14Pool);
        this.pickup15Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup15"), "WepPickup15", 8, false, true, true);
        myPools.Add(pickup15Pool);
        this.pickup16Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup16"), "WepPickup16", 8, false, true, true);
        myPools.Add(pickup16Pool);
        this.pickup17Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup17"), "WepPickup17", 8, false, true, true);
        myPools.Add(pickup17Pool);
        this.pickup18Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup18"), "WepPickup18", 8, false, true, true);
        myPools.Add(pickup18Pool);
        this.pickup19Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup19"), "WepPickup19", 8, false, true, true);
        myPools.Add(pickup19Pool);
        this.pickup20Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup20"), "WepPickup20", 8, false, true, true);
        myPools.Add(pickup20Pool);
        this.pickup21Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/WepPickup21"), "WepPickup21", 8, false, true, true);
        myPools.Add(pickup21Pool);
        

        // 24 each

        this.pickupexp1Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("pickupExplode1"), "pickupExplode1", 24, false, true, true);
        // These three pools are built with 24 objects each.
        myPools.Add(pickupexp1Pool);
        this.pickupexp2Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("pickupExplode2"), "pickupExplode2", 24, false, true, true);
        myPools.Add(pickupexp2Pool);
        this.pickupexp3Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("pickupExplode3"), "pickupExplode3", 24, false, true, true);
        myPools.Add(pickupexp3Pool);

        // 3

        this.armexp1Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/armorExp1"), "armorExp1", 3, false, true, true);
        myPools.Add(armexp1Pool);
        this.armexp2Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/armorExp2"), "armorExp2", 3, false, true, true);
        myPools.Add(armexp2Pool);
        this.armexp3Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/armorExp3"), "armorExp3", 3, false, true, true);
        myPools.Add(armexp3Pool);

        // 15 WepHit
        this.broken1Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("WeaponHit"), "WeaponHit", 15, false, true, true);
        // This pool's field is named broken1Pool, but its prefab and name are both "WeaponHit".
        myPools.Add(broken1Pool);

        // 100 SmallExplode
        this.smexplode1Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/smallExplode"), "SmallExplode1", 100, false, true, true);
        // Both small-explode pools are built from the same prefab under two names. spawnExplode1
        // draws only from "SmallExplode1".
        this.smexplode2Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/smallExplode"), "SmallExplode2", 100, false, true, true);
        myPools.Add(smexplode1Pool);
        myPools.Add(smexplode2Pool);

        this.explode1bluePool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("explode1blue"), "explode1blue", 64, false, true, true);
        myPools.Add(explode1bluePool);

        this.birdExp1 = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/birdExp1"), "birdExp1", 32, false, true, true);
        myPools.Add(birdExp1);

        this.armorOnEffect = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/armorOnEffect"), "armorOnEffect", 16, false, true, true);
        myPools.Add(armorOnEffect);


        this.armpickup1Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/ArmPickup1"), "ArmPickup1", 8, false, true, true);
        myPools.Add(armpickup1Pool);
        this.armpickup2Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/ArmPickup2"), "ArmPickup2", 8, false, true, true);
        myPools.Add(armpickup2Pool);

        this.armpickup0Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/ArmPickup0"), "ArmPickup0", 8, false, true, true);
        myPools.Add(armpickup0Pool);

        this.swampSplashPool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/swampSplash"), "swampSplash", 64, false, true, true);
        myPools.Add(swampSplashPool);

        // Skeleton Crumble, 64
        this.particles2Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/skeleDirt"), "particles2", 64, false, true, true);
        myPools.Add(particles2Pool);

        this.particles3Pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/CrowFeathersParticlesFX"), "particles3", 64, false, true, true);
        myPools.Add(particles3Pool);

        this.blockSmashPool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("SpecialFX/blockSmash"), "blockSmash", 64, false, true, true);
        myPools.Add(blockSmashPool);

        //Dolls
        this.doll1pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Doll001"), "Doll001", 8, false, true, true);
        myPools.Add(doll1pool);
        this.doll2pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Doll002"), "Doll002", 8, false, true, true);
        myPools.Add(doll2pool);
        this.doll3pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Doll003"), "Doll003", 8, false, true, true);
        myPools.Add(doll3pool);
        this.doll4pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Doll004"), "Doll004", 8, false, true, true);
        myPools.Add(doll4pool);
        this.doll5pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Doll005"), "Doll005", 8, false, true, true);
        myPools.Add(doll5pool);
        this.doll6pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Doll006"), "Doll006", 8, false, true, true);
        myPools.Add(doll6pool);
        this.doll7pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Doll007"), "Doll007", 8, false, true, true);
        myPools.Add(doll7pool);
        this.doll8pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Doll008"), "Doll008", 8, false, true, true);
        myPools.Add(doll8pool);
        this.doll9pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Doll009"), "Doll009", 8, false, true, true);
        myPools.Add(doll9pool);
        this.doll10pool = EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Pickups/Doll010"), "Doll010", 8, false, true, true);
        myPools.Add(doll10pool);
    }

    /// <summary>
    /// Example: HP 1 becomes 2 and HP 3 stays 3. Armor 4 becomes 0, armor 5 becomes 3, and every
    /// other armor value stays as it is.
    /// </summary>
    public void ResetMaddiArmor()
    {
        if (maddi_HP <= 1)
        {
            maddi_HP = 2;
        }
        if (maddi_Armor == 4)
        {
            maddi_Armor = 0;
        }
        if (maddi_Armor == 5)
        {
            maddi_Armor = 3;
        }
    }

    /// <summary>
    /// The parameter order matches the array layout of getMaddiData, so its output can be passed
    /// back here in the same order. The last three values fall back to 0 when omitted.
    /// </summary>
    public void setMaddiData(int _Score, int _HP, int _Armor, int _Weapon, int _WeaponDamage, int _spawnPoint = 0, int _dogePower = 0, int _unlockedPower = 0)
    {
        maddi_Score = _Score;
        maddi_HP = _HP;
        maddi_Armor = _Armor;
        maddi_Weapon = _Weapon;
        maddi_WeaponDamage = _WeaponDamage;
        maddi_SpawnPoint = _spawnPoint;
        maddi_DogePower = _dogePower;
        maddi_UnlockedPower = _unlockedPower;
    }

    public void setMaddiWeapon(int _Weapon)
    {
        maddi_Weapon = _Weapon;
    }

    /// <summary>
    /// The layout is 0 score, 1 HP, 2 armor, 3 weapon, 4 weapon damage, 5 spawn point, 6 doge power
    /// and 7 unlocked power. A new array is built on each call.
    /// </summary>
    public int[] getMaddiData()
    {
        int[] maddi_data = new int[8] { maddi_Score, maddi_HP, maddi_Armor, maddi_Weapon, maddi_WeaponDamage, maddi_SpawnPoint, maddi_DogePower, maddi_UnlockedPower };
        return maddi_data;
    }

    public void setFritzyData(float _LifeMeter, float _MaxLife)
    {
        fritzy_LifeMeter = _LifeMeter;
        fritzy_MaxLife = _MaxLife;
    }

    /// <summary>
    /// The layout is index 0 for the current life meter and index 1 for the maximum.
    /// </summary>
    public float[] getFritzyData()
    {
        float[] fritzy_data = new float[2];
        fritzy_data[0] = fritzy_LifeMeter;
        fritzy_data[1] = fritzy_MaxLife;
        return fritzy_data;
    }

    public void setSpawnPoint(int pointNum)
    {
        maddi_SpawnPoint = pointNum;
    }

    public int getSpawnPoint()
    {
        return maddi_SpawnPoint;
    }

    /// <summary>
    /// The old index must be saved before it is overwritten, which is why getLastLevelIndex returns
    /// the index from before this call. The list is stored by reference, and Update's debug keys
    /// index into it.
    /// </summary>
    public void setLevelData(int currLevel, List<string> lstLevels)
    {
        lastLevelindex = currentLevelIndex;
        currentLevelIndex = currLevel;
        levelList = lstLevels;
    }
    public int getLevelIndex()
    {
        return currentLevelIndex;
    }

    public int getLastLevelIndex()
    {
        return this.lastLevelindex;
    }

    /// <summary>
    /// This tells a flag stored as false apart from one that was never set, which getQuestBool
    /// cannot do.
    /// </summary>
    public bool questBoolExists(string name)
    {
        return ramSave.ContainsKey(name);
    }

    /// <summary>
    /// This adds a new key or overwrites an existing one, so calling it twice with the same name
    /// keeps only the last value.
    /// </summary>
    public void setQuestBool(string name, bool _tf)
    {
        if (!ramSave.ContainsKey(name))
        {
            ramSave.Add(name, _tf);
        }
        else
        {
            ramSave[name] = _tf;
        }
    }


    /// <summary>
    /// A missing key returns false, the same result as a key explicitly set to false.
    /// </summary>
    public bool getQuestBool(string name)
    {
        if (ramSave.ContainsKey(name))
        {
            return ramSave[name];
        }
        return false;
    }

    /// <summary>
    /// Each flag is written as one "name,True" or "name,False" line, the text produced by
    /// bool.ToString, which loadRam parses.
    /// </summary>
    public void saveRam()
    {
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, bool> pair in ramSave)
        {
            // An empty key would produce a line starting with a comma, which loadRam skips, so
            // such entries are logged and left out here.
            if (pair.Key != String.Empty)
            {
                lines.Add(pair.Key + "," + pair.Value.ToString());
            }
            else
            {
                // Log an error, bad things happen when no questbool is provided!
                Debug.Log("Error! Tried to save QuestBool: " + pair.Key);
            }
        }

        // The whole dictionary is written as one list of lines in a single AppMaster.saveLines
        // call.
        AppMaster.saveLines(lines, "bpm.rom");
    }

    /// <summary>
    /// This rebuilds ramSave from the lines saveRam wrote. A value counts as true only when the
    /// text after the first comma reads "TRUE" in any letter case, so "True" and "true" both load
    /// as true.
    /// </summary>
    public void loadRam()
    {
        List<string> lines = AppMaster.loadLines("bpm.rom");
        // This clears only when the file has lines, so an empty or absent file leaves the flags
        // already in memory untouched.
        if (lines.Count > 0)
        {
            ramSave.Clear();
        }
        foreach (string line in lines)
        {
            // A line starting with a comma has no name, so it is logged and skipped instead of
            // being added under an empty key.
            if (line.Substring(0, 1) != ",")
            {
                string[] splitLine = line.Split(',');
                // A line with no comma, such as "boss1", has only one split part and is stored as
                // false.
                if (splitLine.Length > 1 && splitLine[1].ToUpper() == "TRUE")
                {
                    ramSave.Add(splitLine[0], true);
                }
                else
                {
                    ramSave.Add(splitLine[0], false);
                }
            }
            else
            {
                Debug.Log("Something borked the file! Comma found at start of QuestBool, skipping this line!");
            }
        }
    }

    /// <summary>
    /// This wipes both the save file and the in-memory flags, then seeds exactly one flag, named by
    /// musBool with the value musValue.
    /// </summary>
    public void resetData(string musBool, bool musValue)
    {
        AppMaster.resetSave("bpm.rom");
        ramSave.Clear();

        ramSave.Add(musBool, musValue);
    }

    /// <summary>
    /// This logs each flag in the same "name,value" form that saveRam writes.
    /// </summary>
    public void debugRam()
    {
        foreach (KeyValuePair<string, bool> pair in ramSave)
        {
            Debug.Log(pair.Key + "," + pair.Value.ToString());
        }
    }

    public void setLastMapNode(int node)
    {
        m_LastMapNode = node;
    }

    public int getLastMapNode()
    {
        return m_LastMapNode;
    }

    /// <summary>
    /// This spawns two batches of souls from the Soul1 and Soul2 pools around pos. The two counts
    /// are random unless forced is set, in which case ySize is split between the pools by ratio.
    /// </summary>
    public void spawnSouls(float ySize, Vector3 pos, bool forced = false, float ratio = 0.5f)
    {
        
        // The float Range overload returns a value between 1 and ySize, which is then rounded up.
        // Example: with ySize 4 each count is 1 to 4. A zero count can only come from a ySize of
        // zero or below.
        int numSouls = Mathf.CeilToInt(UnityEngine.Random.Range(1, ySize));
        int numSouls2 = Mathf.CeilToInt(UnityEngine.Random.Range(1, ySize));
        if (numSouls == 0 || numSouls2 == 0)
        {
            Debug.Log("WTF!");
        }
        // Mathf.RoundToInt rounds halves to the even integer. Example: ySize 5 with ratio 0.5
        // gives RoundToInt(2.5) = 2 for both pools, 4 souls in total. ySize 6 with ratio 0.25
        // gives 2 and 4.
        if (forced)
        {
            numSouls = Mathf.RoundToInt(ySize * ratio);
            numSouls2 = Mathf.RoundToInt(ySize * (1 - ratio));
        }
        //for some reason regular varies aren't registering here, so we'll have to get them again.
        if (soulPool == null)
        {
            soulPool = EZObjectPools.EZObjectPool.GetSharedPool("Soul1");
        }

        if (soulPool2 == null)
        {
            soulPool2 = EZObjectPools.EZObjectPool.GetSharedPool("Soul2");
        }

        // Each soul gets its own random offset of up to 3.2 units in x and y, with z left as
        // pos.z.
        for (int i = 0; i < numSouls; i++)
        {
            Vector3 subPos = new Vector3(UnityEngine.Random.Range(-3.2f, 3.2f), UnityEngine.Random.Range(-3.2f, 3.2f), 0f);
            soulPool.TryGetNextObject(pos + subPos, Quaternion.identity);
        }
        for (int i = 0; i < numSouls2; i++)
        {
            Vector3 subPos = new Vector3(UnityEngine.Random.Range(-3.2f, 3.2f), UnityEngine.Random.Range(-3.2f, 3.2f), 0f);
            soulPool2.TryGetNextObject(pos + subPos, Quaternion.identity);
        }

        // AppMaster is notified once per call, not once per soul spawned.
        AppMaster.OnSpawnSouls();
    }

    /// <summary>
    /// This places one small explosion at a random point inside an xBounds by yBounds box centred
    /// on pos.
    /// </summary>
    public void spawnExplode1(float xBounds, float yBounds, Vector3 pos)
    {

        //for some reason regular varies aren't registering here, so we'll have to get them again.
        if (smexplode1Pool == null)
        {
            smexplode1Pool = EZObjectPools.EZObjectPool.GetSharedPool("SmallExplode1");
        }
        // Example: xBounds 4 and yBounds 2 give an x offset in [-2, 2] and a y offset in [-1, 1].
        Vector3 subPos = new Vector3(UnityEngine.Random.Range(-xBounds / 2, xBounds / 2), UnityEngine.Random.Range(-yBounds / 2, yBounds / 2), 0f);
        smexplode1Pool.TryGetNextObject(pos + subPos, Quaternion.identity);

        AppMaster.OnSpawnExplode();
    }

    /// <summary>
    /// This makes one random drop roll at pos. All pickups spawn at exactly pos, with no offset.
    /// </summary>
    public void treasureRoll(Vector3 pos)
    {
        // The integer Range excludes its maximum, so the roll is 0 to 14, each value with a chance
        // of 1 in 15. Rolls 0 to 3 and 12 to 14 drop nothing, which is 7 of the 15 outcomes.
        int bonusTreasure = UnityEngine.Random.Range(0, 15);

        if (coinPool == null)
        {
            coinPool = EZObjectPools.EZObjectPool.GetSharedPool("Coin101");
        }
        if (coinPool2 == null)
        {
            coinPool2 = EZObjectPools.EZObjectPool.GetSharedPool("Coin100");
        }
        if (coinbagPool == null)
        {
            coinbagPool = EZObjectPools.EZObjectPool.GetSharedPool("Coinbag1000");
        }

        // A roll of 6 or 7 gives 1 to 3 Coin100. These rolls also meet the next test, so they drop
        // both coin kinds.
        if ((bonusTreasure >= 6) && (bonusTreasure <= 7))
        {
            int numCoin2 = UnityEngine.Random.Range(1, 4);
            for (int i = numCoin2; i > 0; i--)
            {
                coinPool2.TryGetNextObject(pos, Quaternion.identity);
            }
        }
        // A roll of 4 to 7 gives 1 to 3 Coin101, since Range(1, 4) yields 1, 2 or 3.
        if ((bonusTreasure >= 4) && (bonusTreasure <= 7))
        {
            int numCoin = UnityEngine.Random.Range(1, 4);
            for (int i = numCoin; i > 0; i--)
            {
                coinPool.TryGetNextObject(pos, Quaternion.identity);
            }
        }
        // A roll of 8 to 11 gives exactly one coin bag, with no coins.
        if ((bonusTreasure >= 8) && (bonusTreasure <= 11))
        {
            coinbagPool.TryGetNextObject(pos, Quaternion.identity);
        }
    }

    /// <summary>
    /// coinType selects the pool: 1 for Coin101, 2 for Coin100 and 3 for Coinbag1000. Any other
    /// value leaves thePool null, and the loop then logs an error once per requested item instead
    /// of spawning.
    /// </summary>
    public void spawnTreasure(int coinType, int amount, Vector3 pos, bool randomizeAmount = false, bool randomizeType = false)
    {

        EZObjectPools.EZObjectPool thePool = null;
        if (coinPool == null)
        {
            coinPool = EZObjectPools.EZObjectPool.GetSharedPool("Coin101");
        }
        if (coinPool2 == null)
        {
            coinPool2 = EZObjectPools.EZObjectPool.GetSharedPool("Coin100");
        }
        if (coinbagPool == null)
        {
            coinbagPool = EZObjectPools.EZObjectPool.GetSharedPool("Coinbag1000");
        }

        int pickType = coinType;
        if (randomizeType)
        {
            // Randomizing the type picks uniformly from 1 to coinType. Example: coinType 3 gives
            // 1, 2 or 3, and coinType 1 always gives 1.
            pickType = UnityEngine.Random.Range(1, coinType + 1);
        }

        if (pickType == 1)
        {
            thePool = coinPool;
        }
        if (pickType == 2)
        {
            thePool = coinPool2;
        }
        if (pickType == 3)
        {
            thePool = coinbagPool;
        }

        int pickAmount = amount;
        if (randomizeAmount)
        {
            // Randomizing the amount picks uniformly from 1 to amount. Example: amount 5 gives 1
            // to 5.
            pickAmount = UnityEngine.Random.Range(1, amount + 1);
        }

        // This counts down from pickAmount, so an amount of zero or less spawns nothing.
        for (int i = pickAmount; i > 0; i--)
        {
            if (thePool != null)
            {
                thePool.TryGetNextObject(pos, Quaternion.identity);
            }
            else
            {
                UnityEngine.Debug.Log("Error in thePool on GameMaster!");
            }
        }
    }

    /// <summary>
    /// Registering the player enables the stat forwarding and debug keys in Update, as well as the
    /// score wrapper methods.
    /// </summary>
    public void setPlayerScript(Platformer _Player)
    {
        playerScript = _Player;
    }

    public Platformer getPlayerScript()
    {
        return playerScript;
    }

    public void setPlayerTransform(Transform _Player)
    {
        playerTransform = _Player;
    }

    public Transform getPlayerTransform()
    {
        return playerTransform;
    }

    /// <summary>
    /// The score methods pass straight through to the registered Platformer. The maddi_Score field
    /// here only changes through setMaddiData.
    /// </summary>
    public int getPlayerScore()
    {
        return this.playerScript.getScore();
    }

    public void addPlayerScore(int score)
    {
        this.playerScript.addScore(score);
    }

    public void setPlayerScore(int score)
    {
        this.playerScript.setScore(score);
    }

    public void subPlayerScore(int score)
    {
        this.playerScript.subScore(score);
    }

    //Functions for sorting game objects and getting them via these methods
    public List<GameObject> SortObjsByDistanceToPos(List<GameObject> objs, float _x, float _y, float _z = 0.0f, bool useZ = false)
    {
        // This function takes in a list of gameobjects and sorts them by 
        // distance to them to the vector3 position passed in as well,
        // it returns this new list, sorted from closest to farthest we iterate on the 
        // index for GetClosestObjToPos
         

        List<GameObject> retList = new List<GameObject>();
        // The list is copied to an array so that the distances and instance IDs can be filled in
        // at matching indices.
        GameObject[] tempArray = objs.ToArray();
        float[] dists = new float[tempArray.Length];

        int[] ints = new int[tempArray.Length];



        // useZ only changes the z of the target and of each object, so with it off, distances are
        // measured in the x-y plane only.
        Vector3 newPos = new Vector3(_x, _y, _z);

        // If we arent accounting for z distance, just dont use it.
        if (useZ == false)
        {
            newPos.z = 0;
        }

        for (int i = 0; i < tempArray.Length; i++)
        {
            GameObject currObj = tempArray[i];
            Vector3 currPos = currObj.transform.position;

            // If we aren't accounting for z distance, just dont use it.
            if (useZ == false)
            {
                currPos.z = 0;
            }


            //This is the important part where we check distance, we don't square root since that is more intensive in C#
            Vector3 delta = (currPos - newPos);
            // Squared distance keeps the same order as true distance, so sorting needs no square
            // root.
            dists[i] = delta.sqrMagnitude;
            ints[i] = currObj.GetInstanceID();

        }


        // Array.Sort with two arrays reorders the IDs to follow their distances, nearest first.
        // The sort is not stable, so objects at equal distance may come out in any order.
        Array.Sort(dists, ints);

        // Each sorted ID is matched back to its object by a linear search of the copy, so the cost
        // grows with the square of the list size. An object listed twice matches itself both times
        // and appears twice.
        for (int i = 0; i < ints.Length; i++)
        {
            foreach (var item in tempArray)
            {
                if (item.GetInstanceID() == ints[i])
                {
                    retList.Add(item);
                    break;
                }
            }

        }

        return retList;


    }

    /// <summary>
    /// Because this sorts the whole list, it costs as much as SortObjsByDistanceToPos. It returns
    /// null for an empty list.
    /// </summary>
    public GameObject GetClosestObjToPos(List<GameObject> objs, float _x, float _y, float _z = 0.0f, bool useZ = false)
    {
        /// <summary>
        /// Takes in a list of game objects and returns the one closest to the vector3 position
        /// passed in.
        /// </summary>
        List<GameObject> sortedList = SortObjsByDistanceToPos(objs, _x, _y, _z, useZ);

        if (sortedList.Count > 0)
            return sortedList[0];
        else
            return null;

    }

    /// <summary>
    /// This takes the last element of the ascending sort, which is the farthest object. It returns
    /// null for an empty list.
    /// </summary>
    public GameObject GetFarthestObjToPos(List<GameObject> objs, float _x, float _y, float _z = 0.0f, bool useZ = false)
    {
        List<GameObject> sortedList = SortObjsByDistanceToPos(objs, _x, _y, _z, useZ);

        if (sortedList.Count > 0)
            return sortedList[sortedList.Count - 1];
        else
            return null;

    }

    /// <summary>
    /// This returns the first object in list order within the threshold, not the closest one. The
    /// test compares squared values, so a negative threshold behaves like its absolute value.
    /// </summary>
    public GameObject GetObjWithinThresholdOfPos(List<GameObject> objs, float threshold, float _x, float _y, float _z = 0.0f, bool useZ = false)
    {
        /// <summary>
        /// Takes in a list of game objects and returns the first one that is found within
        /// the threshold to the given vector3. If none are found, it returns null.
        /// </summary>

        GameObject retObj = null;

        Vector3 newPos = new Vector3(_x, _y, _z);

        if (useZ == false)
        {
            newPos.z = 0;
        }


        foreach (GameObject go in objs)
        {
            //Find delta of distance first
            Vector3 tempPos = go.transform.position;

            if (useZ == false)
            {
                tempPos.z = 0;
            }


            Vector3 delta = tempPos - newPos;
            // The test is inclusive. Example: with threshold 2, an object exactly 2 units away, a
            // squared distance of 4, is accepted.
            if (delta.sqrMagnitude <= threshold * threshold)
            {
                return go;
            }
        }

        return retObj;

    }

    /// <summary>
    /// This keeps every object within the threshold and preserves the input order. An empty input
    /// gives an empty list, never null.
    /// </summary>
    public List<GameObject> GetObjsWithinThresholdOfPos(List<GameObject> objs, float threshold, float _x, float _y, float _z = 0.0f, bool useZ = false)
    {

        /// <summary>
        /// Takes in a list of gameobjects and returns all that are within the threshold
        /// of the given Vector3.
        /// </summary>


        List<GameObject> outList = new List<GameObject>();

        Vector3 newPos = new Vector3(_x, _y, _z);

        if (useZ == false)
        {
            newPos.z = 0;
        }

        foreach (GameObject go in objs)
        {
            //Find delta of distance first
            Vector3 tempPos = go.transform.position;

            if (useZ == false)
            {
                tempPos.z = 0;
            }


            // Mathf.Pow(threshold, 2) gives the same squared bound as threshold * threshold above,
            // so the two threshold methods accept the same objects.
            if ((tempPos - newPos).sqrMagnitude <= Mathf.Pow(threshold, 2))
            {
                outList.Add(go);
            }


        }

        return outList;

    }

    /// <summary>
    /// This returns the current scanline flag without changing it. The flag itself is flipped by
    /// the L key in Update or set by setScanLineOn.
    /// </summary>
    public bool enableScanlines()
    {
        return scanlineOn;
    }

    public void setScanLineOn(bool _tf)
    {
        scanlineOn = _tf;
    }

}
