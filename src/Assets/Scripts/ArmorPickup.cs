using UnityEngine;

/*
 * An armour lying on the ground, like WeaponPickup: it falls, then settles;
 * Maddi takes it once it has settled.
 */
public class ArmorPickup : MonoBehaviour
{
    [SerializeField] private int m_ArmNum = 1;
    [SerializeField] private int m_HP = 2;

    private Rigidbody2D m_Rigidbody;
    private float age = 0;

    void OnEnable()
    {
        age = 0;
        if (m_Rigidbody != null)
        {
            m_Rigidbody.isKinematic = false;
        }
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);
        age += EZObjectPools.EZObjectPool.getObjDelta();

        //Air check
        if (age >= 1.0f && Mathf.Abs(m_Rigidbody.velocity.y) < 0.01f)
        {
            m_Rigidbody.isKinematic = true;
        }
    }

    public int GetArmNum()
    {
        return m_ArmNum;
    }

    public bool isGrounded()
    {
        return m_Rigidbody.isKinematic;
    }

    public int getHP()
    {
        return m_HP;
    }
}
