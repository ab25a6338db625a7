using UnityEngine;

/*
 * THIS IS A THING MARKING PLAYER SPAWN POINTS
 */
public class PlayerSpawn : MonoBehaviour
{

    [SerializeField] int m_SpawnNumber;

    public int GetSpawnNumber()
    {
        return m_SpawnNumber;
    }
}
