/*
 * Oscillates the object's local position along X or Y in a sine wave around its starting point,
 * using the FastSine helper and the shared pooled time delta. Start adds random extra period,
 * phase offset and magnitude, then sets the initial phase. Update advances the phase only while
 * the object counts as on screen, a flag the visibility callbacks toggle.
 */
using UnityEngine;

public class MoveSine : MonoBehaviour {

	[SerializeField] private bool m_MoveHorizontal = true;
	[SerializeField] private bool m_PauseOffScreen=true;
	[SerializeField] private bool m_UseFastSine=true;
	[SerializeField] private float m_Period=1.0f;
	[SerializeField] private float m_PeriodRandom=0;
	[SerializeField] private float m_Offset=0f;
	[SerializeField] private float m_OffsetRandom=0;
	[SerializeField] private float m_Magnitude=1f;
	[SerializeField] private float m_RandomMagnitude=0;
	[SerializeField] private bool m_MoveAtStart;
	[SerializeField] private bool m_UseHighPrecision;

	private Vector3 startPos;
	private float moveSine;
	private bool m_OnScreen;

	// Use this for initialization
	void Start () {
		startPos = transform.localPosition;

		// Each random amount only adds, ranging from 0 up to its absolute value, so the result
		// never falls below the base.
		if (Mathf.Abs (m_PeriodRandom) > 0f) {
			m_Period += UnityEngine.Random.Range(0f, Mathf.Abs (m_PeriodRandom));
		}
		if (Mathf.Abs (m_OffsetRandom) > 0f) {
			m_Offset += UnityEngine.Random.Range(0f, Mathf.Abs (m_OffsetRandom));
		}
		if (Mathf.Abs (m_RandomMagnitude) > 0f) {
			m_Magnitude += UnityEngine.Random.Range(0f, Mathf.Abs (m_RandomMagnitude));
		}

		// This reduces to m_Offset times 2π, so the offset is a fraction of a cycle: 0.25 gives
		// π/2, the sine peak.
		moveSine = m_Period*m_Offset/m_Period * Mathf.PI * 2f;
		moveSine = moveSine % (Mathf.PI*2);

		if (m_MoveHorizontal) {
			transform.localPosition=new Vector3 (startPos.x + (FastSine.GetSin(moveSine,m_UseFastSine,m_UseHighPrecision) * m_Magnitude), startPos.y, startPos.z);
		} else {
			transform.localPosition=new Vector3 (startPos.x, startPos.y + (FastSine.GetSin(moveSine,m_UseFastSine,m_UseHighPrecision) * m_Magnitude), startPos.z);
		}

		SpriteRenderer renderMe = GetComponent<SpriteRenderer> ();
		// Without a SpriteRenderer, movement starts at once; otherwise it waits for
		// OnBecameVisible unless m_MoveAtStart is set.
		if (m_MoveAtStart || renderMe==null) {
			m_OnScreen = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		EZObjectPools.EZObjectPool.UpdateDeltas (Time.deltaTime);

		if (m_OnScreen) {
			Vector3 original = transform.localPosition;

			// The phase advances 2π per period, and wrapping keeps it below 2π.
			moveSine += EZObjectPools.EZObjectPool.getObjDelta () / m_Period * Mathf.PI * 2f;
			moveSine = moveSine % (Mathf.PI*2);

			if (m_MoveHorizontal) {
				transform.localPosition = new Vector3 (startPos.x + (FastSine.GetSin (moveSine, m_UseFastSine, m_UseHighPrecision) * m_Magnitude), original.y, original.z);
			} else {
				transform.localPosition = new Vector3 (original.x, startPos.y + (FastSine.GetSin (moveSine, m_UseFastSine, m_UseHighPrecision) * m_Magnitude), original.z);
			}
		}
	}

	void OnBecameInvisible(){
		if (m_PauseOffScreen) {
			m_OnScreen = false;
		}
	}
	void OnBecameVisible(){
		m_OnScreen = true;
	}

	/// <summary>
	/// This uses Mathf.Sin directly, regardless of the FastSine setting.
	/// </summary>
	public float getCurrVal(){
		return Mathf.Sin (moveSine);
	}
}
