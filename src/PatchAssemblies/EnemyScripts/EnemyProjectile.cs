/*
 * Moves an enemy projectile each frame according to its weapon type and direction. It can travel
 * straight along an axis or an angle, follow a quadratic lob measured from a recorded start point,
 * and spin. SetupProjectile stores the direction and crouch state and orients the sprite. OnEnable
 * restores the lob offsets and the spawn position so a pooled object can be reused. The projectile
 * deactivates itself when its lob ends, a lifetime or distance limit is reached, it hits ground or
 * a wall, it enters a kill zone or it leaves the screen. It may spawn a pooled "broken" effect at
 * most once per life.
 */
using UnityEngine;
using EZObjectPools;

public class EnemyProjectile : MonoBehaviour
{
    public enum eWepDir { Right = 0, Left = 1, Up = 2, Down = 3 }   // the dir numbers SetupProjectile uses

    [SerializeField] float m_MaxSpeed = 30.0f;
    [SerializeField] int m_WeaponType = 1;         // 1 = straight, 2 = lob, 3 = spin straight, 8 = straight unless crouching
    [SerializeField] bool m_DestroyOnSolid = true;  // destroy object on hit on a wall/ground
    [SerializeField] float m_DestroyAfterTime = 0.0f; // destroy object if it lasts longer than this
    [SerializeField] float m_DestroyAfterXDiff = 0.0f; // destroy object if it travels further X units away from spawn point
    [SerializeField] float m_DestroyAfterYDiff = 0.0f; // destroy object if it travels further Y units away from spawn point

    /// <summary>
    /// Time the lob takes in object-delta seconds: m_QarpTime grows by delta / 1.5, so it reaches 1
    /// after 1.5.
    /// </summary>
    [SerializeField] float m_LobSpeed = 1.5f;
    /// <summary>
    /// Control point and end point of the lob, relative to startLob; their x is mirrored when
    /// firing left.
    /// </summary>
    [SerializeField] Vector3 midOffset = new Vector3(10.0f, 5.0f, 0.0f);
    [SerializeField] Vector3 endOffset = new Vector3(20.0f, -10.0f, 0.0f);
    [SerializeField] bool m_SpawnBrokenOnDie = false;
    [SerializeField] bool m_UseHighPrecision = false;
    [SerializeField] string m_BrokenPoolName = "WeaponHit";
    private EZObjectPool brokePool;
    /// <summary>
    /// Set once the broken effect has spawned, or when leaving the screen, so no later path spawns
    /// another.
    /// </summary>
    private bool m_SpawnedBorkObj = false;
    [SerializeField] bool m_PassThroughJumpThrough = true;
    [SerializeField] bool m_UseFastSine = true;
    private int m_Dir;
    private bool m_WasCrouch;
    private SpriteRenderer m_Sprite;
    /// <summary>
    /// When true, an angle passed to SetupProjectile is only stored for movement and the transform
    /// is not rotated.
    /// </summary>
    private bool useInternalAngle = true;
    private float internalAngle;
    private Vector3 mOff;
    private Vector3 eOff;
    private Vector3 startLob;
    private float m_QarpTime = 0.0f;
    private Transform m_HitPoint;
    private float aliveTime;
    private float startX;
    private float startY;

    void OnEnable()
    {
        // SetupProjectile negates x for leftward lobs, so the offsets are restored on each enable.
        // Without this, a reused object would flip its arc again every time.
        mOff = midOffset;
        eOff = endOffset;
        m_QarpTime = 0.0f;
        m_SpawnedBorkObj = false;
        aliveTime = 0.0f;
        // Origin for the m_DestroyAfterXDiff and m_DestroyAfterYDiff checks.
        startX = transform.position.x;
        startY = transform.position.y;
    }
    void Start()
    {

        // A zero or negative type is treated as type 1, the straight shot.
        if (m_WeaponType <= 0)
        {
            m_WeaponType = 1;
        }
        m_Sprite = GetComponent<SpriteRenderer>();
        if (m_WeaponType == 2)
        {
            startLob = transform.position;
        }
        if (m_SpawnBrokenOnDie)
        {
            m_HitPoint = transform.Find("WepHit");
        }
    }

    void Update()
    {
        // Movement, lob timing and lifetime below are scaled by EZObjectPool.getObjDelta rather
        // than by Time.deltaTime directly.
        EZObjectPool.UpdateDeltas(Time.deltaTime);
        if (m_SpawnBrokenOnDie)
        {
            if (brokePool == null)
            {
                // Fetched lazily; until the shared pool is found, no broken effect is spawned.
                brokePool = EZObjectPool.GetSharedPool(m_BrokenPoolName);
            }
        }
        float moveX = 0.0f;
        float moveY = 0.0f;
        float angChk = transform.localEulerAngles.z;
        if (useInternalAngle)
        {
            angChk = internalAngle;
        }
        bool usePosSet = false;
        if ((m_Dir == 0) || (m_Dir == 1))   // left/right
        {
            // A type-8 shot set up while crouching gets no horizontal movement here.
            if ((m_WeaponType == 1) || (m_WeaponType == 3) || ((m_WeaponType == 8) && (!m_WasCrouch)))   // straight, straight spin, crouch and switch
            {
                moveX = m_MaxSpeed * EZObjectPool.getObjDelta();
                if (m_Dir == 1)
                {
                    moveX *= -1.0f;
                }
            }
            
            if (m_WeaponType == 2)   // lob / Qarp curve
            {
                usePosSet = true;
                Vector3 startPos = Vector3.zero;
                // The curve is computed from the origin and added to startLob below. With the
                // default offsets at T = 0.5 it gives (10, 0), and at T = 1 it gives (20, -10).
                Vector3 movePos = GetV3Qarp(startPos, mOff, eOff, m_QarpTime);
                moveX = movePos.x;
                moveY = movePos.y;
                m_QarpTime += EZObjectPool.getObjDelta() / m_LobSpeed;
            }
        }
        if ((m_Dir == 2) || (m_Dir == 3))  // up/down
        {
            // Every listed type, including the lob, moves straight on vertical directions.
            if ((m_WeaponType == 1) || (m_WeaponType == 2) || (m_WeaponType == 3) || (m_WeaponType == 8))        // straight or lob
            {
                moveY = m_MaxSpeed * EZObjectPool.getObjDelta();
                if (m_Dir == 3)
                {
                    moveY *= -1.0f;
                }
            }
        }
        // Direction 4 is angle mode: speed is split by cos and sin of the angle in degrees, e.g.
        // 90 degrees gives moveX near 0 and moveY = speed * delta.
        if (((m_WeaponType == 1) || ((m_WeaponType == 8) && (!m_WasCrouch))) && (m_Dir == 4))       // Z angle
        {
            moveX = m_MaxSpeed * EZObjectPool.getObjDelta() * FastSine.GetCos(angChk * Mathf.Deg2Rad, m_UseFastSine, m_UseHighPrecision);
            moveY = m_MaxSpeed * EZObjectPool.getObjDelta() * FastSine.GetSin(angChk * Mathf.Deg2Rad, m_UseFastSine, m_UseHighPrecision);
        }
        // Spins at 2 * m_MaxSpeed degrees per delta second (60 at the default speed): clockwise
        // for right and up, anticlockwise for left and down.
        if ((m_WeaponType == 2) || (m_WeaponType == 3))  // arc spin
        {
            if ((m_Dir == 0) || (m_Dir == 2))
            {
                transform.Rotate(new Vector3(0.0f, 0.0f, (-1 * m_MaxSpeed * 2 * EZObjectPool.getObjDelta())));
            }
            if ((m_Dir == 1) || (m_Dir == 3))
            {
                transform.Rotate(new Vector3(0.0f, 0.0f, (m_MaxSpeed * 2 * EZObjectPool.getObjDelta())));
            }
        }

        if (!usePosSet)
        {
            transform.position = new Vector3(transform.position.x + moveX, transform.position.y + moveY, transform.position.z);
        }
        else
        {
            // A lob sets an absolute position from startLob instead of adding a step to the
            // current one.
            transform.position = new Vector3(startLob.x + moveX, startLob.y + moveY, transform.position.z);
        }
        bool destroyNow = false;
        // The lob ends once m_QarpTime reaches 1; GetV3Qarp clamps T, so the last frame sits
        // exactly on the end point.
        if ((usePosSet) && (m_QarpTime >= 1.0f))
        {
            destroyNow = true;
        }
        // This is an else-if chain, so only the first positive limit counts, checked in the order
        // time, X distance, Y distance.
        if (m_DestroyAfterTime > 0)
        {
            if (aliveTime >= m_DestroyAfterTime)
            {
                destroyNow = true;
            }
            // The time is added after the check, so a reached limit is acted on during the
            // following frame.
            aliveTime += 1.0f * EZObjectPool.getObjDelta();
        }
        else if (m_DestroyAfterXDiff > 0)
        {
            if (Mathf.Abs(transform.position.x - startX) >= m_DestroyAfterXDiff)
            {
                destroyNow = true;
            }
        }
        else if (m_DestroyAfterYDiff > 0)
        {
            if (Mathf.Abs(transform.position.y - startY) >= m_DestroyAfterYDiff)
            {
                destroyNow = true;
            }
        }
        if (destroyNow)
        {
            // The effect spawns at the "WepHit" child when Start found one, otherwise at the
            // projectile's own position.
            if ((m_SpawnBrokenOnDie) && (!m_SpawnedBorkObj) && (brokePool != null))
            {
                if (m_HitPoint != null)
                {
                    brokePool.TryGetNextObject(m_HitPoint.position, Quaternion.identity);
                }
                else
                {
                    brokePool.TryGetNextObject(transform.position, Quaternion.identity);
                }
                m_SpawnedBorkObj = true;
            }
            gameObject.SetActive(false);
        }
    }

    void OnBecameInvisible()
    {
            // Marked as spawned so that leaving the screen neither spawns a broken effect nor
            // plays the sound in OnDisable.
            m_SpawnedBorkObj = true;
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Catches deactivations that did not spawn the effect first, such as kill zones. The
        // "ENEMYPROJDIE" sound plays only on this path.
        if ((m_SpawnBrokenOnDie) && (!m_SpawnedBorkObj) && (brokePool != null))
        {
            if (m_HitPoint != null)
            {
                brokePool.TryGetNextObject(m_HitPoint.position, Quaternion.identity);
            }
            else
            {
                brokePool.TryGetNextObject(transform.position, Quaternion.identity);
            }
            AppMaster.OnNamedAudioEvent("ENEMYPROJDIE", "SOUND");
            m_SpawnedBorkObj = true;
        }
    }

    /// <summary>
    /// Stores direction (0 right, 1 left, 2 up, 3 down, 4 angle) and crouch state, and orients the
    /// sprite. Call it after the object is enabled, since OnEnable resets the lob offsets mirrored
    /// here.
    /// </summary>
    public void SetupProjectile(int dir, bool wasCrouch, float angle = 0.0f)
    {
        if (m_WeaponType <= 0)
        {
            m_WeaponType = 1;
        }
        if (m_Sprite == null)
        {
            m_Sprite = GetComponent<SpriteRenderer>();
        }
        m_Dir = dir;
        m_WasCrouch = wasCrouch;
        // Rotation is applied only to straight types. A 180 or 270 degree turn is paired with
        // flipY so the sprite is not drawn upside down.
        if (((m_WeaponType == 1) || ((m_WeaponType == 8) && (!wasCrouch))))
        {
            if (dir == 0)
            {
                transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                m_Sprite.flipY = false;
            }
            if (dir == 1)
            {
                transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
                m_Sprite.flipY = true;
            }
            if (dir == 2)
            {
                transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
                m_Sprite.flipY = false;
            }
            if (dir == 3)
            {
                transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 270.0f);
                m_Sprite.flipY = true;
            }
            if (dir == 4)
            {
                // In internal-angle mode the transform keeps its rotation and Update reads
                // internalAngle.
                if (useInternalAngle)
                {
                    internalAngle = angle;
                }
                else
                {
                    transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
                    // Angles of 180 degrees or more point into the left half, so the sprite is
                    // flipped vertically.
                    if (angle >= 180.0f)
                    {
                        m_Sprite.flipY = true;
                    }
                    else
                    {
                        m_Sprite.flipY = false;
                    }
                }
            }
        }

        // Lob setup covers only horizontal directions; the current position becomes the origin of
        // the curve.
        if ((m_WeaponType == 2) && (dir <= 1))
        {
            startLob = transform.position;
            if (dir == 1)
            {
                // Mirrors the arc for a leftward throw, e.g. midOffset (10, 5) becomes (-10, 5).
                mOff = new Vector3((mOff.x * -1.0f), mOff.y, mOff.z);
                eOff = new Vector3((eOff.x * -1.0f), eOff.y, eOff.z);
                transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
                m_Sprite.flipY = true;
            }
            else
            {
                transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                m_Sprite.flipY = false;
            }
        }
    }

    public void SetupProjectile(eWepDir dir, bool wasCrouch, float angle = 0.0f)
    {
        SetupProjectile((int)dir, wasCrouch, angle);
    }

    /// <summary>
    /// Call it before SetupProjectile with direction 4 so the angle is handled in the chosen mode.
    /// </summary>
    public void angleMode(bool _tf)
    {
        useInternalAngle = _tf;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if ((collision.gameObject.layer == LayerMask.NameToLayer("AnyGrounds")) || collision.gameObject.layer == LayerMask.NameToLayer("Walls"))
        {
            if (m_DestroyOnSolid)
            {
                // Equivalent to: hit anything solid unless pass-through is on and the collider is
                // tagged "JumpThrough".
                if (!m_PassThroughJumpThrough || (m_PassThroughJumpThrough && collision.tag != "JumpThrough"))
                {
                    if ((m_SpawnBrokenOnDie) && (!m_SpawnedBorkObj) && (brokePool != null))
                    {
                        if (m_HitPoint != null)
                        {
                            brokePool.TryGetNextObject(m_HitPoint.position, Quaternion.identity);
                        }
                        else
                        {
                            brokePool.TryGetNextObject(transform.position, Quaternion.identity);
                        }
                        m_SpawnedBorkObj = true;
                    }
                    gameObject.SetActive(false);
                }
            }
        }
        // The spawn flag is not set here, so OnDisable spawns the broken effect and plays the
        // sound when they are configured.
        if ((collision.tag == "KillZone") || (collision.tag == "InstantKillZone"))
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Quadratic curve built from nested linear interpolation: lerp Start to Mid and Mid to End,
    /// then lerp between those results by T. T is clamped only above 1.
    /// </summary>
    private float GetQarp(float Start, float Mid, float End, float T)
    {
        if (T > 1.0)
        {
            T = 1f;
        }
        float Result = (Start + (Mid - Start) * T) + ((Mid + (End - Mid) * T) -
                   (Start + (Mid - Start) * T)) * T;
        return Result;
    }

    /// <summary>
    /// Same curve as GetQarp, applied to each component of a Vector2.
    /// </summary>
    private Vector2 GetV2Qarp(Vector2 Start, Vector2 Mid, Vector2 End, float T)
    {
        Vector2 Result = new Vector2 (0.0f, 0.0f);
        if (T > 1.0)
        {
            T = 1f;
        }
        Result.x = (Start.x + (Mid.x - Start.x) * T) + ((Mid.x + (End.x - Mid.x) * T) -
                   (Start.x + (Mid.x - Start.x) * T)) * T;
        Result.y = (Start.y + (Mid.y - Start.y) * T) + ((Mid.y + (End.y - Mid.y) * T) -
                   (Start.y + (Mid.y - Start.y) * T)) * T;

        return Result;
    }

    /// <summary>
    /// Same curve per component of a Vector3; Update uses it for the lob.
    /// </summary>
    private Vector3 GetV3Qarp(Vector3 Start, Vector3 Mid, Vector3 End, float T)
    {
        Vector3 Result = new Vector3 (0.0f, 0.0f, 0.0f);
        if (T > 1.0)
        {
            T = 1f;
        }
        Result.x = (Start.x + (Mid.x - Start.x) * T) + ((Mid.x + (End.x - Mid.x) * T) -
                   (Start.x + (Mid.x - Start.x) * T)) * T;
        Result.y = (Start.y + (Mid.y - Start.y) * T) + ((Mid.y + (End.y - Mid.y) * T) -
                   (Start.y + (Mid.y - Start.y) * T)) * T;
        Result.z = (Start.z + (Mid.z - Start.z) * T) + ((Mid.z + (End.z - Mid.z) * T) -
                   (Start.z + (Mid.z - Start.z) * T)) * T;

        return Result;
    }
}
