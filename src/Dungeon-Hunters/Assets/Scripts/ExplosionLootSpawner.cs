using UnityEngine;
using EZObjectPools;

// Once activated, spawns its treasure through the GameMaster and an explosion from its pool at its position, once.
public class ExplosionLootSpawner : MonoBehaviour
{
    [SerializeField] private string m_ExplosionPool = "SmallExplode1";
    [SerializeField] private int m_CoinType = 1;
    [SerializeField] private int m_CoinAmount = 3;

    private bool m_Activated;
    private bool m_Spawned;

    void Update()
    {
        if (!m_Activated || m_Spawned)
        {
            return;
        }
        m_Spawned = true;
        GameObject.FindWithTag("GameMaster").GetComponent<GameMaster>().spawnTreasure(m_CoinType, m_CoinAmount, transform.position);
        EZObjectPool pool = EZObjectPool.GetSharedPool(m_ExplosionPool);
        if (pool != null)
        {
            pool.TryGetNextObject(transform.position, Quaternion.identity);
        }
    }

    public void SetActivate(bool _tf)
    {
        m_Activated = _tf;
    }
}
