using UnityEngine;
using System.Collections.Generic;
using EZObjectPools;

// An arena fight: once activated, its spawners spawn for it until its number of enemies has come,
// and it is completed when none of those (found by their pool tag) is left active.
public class ArenaFrenzy : MonoBehaviour
{
    [SerializeField] private List<GenericSpawner> m_Spawners = new List<GenericSpawner>();
    [SerializeField] private int m_NumEnemies = 5;
    [SerializeField] private string m_EnemyPoolTag = "skele";

    private bool m_Activated;
    private int m_Spawned;

    void Update()
    {
        if (!m_Activated)
        {
            return;
        }
        foreach (GenericSpawner spawner in m_Spawners)
        {
            // a spawner reports one spawn, then forgets its arena; the arena stops them once all have come
            if (m_Spawned < m_NumEnemies)
            {
                spawner.setArenaScript(this);
            }
            else
            {
                spawner.gameObject.SetActive(false);
            }
        }
    }

    public void ActivateFrenzy()
    {
        m_Activated = true;
        foreach (GenericSpawner spawner in m_Spawners)
        {
            spawner.gameObject.SetActive(true);
            spawner.setArenaScript(this);
        }
    }

    public void haveSpawned()
    {
        m_Spawned++;
    }

    public bool isActivated()
    {
        return m_Activated;
    }

    public bool isCompleted()
    {
        return m_Activated && m_Spawned >= m_NumEnemies && EZObjectPool.GetNumByPoolTag(m_EnemyPoolTag) == 0;
    }

    public void ResetFrenzy()
    {
        m_Activated = false;
        m_Spawned = 0;
    }
}
