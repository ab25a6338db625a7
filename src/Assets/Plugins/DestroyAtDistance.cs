/*
 * Deactivates its object once it has stayed outside a rectangle around a tracked transform,
 * optionally the player, for m_TimeToKill of pooled delta, first reporting an enemy death and
 * spawning an explosion when set. Pool lookup, the one-shot Trigger and the time adjusters work as
 * in the plain countdown, and OnEnable resets the state for pooled reuse.
 */
using UnityEngine;

using EZObjectPools;

public class DestroyAtDistance : MonoBehaviour {

    [SerializeField] private bool m_TriggerActive;
    [SerializeField] private bool m_ActiveAtStart = true;
    [SerializeField] private float m_TimeToKill;
    [SerializeField] private float m_MaxXDistance = 10f;
    [SerializeField] private float m_MaxYDistance = 10f;
    [SerializeField] private Transform m_TrackedObj;
    [SerializeField] private bool m_TrackPlayer;
    [SerializeField] private bool m_ExplodeWhenDie;
    [SerializeField] private string m_ExplodePool = "explode1";
    [SerializeField] private Vector3 m_ExplosionOffset = new Vector3(0f, 0f, 0f);
    [SerializeField] private bool m_IsEnemy;
    private EZObjectPool explodePool;
    private bool wasTriggered;
    private bool active;
    private float countDown;

    void Start() {
        if (m_TrackPlayer) {
            GameObject tempItem = GameObject.FindWithTag("Player");
            m_TrackedObj = tempItem.transform;
        }

        // Without a tracked object the component shuts itself off: active is cleared, OnEnable
        // will not reactivate it, and wasTriggered blocks Trigger.
        if (m_TrackedObj == null) {
            Debug.Log(this.gameObject.name + ": NO TRACKED OBJ DETECTED!");
            active = false;
            m_ActiveAtStart = false;
            wasTriggered = true;
        }
    }

    void OnEnable() {
        active = false;
        if (m_ActiveAtStart) {
            active = true;
        }
        countDown = m_TimeToKill;
        if (m_TrackedObj != null) {
            wasTriggered = false;
        }
    }

    private void Update() {

        if (m_ExplodeWhenDie && explodePool == null) {
            explodePool = EZObjectPool.GetSharedPool(m_ExplodePool);
            if (explodePool == null) {
                Debug.Log("Pool " + m_ExplodePool + " not found!");
                m_ExplodeWhenDie = false;
            }
        }

        if (m_TriggerActive && !wasTriggered) {
            active = true;
            wasTriggered = true;
            m_TriggerActive = false;
        }

        if (active) {
            if (m_TrackedObj != null) {
                // Both axes must be strictly inside their limits; with the defaults of 10, an
                // offset of (9, 10) already counts as outside.
                if (Mathf.Abs(transform.position.x - m_TrackedObj.position.x) < m_MaxXDistance &&
                    Mathf.Abs(transform.position.y - m_TrackedObj.position.y) < m_MaxYDistance) {
                    countDown = m_TimeToKill;
                } else {
                    // With m_TimeToKill at its default of 0, the object is removed on the first
                    // frame it is outside.
                    if (countDown <= 0f) {
                        if (m_IsEnemy) {
                            AppMaster.OnEnemyDie(this.gameObject.name);
                        }
                        if (m_ExplodeWhenDie) {
                            explodePool.TryGetNextObject(transform.position + m_ExplosionOffset, Quaternion.identity);
                        }
                        gameObject.SetActive(false);
                    }
                }
                // This runs in both branches, so after an in-range frame the timer holds
                // m_TimeToKill minus that frame's delta.
                countDown = Mathf.Max(0f, countDown - 1f * EZObjectPool.getObjDelta());
            }
        }
    }

    public void AddTime(float t) {
        countDown += t;
    }

    public void SetTime(float t) {
        countDown = t;
    }

    /// <summary>
    /// SubTime can push the timer below zero, which makes the next out-of-range frame deactivate
    /// the object.
    /// </summary>
    public void SubTime(float t) {
        countDown -= t;
    }

    public void Trigger() {
        m_TriggerActive = true;
    }
}
