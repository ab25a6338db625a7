using UnityEngine;
using EZObjectPools;

// The fallen slime's brain. CeilingSlimeInput enables it, with the slime's PlatformerEnemy, once the slime drops
// from the ceiling; from then on it crawls the slime along the ground toward the player.
public class SlimeInput : MonoBehaviour
{
    [SerializeField] GameObject m_Player = null;
    [SerializeField] float m_HuntMaxOvershoot = 1.0f;
    private PlatformerEnemy m_Character;
    private Platformer m_PlayerScript;
    private float dir = 1.0f;
    private int lastPlayerDmg = 1;

    void Start()
    {
        m_Character = GetComponent<PlatformerEnemy>();
        if (m_Player == null)
        {
            m_Player = GameObject.FindWithTag("Player");
        }
        m_PlayerScript = m_Player.GetComponent<Platformer>();
    }

    void Update()
    {
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        if (m_PlayerScript.getDamage() != lastPlayerDmg)
        {
            lastPlayerDmg = m_PlayerScript.getDamage();
            m_Character.setDamage(lastPlayerDmg);
        }

        if (transform.position.x > m_Player.transform.position.x + m_HuntMaxOvershoot)
        {
            dir = -1.0f;
        }
        if (transform.position.x < m_Player.transform.position.x - m_HuntMaxOvershoot)
        {
            dir = 1.0f;
        }

        Vector2 input = new Vector2(dir, 0.0f);
        if (EZObjectPool.isPaused() || EZObjectPool.isCutscene() || EZObjectPool.isEnemyPaused())
        {
            input = Vector2.zero;
        }
        m_Character.Input(input);
    }
}
