/*
 * Fritzy's MP meter, attack timer and carried object are kept here. Update counts the attack timer
 * down on the pool's shared delta. tryShoot and tryChomp both refuse to act while that timer runs.
 * LateUpdate moves any carried object to Fritzy after the frame's movement. setGameMaster either
 * pushes the meter to the GameMaster or pulls it back from there.
 */
using UnityEngine;
using EZObjectPools;

/*
 * Fritzy, Maddi's dog (tagged "Doge"): carries the MP meter Maddi's magic and armour draw on,
 * shoots from the shared "Doge{power}Projectile" pools, chomps the nearest enemy in reach
 * and carries an object for her.
 */
public class DogeScript : MonoBehaviour
{
    [SerializeField] private float m_LifeMeter = 36.0f;
    [SerializeField] private float m_MaxLife = 36.0f;
    [SerializeField] private float m_AttackTime = 0.5f;
    [SerializeField] private float m_ChompReach = 2.0f;
    [SerializeField] private int m_ChompDamage = 3;
    [SerializeField] private Vector3 m_HoldOffset = new Vector3(0f, 0.5f, 0f);

    private GameMaster masterScript;
    private float attackTime;
    private bool chomping;
    private GameObject holdingObj;

    void Update()
    {
        EZObjectPool.UpdateDeltas(Time.deltaTime);
        if (attackTime > 0f)
        {
            // The timer steps on the pool's delta, not on raw time, and is clamped at zero.
            attackTime = Mathf.Max(0f, attackTime - EZObjectPool.getObjDelta());
            if (attackTime <= 0f)
            {
                // Chomping stays true for the whole attack window and ends only when the timer
                // runs out.
                chomping = false;
            }
        }
    }

    void LateUpdate()
    {
        // carried things go where Fritzy goes
        if (holdingObj != null)
        {
            // Running in LateUpdate places the carried object after Fritzy has moved this frame,
            // so it does not trail one frame behind.
            holdingObj.transform.position = transform.position + m_HoldOffset;
        }
    }

    public void setGameMaster(GameMaster gm, bool prisonerFree)
    {
        masterScript = gm;
        // A freed prisoner writes its own values to the master. Otherwise the master's stored
        // values replace this object's: index 0 is the life and index 1 is the maximum.
        if (prisonerFree)
        {
            saveToMaster();
        }
        else
        {
            float[] data = masterScript.getFritzyData();
            m_LifeMeter = data[0];
            m_MaxLife = data[1];
        }
    }

    public void saveToMaster()
    {
        if (masterScript != null)
        {
            masterScript.setFritzyData(m_LifeMeter, m_MaxLife);
        }
    }

    public float getLifeMeter()
    {
        return m_LifeMeter;
    }

    public float getMaxLife()
    {
        return m_MaxLife;
    }

    public void addLifeMeter(float amount)
    {
        // The result is clamped to 0..max. For example, with 30 of 36, adding 10 gives 36.
        m_LifeMeter = Mathf.Clamp(m_LifeMeter + amount, 0f, m_MaxLife);
    }

    public void subLifeMeter(float amount)
    {
        m_LifeMeter = Mathf.Clamp(m_LifeMeter - amount, 0f, m_MaxLife);
    }

    public void tryShoot(int power)
    {
        if (isAttacking())
        {
            return;
        }
        // Power 2, for example, draws from the shared pool "Doge2Projectile".
        EZObjectPool pool = EZObjectPool.GetSharedPool("Doge" + power.ToString() + "Projectile");
        GameObject shot;
        if (pool != null && pool.TryGetNextObject(transform.position, Quaternion.identity, out shot))
        {
            Projectile proj = shot.GetComponent<Projectile>();
            if (proj != null)
            {
                // When the scale is mirrored (negative x), the shot gets direction 1, otherwise 0.
                proj.setDir(transform.lossyScale.x < 0 ? 1 : 0);
            }
            // The cooldown starts only when a shot was actually taken from the pool.
            attackTime = m_AttackTime;
        }
    }

    public bool isAttacking()
    {
        return attackTime > 0f;
    }

    public void tryChomp()
    {
        if (isAttacking())
        {
            return;
        }
        GameObject nearest = null;
        float best = m_ChompReach;
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            float dist = Vector3.Distance(enemy.transform.position, transform.position);
            // Using <= lets a later enemy at an equal distance win. With reach 2 and enemies at
            // 1.5 and 0.8, the one at 0.8 is chosen.
            if (dist <= best && enemy.GetComponent<DamageStatus>() != null)
            {
                best = dist;
                nearest = enemy;
            }
        }
        // A chomp with no target in reach still uses the full attack time.
        attackTime = m_AttackTime;
        chomping = true;
        if (nearest != null)
        {
            nearest.GetComponent<DamageStatus>().setChomped(true, m_ChompDamage);
        }
    }

    public bool isChomping()
    {
        return chomping;
    }

    public void tryHolding(GameObject obj)
    {
        // The previous object is released only when it is a different one, so passing null
        // releases whatever is held.
        if (holdingObj != null && holdingObj != obj && holdingObj.GetComponent<DamageStatus>() != null)
        {
            holdingObj.GetComponent<DamageStatus>().setHeld(false);
        }
        holdingObj = obj;
        if (obj != null && obj.GetComponent<DamageStatus>() != null)
        {
            obj.GetComponent<DamageStatus>().setHeld(true);
        }
    }

    public GameObject getHoldingObj()
    {
        return holdingObj;
    }

    public int getHoldingInstanceID()
    {
        // 0 means nothing is being held.
        return holdingObj != null ? holdingObj.GetInstanceID() : 0;
    }
}
