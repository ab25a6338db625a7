/*
 * Animates one weather particle whose visible part is a child named "sprite". The particle drifts
 * along a slow or fast angle, with a sine sway to the side and a sine tilt, until it lands on
 * ground or is marked dead. FixedUpdate sets the landed flag, and Update moves, ages and hides the
 * particle. The path is built up in internalX/Y. When m_Maddi_C2_Scroll is on, the path is shifted
 * by the tracked object's movement, scaled by 1 minus ratio. In that mode SetTrack must be called
 * first, because Update reads follow. Callers set up the particle through the SetupFX overloads
 * and poll or reset it through isDead, setDead and getAge.
 */
using UnityEngine;
using EZObjectPools;

public class WeatherFXObj : MonoBehaviour
{
	[SerializeField] bool m_Hit_Floor = false;
	[SerializeField] bool m_Fast_Fall = false;
	[SerializeField] LayerMask m_WhatIsGround;
	[SerializeField] float m_MaxSway = 10;
	[SerializeField] float m_SlowAngle = 320;
	[SerializeField] float m_FastAngle = 300;
	[SerializeField] float m_HorizontalSinePeriod = 2;
	[SerializeField] float m_HorizontalSineMagnitude = 10;
	[SerializeField] float m_AngleSinePeriod = 3;
	[SerializeField] bool m_Detect_On_Floor = true;
	[SerializeField] bool m_Age_Death = true;
	[SerializeField] float m_Age_Speed = 50;
	[SerializeField] float m_Age_Distance = 40;
	[SerializeField] bool m_Kill_Off_Screen = false;
	[SerializeField] bool m_Maddi_C2_Scroll = true;
	[SerializeField] float ratioX = 0.5f;
	[SerializeField] float ratioY;
	[SerializeField] float m_Age_LeftX = 100.0f;
	[SerializeField] float m_Age_RightX = 100.0f;
	[SerializeField] bool m_UseFastSine = true;
	[SerializeField] bool m_UseHighPrecision = false;
	/// <summary>
	/// Age starts at 100 and drops by m_Age_Speed per unit of delta. With the default 50, that is
	/// about 2 units of delta once aging applies.
	/// </summary>
	private float m_Age = 100;
	private float m_StartX;
	private float m_StartY;
	private Transform m_Sprite;
	private SpriteRenderer m_SpriteSR;
	private GameObject follow;
	private float internalX;
	private float internalY;
	private float offsetX;
	private float offsetY;
	private float startTrackX;
	private float startTrackY;
	private float horizSine = 0;
	private float angleSine = 0;
	private float m_AngleSineMagnitude = 10;
	private bool m_isDead = false;


	// Use this for initialization
	void Start ()
	{
		m_StartX = transform.position.x;
		m_StartY = transform.position.y;
		// Both this object and the child need a SpriteRenderer. The child copies the parent's
		// sorting layer, order and tint.
		m_Sprite = transform.Find("sprite");
		m_SpriteSR = m_Sprite.transform.gameObject.GetComponent<SpriteRenderer>();
		SpriteRenderer parentSprite = gameObject.GetComponent<SpriteRenderer>();
		m_SpriteSR.sortingLayerID = parentSprite.sortingLayerID;
		m_SpriteSR.sortingOrder= parentSprite.sortingOrder;
		m_SpriteSR.color = parentSprite.color;
	}

	void FixedUpdate()
	{
		// After landing, the check stops; only a SetupFX overload that takes mHitFloor can clear
		// the flag.
		if ((m_isDead == false) && (m_Hit_Floor == false) && (m_Detect_On_Floor == true))
		{
			// Probes a circle of radius 0.1 at the pivot. Any solid collider on the mask that
			// lacks the excluded tags counts as floor.
			Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position,0.1f, m_WhatIsGround);
			for (int i = 0; i < colliders.Length; i++)
			{
				//ignore triggers, pushable blocks (because angle can make it contact block and ground eventually), player (don't be hurt or stopped by ugly sprites, you are a machine)
				if ((colliders[i].isTrigger == false) && (colliders[i].tag != "PushableBlock") && (colliders[i].tag != "Player") && (colliders[i].tag != "Enemy"))
				{
					m_Hit_Floor = true;
					break;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		EZObjectPool.UpdateDeltas(Time.deltaTime);

		if (m_isDead == false)
		{
			// Shows the sprite again if setDead(false) brings a hidden particle back.
			if (m_SpriteSR.enabled == false)
			{
				m_SpriteSR.enabled = true;
			}

			// With m_Detect_On_Floor off, the particle keeps moving even if m_Hit_Floor was passed
			// in as true.
			if ((m_Hit_Floor == false) || (m_Detect_On_Floor == false))
			{
				float mAngle;
				float m_Speed;
				if (m_Fast_Fall == false)
				{
					mAngle = m_SlowAngle;
					// m_MaxSway grows every moving frame, and the periods below lengthen by 0.5
					// per unit of delta. The longer the particle falls, the wider and slower its
					// sway becomes.
					m_MaxSway += (Random.Range(0.0f, 3.0f) * 0.2f) * EZObjectPool.getObjDelta();
					m_Speed = (Random.Range(0.0f, 16.0f) + 45.0f) * EZObjectPool.getObjDelta();
				}
				else
				{
					mAngle = m_FastAngle;
					m_MaxSway += (Random.Range(0.0f, 6.0f) * 0.2f) * EZObjectPool.getObjDelta();
					m_Speed = (Random.Range(0.0f, 5.0f) + 45.0f) * EZObjectPool.getObjDelta();
				}
				// Example for a slow fall: the random term gives 45–61 per unit of delta, and
				// multiplying by 0.2 gives 9–12.2. The vertical part is then scaled again by ca35
				// (0.4).
				m_Speed = m_Speed * 0.2f;
				//handle converting standard speed to c2 style speed
				//note this does not take speed ratio into account so if there are large speed changes use the property instead
				float ca35 = 0.4f; //speed_ratio (of 70/175) for: C:35 --> A:11 65X
				float cabyratio = 0.01f; //magnitude for sine adjusted with one line each comment for A:65*Ratio,C:89*Ratio,D:118*Ratio
				// These magnitudes are recalculated from m_MaxSway each frame, so the mHorzMag and
				// mAngMag passed to SetupFX are overwritten on the first moving frame. With
				// m_MaxSway 10, the side amplitude is 0.1 and the tilt is 18 degrees.
				m_HorizontalSineMagnitude = m_MaxSway * cabyratio;
				m_AngleSineMagnitude = m_MaxSway * 1.8f;
				m_HorizontalSinePeriod += 0.5f * EZObjectPool.getObjDelta();
				m_AngleSinePeriod += 0.5f * EZObjectPool.getObjDelta();

				// Each phase advances by 2π over one period and wraps at 2π, which keeps the
				// FastSine input between 0 and 2π.
				horizSine += (EZObjectPool.getObjDelta() / m_HorizontalSinePeriod) * Mathf.PI * 2.0f;
				horizSine = horizSine % (Mathf.PI * 2.0f);
				angleSine += (EZObjectPool.getObjDelta() / m_AngleSinePeriod) * Mathf.PI * 2.0f;
				angleSine = angleSine % (Mathf.PI * 2.0f);
				float mAngleSine = FastSine.GetSin(angleSine, m_UseFastSine, m_UseHighPrecision) * m_AngleSineMagnitude;
				float mHorzSine = FastSine.GetSin(horizSine, m_UseFastSine, m_UseHighPrecision) * m_HorizontalSineMagnitude;
				m_Sprite.transform.localRotation = Quaternion.Euler(0, 0, mAngleSine);
				float newX = internalX + mHorzSine + (m_Speed * FastSine.GetCos((mAngle * Mathf.Deg2Rad), m_UseFastSine, m_UseHighPrecision));
				float newY = internalY - ((m_Speed * ca35) * FastSine.GetSin((mAngle * Mathf.Deg2Rad), m_UseFastSine, m_UseHighPrecision));
				if (m_Maddi_C2_Scroll)
				{
					// The shift is measured from the tracked object's position at SetTrack. A
					// ratio of 0.5 moves the particle half as far as the tracked object, 1 leaves
					// it fixed in the world, and ratioY's code default of 0 makes it follow fully
					// on that axis.
					float distTravelX = follow.transform.position.x - startTrackX;
					float distTravelY = follow.transform.position.y - startTrackY;
					transform.position = new Vector3(newX + (distTravelX * (1-ratioX)), newY + (distTravelY * (1-ratioY)), transform.position.z);
				}
				else
				{
					transform.position = new Vector3(newX, newY, transform.position.z);
				}

				// Only the path before scrolling is stored, so the scroll shift is recalculated
				// each frame rather than added up over frames.
				internalX = newX;
				internalY = newY;
			}

			if (m_Age_Death == true)
			{
				// On the floor, age drains every frame whether or not the particle is visible. Off
				// screen beyond its bounds, it drains as well, so both can apply in the same
				// frame.
				if (m_Hit_Floor == true)
				{
					m_Age -= m_Age_Speed * EZObjectPool.getObjDelta();
				}
				
				if (m_SpriteSR.isVisible == false)
				{
					// The bounds are m_Age_Distance below the start point, or m_Age_LeftX /
					// m_Age_RightX to either side of it.
					if ((transform.position.y <= (m_StartY - m_Age_Distance)) || (transform.position.x <= (m_StartX - m_Age_LeftX)) || (transform.position.x >= (m_StartX + m_Age_RightX)))
					{
						m_Age -= m_Age_Speed * EZObjectPool.getObjDelta();
					}
				}
				
				if (m_Age <= 0)
				{
					m_isDead = true;
				}
			}

		}
		else
		{
			// A dead particle's GameObject stays active; only the sprite is hidden and nothing
			// moves.
			if (m_SpriteSR.enabled == true)
			{
				m_SpriteSR.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Unlike death by age, this marks the particle dead as soon as no camera renders it.
	/// </summary>
	void OnBecameInvisible()
	{
		if (m_Kill_Off_Screen == true)
		{
			m_isDead = true;
		}
	}
	
	/// <summary>
	/// Resets age and the start point. In non-scroll mode it also seeds the path from the current
	/// position; in scroll mode SetTrack does that seeding.
	/// </summary>
	public void SetupFX(bool mFastFall)
	{
		m_Age = 100;
		m_StartX = transform.position.x;
		m_StartY = transform.position.y;
		m_Fast_Fall = mFastFall;
		
		if (m_Maddi_C2_Scroll == false)
		{
			internalX = transform.position.x;
			internalY = transform.position.y;
		}
	}

	public void SetupFX(bool mFastFall, bool madScroll)
	{
		m_Age = 100;
		m_StartX = transform.position.x;
		m_StartY = transform.position.y;
		m_Fast_Fall = mFastFall;
		m_Maddi_C2_Scroll = madScroll;
		
		if (m_Maddi_C2_Scroll == false)
		{
			internalX = transform.position.x;
			internalY = transform.position.y;
		}
	}
	
	/// <summary>
	/// mAX sets only the downward aging distance; m_Age_LeftX and m_Age_RightX keep their inspector
	/// values.
	/// </summary>
	public void SetupFX(bool mHitFloor, bool mFastFall, float mSway, float mSlowAng, float mFastAng, float mHorzPeriod, float mHorzMag, float mAngPeriod, float mAngMag, bool mDetectFloor, bool mAD, float mAS, float mAX, bool mKOS, bool madScroll)
	{
		m_Age = 100;
		m_StartX = transform.position.x;
		m_StartY = transform.position.y;
		m_Hit_Floor = mHitFloor;
		m_Fast_Fall = mFastFall;
		m_MaxSway = mSway;
		m_SlowAngle = mSlowAng;
		m_FastAngle = mFastAng;
		m_HorizontalSinePeriod = mHorzPeriod;
		m_HorizontalSineMagnitude = mHorzMag;
		m_AngleSinePeriod = mAngPeriod;
		m_AngleSineMagnitude = mAngMag;
		m_Detect_On_Floor = mDetectFloor;
		m_Age_Death = mAD;
		m_Age_Speed = mAS;
		m_Age_Distance = mAX;
		m_Kill_Off_Screen = mKOS;
		m_Maddi_C2_Scroll = madScroll;
		
		if (m_Maddi_C2_Scroll == false)
		{
			internalX = transform.position.x;
			internalY = transform.position.y;
		}
	}

	/// <summary>
	/// Same as the previous overload, but also replaces the ground layer mask that FixedUpdate
	/// uses.
	/// </summary>
	public void SetupFX(bool mHitFloor, bool mFastFall, float mSway, float mSlowAng, float mFastAng, float mHorzPeriod, float mHorzMag, float mAngPeriod, float mAngMag, LayerMask lmGround, bool mDetectFloor, bool mAD, float mAS, float mAX, bool mKOS, bool madScroll)
	{
		m_Age = 100;
		m_StartX = transform.position.x;
		m_StartY = transform.position.y;
		m_Hit_Floor = mHitFloor;
		m_Fast_Fall = mFastFall;
		m_MaxSway = mSway;
		m_SlowAngle = mSlowAng;
		m_FastAngle = mFastAng;
		m_HorizontalSinePeriod = mHorzPeriod;
		m_HorizontalSineMagnitude = mHorzMag;
		m_AngleSinePeriod = mAngPeriod;
		m_AngleSineMagnitude = mAngMag;
		m_WhatIsGround = lmGround;
		m_Detect_On_Floor = mDetectFloor;
		m_Age_Death = mAD;
		m_Age_Speed = mAS;
		m_Age_Distance = mAX;
		m_Kill_Off_Screen = mKOS;
		m_Maddi_C2_Scroll = madScroll;
		
		if (m_Maddi_C2_Scroll == false)
		{
			internalX = transform.position.x;
			internalY = transform.position.y;
		}
	}
	
	/// <summary>
	/// Records the tracked object's current position as the zero point for the scroll shift, and
	/// starts the path at this object's current position.
	/// </summary>
	public void SetTrack(GameObject trk)
	{
		follow = trk;
		offsetX = transform.position.x - follow.transform.position.x;
		offsetY = transform.position.y - follow.transform.position.y;
		startTrackX = follow.transform.position.x;
		startTrackY = follow.transform.position.y;
		internalX = transform.position.x;
		internalY = transform.position.y;
	}
	
	public void setDead(bool _tf)
	{
		m_isDead = _tf;
	}
	
	public bool isDead()
	{
		return m_isDead;
	}
	
	/// <summary>
	/// Moves only the transform; internalX/Y keep their old values, so the next moving frame
	/// continues from the stored path.
	/// </summary>
	public void setPosition(Vector3 _pos)
	{
		transform.position = _pos;
	}
	
	public Vector3 getPosition()
	{
		return transform.position;
	}

	public float getAge()
	{
		return m_Age;
	}
}
