/*
 * Moves the object along a quadratic curve from its starting point, through a mid offset, to an
 * end offset, taking m_LobSpeed units of pooled object time. OnEnable resets the lob and can snap
 * the object back to the position under its parent that Awake captured. Update then samples the
 * curve, advances time, and may deactivate the object when the curve completes or the object
 * leaves view.
 */
using UnityEngine;

public class MoveQARP : MonoBehaviour {

	[SerializeField] private float m_LobSpeed=1.5f;
	[SerializeField] private Vector3 midOffset = new Vector3 (10, 5, 0);
	[SerializeField] private Vector3 endOffset = new Vector3 (20, -10, 0);
	[SerializeField] private bool m_DestroyOnSolid=true;
	[SerializeField] private bool m_ActuallyDisable=false;

	[SerializeField] private bool m_RelativeToParent=true;

	private Vector3 mOff;
	private Vector3 eOff;
	private float m_QarpTime;

	private Vector3 startLob;
	private Vector3 startOff;

	/// <summary>
	/// Awake runs before the first OnEnable, so the local offset is captured before ResetLob uses
	/// it.
	/// </summary>
	void Awake(){
		if (m_RelativeToParent) {
			startOff=transform.localPosition;
		}
	}

	void OnEnable () {
		ResetLob ();
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		EZObjectPools.EZObjectPool.UpdateDeltas (Time.deltaTime);


		float dx = 0f;
		float dy = 0f;

		// The curve is computed from zero and added to startLob, so both offsets are relative to
		// the lob's start.
		Vector3 result = GetV3Qarp (Vector3.zero, mOff, eOff, m_QarpTime);
		dx = result.x;
		dy = result.y;

		// Dividing by m_LobSpeed means T reaches 1 after that much object time, and the position
		// then holds at the end offset.
		m_QarpTime += EZObjectPools.EZObjectPool.getObjDelta () / m_LobSpeed;

		transform.position = new Vector3(startLob.x + dx,startLob.y+dy,transform.position.z);

		if (m_QarpTime >= 1f && m_ActuallyDisable) {
			gameObject.SetActive (false);
		}
	}

	void OnBecameInvisible(){
		if (m_ActuallyDisable) {
			gameObject.SetActive (false);
		}
	}


	/// <summary>
	/// Quadratic interpolation that blends two linear steps; only a T above 1 is clamped.
	/// </summary>
	float GetQarp(float Start, float Mid, float End, float T)
	{
		if(T>1)
		{
			T = 1;
		}

		// For the default x offsets (start 0, mid 10, end 20) at T 0.5: 5 + (15 - 5) * 0.5 = 10.
		return Start+(Mid-Start)*T+((Mid+(End-Mid)*T)-(Start+(Mid-Start)*T))*T;
		//The above code is the same as: A+(B-A)*T+(B+(C-B)*T-(A+(B-A)*T))*T
	}
	Vector2 GetV2Qarp(Vector2 Start, Vector2 Mid, Vector2 End, float T)
	{
		Vector2 value = new Vector2 (0, 0);
		if(T>1)
		{
			T = 1;
		}
		value.x = Start.x+(Mid.x-Start.x)*T+((Mid.x+(End.x-Mid.x)*T)-(Start.x+(Mid.x-Start.x)*T))*T;
		value.y = Start.y+(Mid.y-Start.y)*T+((Mid.y+(End.y-Mid.y)*T)-(Start.y+(Mid.y-Start.y)*T))*T;

		return value;
		//The above code is the same as: A+(B-A)*T+(B+(C-B)*T-(A+(B-A)*T))*T
	}
	Vector3 GetV3Qarp(Vector3 Start, Vector3 Mid, Vector3 End, float T)
	{
		Vector3 value = new Vector3 (0, 0, 0);
		if(T>1)
		{
			T = 1;
		}
		value.x = Start.x+(Mid.x-Start.x)*T+((Mid.x+(End.x-Mid.x)*T)-(Start.x+(Mid.x-Start.x)*T))*T;
		value.y = Start.y+(Mid.y-Start.y)*T+((Mid.y+(End.y-Mid.y)*T)-(Start.y+(Mid.y-Start.y)*T))*T;
		value.z = Start.z+(Mid.z-Start.z)*T+((Mid.z+(End.z-Mid.z)*T)-(Start.z+(Mid.z-Start.z)*T))*T;

		return value;
		//The above code is the same as: A+(B-A)*T+(B+(C-B)*T-(A+(B-A)*T))*T
	}

	public void ResetLob(){
		mOff = midOffset;
		eOff = endOffset;
		m_QarpTime = 0;

		// The relative mode needs a parent; it places the object at the parent's position plus the
		// local offset captured in Awake.
		if (m_RelativeToParent) {
			transform.position=transform.parent.position + startOff;
		}

		startLob = transform.position;
	}
}
