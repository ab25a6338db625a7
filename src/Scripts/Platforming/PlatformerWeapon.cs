using UnityEngine;

/*
 * The ground motor a Projectile hands straight left/right motion to:
 * it moves its object along the ground by Input, and falls onto colliders on its collisionMask.
 */
public class PlatformerWeapon : RaycastController
{
    [SerializeField] private float m_MoveSpeed = 10.0f;
    [SerializeField] private float m_Gravity = -30.0f;

    private float fallSpeed;

    public void Input(Vector2 move, bool jump, bool attack)
    {
        float delta = EZObjectPools.EZObjectPool.getObjDelta();
        fallSpeed += m_Gravity * delta;
        Vector2 vel = new Vector2(move.x * m_MoveSpeed * delta, fallSpeed * delta);

        UpdateRaycastOrigins();
        float rayLength = Mathf.Abs(vel.y) + skinWidth;
        for (int i = 0; i < verticalRayCount; i++)
        {
            Vector2 rayOrigin = raycastOrigins.bottomLeft + Vector2.right * (verticalRaySpacing * i + vel.x);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.down, rayLength, collisionMask);
            if (hit)
            {
                vel.y = -(hit.distance - skinWidth);
                rayLength = hit.distance;
                fallSpeed = 0f;
            }
        }

        transform.Translate(vel, Space.World);
    }
}
