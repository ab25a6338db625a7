using UnityEngine;

/*
 * Maddi's thrown weapon (the "ThrowWep{n}" pools, tagged "WeaponThrown").
 * It flies straight in its direction (0 right, 1 left, 2 up, 3 down) or at its angle in degrees,
 * by the game clock, and goes on ground, walls or once it leaves the screen, as Projectile does.
 * A throw from a duck flies the same way.
 */
public class WeaponThrown : MonoBehaviour
{
    [SerializeField] private float m_Speed = 20.0f;

    private Vector2 flyDir = Vector2.right;
    private bool wasVisible;

    void OnEnable()
    {
        wasVisible = false;
    }

    public void SetupProjectile(int dir, bool wasCrouch, float angle, bool useAngle)
    {
        if (!useAngle)
        {
            angle = dir == 1 ? 180f : dir == 2 ? 90f : dir == 3 ? 270f : 0f;
        }
        transform.localRotation = Quaternion.Euler(0, 0, angle);
        flyDir = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
    }

    void Update()
    {
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);
        Vector3 move = flyDir * (m_Speed * EZObjectPools.EZObjectPool.getObjDelta());
        transform.position += move;
    }

    void OnBecameVisible()
    {
        wasVisible = true;
    }

    void OnBecameInvisible()
    {
        if (wasVisible)
        {
            gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("AnyGrounds") || collision.gameObject.layer == LayerMask.NameToLayer("Walls"))
        {
            gameObject.SetActive(false);
        }
    }
}
