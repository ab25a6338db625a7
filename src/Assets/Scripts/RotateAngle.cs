/*
 * Spins the object about Z by m_Speed degrees per unit of pooled object time. It can start at a
 * random speed and accelerate within a speed range, optionally bouncing back and forth between its
 * limits.
 */
using UnityEngine;


public class RotateAngle : MonoBehaviour {



	[SerializeField] private float m_Speed = 1f;
	[SerializeField] private float m_Acceleration=0f;

	[SerializeField] private float m_MaxSpeed=0f;
	[SerializeField] private float m_MinSpeed=0f;
	[SerializeField] private bool m_RandomSpeedAtStart=false;
	[SerializeField] private bool m_PingPong=false;

	[SerializeField]
	private bool m_EnableAtStart=true;

	private bool m_Enabled;

	// Use this for initialization
	void Start () {
		if (m_EnableAtStart) {
			m_Enabled = true;
		}

		if (m_RandomSpeedAtStart) {
			// This is the float Random.Range; with both limits left at 0, the speed becomes 0.
			m_Speed=UnityEngine.Random.Range(m_MinSpeed,m_MaxSpeed);
		}
	}
	
	// Update is called once per frame
	void Update () {
		EZObjectPools.EZObjectPool.UpdateDeltas (Time.deltaTime);

		if (m_Enabled) {

			// The speed range is enforced only while accelerating, so with the default limits of
			// 0, any acceleration pins the speed to 0.
			if (m_Acceleration != 0) {
				//acceleration
				m_Speed += (m_Acceleration * EZObjectPools.EZObjectPool.getObjDelta ());

				if (m_Speed < m_MinSpeed) {
					m_Speed = m_MinSpeed;
				}
				if (m_Speed > m_MaxSpeed) {
					m_Speed = m_MaxSpeed;
				}

				// Reverses the acceleration at either bound: speed climbs to max, decelerates to
				// min, then climbs again.
				if (m_PingPong) {
					if (m_Acceleration > 0 && m_Speed >= m_MaxSpeed) {
						m_Acceleration *= -1;
					}
					if (m_Acceleration < 0 && m_Speed <= m_MinSpeed) {
						m_Acceleration *= -1;
					}
				}
			}

			// Reading back the current Z angle makes the rotation accumulate; the X and Y angles
			// are reset to 0.
			float newZ = transform.localRotation.eulerAngles.z;
			newZ += m_Speed * EZObjectPools.EZObjectPool.getObjDelta ();

			transform.localRotation = Quaternion.Euler (0, 0, newZ);
		}
	}

	/**
	 * SETTERS
	 */
	public void setEnabled(bool _tf){
		m_Enabled=_tf;
	}

	/**
	 * GETTERS
	 */

	public bool getEnabled(){
		return m_Enabled;
	}




}
