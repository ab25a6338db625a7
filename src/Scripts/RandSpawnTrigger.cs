using UnityEngine;
using System.Collections.Generic;
using EZObjectPools;

// While allowed, spawns from its shared pools, one picked at random each time, at a random point in its box,
// after a random wait between its minimum and maximum.
public class RandSpawnTrigger : MonoBehaviour
{
    [SerializeField] private List<string> m_SharedPools = new List<string>();
    [SerializeField] private float m_MinWaitTime = 1f;
    [SerializeField] private float m_MaxWaitTime = 3f;

    private bool m_AllowSpawn;
    private float m_WaitTime;
    private BoxCollider2D m_Box;

    void Start()
    {
        m_Box = GetComponent<BoxCollider2D>();
        m_WaitTime = Random.Range(m_MinWaitTime, m_MaxWaitTime);
    }

    void Update()
    {
        EZObjectPool.UpdateDeltas(Time.deltaTime);
        if (!m_AllowSpawn || m_SharedPools.Count == 0)
        {
            return;
        }
        m_WaitTime -= EZObjectPool.getObjDelta();
        if (m_WaitTime <= 0f)
        {
            m_WaitTime = Random.Range(m_MinWaitTime, m_MaxWaitTime);
            EZObjectPool pool = EZObjectPool.GetSharedPool(m_SharedPools[Random.Range(0, m_SharedPools.Count)]);
            Bounds box = m_Box.bounds;
            Vector3 point = new Vector3(Random.Range(box.min.x, box.max.x), Random.Range(box.min.y, box.max.y), 0f);
            if (pool != null)
            {
                pool.TryGetNextObject(point, Quaternion.identity);
            }
        }
    }

    public void AllowSpawn(bool _tf)
    {
        m_AllowSpawn = _tf;
    }
}
