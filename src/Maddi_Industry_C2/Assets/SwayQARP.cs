/*
 * Swings an object about z, following one of two angle curves in turn. Each curve is a quadratic
 * Bézier that GetQarp evaluates as currT goes from 0 to 1. After a curve ends, the object holds
 * that curve's end angle for a wait, then switches to the other curve. Start picks the speed and
 * wait, either at random between min and max or as the max values, and the max setters pick them
 * again. LateUpdate compares the min and max fields to cached copies, so inspector edits go
 * through the setters. Motion stops while m_OnScreen is false, which the visibility callbacks
 * control.
 */
using UnityEngine;
using EZObjectPools;

public class SwayQARP : MonoBehaviour
{
	[SerializeField] private bool m_SwayAtStart = false;
	[SerializeField] private bool m_StartReversed = false;
	[SerializeField] private bool m_AnglesAreOffsets = false;
	[SerializeField] private float m_MaxTSpd = 0.5f;
	[SerializeField] private float m_MinTSpd = 0.01f;
	[SerializeField] private float m_MaxWaitTime = 0.2f;
	[SerializeField] private float m_MinWaitTime = 0.01f;
	[SerializeField] private bool m_Randomized = true;
	[SerializeField] private Vector3 m_ForwardAngles = new Vector3(0.0f, 0.0f, 0.0f);
	[SerializeField] private Vector3 m_ReverseAngles = new Vector3(0.0f, 0.0f, 0.0f);
	[SerializeField] private bool m_PauseOffScreen = true;
	/// <summary>
	/// Added to every computed angle; it is 0 unless m_AnglesAreOffsets is set, and in that case
	/// the curve angles become offsets from the starting z rotation.
	/// </summary>
	private float startAngle;
	private bool m_OnScreen = false;
	private bool movFwd = true;
	private float m_LastMaxTSpd;
	private float m_LastMaxWaitTime;
	private float m_LastMinTSpd;
	private float m_LastMinWaitTime;
	private float m_TSpd;
	private float m_WaitTime;
	private float currT;
	private float currWait;

	void Start()
	{
		if (m_AnglesAreOffsets)
		{
			startAngle = transform.localRotation.eulerAngles.z;
		}
		if (m_StartReversed)
		{
			movFwd = false;
		}
		
		if (m_Randomized)
		{
			m_TSpd = Random.Range(m_MinTSpd, m_MaxTSpd);
			m_WaitTime = Random.Range(m_MinWaitTime, m_MaxWaitTime);
		}
		else
		{
			m_TSpd = m_MaxTSpd;
			m_WaitTime = m_MaxWaitTime;
		}

		m_LastMaxTSpd = m_MaxTSpd;
		m_LastMaxWaitTime = m_MaxWaitTime;
		m_LastMinTSpd = m_MinTSpd;
		m_LastMinWaitTime = m_MinWaitTime;

		SpriteRenderer m_SR = gameObject.GetComponent<SpriteRenderer>();
		// Objects without a SpriteRenderer start swaying right away instead of waiting for
		// OnBecameVisible.
		if (m_SwayAtStart || m_SR == null)
		{
			m_OnScreen = true;
		}
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
		EZObjectPool.UpdateDeltas(Time.deltaTime);

		if (m_OnScreen)
		{
			// A change to a min value is only recorded here; a new speed or wait is drawn only
			// when a max value changes.
			if (m_LastMinTSpd != m_MinTSpd)
			{
				SetMinTSpd(m_MinTSpd);
			}
			if (m_LastMaxTSpd != m_MaxTSpd)
			{
				SetMaxTSpd(m_MaxTSpd);
			}
			if (m_LastMinWaitTime != m_MinWaitTime)
			{
				SetMinWaitTime(m_MinWaitTime);
			}
			if (m_LastMaxWaitTime != m_MaxWaitTime)
			{
				SetMaxWaitTime(m_MaxWaitTime);
			}

			float sw = 0.0f;
			if (currT < 1)
			{
				if (movFwd)
				{
					sw = GetQarp(m_ForwardAngles.x, m_ForwardAngles.y, m_ForwardAngles.z, currT);
				}
				else
				{
					sw = GetQarp(m_ReverseAngles.x, m_ReverseAngles.y, m_ReverseAngles.z, currT);
				}
				// One sweep takes about 1/m_TSpd of getObjDelta time, so m_TSpd 0.5 gives 2. The
				// last step can push currT past 1; GetQarp clamps it, and the next frame snaps to
				// the end angle.
				currT +=  m_TSpd * EZObjectPool.getObjDelta();
			}
			else
			{
				if (movFwd)
				{
					sw = m_ForwardAngles.z; //the qarp angle is a pass through, idk of a better way to do this
				}
				else
				{
					sw = m_ReverseAngles.z; 
				}
				currT = 1;
				// When the hold reaches m_WaitTime, the direction flips and both currT and
				// currWait reset, so the other curve starts from T=0.
				if (currWait < m_WaitTime)
				{
					currWait += 1.0f * EZObjectPool.getObjDelta();
				}
				else
				{
					if (movFwd)
					{
						movFwd = false;
					}
					else
					{
						movFwd = true;
					}
					currWait = 0;
					currT = 0;
				}
			}

			transform.localRotation = Quaternion.Euler(0, 0, startAngle + sw);
		}
	}

	void OnBecameInvisible()
	{
		if (m_PauseOffScreen)
		{
			m_OnScreen = false;
		}
	}

	void OnBecameVisible()
	{
		m_OnScreen = true;
	}

	//quadratic bezier reduced into one parameter => QARP
	float GetQarp(float Start, float Mid, float End, float T)
	{
		if (T > 1)
		{
			T = 1;
		}
		return (Start + (Mid - Start)*T)
				+ ((Mid + (End - Mid)*T) - (Start + (Mid-Start)*T))*T;
	}

	public void SetRandomized(bool _tf)
	{
		m_Randomized = _tf;
	}

	public void SetMaxTSpd(float _tspd)
	{
		// The new speed is drawn using whatever the current minimum is.
		m_MaxTSpd = _tspd;
		if (m_Randomized)
		{
			m_TSpd = Random.Range(m_MinTSpd, m_MaxTSpd);
		}
		else
		{
			m_TSpd = m_MaxTSpd;
		}
		m_LastMaxTSpd = m_MaxTSpd;
	}

	public void SetMaxWaitTime(float _wt)
	{
		m_MaxWaitTime = _wt;
		if (m_Randomized)
		{
			m_WaitTime = Random.Range(m_MinWaitTime, m_MaxWaitTime);
		}
		else
		{
			m_WaitTime = m_MaxWaitTime;
		}
		m_LastMaxWaitTime = m_MaxWaitTime;
	}

	/// <summary>
	/// The new minimum only takes effect the next time SetMaxTSpd or SetMaxWaitTime runs.
	/// </summary>
	public void SetMinTSpd(float _tspd)
	{
		m_MinTSpd = _tspd;
		m_LastMinTSpd = m_MinTSpd;
	}

	public void SetMinWaitTime(float _wt)
	{
		m_MinWaitTime = _wt;
		m_LastMinWaitTime = m_MinWaitTime;
	}
}
