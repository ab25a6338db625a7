/*
 * Deactivates its object after a countdown measured in EZObjectPool's pooled delta, first
 * reporting an enemy death and spawning an explosion from a shared pool when set. The countdown
 * runs from enable when m_CountdownAtStart is set, or else once Trigger is called. OnEnable and
 * OnDisable reset the state so pooled objects start fresh on reuse.
 */
using UnityEngine;

using EZObjectPools;

public class DestroyAfterTime : MonoBehaviour {

    [SerializeField] private bool m_TriggerActive;
    [SerializeField] private bool m_PauseTimer;
    [SerializeField] private bool m_CountdownAtStart = true;
    [SerializeField] private float m_TimeToKill = 3f;
    [SerializeField] private bool m_ExplodeWhenDie;
    [SerializeField] private string m_ExplodePool = "explode1";
    [SerializeField] private Vector3 m_ExplosionOffset = new Vector3(0f,0f,0f);
    [SerializeField] private bool m_IsEnemy;
    private EZObjectPool explodePool;
    private bool wasTriggered;
    private bool active;
    private float countDown;

    void OnEnable() {
        if (m_CountdownAtStart) {
            active = true;
        } else {
            active = false;
        }
        countDown = m_TimeToKill;
        wasTriggered = false;
    }

    void OnDisable() {
        if (m_CountdownAtStart) {
            active = true;
        } else {
            active = false;
        }
        countDown = m_TimeToKill;
        wasTriggered = false;
    }

    private void Update() {

        // The pool is looked up lazily by name; if it is not found, explosions are switched off
        // instead of being retried every frame.
        if (m_ExplodeWhenDie && explodePool == null) {
            explodePool = EZObjectPool.GetSharedPool(m_ExplodePool);
            if (explodePool == null) {
                Debug.Log("Pool " + m_ExplodePool + " not found!");
                m_ExplodeWhenDie = false;
            }
        }

        // wasTriggered lets a trigger take effect only once per enable.
        if (m_TriggerActive && !wasTriggered) {
            active = true;
            wasTriggered = true;
            m_TriggerActive = false;
        }

        if (active) {
            if (!m_PauseTimer) {
                // The clamp below stops at zero, so removal comes a frame later: with 3 left and a
                // delta of 1 per frame the timer reads 2, 1, 0 and the object deactivates on the
                // fourth frame.
                if (countDown <= 0f) {
                    if (m_IsEnemy) {
                        AppMaster.OnEnemyDie(this.gameObject.name);
                    }
                    if (m_ExplodeWhenDie) {
                        explodePool.TryGetNextObject(transform.position + m_ExplosionOffset, Quaternion.identity);
                    }
                    gameObject.SetActive(false);
                } else {
                    countDown = Mathf.Max(0f, countDown - 1f * EZObjectPool.getObjDelta());
                }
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

    public void Trigger() {
        m_TriggerActive = true;
    }
}
