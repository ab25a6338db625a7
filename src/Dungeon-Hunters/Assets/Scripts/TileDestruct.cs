/*
 * Runs a breakable tile that moves through stage sprites as weapons hit it, disappears after the
 * last stage and can optionally grow back. Start collects the stage child objects, and the first
 * Update looks up shared effect pools by name. Each later Update applies forced break or restore
 * requests, counts down regrowth while nothing blocks the tile's area, consumes a pending weapon
 * hit flagged by OnTriggerEnter2D, and shows only the sprite for currentStage. currentStage runs
 * from 0, which is intact, to m_DestructStages, which is destroyed; reaching the top spawns death
 * effects, runs break actions and switches off the collider and sprites, while returning to 0 runs
 * grow actions.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileDestruct : MonoBehaviour
{
    /// <summary>
    /// The number of stage sprites, and also the currentStage value that means destroyed. With 2
    /// stages, hits move currentStage 0→1→2, and 2 is destroyed.
    /// </summary>
    [SerializeField] int m_DestructStages = 2;
    /// <summary>
    /// Hits needed to leave each stage, unless a sword insta-kill applies.
    /// </summary>
    [SerializeField] int m_HPPerStage = 1;
    /// <summary>
    /// A non-thrown weapon hit empties the current stage at once.
    /// </summary>
    [SerializeField] bool m_SwordInstaKill = true;
    /// <summary>
    /// Set only on the insta-kill path; weapon hits are consumed only while the cooldown is zero.
    /// </summary>
    [SerializeField] float m_SwordHitCooldown = 0.5f;

    [SerializeField] bool m_Regrow;
    [SerializeField] bool m_StartDestroyed;
    [SerializeField] float m_MinRegrowTime = 3f;
    /// <summary>
    /// Every regrow wait is drawn with Random.Range between these two values.
    /// </summary>
    [SerializeField] float m_MaxRegrowTime = 3f;
    /// <summary>
    /// Handled on the next Update: jumps straight to stage 0 and runs grow actions, even if objects
    /// are in the way.
    /// </summary>
    [SerializeField] bool m_ForceRegrow;
    /// <summary>
    /// Hits are still consumed, and a thrown weapon is still deactivated, but no HP is lost.
    /// </summary>
    [SerializeField] bool m_Invincible;
    [SerializeField] bool m_ForceKill;
    [SerializeField] Vector3 m_SpawnOffset = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Each axis gets a random offset within ± the absolute value given here, added to
    /// m_SpawnOffset.
    /// </summary>
    [SerializeField] Vector3 m_RandomOffset = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// When both effect lists are empty, Start adds the "blockSmash" hit effect and the
    /// "SmallExplode1" death effect.
    /// </summary>
    [SerializeField] bool m_DefaultBlockFallback = true;

    /// <summary>
    /// Pool names, resolved once on the first Update.
    /// </summary>
    [SerializeField] List<string> m_SpawnOnHit;
    [SerializeField] List<string> m_SpawnOnDie;

    [SerializeField] List<ActionGeneric> m_GenericActionsOnBreak = new List<ActionGeneric>();
    [SerializeField] List<ActionGeneric> m_GenericActionsOnGrow = new List<ActionGeneric>();

    private int stageHP = 1;

    private BoxCollider2D m_Box;
    
    private int currentStage;
    private float coolDown;
    private float regrowTime;
    
    /// <summary>
    /// Set when a blocking object enters while the tile is destroyed; the regrow check reads it
    /// before the destroyed branch of the same Update clears it.
    /// </summary>
    private bool m_overlapObject = false;
    /// <summary>
    /// A pending weapon hit, consumed by Update once coolDown is zero.
    /// </summary>
    private bool m_overlapWep = false;
    /// <summary>
    /// True when the hit came from a "radiusDamage" collider; such hits skip the insta-kill, and
    /// that collider's object is deactivated after the hit.
    /// </summary>
    private bool wasThrown;

    /// <summary>
    /// Index i holds the sprite for stage i.
    /// </summary>
    private List<GameObject> m_SpriteObjs = new List<GameObject>();

    private GameObject lastWeaponHitMe;

    private bool gotPools;
    /// <summary>
    /// Cleared when any pool name is missing or both lists are empty; either case turns off both
    /// hit and death effects.
    /// </summary>
    private bool validResource = true;
    private bool tryToSpawnOnDie;
    private List<EZObjectPools.EZObjectPool> myHitPools = new List<EZObjectPools.EZObjectPool>();
    private List<EZObjectPools.EZObjectPool> myDiePools = new List<EZObjectPools.EZObjectPool>();


    // Start is called before the first frame update
    void Start()
    {
        m_Box = GetComponent<BoxCollider2D>();

        // Builds the child name from the stage number: i=0 gives "1-2breakable01" and i=9 gives
        // "1-2breakable10".
        for (int i = 0; i < m_DestructStages; i++)
        {
            //gets the object named 1-2breakable0*StageNumber*
            string checkName = "1-2breakable";

            if (i < 9)
            {
                checkName += "0";
            }

            checkName += (i + 1).ToString();



            // Only children that are found get added, so index i matches stage i only when every
            // stage child exists.
            Transform stageSprite = transform.Find(checkName);
            if (stageSprite != null)
            {
                m_SpriteObjs.Add(stageSprite.gameObject);
            }

            

            //hide all objects beyond the first one
            if (i > 0)
            {
                m_SpriteObjs[i].SetActive(false);
            }
        }

        //show the initial destructable object
        m_SpriteObjs[0].SetActive(true);
        stageHP = m_HPPerStage;
        // Starts at the top stage with zero HP and a regrow timer running; break actions are not
        // run.
        if (m_StartDestroyed)
        {
            currentStage = m_DestructStages;
            stageHP = 0;
            regrowTime = Random.Range(m_MinRegrowTime, m_MaxRegrowTime);
        }

        gotPools = false;
        tryToSpawnOnDie = false;

        if(m_DefaultBlockFallback && m_SpawnOnDie.Count <= 0 && m_SpawnOnHit.Count <= 0)
        {
            m_SpawnOnHit.Add("blockSmash");
            m_SpawnOnDie.Add("SmallExplode1");
        }
    }

    // Update is called once per frame
    void Update()
    {
        //find object pools
        if (!gotPools)
        {
            // Resolves each pool name once; a missing name is logged and disables effects.
            if (m_SpawnOnHit.Count > 0 || m_SpawnOnDie.Count > 0)
            {
                foreach(string spawnReq in m_SpawnOnHit)
                {
                    EZObjectPools.EZObjectPool temp = EZObjectPools.EZObjectPool.GetSharedPool(spawnReq);
                    if(temp != null)
                    {
                        myHitPools.Add(temp);
                    }
                    else
                    {
                        Debug.Log("ERROR: No existing pool found for " + spawnReq);
                        validResource = false;
                    }

                }

                foreach (string spawnReq in m_SpawnOnDie)
                {
                    EZObjectPools.EZObjectPool temp = EZObjectPools.EZObjectPool.GetSharedPool(spawnReq);
                    if (temp != null)
                    {
                        myDiePools.Add(temp);
                    }
                    else
                    {
                        Debug.Log("ERROR: No existing pool found for " + spawnReq);
                        validResource = false;
                    }

                }
                
            }
            else
            {
                validResource = false;
            }

            if (validResource)
            {
                if (m_SpawnOnDie.Count > 0 || m_SpawnOnHit.Count > 0)
                {
                    tryToSpawnOnDie = true;
                }
                
            }

            // Pool lookup happens only on the first Update; names added later are never resolved.
            gotPools = true;
        }

        if (m_ForceRegrow)
        {
            currentStage = 0;
            stageHP = m_HPPerStage;
            regrowTime = 0;
            GrowActions();
            m_ForceRegrow = false;
        }

        if(m_ForceKill)
        {
            currentStage = m_DestructStages;
            stageHP = 0;
            regrowTime = Random.Range(m_MinRegrowTime, m_MaxRegrowTime);
            BreakActions();
            m_ForceKill = false;
        }

        // Regrowth is considered whenever the tile is damaged, but the overlap check runs only
        // when the tile is fully destroyed and the timer has expired.
        if (m_Regrow)
        {
            if (currentStage > 0)
            {

                bool objectInRange = false;

                //checks if enemies are in range before trying to regrow
                if (currentStage >= m_DestructStages && regrowTime <= 0f)
                {
                    Vector2 myPosition = new Vector2(transform.position.x, transform.position.y);
                    Vector2 p1, p2;

                    // The checked area is m_Box.size centred on the transform position, e.g. a 1×1
                    // box at (4,2) checks (3.5,1.5) to (4.5,2.5).
                    p1 = new Vector2(myPosition.x - m_Box.size.x / 2f, myPosition.y - m_Box.size.y / 2f);
                    p2 = new Vector2(myPosition.x + m_Box.size.x / 2f, myPosition.y + m_Box.size.y / 2f);

                    Collider2D[] overlap = Physics2D.OverlapAreaAll(p1, p2);
                    foreach (Collider2D coll in overlap)
                    {
                        //if an enemy, player, npc, or other non-static object is inside don't let the block regrow
                        if (coll.tag == "Weapon" || coll.tag == "radiusDamage" || coll.tag == "Enemy"
                            || coll.tag == "EnemyWeapon" || coll.tag == "Player" || coll.tag == "NPC" || coll.tag == "Doge" || coll.tag == "Pickup" 
                            || coll.tag == "Key" || coll.tag == "Doll" || coll.tag == "Projectile" || coll.tag == "movingPlatforms")
                        {
                            objectInRange = true;
                            // A blocking object restarts the full regrow wait.
                            regrowTime = Random.Range(m_MinRegrowTime, m_MaxRegrowTime);
                            break;
                        }
                    }
                }
                
                if (!m_overlapObject && !m_overlapWep && !objectInRange)
                {
                    if (regrowTime <= 0)
                    {
                        // Moves back one stage per timer expiry. From destroyed with 2 stages, the
                        // first expiry shows stage 1 again and the second reaches 0 and runs grow
                        // actions.
                        currentStage--;
                        stageHP = m_HPPerStage;
                        regrowTime = Random.Range(m_MinRegrowTime, m_MaxRegrowTime);

                        if (currentStage == 0)
                        {
                            GrowActions();
                        }
                    }
                    else
                    {
                        regrowTime = Mathf.Max(0f, regrowTime - 1f * EZObjectPools.EZObjectPool.getObjDelta());
                    }
                }
            }
        }

        //actions taken while not fully destroyed
        if (currentStage < m_DestructStages)
        {
            //player sword interaction
            if (m_overlapWep && coolDown <= 0f)
            {
                if (!m_Invincible)
                {
                    // The hit costs one HP first; the insta-kill then forces the stage HP to zero.
                    stageHP--;

                    if (!wasThrown && m_SwordInstaKill)
                    {
                        stageHP = 0;
                        coolDown = m_SwordHitCooldown;
                    }

                    if (stageHP <= 0)
                    {
                        //let the "hit" effect pool decide if they're poppable this time instead
                        if (tryToSpawnOnDie && m_SpawnOnHit.Count > 0)
                        {
                            //spawn in the hit effects
                            foreach (EZObjectPools.EZObjectPool pool in myHitPools)
                            {
                                // Hit effects spawn only on the hit that empties a stage.
                                pool.TryGetNextObject(transform.position + 
                                    m_SpawnOffset + randomizeOffset(m_RandomOffset), Quaternion.identity);
                            }
                            
                        }
                        

                        // Moves to the next stage with full HP and restarts the regrow wait.
                        currentStage++;
                        stageHP = m_HPPerStage;
                        regrowTime = Random.Range(m_MinRegrowTime, m_MaxRegrowTime);
                    }
                }

                //kill the weapon hitting me after moving to a new block
                if (wasThrown && lastWeaponHitMe != null)
                {
                    lastWeaponHitMe.SetActive(false);
                    lastWeaponHitMe = null;
                }

                // Clearing the flag makes one trigger entry count as one hit.
                wasThrown = false;
                m_overlapWep = false;
            }

            if(!m_Box.enabled)
            {
                // Re-enables the collider once the tile has regrown from the destroyed state.
                m_Box.enabled = true;
            }

            //shows the current tile to the player
            for (int i = 0; i < m_DestructStages; i++)
            {
                // At the top stage no index matches, so all sprites are hidden.
                if(i == currentStage)
                {
                    m_SpriteObjs[i].SetActive(true);
                }
                else
                {
                    m_SpriteObjs[i].SetActive(false);
                }
            }

            //Perform the break actions when no HP is left
            if (currentStage == m_DestructStages)
            {
                // Runs on the frame a hit reaches the top stage; on later frames the destroyed
                // branch below is taken instead.
                if (tryToSpawnOnDie)
                {
                    //spawn in the death effects
                    foreach (EZObjectPools.EZObjectPool pool in myDiePools)
                    {
                        pool.TryGetNextObject(transform.position +
                            m_SpawnOffset + randomizeOffset(m_RandomOffset), Quaternion.identity);
                    }
                }

                BreakActions();
            }

        }
        else //stop doing stuff after being destroyed for the time being
        {
            m_overlapObject = false;
            foreach (GameObject obj in m_SpriteObjs)
            {
                obj.SetActive(false);
            }

            // The collider stays off until regrowth brings currentStage below the top.
            m_Box.enabled = false;
        }

        coolDown = Mathf.Max(0f, coolDown - 1f * EZObjectPools.EZObjectPool.getObjDelta());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only entering counts as a hit; staying inside a trigger does not repeat the hit.
        if (collision.tag == "Weapon" || collision.tag == "radiusDamage")
        {
            m_overlapWep = true;
            if(collision.tag == "radiusDamage")
            {
                wasThrown = true;
                lastWeaponHitMe = collision.gameObject;
            }
            else
            {
                wasThrown = false;
                lastWeaponHitMe = null;
            }
        }

        if (collision.tag == "Enemy" || collision.tag == "EnemyWeapon" || collision.tag == "Player" 
            || collision.tag == "NPC" || collision.tag == "Doge" || collision.tag == "Pickup")
        {
            // Entering objects count as blockers only while the tile is destroyed.
            if (currentStage >= m_DestructStages)
            {
                m_overlapObject = true;
            }
            else
            {
                m_overlapObject = false;
            }
        }
    }

    /// <summary>
    /// Returns zero for a zero vector; otherwise each axis is drawn separately, e.g. (0.5,-1,0)
    /// gives x in [-0.5,0.5], y in [-1,1] and z=0.
    /// </summary>
    private Vector3 randomizeOffset(Vector3 maxVals)
    {
        Vector3 toRandomize = new Vector3(0f, 0f, 0f);

        if (maxVals != Vector3.zero)
        {
            Vector3 positiveMax = new Vector3(Mathf.Abs(maxVals.x), Mathf.Abs(maxVals.y), Mathf.Abs(maxVals.z));

                toRandomize.x = Random.Range(-1f * positiveMax.x, positiveMax.x);
                toRandomize.y = Random.Range(-1f * positiveMax.y, positiveMax.y);
                toRandomize.z = Random.Range(-1f * positiveMax.z, positiveMax.z);
        }

        return toRandomize;
    }

    /// <summary>
    /// Run once per break, both from a hit and from a forced kill.
    /// </summary>
    private void BreakActions()
    {
        foreach(ActionGeneric action in m_GenericActionsOnBreak)
        {
            action.performAction();
        }
    }

    private void GrowActions()
    {
        foreach (ActionGeneric action in m_GenericActionsOnGrow)
        {
            action.performAction();
        }
    }

    /// <summary>
    /// This is only a request; the next Update performs the break.
    /// </summary>
    public void forceBreak()
    {
        m_ForceKill = true;
    }

    public void forceRestore()
    {
        m_ForceRegrow = true;
    }


}
