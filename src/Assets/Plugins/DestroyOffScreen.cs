/*
 * Deactivates its object once its SpriteRenderer has been seen by no camera for m_TimeToKill of
 * pooled delta, first reporting an enemy death and spawning an object from a named shared pool at
 * an offset when set. It uses the same trigger, reset and time-adjustment pattern as the
 * distance-based version, with sprite visibility in place of a tracked transform.
 */
using UnityEngine;

using EZObjectPools;

public class DestroyOffScreen : MonoBehaviour {

    [SerializeField] private bool m_TriggerActive;
    [SerializeField] private bool m_ActiveAtStart = true;
    [SerializeField] private float m_TimeToKill;
    [SerializeField] private SpriteRenderer m_Sprite;
    [SerializeField] private bool m_SpawnWhenDie;
    [SerializeField] private string m_SpawnPool = string.Empty;
    [SerializeField] private Vector3 m_SpawnOffset = new Vector3(0f,0f,0f);
    [SerializeField] private bool m_IsEnemy;
    private EZObjectPool explodePool;
    private bool wasTriggered;
    private bool active;
    private float countDown;

    void Start() {
        // Falls back to the sprite on this object; if there is none, the component disables itself
        // and Trigger is blocked.
        if (m_Sprite == null) {
            m_Sprite = GetComponent<SpriteRenderer>();
            if (m_Sprite == null) {
                Debug.Log(this.gameObject.name + ": NO SPRITE DETECTED!");
                active = false;
                m_ActiveAtStart = false;
                wasTriggered = true;
            }
        }
    }

    void OnEnable() {
        active = false;
        if (m_ActiveAtStart) {
            active = true;
        }
        countDown = m_TimeToKill;
        if (m_Sprite != null) {
            wasTriggered = false;
        }
    }

    private void Update() {

        if (m_SpawnWhenDie && explodePool == null) {
            // An empty pool name skips the lookup, so it is logged as not found and spawning is
            // switched off.
            if (m_SpawnPool != string.Empty) {
                explodePool = EZObjectPool.GetSharedPool(m_SpawnPool);
            }
            if (explodePool == null) {
                Debug.Log("Pool " + m_SpawnPool + " not found!");
                m_SpawnWhenDie = false;
            }
        }

        if (m_TriggerActive && !wasTriggered) {
            active = true;
            wasTriggered = true;
            m_TriggerActive = false;
        }

        if (active) {
            if (m_Sprite != null) {
                // Any visible frame resets the timer, so only an unbroken invisible stretch
                // counts.
                if (m_Sprite.isVisible) {
                    countDown = m_TimeToKill;
                } else {
                    if (countDown <= 0f) {
                        if (m_IsEnemy) {
                            AppMaster.OnEnemyDie(this.gameObject.name);
                        }
                        if (m_SpawnWhenDie) {
                            explodePool.TryGetNextObject(transform.position + m_SpawnOffset, Quaternion.identity);
                        }
                        gameObject.SetActive(false);
                    }
                }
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

    public void SubTime(float t) {
        countDown -= t;
    }

    /// <summary>
    /// Has no effect while wasTriggered is set, that is after an earlier trigger in this enable or
    /// when no sprite was found.
    /// </summary>
    public void Trigger() {
        m_TriggerActive = true;
    }
}
