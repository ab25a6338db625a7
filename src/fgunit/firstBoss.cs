using UnityEngine;

// The stage-1 boss's body: the enemy motor that firstBossInput drives, with the boss's own speed changes
// (walk, hop, stomp), its turn once its turn animation ends, and its weak point, which firstBossWeakpoint hands on.
public class firstBoss : PlatformerEnemy
{
    public float getMoveSpd()
    {
        return moveSpeed;
    }

    public void setMoveSpd(float spd)
    {
        moveSpeed = spd;
    }

    public void setFacingRight(bool facingRight)
    {
        if (facingRight != m_FacingRight)
        {
            Flip();
        }
    }

    // What touches the head is taken as a hit on the boss.
    public void headTriggered(Collider2D collision)
    {
        OnTriggerEnter2D(collision);
    }
}
