/*
 * Lets the particle count, X/Y force and spin of a sibling PAParticleField be driven through this
 * component's own fields, for example from the inspector or an animation. Start seeds those fields
 * and a shadow copy from the field's current settings, and Update writes back only the values that
 * differ from the shadow copy.
 */
using UnityEngine;

public class AnimatePAParticles : MonoBehaviour {

    [SerializeField] private float m_Particle_Count = 56;
    [SerializeField] private float m_X_Force = -2.5f;
    [SerializeField] private float m_Y_Force = -1.0f;
    [SerializeField] private float m_Spin = 250f;

    private PAParticleField m_PAField;
    private float PACount;
    private float PAXF;
    private float PAYF;
    private float PASpin;

    // Use this for initialization
    void Start () {
        m_PAField = GetComponent<PAParticleField>();
        // Overwrites the inspector values, so the particle field's own settings win at startup.
        m_Particle_Count = m_PAField.particleCount;
        m_X_Force = m_PAField.force.x;
        m_Y_Force = m_PAField.force.y;
        m_Spin = m_PAField.spinSpeed;
        PACount = m_Particle_Count;
        PAXF = m_X_Force;
        PAYF = m_Y_Force;
        PASpin = m_Spin;
    }
	
	// Update is called once per frame
	void Update () {

        // Checks if changes were made.
        
        // Particle Count.
        if (m_Particle_Count != PACount) {
            // The count is held as a float and rounded here, so 12.6 becomes 13.
            m_PAField.particleCount = Mathf.RoundToInt(m_Particle_Count);
            PACount = m_Particle_Count;
        }

        // X and Y Force.
        
        if (m_X_Force != PAXF || m_Y_Force != PAYF) {
            // Only X and Y are driven; the field's existing Z force is kept.
            m_PAField.force = new Vector3(m_X_Force, m_Y_Force, m_PAField.force.z);
            PAXF = m_X_Force;
            PAYF = m_Y_Force;
        }
        
        // Particle Spin.
        if (m_Spin != PASpin) {
            m_PAField.spinSpeed = m_Spin;
            PASpin = m_Spin;
        }
	}
}
