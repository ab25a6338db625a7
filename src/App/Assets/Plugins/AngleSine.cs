/*
 * Swings the object's local z rotation back and forth around its starting angle along a sine wave.
 * Start randomizes the settings once and sets the starting phase, then Update advances the phase
 * by the pooled delta each frame and reapplies the rotation.
 */
using UnityEngine;

public class AngleSine : MonoBehaviour {

    [SerializeField] private float m_Period = 1f;
    [SerializeField] private float m_PeriodRandom;
    [SerializeField] private float m_Magnitude = 1f;
    [SerializeField] private bool m_UseFastSine = true;
    [SerializeField] private float m_Offset;
    [SerializeField] private float m_OffsetRandom;
    [SerializeField] private float m_RandomMagnitude;
    [SerializeField] private bool m_UseHighPrecision;

    private float startAngle, angleSine;

    private void Start() {
        startAngle = transform.localRotation.eulerAngles.z;
        // Each random term adds a non-negative amount (its sign is dropped), so the period, offset
        // and magnitude can only grow from their inspector values.
        if (Mathf.Abs(m_PeriodRandom) > 0) {
            m_Period += Random.Range(0f, Mathf.Abs(m_PeriodRandom));
        }
        if (Mathf.Abs(m_OffsetRandom) > 0) {
            m_Offset += Random.Range(0f, Mathf.Abs(m_OffsetRandom));
        }
        if (Mathf.Abs(m_RandomMagnitude) > 0) {
            m_Magnitude += Random.Range(0f, Mathf.Abs(m_RandomMagnitude));
        }

        // The offset acts as a fraction of a cycle: an offset of 0.25 gives a phase of π/2.
        angleSine = m_Period * m_Offset / m_Period * Mathf.PI * 2f;
        angleSine %= Mathf.PI*2f;
        transform.localRotation = Quaternion.Euler(0f, 0f, startAngle +
                                                    FastSine.GetSin(angleSine, m_UseFastSine, m_UseHighPrecision) * m_Magnitude);
    }


    private void Update() {

        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);

        // With a period of 2 and a delta of 0.5 the phase advances by π/2, a quarter swing.
        angleSine += EZObjectPools.EZObjectPool.getObjDelta() / m_Period * Mathf.PI * 2f;
        angleSine %= Mathf.PI * 2f;
        transform.localRotation = Quaternion.Euler(0f, 0f, startAngle +
                                                    FastSine.GetSin(angleSine, m_UseFastSine, m_UseHighPrecision) * m_Magnitude);
    }
}
