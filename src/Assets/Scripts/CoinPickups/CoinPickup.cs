/*
 * A coin pickup that, each time it is enabled, gets a random sideways speed that decays toward
 * zero, bounces with halving jump strength while resting, and then raises an animator "Fall" flag.
 * OnEnable copies inspector values into working fields and resets state, Start fetches components
 * once, and Update drives velocity, the timers and animator flags every frame. The coin
 * deactivates itself when the animator is in "fell" with m_Anim_Finished set, or when it strays
 * too far from where it was enabled. OnDisable then asks a shared pool for an explosion effect at
 * its position.
 */
using UnityEngine;

public class CoinPickup : MonoBehaviour
{
    /// <summary>
    /// Serialized and pushed to the animator's "AnimFinished" bool in every Update.
    /// </summary>
    [SerializeField]
    private bool m_Anim_Finished;

    //drop coin in the air, and after a delay, the coin falls
    //if the coin is on the ground, jump away
    //if the coin is still on the ground, let player push it
    //if the player doesn't push it for a while, just fall into pit
    [SerializeField]
    private int m_CoinVal = 50;
    [SerializeField]
    private float m_InitialJumpStr = 10f;
    [SerializeField]
    private float m_MinSpeedFall = 1f;
    [SerializeField]
    private float m_WaitToFall = 1f;
    [SerializeField]
    private Vector2 m_SpawnMaxVel = new Vector2(12f, 15f);
    [SerializeField]
    private float m_MaxSpeedJump = 3f;
    [SerializeField]
    private bool m_Jumps = true;
    [SerializeField]
    private float m_DecelAmnt = 1f;
    [SerializeField]
    private float m_MaxDistFromStart = 100f;
    [SerializeField]
    private bool m_ExplodeOnDeath = true;
    [SerializeField]
    private string m_ExplodePoolName = "pickupExplode1";

    /// <summary>
    /// Working copies, refreshed from the serialized fields on every OnEnable so a reused coin
    /// starts from inspector values.
    /// </summary>
    private int CoinVal;
    private float InitialJumpStr;
    private float MinSpeedFall;
    private float WaitToFall;
    private Vector2 SpawnMaxVel;
    private float MaxSpeedJump;
    private bool Jumps;
    private float DecelAmnt;

    private bool m_Fall;
    private float m_HorizMoveSpd;

    private float m_JumpStr;
    private float m_FallTime;
    private Animator m_Anim;
    private Rigidbody2D m_Rigidbody;
    /// <summary>
    /// Stays false until Start runs; the first OnEnable comes before Start, so this guards m_Anim,
    /// which is still null then.
    /// </summary>
    private bool animLoaded;
    private AnimatorStateInfo m_A;
    private Vector3 m_StartPos;

    private EZObjectPools.EZObjectPool explodePool;
    private SpriteRenderer m_Sprite;
    private bool m_IsVisible;
    private bool m_OnGround;

    void OnEnable()
    {
        m_StartPos = transform.position;
        CoinVal = m_CoinVal;
        InitialJumpStr = m_InitialJumpStr;
        MinSpeedFall = m_MinSpeedFall;
        WaitToFall = m_WaitToFall;
        SpawnMaxVel = m_SpawnMaxVel;
        MaxSpeedJump = m_MaxSpeedJump;
        Jumps = m_Jumps;
        DecelAmnt = m_DecelAmnt;

        m_Anim_Finished = false;
        m_Fall = false;
        // Example: a roll of -0.5 with SpawnMaxVel.x of 12 gives -6, a leftward start.
        m_HorizMoveSpd = (Random.Range(-1.0f, 1.0f)) * SpawnMaxVel.x;

        m_JumpStr = InitialJumpStr;
        m_FallTime = WaitToFall;
        m_IsVisible = false;
        m_OnGround = false;
        if (animLoaded && m_Anim.isInitialized)
        {
            m_Anim.SetBool("Fall", false);
            // Update clears "Reset" again once the animator is back in "default".
            m_Anim.SetBool("Reset", true);
        }
    }

    // Use this for initialization
    void Start ()
    {
        m_Sprite = GetComponent<SpriteRenderer>();

        m_JumpStr = InitialJumpStr;
        m_Rigidbody = GetComponent<Rigidbody2D>();
        m_Anim = GetComponent<Animator>();
        animLoaded = true;
        m_FallTime = WaitToFall;
        m_HorizMoveSpd = (Random.Range(-1.0f, 1.0f)) * SpawnMaxVel.x;
        m_IsVisible = true;
    }

    void Update()
    {
        // Gives the frame time to the pool before getObjDelta drives the deceleration and fall
        // timer below.
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);

        m_IsVisible = m_Sprite.isVisible;

        if (m_ExplodeOnDeath && explodePool == null)
        {
            explodePool = EZObjectPools.EZObjectPool.GetSharedPool(m_ExplodePoolName);
        }

        m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
        if (m_A.IsName("default") && m_Anim.GetBool("Reset"))
        {
            m_Anim.SetBool("Reset", false);
        }
        if (Mathf.Abs(m_HorizMoveSpd) > 0f)
        {
            m_Rigidbody.velocity = new Vector2(m_HorizMoveSpd, m_Rigidbody.velocity.y);
            if (m_HorizMoveSpd < 0)
            {
                // Example: -6 with DecelAmnt 1 and a delta of 0.5 becomes -5.5; Mathf.Min clamps
                // at 0 so the speed never crosses to the other side.
                m_HorizMoveSpd = Mathf.Min(0f, m_HorizMoveSpd + (DecelAmnt * EZObjectPools.EZObjectPool.getObjDelta()));
            }
            else
            {
                m_HorizMoveSpd = Mathf.Max(0f, m_HorizMoveSpd - (DecelAmnt * EZObjectPools.EZObjectPool.getObjDelta()));
            }
        }
        else
        {
            //halt horizontal speed
            m_Rigidbody.velocity = new Vector2(0f, m_Rigidbody.velocity.y);
        }
        // Any vertical speed within ±0.1 counts as grounded, which also holds briefly at the top
        // of a jump arc.
        if (m_Rigidbody.velocity.y > -0.1f && m_Rigidbody.velocity.y < 0.1f)
        {
            m_OnGround = true;

        }
        else
        {
            m_OnGround = false;
        }
        if (m_Jumps == false && m_OnGround && !m_Fall)
        {
            //don't jump, fall right into a pit
            m_HorizMoveSpd = 0f;
            m_Fall = true;
        }

        m_A = m_Anim.GetCurrentAnimatorStateInfo(0);
        // Only acts while the animator is in "default", so no bounce starts during other states.
        if (m_OnGround && m_Jumps && !m_Fall && m_A.IsName("default"))
        {
            //jump and start falling if it doesn't touch a platform after a while
            if (m_JumpStr > 0f && Mathf.Abs(m_Rigidbody.velocity.x) <= MaxSpeedJump)
            {
                m_Rigidbody.velocity = new Vector2(m_Rigidbody.velocity.x, m_JumpStr);
                // Each bounce is half as strong: 10, then 5, then 2.5.
                m_JumpStr = m_JumpStr / 2f;
            }
            else if (Mathf.Abs(m_Rigidbody.velocity.x) <= MinSpeedFall)
            {
                m_FallTime -= EZObjectPools.EZObjectPool.getObjDelta();
                if (m_FallTime <= 0f)
                {
                    m_Fall = true;
                }
            }
            // A grounded coin off camera falls at once.
            if (!m_IsVisible)
            {
                //don't jump if it's not onscreen - stop it from floating away
                m_Fall = true;
            }
        }
        else if (m_Anim_Finished && m_A.IsName("fell"))
        {
            //remove from playfield when it vanishes
            this.gameObject.SetActive(false);
        }

        if (animLoaded && m_Anim.isInitialized)
        {
            m_Anim.SetBool("AnimFinished", m_Anim_Finished);
            m_Anim.SetBool("Fall", m_Fall);
        }

        // Measured from the position captured in OnEnable, so each reuse gets a fresh range.
        if (Vector3.Distance(transform.position, m_StartPos) >= m_MaxDistFromStart)
        {
            this.gameObject.SetActive(false);
        }

    }

    void OnDisable()
    {
        // The pool is fetched in Update, so a coin disabled before its first Update spawns no
        // effect.
        if (m_ExplodeOnDeath && explodePool != null)
        {
            explodePool.TryGetNextObject(this.transform.position, Quaternion.identity);
        }
    }

    public int getCoinVal()
    {
        // Returns the serialized value, not the CoinVal copy.
        return m_CoinVal;
    }
}
