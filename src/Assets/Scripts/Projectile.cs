/*
 * Moves a pooled projectile each frame in one of three ways: a straight line in one of four
 * directions, a straight line at an angle, or a lobbed curve measured from its start point. It is
 * switched off when it hits ground or walls, leaves the screen after being seen, lands, times out
 * or shrinks. OnEnable resets state on reactivation, and ProjectileSetup runs again on the first
 * Update after that, so values a shooter sets in between are applied. A hit effect is taken from a
 * shared pool named by m_BrokenPoolName, and the m_SpawnedBorkObj flag stops a second one from
 * being spawned by Update, the collision handler, forceKill or OnDisable.
 */
using UnityEngine;

public class Projectile : MonoBehaviour 
{
	[SerializeField] private	int		m_Damage = 1;
	[SerializeField] private	float	m_MaxSpeed = 30.0f;
	[SerializeField] private	bool	m_IsEnemy = false;
	[SerializeField] private	bool	m_IsMagic = false;

	[SerializeField] private 	bool 	m_DestroyOnGround  = true;
	[SerializeField] private 	bool 	m_DestroyOnWalls   = true;

	[SerializeField] private	bool 	m_IsLobbed   = false;
	[SerializeField] private	float	m_LobSpeed   = 1.5f;
	/// <summary>
	/// These are offsets from the start point, not world positions: with the defaults the lob bends
	/// toward (10,5) and ends at (20,-10) relative to where it began.
	/// </summary>
	[SerializeField] private	Vector3 midOffset   = new Vector3(10f, 5f, 0f);
	[SerializeField] private	Vector3 endOffset   = new Vector3(20f, -10f, 0f);

	[SerializeField] private 	bool 	m_SpawnBrokenOnDie = true;
	[SerializeField] private	string	m_BrokenPoolName   = "WeaponHit";

	/// <summary>
	/// Direction codes 0 right, 1 left, 2 up, 3 down; any other value gets no rotation in
	/// ProjectileSetup and no motion in Update unless angle or lob mode is on.
	/// </summary>
	[SerializeField] private	int 	m_Dir = 0;

	[SerializeField] private	bool 	m_UseAngle = false;
	[SerializeField] private	float	m_Angle = 0;
	[SerializeField] private 	bool 	m_UseFastSine = true;
	[SerializeField] private 	bool 	m_UseHighPrecision = false;

	[SerializeField] private	bool 	m_CapYOff = false;
	[SerializeField] private 	float 	m_YOffLimit = 20.0f;

	[SerializeField] private	bool 	m_DieAfterTime = false;
	[SerializeField] private 	float 	m_DieTime = 1f;

	[SerializeField] private	bool 	m_DieAfterMinWidth = false;
	[SerializeField] private	bool 	m_DieAfterMinHeight = false;
	[SerializeField] private 	float 	m_MinWidth = 0.05f;
	[SerializeField] private 	float 	m_MinHeight = 0.05f;

	/// <summary>
	/// Working copies of the offsets; they are refreshed from midOffset/endOffset only in OnEnable
	/// and ProjectileSetup, so setMidOff/setEndOff take effect at the next of those.
	/// </summary>
	private Vector3 	 		mOff;
	private Vector3 	 		eOff;
	private SpriteRenderer 		m_Sprite;
	private Vector3 	 		startLob;
	/// <summary>
	/// Curve parameter running from 0 toward 1; once it reaches 1 the lobbed projectile is
	/// disabled.
	/// </summary>
	private float		 		m_QarpTime = 0.0f;

	private Transform 			m_HitPoint;
	private EZObjectPools.EZObjectPool 	brokePool;
	private bool 				m_SpawnedBorkObj = false;
	private float				timeOfFlight;
	private bool				specialMagicNoHitMarker = false;

	private PlatformerWeapon 	m_Platform;

	private GameObject 			hitDetect;
	private KillParent 			parentKillScript;

	/// <summary>
	/// Set once the renderer has been on screen; it gates both the off-screen disable and the hit
	/// effect in OnDisable, so a projectile spawned off-screen is not removed before it has been
	/// seen.
	/// </summary>
	private bool				wasVisible = false;
	private bool				wasSetup = false;

	/// <summary>
	/// Set by useAngle/setLobbed only when they switch a mode on from off, so the next OnEnable
	/// turns that mode back off and a recycled projectile does not keep a mode one shooter gave it.
	/// </summary>
	private bool				m_ResetUseAngle = false;
	private bool				m_ResetUseLob = false;

	//If projectile is turned back on, reset where it starts the sequence.
	void OnEnable(){
		mOff = midOffset;
		eOff = endOffset;
		m_QarpTime = 0.0f;
		m_SpawnedBorkObj = false;
		wasVisible = false;
		// A mirrored (negative X) scale is made positive; facing comes from rotation and flipY in
		// ProjectileSetup instead.
		Vector3 temp = transform.localScale;
		if(temp.x < 0){
			temp.x *= -1;
		}
		transform.localScale = temp;

		if(m_ResetUseAngle){
			m_UseAngle = false;
			m_ResetUseAngle = false;
		}
		if(m_ResetUseLob){
			m_IsLobbed = false;
			m_ResetUseLob = false;
		}
		timeOfFlight = 0f;
		specialMagicNoHitMarker = false;
		wasSetup = false;
	}

	// Use this for initialization
	void Start () {
		// The PlatformerWeapon, when present, stays disabled until the first horizontal frame in
		// Update hands movement to it.
		m_Platform = GetComponent<PlatformerWeapon>();
		if(m_Platform != null){
			m_Platform.enabled = false;
		}

		// Optional child used as the spawn point for the hit effect; without it the projectile's
		// own position is used.
		m_HitPoint = transform.Find("WepHit");

		Transform  temp = transform.Find("HitDetect");
		if(temp != null){
			hitDetect = temp.gameObject;
		}
		if(hitDetect != null){
			parentKillScript = hitDetect.GetComponent<KillParent>();
		}

		// startLob is provisional here; ProjectileSetup overwrites it on the first Update.
		m_Sprite = GetComponent<SpriteRenderer>();
		startLob = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);

		// The shared pool is looked up again each frame until it exists.
		if(m_SpawnBrokenOnDie && brokePool == null){
			brokePool = EZObjectPools.EZObjectPool.GetSharedPool(m_BrokenPoolName);
		}

		//Delayed a frame because rotating before can have issues
		if(!wasSetup){
			ProjectileSetup();
			wasSetup = true;
		}

		//Base speed
		float spd = m_MaxSpeed * EZObjectPools.EZObjectPool.getObjDelta();
		float moveX = 0;
		float moveY = 0;

		//Check for direction
		if(m_UseAngle){
			// Angle mode rewrites the Z rotation every frame and moves by cos/sin of the angle in
			// radians: at 90 degrees all motion is +Y, at 180 all -X.
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, (m_Angle) );
			moveX = spd * FastSine.GetCos(m_Angle * Mathf.Deg2Rad, m_UseFastSine, m_UseHighPrecision);
			moveY = spd * FastSine.GetSin(m_Angle * Mathf.Deg2Rad, m_UseFastSine, m_UseHighPrecision);
		}
		else if(!m_IsLobbed){
			if(m_Dir == 0 || m_Dir == 1){
				moveX = spd;
				//Right projectiles move right. Left projectiles move left.
				if(m_Dir == 1){
					moveX *= -1;
				}
				if(m_Platform != null){
					if(!m_Platform.enabled){
						m_Platform.enabled = true;
					}
					// Only the sign of the move is passed on, and the direct move is zeroed so the
					// projectile is not moved twice.
					Vector2 tempMove = new Vector2(Mathf.Sign(moveX), 0);
					m_Platform.Input(tempMove, false, false);
					moveX = 0;
					moveY = 0;
				}
			}
			if(m_Dir == 2 || m_Dir == 3){
				moveY = spd;
				//Ceiling projectile want to move up. Floor projectiles move down.
				if(m_Dir == 3){
					if(!m_UseAngle){
						moveY *= -1;
					}
				}
			}
		}
		else if(m_IsLobbed){
			// The lob offset is absolute from startLob, not accumulated, and is evaluated before T
			// advances, so the first frame sits on the start point.
			Vector3 LobQarp = GetV3Qarp(Vector3.zero, mOff, eOff, m_QarpTime);
			moveX = LobQarp.x;
			moveY = LobQarp.y;

			// Each frame adds delta/m_LobSpeed, so the flight lasts m_LobSpeed units of pool
			// delta: with 1.5 it finishes after a total delta of 1.5.
			m_QarpTime += EZObjectPools.EZObjectPool.getObjDelta() / m_LobSpeed;

			// The sign of the limit picks the side: a positive limit caps upward offset (25
			// becomes 20 with a limit of 20), while zero or negative is a floor (-10 becomes -5
			// with a limit of -5).
			if(m_CapYOff){
				if(m_YOffLimit > 0){
					if(moveY > m_YOffLimit){
						moveY = m_YOffLimit;
					}
				}
				else{
					if(moveY < m_YOffLimit){
						moveY = m_YOffLimit;
					}
				}
			}
		}

		//Projectiles whose attacker is dead are removed
		if(parentKillScript != null && parentKillScript.isKilled()){
			this.forceKill();
		}

		if(!m_IsLobbed){
			transform.position = new Vector3( transform.position.x + moveX,
											  transform.position.y + moveY,
											  transform.position.z );
		}
		else{
			// Lobbed placement is absolute from startLob; the straight modes add to the current
			// position.
			transform.position = new Vector3( startLob.x + moveX,
											  startLob.y + moveY,
											  transform.position.z );
		}



		// Landing: the lob spawns its hit effect at the end of the curve and turns off.
		if(m_IsLobbed && m_QarpTime >= 1){
			if(m_SpawnBrokenOnDie && !m_SpawnedBorkObj && brokePool != null){
				if(m_HitPoint != null){
					brokePool.TryGetNextObject(m_HitPoint.position, Quaternion.identity);
				}
				else{
					brokePool.TryGetNextObject( transform.position, Quaternion.identity);
				}
				m_SpawnedBorkObj = true;
			}

			gameObject.SetActive(false);
		}


		timeOfFlight += (1f * EZObjectPools.EZObjectPool.getObjDelta());
		// Width and height checks also require some flight time, so they cannot fire on a frame
		// where no delta has passed since activation.
		if( (m_DieAfterTime && (timeOfFlight > m_DieTime)) ||
			(m_DieAfterMinWidth && ((transform.localScale.x <= m_MinWidth ) && (timeOfFlight > 0f))  ) ||
			(m_DieAfterMinHeight && ((transform.localScale.y <= m_MinHeight ) && (timeOfFlight > 0f))  )  ){
			// Both flags are set so that OnDisable spawns no effect and plays no break sound for
			// an expired projectile.
			m_SpawnedBorkObj = true;
			specialMagicNoHitMarker = true;
			gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Reapplies offsets, restarts the curve, sets rotation and flip for m_Dir, and captures the
	/// current position as the lob start. It runs on the first Update, from forceReset and at the
	/// end of each configProjectile, so startLob is wherever the projectile stood at the most
	/// recent call.
	/// </summary>
	void ProjectileSetup(){
		//Force cancel oddities - recycled projectiles
		mOff = midOffset;
		eOff = endOffset;
		m_QarpTime = 0.0f;
		m_SpawnedBorkObj = false;

		Vector3 temp = transform.localScale;
		if(temp.x < 0){
			temp.x *= -1;
		}
		transform.localScale = temp;

		if(m_Sprite == null){
			m_Sprite = GetComponent<SpriteRenderer>();
		}
		if(m_Dir == 0){
			transform.localRotation = Quaternion.Euler(0,0,0);
			m_Sprite.flipY = false;
		}
		if(m_Dir == 1){
			// A 180 degree turn would show the sprite upside down; flipY rights it, and the same
			// applies at 270.
			transform.localRotation = Quaternion.Euler(0,0,180);
			m_Sprite.flipY = true;
		}
		if(m_Dir == 2){
			transform.localRotation = Quaternion.Euler(0,0,90);
			m_Sprite.flipY = false;
		}
		if(m_Dir == 3){
			transform.localRotation = Quaternion.Euler(0,0,270);
			m_Sprite.flipY = true;
		}

		startLob = transform.position;

		// The HitDetect child is turned back on here if it is inactive.
		if(hitDetect != null && !(hitDetect.activeInHierarchy) ){
			hitDetect.SetActive(true);
		}
	}

	void OnBecameVisible(){
		wasVisible = true;
	}

	/// <summary>
	/// Leaving the screen after being seen marks the effect as spawned before disabling, so nothing
	/// is spawned off-screen.
	/// </summary>
	void OnBecameInvisible(){
		if(wasVisible){
			m_SpawnedBorkObj = true;
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs on every deactivation path. It notifies KillParent, then spawns the effect and break
	/// sound only for a projectile that was seen, did not expire, and has not spawned one yet.
	/// </summary>
	void OnDisable(){
		if(parentKillScript != null){
			parentKillScript.GotKilled();
		}

		if(wasVisible && brokePool != null && !specialMagicNoHitMarker && !m_SpawnedBorkObj){
			if(m_HitPoint != null){
				brokePool.TryGetNextObject(m_HitPoint.position, Quaternion.identity);
			}
			else{
				brokePool.TryGetNextObject( transform.position, Quaternion.identity);
			}
			//break SFX also
			AppMaster.OnWeaponBreak();
			m_SpawnedBorkObj = true;
		}
	}

	/// <summary>
	/// Ground and wall checks are independent; each is skipped when its destroy flag is off.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collision){
		if(collision.gameObject.layer == LayerMask.NameToLayer("AnyGrounds") && m_DestroyOnGround){
			if(parentKillScript != null){
				parentKillScript.GotKilled();
			}
			if(m_SpawnBrokenOnDie && !m_SpawnedBorkObj && brokePool != null){
				if(m_HitPoint != null){
					brokePool.TryGetNextObject(m_HitPoint.position, Quaternion.identity);
				}
				else{
					brokePool.TryGetNextObject( transform.position, Quaternion.identity);
				}
				m_SpawnedBorkObj = true;
			}

			gameObject.SetActive(false);
		}

		if(collision.gameObject.layer == LayerMask.NameToLayer("Walls") && m_DestroyOnWalls){
			if(parentKillScript != null){
				parentKillScript.GotKilled();
			}
			if(m_SpawnBrokenOnDie && !m_SpawnedBorkObj && brokePool != null){
				if(m_HitPoint != null){
					brokePool.TryGetNextObject(m_HitPoint.position, Quaternion.identity);
				}
				else{
					brokePool.TryGetNextObject( transform.position, Quaternion.identity);
				}
				m_SpawnedBorkObj = true;
			}

			gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Quadratic Bezier as a lerp of two lerps (Start to Mid, Mid to End). Start 0, Mid (10,5), End
	/// (20,-10) at T 0.5 gives (10,0), and T 1 gives End. T above 1 is clamped; negative T is not.
	/// </summary>
	float GetQarp(float Start, float Mid, float End, float T){
		if(T > 1.0f){
			T = 1.0f;
		}
		return Start + (Mid - Start) * T + (((Mid) + ((End) - (Mid)) * T) - 
		       (Start + (Mid - Start) * T)) * T; 
	}
	
	/// <summary>
	/// Same curve per component for 2D vectors.
	/// </summary>
	Vector2 GetV2Qarp(Vector2 Start, Vector2 Mid, Vector2 End, float T){
		Vector2 tempV = new Vector2(0,0);
		
		if(T > 1.0f){
			T = 1.0f;
		}
		
		tempV.x = Start.x + (Mid.x - Start.x) * T + (((Mid.x) + ((End.x) - (Mid.x)) * T) - 
		                                             (Start.x + (Mid.x - Start.x) * T)) * T;
		tempV.y = Start.y + (Mid.y - Start.y) * T + (((Mid.y) + ((End.y) - (Mid.y)) * T) - 
		                                             (Start.y + (Mid.y - Start.y) * T)) * T;
		
		return tempV;
	}
	
	/// <summary>
	/// Same curve for 3D vectors; Update uses this one with Start at zero to get an offset.
	/// </summary>
	Vector3 GetV3Qarp(Vector3 Start, Vector3 Mid, Vector3 End, float T){
		Vector3 tempV = new Vector3(0,0,0);
		
		if(T > 1.0f){
			T = 1.0f;
		}
		
		tempV.x = Start.x + (Mid.x - Start.x) * T + (((Mid.x) + ((End.x) - (Mid.x)) * T) - 
		                                             (Start.x + (Mid.x - Start.x) * T)) * T;
		tempV.y = Start.y + (Mid.y - Start.y) * T + (((Mid.y) + ((End.y) - (Mid.y)) * T) - 
		                                             (Start.y + (Mid.y - Start.y) * T)) * T;
		tempV.z = Start.z + (Mid.z - Start.z) * T + (((Mid.z) + ((End.z) - (Mid.z)) * T) - 
		                                             (Start.z + (Mid.z - Start.z) * T)) * T;
		
		return tempV;
	}

#region AccessorFunctions
	/// <summary>
	/// Spawns the effect if allowed, then disables. OnDisable then finds the flag set and does not
	/// spawn a second one.
	/// </summary>
	public void forceKill(){
		if(m_SpawnBrokenOnDie && !m_SpawnedBorkObj && brokePool != null){
			if(m_HitPoint != null){
				brokePool.TryGetNextObject(m_HitPoint.position, Quaternion.identity);
			}
			else{
				brokePool.TryGetNextObject( transform.position, Quaternion.identity);
			}
			m_SpawnedBorkObj = true;
		}

		gameObject.SetActive(false);
	}

	public int getDmg(){
		return m_Damage;
	}
	public void setDmg(int dmg){
		m_Damage = dmg;
	}
	public bool isEnemy(){
		return m_IsEnemy;
	}
	public void setEnemy(bool _tf){
		m_IsEnemy = _tf;
	}
	/// <summary>
	/// Scales straight and angled movement only; the lobbed path is timed by m_LobSpeed.
	/// </summary>
	public void setSpd(float spd){
		m_MaxSpeed = spd;
	}
	public void setGroundDie(bool _tf){
		m_DestroyOnGround = _tf;
	}
	public void setWallDie(bool _tf){
		m_DestroyOnWalls = _tf;
	}

	public void setLobbed(bool _tf){
		if(!m_IsLobbed && _tf){
			m_ResetUseLob = true;
		}
		m_IsLobbed = _tf;
	}
	public void setLobSpd(float _spd){
		m_LobSpeed = _spd;
	}
	public void setMidOff(Vector3 _in){
		midOffset = _in;
	}
	public void setEndOff(Vector3 _in){
		endOffset = _in;
	}
	/// <summary>
	/// The movement direction changes at once; rotation and flip follow only at the next
	/// ProjectileSetup.
	/// </summary>
	public void setDir(int _in){
		m_Dir = _in;
	}
	public void useAngle(bool _tf, float _ang){
		if(!m_UseAngle && _tf){
			m_ResetUseAngle = true;
		}
		m_UseAngle = _tf;
		m_Angle = _ang;
	}
	public void useFastSine(bool _tf){
		m_UseFastSine = _tf;
	}
	public void useHighSine(bool _tf){
		m_UseHighPrecision = _tf;
	}
	public void useYCap(bool _tf, float _ylimit){
		m_CapYOff = _tf;
		m_YOffLimit = _ylimit;
	}
	public void setMagic(bool _tf){
		m_IsMagic = _tf;
	}
	public bool isMagic(){
		return m_IsMagic;
	}
	/// <summary>
	/// Reapplies setup immediately, including moving the lob start point to the current position.
	/// </summary>
	public void forceReset(){
		//resetter makes the projectile rethink all the vars it should have as intended.
		ProjectileSetup();
	}

	//Basic projectile
	public void configProjectile(int dmg = 1, int dir = 1, bool isEnemy = false, bool isMagic = false, float maxSpd = 30.0f,
		 bool destroyGround = true, bool destroyWall = true){

		// Modes are set directly without the reset flags; ProjectileSetup applies the m_Dir
		// rotation right away.
		m_IsLobbed = false;
		m_UseAngle = false;

		m_Damage = dmg;	
		m_Dir = dir;
		m_IsEnemy = isEnemy;
		m_MaxSpeed = maxSpd;
		m_DestroyOnGround = destroyGround;
		m_DestroyOnWalls = destroyWall;
		m_IsMagic = isMagic;

		ProjectileSetup();
	}

	//Lobbed projectile
	public void configProjectile(Vector3 moff, Vector3 eoff, float lobSpd = 1.0f, int dmg = 1, bool isEnemy = false, bool isMagic = false, float maxSpd = 30f,
		 bool destroyGround = true, bool destroyWall = true, bool capYOff = false, float yCap = 0.0f){

		// m_Dir is left unchanged, so rotation and flip come from whatever direction was set
		// before; maxSpd is stored but the lob itself is timed by lobSpd.
		m_IsLobbed = true;
		m_UseAngle = false;

		m_Damage = dmg;	
		m_IsEnemy = isEnemy;
		m_MaxSpeed = maxSpd;
		m_DestroyOnGround = destroyGround;
		m_DestroyOnWalls = destroyWall;
		m_IsMagic = isMagic;

		midOffset = moff;
		endOffset = eoff;
		m_LobSpeed = lobSpd;
		m_CapYOff = capYOff;
		m_YOffLimit = yCap;

		ProjectileSetup();
	}

	//Angle projectile
	public void configProjectile(int dmg = 1, bool fastSine = true, float angle = 0.0f, bool highPrecSine = false, 
		 bool isEnemy = false, bool isMagic = false, float maxSpd = 30.0f,
		 bool destroyGround = true, bool destroyWall = true){

		// m_Dir is left unchanged; Update's angle branch overrides the Z rotation every frame
		// anyway.
		m_UseAngle = true;
		m_IsLobbed = false;

		m_Damage = dmg;	
		m_IsEnemy = isEnemy;
		m_MaxSpeed = maxSpd;
		m_DestroyOnGround = destroyGround;
		m_DestroyOnWalls = destroyWall;
		m_IsMagic = isMagic;
		m_Angle = angle;
		m_UseFastSine = fastSine;
		m_UseHighPrecision = highPrecSine;

		ProjectileSetup();
	}

#endregion
}
