using UnityEngine;
using EZObjectPools;

// One of the stage-1 boss's coffins (its children "Coffin0", "Coffin1"...). When the boss pokes them awake,
// a coffin leaves the boss, drops to the ground below it, and a skeleton from the shared "Skele1" pool climbs out
// where it lands, set on the player; then the coffin hides and goes back to the boss until the next poke.
public class coffinDropSpawn : MonoBehaviour
{
    [SerializeField] private float m_FallSpeed = 20.0f;
    [SerializeField] private LayerMask m_GroundMask = new LayerMask();
    [SerializeField] private string m_EnemyName = "Skele1";

    private firstBossInput m_Parent;
    private EZObjectPool skelePool;
    private SpriteRenderer m_Sprite;
    private bool m_Dropping = false;

    void Awake()
    {
        skelePool = EZObjectPool.CreateObjectPool((GameObject)Resources.Load("Enemies/" + m_EnemyName), m_EnemyName, 32, false, true, true);
        m_Sprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        if (!m_Dropping)
        {
            return;
        }

        float fall = m_FallSpeed * EZObjectPool.getObjDelta();
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, fall, m_GroundMask);
        if (!hit)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y - fall, transform.position.z);
            return;
        }

        // Landed: the skeleton climbs out, and the coffin goes back to the boss.
        transform.position = new Vector3(transform.position.x, hit.point.y, transform.position.z);
        m_Dropping = false;

        GameObject skele;
        skelePool.TryGetNextObject(transform.position, Quaternion.identity, out skele);
        if (skele != null)
        {
            skele.GetComponent<SkeleZomb1Input>().setPlayer(GameObject.FindWithTag("Player"));
            AppMaster.OnEnemySpawn(gameObject.name);
        }

        m_Sprite.enabled = false;
        transform.SetParent(m_Parent.transform, true);
    }

    public void setParent(firstBossInput _parent)
    {
        m_Parent = _parent;
    }

    public void coffinWakeup()
    {
        transform.SetParent(null, true);
        m_Sprite.enabled = true;
        m_Dropping = true;
    }
}
