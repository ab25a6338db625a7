/*
 * Spawns enemy spawners taken from object pools at spawn areas near the player, on a randomized
 * cooldown. Awake creates one pool per spawner name, loaded from Resources. Update finds the
 * GameMaster-tagged object and the pooled spawn areas when they are missing. It then runs a
 * two-phase timer: wait for the cooldown to expire, then try every frame to place a spawner until
 * one is placed or the give-up time runs out. The cooldown is decreased by the pool delta, which
 * Update sets from Time.deltaTime before anything else runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class DifficultyMasterAI : MonoBehaviour {

    [SerializeField]
    private GameObject m_Player;

    /// <summary>
    /// Master switch for random spawning; while false, Start sets no cooldown and Update only does
    /// pool timing and lookups.
    /// </summary>
    private bool spawnRandomEnemies = false;

    /// <summary>
    /// Together with m_PickFirstNear and m_InverseIntensive, these flags choose how the spawn area
    /// is picked in Update.
    /// </summary>
    private bool m_IntensiveNearCheck = false;
    private bool m_InverseIntensive = false;

    private float m_SpawnCooldown = 0.0f;
    /// <summary>
    /// False while waiting out the cooldown; true while trying to place a spawner, during which
    /// m_SpawnCooldown counts down the give-up time instead.
    /// </summary>
    private bool m_PlacedSpawner = false;

    private bool m_SpawnWaitAtStart = true;
    private float m_StartSpawnWait = 3.0f;

    private float m_MinSpawnTryCooldown = 2.0f;
    private float m_RandomSpawnTryCooldown = 5.0f;
    private float m_GiveUpSpawnTime = 3.0f;

    private int enemyMaxPoolSize = 24;

    private GameObject gameMaster = null;
    private GameMaster masterScript = null;

    private float m_MaxDistBetweenAreaAndPlayer = 20.0f;
    private bool m_PickFirstNear = true;

    private bool CantSpawnOnPlayer = true;

    private float m_SpawnCoolScale = 1.0f;

    private List<GameObject> spawnerAreas;

    /// <summary>
    /// Parallel lists: a frequency at index i weights the spawner name at index i, and they are
    /// used only when their counts match.
    /// </summary>
    private List<string> enemySpawners = new List<string>();
    private List<float> enemyFrequencies = new List<float>();

    void Awake()
    {
        foreach(string enSpawner in enemySpawners)
        {
            // Each spawner name becomes both the prefab path under Enemies/Spawners and the shared
            // pool name that Update later fetches through getEnemy.
            EZObjectPools.EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/Spawners/"+enSpawner),
                enSpawner, enemyMaxPoolSize, false, true, true);
        }
    }

    // Use this for initialization
    void Start ()
    {
        if (spawnRandomEnemies)
        {
            resetSpawnTime();
            if (m_SpawnWaitAtStart)
            {
                // Adds the start delay, so the first attempt comes 3 seconds after the normal
                // randomized cooldown.
                m_SpawnCooldown += m_StartSpawnWait;
            }
        }

	}
	
	// Update is called once per frame
	void Update ()
    {
        // Updated first so that getObjDelta at the end of this frame reflects this frame's time.
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);

        if (gameMaster == null)
        {
            gameMaster = GameObject.FindWithTag("GameMaster");
            
            if (gameMaster == null)
            {
                Debug.Log("No GameMaster tagged object detected! Has Lantenia's character created it in Start() ?");
            }
            else
            {
                masterScript = gameMaster.GetComponent<GameMaster>();
            }

            // Spawn areas are read at the same time as the GameMaster lookup, and again later
            // while they are still null.
            spawnerAreas = EZObjectPools.EZObjectPool.GetObjsByPoolTag("randspawnarea");
        }
        else
        {
            if(spawnerAreas == null)
            {
                spawnerAreas = EZObjectPools.EZObjectPool.GetObjsByPoolTag("randspawnarea");
            }
        }

        if (spawnRandomEnemies)
        {
            if (!m_PlacedSpawner)
            {
                if (m_SpawnCooldown <= 0.0f)
                {
                    // The wait has ended: switch to the placement phase and give it
                    // m_GiveUpSpawnTime seconds before it stops trying.
                    m_PlacedSpawner = true;
                    m_SpawnCooldown = m_GiveUpSpawnTime;
                }
            }
            else
            {
                bool desiredSpawn = false;

                string enemySelection = getEnemy();

                if (gameMaster != null)
                {
                    GameObject randSpawnArea = null;

                    List<GameObject> nearbySpawnAreas = new List<GameObject>();

                    // The full list of nearby areas is built only when a mode below reads it; the
                    // plain first-near mode asks GameMaster for one area directly.
                    if (m_IntensiveNearCheck || !m_PickFirstNear)
                    {
                        nearbySpawnAreas = masterScript.GetObjsWithinThresholdOfPos(spawnerAreas, m_MaxDistBetweenAreaAndPlayer, m_Player.transform.position.x, m_Player.transform.position.y);
                    }

                    if (m_PickFirstNear)
                    {
                        if (m_IntensiveNearCheck)
                        {
                            if(nearbySpawnAreas.Count > 0)
                            {
                                if (m_InverseIntensive)
                                {
                                    randSpawnArea = masterScript.GetFarthestObjToPos(nearbySpawnAreas, 
                                        m_Player.transform.position.x, m_Player.transform.position.y);
                                }
                                else
                                {
                                    randSpawnArea = masterScript.GetClosestObjToPos(nearbySpawnAreas,
                                        m_Player.transform.position.x, m_Player.transform.position.y);
                                }
                            }
                            
                        }
                        else
                        {
                            randSpawnArea = masterScript.GetObjWithinThresholdOfPos(spawnerAreas, m_MaxDistBetweenAreaAndPlayer, 
                                m_Player.transform.position.x, m_Player.transform.position.y);
                        }
                        
                    }
                    else if (nearbySpawnAreas.Count > 0)
                    {
                        // Random mode picks uniformly among all areas within
                        // m_MaxDistBetweenAreaAndPlayer of the player.
                        randSpawnArea = nearbySpawnAreas[Random.Range(0, nearbySpawnAreas.Count)];
                    }
                    

                    if (randSpawnArea != null)
                    {
                        float randXPos = randSpawnArea.transform.position.x;
                        float randYPos = randSpawnArea.transform.position.y;
                        float randZPos = randSpawnArea.transform.position.z;

                        BoxCollider2D boundaries = randSpawnArea.GetComponent<BoxCollider2D>();

                        // The spawn x is offset by a random amount within the collider's half
                        // width, while y and z come from the area. For example, a width of 4 gives
                        // an x offset between -2 and 2.
                        float spawnerHalfWidth = boundaries.size.x / 2.0f;
                        float spawnerNegHalfWidth = -1.0f * spawnerHalfWidth;

                        GameObject recycledEnemy = null;
                        
                        EZObjectPools.EZObjectPool tempPool = EZObjectPools.EZObjectPool.GetSharedPool(enemySelection);
                        tempPool.TryGetNextObject(new Vector3(randXPos + Random.Range(spawnerNegHalfWidth, spawnerHalfWidth),
                                randYPos, randZPos), Quaternion.identity, out recycledEnemy);

                        

                        if (recycledEnemy != null)
                        {
                            GenericSpawner gSpawner = recycledEnemy.GetComponent<GenericSpawner>();

                            if (gSpawner != null)
                            {
                                // Pooled objects that have a GenericSpawner are set up to spawn
                                // near the player and remove themselves afterwards; any other
                                // object is deactivated at once.
                                gSpawner.spawnerSetup(m_Player, string.Empty, true);
                                gSpawner.spawnOnOverlapPlayer(CantSpawnOnPlayer);
                                gSpawner.dieAfterSpawn(true);
                            }
                            else
                            {
                                recycledEnemy.SetActive(false);
                            }

                            
                        }
                    
                        // Placement counts as done once an area was found, even if the pool gave
                        // back no object, so the wait phase starts again.
                        resetSpawnTime();
                    }
                }

                // No area was found before the give-up time ran out, so the attempt is dropped and
                // a new wait begins.
                if (m_SpawnCooldown <= 0.0f)
                {
                    resetSpawnTime();
                }
                
            }

            m_SpawnCooldown -= EZObjectPools.EZObjectPool.getObjDelta();
        }
	}

    void resetSpawnTime()
    {
        // The wait is the minimum plus a random extra: 2 + [0, 5] gives 2 to 7 seconds, which is
        // then multiplied by m_SpawnCoolScale.
        m_SpawnCooldown = m_MinSpawnTryCooldown + Random.Range(0.0f, m_RandomSpawnTryCooldown);
        m_SpawnCooldown *= m_SpawnCoolScale;
        m_PlacedSpawner = false;
    }

    string getEnemy()
    {
        int mobIndex = 0;

        // Index 0 is used when there are not at least two weights or when the weight and name
        // counts differ.
        if (enemyFrequencies.Count > 1)
        {
            if (enemyFrequencies.Count == enemySpawners.Count)
            {
                mobIndex = Choose(enemyFrequencies.ToArray());
            }
        }
        

        return enemySpawners[mobIndex];
    }

    /// <summary>
    /// Returns an index picked at random with chance proportional to its weight. For weights {1,
    /// 3}, the total is 4; a point of 2.0 is not below 1, so it drops to 1.0, which is below 3,
    /// giving index 1.
    /// </summary>
    int Choose(float[] probs) {
 
        float total = 0.0f;

        foreach (float elem in probs) 
        {
            total += elem;
        }

 
        float randomPoint = Random.value * total;
 
        for (int i = 0; i < probs.Length; i++) {
            if (randomPoint < probs[i]) {
                return i;
            }
            else {
                randomPoint -= probs[i];
            }
        }
        // Reached when the random point equals the total, since Random.value can return 1; the
        // last index is then returned.
        return probs.Length - 1;
    }

    /// <summary>
    /// Returns 1 or -1, each with about even chance.
    /// </summary>
    int randomSign()
    {
        if (Random.value < .5)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}
