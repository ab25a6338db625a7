using UnityEngine;

/*
 * Translates towards @Angle by speed every frame. 
 * @UseFastSine determines if we use Unity's built-in Mathf.Sin/Cos or FastSine.
 * @UseHighPrecision - if true, increases time of sin/cos calculation. Affects @UseFastSine 
 */

public class MoveAngle : MonoBehaviour {

	[SerializeField] private float m_Speed = 1f;
	[SerializeField] private float m_Angle;
	[SerializeField] private bool m_UseFastSine=true;
	[SerializeField] private bool m_MoveAtStart;
	[SerializeField] private bool m_UseHighPrecision;

	private bool moving;

	// Use this for initialization
	void Start () {
		if (m_MoveAtStart) {
			moving = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		EZObjectPools.EZObjectPool.UpdateDeltas (Time.deltaTime);

		if (moving) {
			float dx = m_Speed * EZObjectPools.EZObjectPool.getObjDelta () * FastSine.GetCos (m_Angle * Mathf.Deg2Rad, m_UseFastSine, m_UseHighPrecision); 
			float dy = m_Speed * EZObjectPools.EZObjectPool.getObjDelta () * FastSine.GetSin (m_Angle * Mathf.Deg2Rad, m_UseFastSine, m_UseHighPrecision);

			transform.position = new Vector3 (transform.position.x + dx, transform.position.y + dy, transform.position.z);
		}
	}


	/**
	 * SETTERS 
	 */

	public void setSpeed(float _speed){
		m_Speed=_speed;
	}
	public void setAngle(float _angle){
		m_Angle=_angle;
	}
	public void allowMove(bool _tf){
		moving=_tf;
	}

	/**
	 * GETTERS
	 */

	public float getSpeed(){
		return m_Speed;
	}
	public float getAngle(){
		return m_Angle;
	}
	public bool isMoving(){
		return moving;
	}

}
