/*
 * Runs a dropped weapon pickup on a timer: it falls under physics, blinks after m_FlashTime, and
 * disables itself at m_DieTime. Once it has existed for a second and its vertical speed is near
 * zero, it becomes kinematic and moves to the Default layer, which isGrounded reports.
 */
using UnityEngine;

public class WeaponPickup : MonoBehaviour {

	[SerializeField] private	int		m_WepNum = 2;
	[SerializeField] private	bool	m_FlashWhenDying = true;
	[SerializeField] private	float	m_FlashTime = 2.0f;
	[SerializeField] private	float	m_DieTime = 3.0f;
	[SerializeField] private 	float	m_FlashDelay = 0.15f;
	[SerializeField] private 	int		m_WeaponDamage = 1;

	private SpriteRenderer 	m_Sprite;
	private Rigidbody2D	   	m_Rigidbody;

	private float 			age = 0;
	private float 			flashTimePassed = 0;
	private bool			flashHidden = false;

	/// <summary>
	/// On the first enable Start has not run yet, so the cached components may be null and are
	/// skipped.
	/// </summary>
	void OnEnable(){
		age = 0;
		flashTimePassed = 0;
		flashHidden = false;
		if(m_Rigidbody != null){
			m_Rigidbody.isKinematic = false;
		}
		if(m_Sprite != null){
			m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1);
		}
		// Airborne pickups sit on this layer until the settle check in Update moves them.
		transform.gameObject.layer = LayerMask.NameToLayer("PhysicsGroundCheck");
	}

	// Use this for initialization
	void Start () {
		m_Sprite = GetComponent<SpriteRenderer>();
		m_Rigidbody = GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update () {
		EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);
		flashTimePassed += (EZObjectPools.EZObjectPool.getObjDelta());
		age += EZObjectPools.EZObjectPool.getObjDelta();

		// Alpha toggles every m_FlashDelay once age passes m_FlashTime: with the defaults,
		// blinking starts at 2 and gives about six toggles before the disable at 3.
		if(m_FlashWhenDying && age >= m_FlashTime && flashTimePassed >= m_FlashDelay){
			if(flashHidden){
				m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1);
				flashHidden = false;
			}
			else{
				m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 0);
				flashHidden = true;
			}
			flashTimePassed = 0;
		}
		if(age >= m_DieTime){
			gameObject.SetActive(false);
		}

		//Air check
		if(age >= 1.0f ){
			// Vertical speed strictly between -0.01 and 0.01 after the first second counts as
			// landed.
			if(m_Rigidbody.velocity.y > -0.01f){
				if(m_Rigidbody.velocity.y < 0.01f){
					m_Rigidbody.isKinematic = true;
					transform.gameObject.layer = LayerMask.NameToLayer("Default");
				}
			}
		}

	}

#region Accessor Functions
	public int GetWepNum(){
		return m_WepNum;
	}
	public float GetVelY() {
		return m_Rigidbody.velocity.y;
	}
	/// <summary>
	/// Fetches the Rigidbody2D itself because this can be called before Start has cached it.
	/// </summary>
	public void SetVel(float _x, float _y) {
		if(m_Rigidbody == null){
			m_Rigidbody = GetComponent<Rigidbody2D>();
		}
		m_Rigidbody.velocity = new Vector2(_x, _y);
	}
	/// <summary>
	/// Reads as grounded once the settle check in Update has made the body kinematic.
	/// </summary>
	public bool isGrounded(){
		return m_Rigidbody.isKinematic;
	}
	public int getDamage() {
		return m_WeaponDamage;
	}
#endregion
}
