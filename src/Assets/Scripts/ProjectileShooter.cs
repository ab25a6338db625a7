/*
 * Fires projectiles taken from a shared pool, found by type name, either as one projectile in a
 * fixed direction or as a fan of angled projectiles. Firing is latched by haveFired, paced by
 * auto-fire and reset cooldowns, held while the pool reports pause or cutscene, and auto-fire is
 * also held once a tagged projectile count reaches a cap. When drainsMP is set, each shot costs
 * meter from a DogeScript, and the cost is refunded if no projectile was spawned.
 */
using UnityEngine;

//Simulates a more Animator-like process that programming controls fully - can add events that pass DATA and not just a string!
public class ProjectileShooter : MonoBehaviour {

	//Projectile Triggers
	[Space(10)] [Header("Trigger Settings")]
	[SerializeField] private 	Transform   m_ShootPoint;
	/// <summary>
	/// While the pool reports an enemy pause, only shooters with this flag off keep updating.
	/// </summary>
	[SerializeField] private	bool 		m_IsEnemy = false;
	[SerializeField] private 	bool		m_AutoFire = false;

	//Maddi - Mana Shot
	[Space(10)] [Header("Maddi Specific")]

	[SerializeField] private 	bool 		drainsMP= false;
	/// <summary>
	/// Found by the "Doge" tag on the first draining Fire when left unset.
	/// </summary>
	[SerializeField] private 	DogeScript 	m_Doge = null;


	//Projectile Settings
	[Header("Projectile Settings")]
	[SerializeField] private 	string 		m_ShootSound = string.Empty;

	[SerializeField] private 	bool 		isSingleShot= true;
	[SerializeField] float 		multiShootAngle = 30;
	/// <summary>
	/// Float in the inspector, rounded in Fire; 2.5 rounds to 2.
	/// </summary>
	[SerializeField] float 		numProjectiles = 3;

	[SerializeField] private 	string 		m_ProjectileType = string.Empty;
	/// <summary>
	/// Checked against the "projectile" pool tag count; only auto-fire is held back by it, not
	/// force fire or TryFire.
	/// </summary>
	[SerializeField] private 	int 		m_MaxProjs = 16;

	[SerializeField] private 	bool 		m_ResetAfterCooldown = true;
	[SerializeField] private 	float		m_ResetTime = 1.0f;

	[SerializeField]	float		originShootDir = 0;

	[SerializeField] private 	float 		m_AutoFireTime = 10f;
	[SerializeField] private 	float 		m_MPCost = 1f;

	//Animator test controls
	[Space(10)]
	[Header("Animator Controls")]
	[SerializeField] private 	bool 		m_ForceFire = false;
	[SerializeField] private 	bool		m_ForceReset = false;

	private EZObjectPools.EZObjectPool				m_ProjPool;

	/// <summary>
	/// Latch set by a successful Fire; it blocks auto-fire and TryFire until a force reset or an
	/// expired reset cooldown clears it.
	/// </summary>
	private bool				haveFired = false;
	private float				resetCooldown = 0f;
	private float				fireCooldown = 0f;

	void Update() {
		EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);
		// Until the pool is found, a frame only retries the lookup and runs no firing logic.
		if (m_ProjPool != null){
			if(!EZObjectPools.EZObjectPool.isPaused() && !EZObjectPools.EZObjectPool.isCutscene()) {
				if (!EZObjectPools.EZObjectPool.isEnemyPaused() || !m_IsEnemy) {
					//animator test controls
					if(m_ForceFire && !haveFired){
						this.Fire();
						m_ForceFire = false;
					}
					if(m_ForceReset){
						haveFired = false;
						fireCooldown = 0;
			
						m_ForceReset = false;
					}

					//auto testing
					bool canFire = true;
					if(fireCooldown > 0 || haveFired){
						canFire = false;
					}
					if (EZObjectPools.EZObjectPool.GetNumByPoolTag("projectile") >= m_MaxProjs) {
						canFire = false;
					}
					if(m_AutoFire && canFire){
						this.Fire();
					}
					// Checked before this frame's decrement, so the latch clears on the frame
					// after the cooldown reaches zero.
					if(m_ResetAfterCooldown && resetCooldown <= 0){
						haveFired = false;
					}
					fireCooldown = Mathf.Max(0, fireCooldown - (1f * EZObjectPools.EZObjectPool.getObjDelta()));
					resetCooldown = Mathf.Max(0, resetCooldown - (1f * EZObjectPools.EZObjectPool.getObjDelta()));
				}
			}
		}
		else{
			m_ProjPool = EZObjectPools.EZObjectPool.GetSharedPool(m_ProjectileType);
		}
	}

	/// <summary>
	/// Respects only the latch, not cooldowns or the projectile cap.
	/// </summary>
	public void TryFire(){
		if (!haveFired) {
			Fire();
		}
	}

	public void Fire(){
		bool drainMP = true;
		if (drainsMP) {
			if(m_Doge == null){
				GameObject myDoge = GameObject.FindWithTag("Doge");
				if (myDoge == null) {
					Debug.Log ("No Doge tagged object detected! Has Maddi's character created it in Start() ?");
				}
				else{
					m_Doge = myDoge.GetComponent<DogeScript>();
				}
			}

			// Without a DogeScript or enough meter, drainMP goes false and nothing is fired.
			if (m_Doge != null && m_Doge.getLifeMeter() >= m_MPCost) {
				m_Doge.subLifeMeter(m_MPCost);
			}
			else {
				drainMP = false;
			}
		}
		if (drainMP) {

			//basic - single shot, 1 object
			GameObject tempObj= null;
			// Clamped then rounded to a direction code: 2.6 gives 3, -1 gives 0.
			int wepDir =  Mathf.RoundToInt(Mathf.Clamp(originShootDir, 0, 3) );

			//multi - shoot angle between each, attempts to cast proj count
			int numProj = Mathf.RoundToInt(numProjectiles);
			float angPrecision = multiShootAngle;
			
			if(m_ShootPoint == null){
				// A missing shoot point falls back to this transform and stays assigned.
				m_ShootPoint = transform;
			}


			bool actuallyFired = false;

			if(isSingleShot){
				if(m_ProjPool.TryGetNextObject(m_ShootPoint.position, 
						Quaternion.identity, out tempObj) ){
					Projectile proj = tempObj.GetComponent<Projectile>();
					proj.setDir(wepDir);
					actuallyFired = true;
				}
			}
			else{
				// The fan starts at angle * floor(n/2) and steps down: 3 shots at 30 give 30, 0,
				// -30, offset by 180 for direction 1 (210, 180, 150). With 4 shots the fan is 60,
				// 30, 0, -30.
				float anEnt = (angPrecision) * (Mathf.FloorToInt( (numProj * 1f) / 2));
				for(int i = 0; i < numProj; i++){
					if(m_ProjPool.TryGetNextObject(m_ShootPoint.position, 
						Quaternion.identity, out tempObj) ){
						Projectile proj = tempObj.GetComponent<Projectile>();
						if(wepDir == 0){
							proj.useAngle(true, anEnt);
						}
						else if(wepDir == 1){
							proj.useAngle(true, anEnt + 180);
						}
						else if(wepDir == 2){
							proj.useAngle(true, anEnt + 90);
						}
						else{
							proj.useAngle(true, anEnt + 270);
						}
						anEnt -= angPrecision;
						actuallyFired = true;
					}
				}
			}


			//Fire sound
			if(m_ShootSound != string.Empty && actuallyFired){
				AppMaster.OnNamedAudioEvent(m_ShootSound, "SOUND");
			}

			// Cooldowns are restarted even when no projectile was spawned.
			if(m_AutoFire){
				fireCooldown = m_AutoFireTime;
			}
			if (m_ResetAfterCooldown) {
				resetCooldown = m_ResetTime;
			}
			// m_Doge is non-null here because drainMP could only stay true after a successful
			// charge.
			if (drainsMP && !actuallyFired) {
				m_Doge.addLifeMeter(m_MPCost);
			}
			// A Fire that spawned nothing does not latch, so a later frame can try again.
			haveFired = actuallyFired;
		}

	}

#region AccessorFunctions
	public string GetProjType(){
		return m_ProjectileType;
	}
	/// <summary>
	/// Clearing the pool makes Update look up the new type on its next frame.
	/// </summary>
	public void SetProjType(string type){
		m_ProjectileType = type;
		m_ProjPool = null;
	}
	public bool isAutoFire(){
		return m_AutoFire;
	}
	public void setAutoFire(bool _tf){
		m_AutoFire = _tf;
	}
	public void setAutoFireTime(float _t){
		m_AutoFireTime = _t;
	}
	public bool isResetAfterCooldown(){
		return m_ResetAfterCooldown;
	}
	public void setResetCooldown(bool _tf){
		m_ResetAfterCooldown = _tf;
	}
	public void setShootPoint(Transform trans){
		m_ShootPoint = trans;
	}
	public void setShotSound(string snd){
		m_ShootSound = snd;
	}

	public void setSingleShot(bool _tf){
		isSingleShot = _tf;
	}
	public void setShootDir(float dir){
		originShootDir = dir;
	}
	public void setMultiShootAngle(float ang){
		multiShootAngle = ang;
	}
	public void setNumProj(float num){
		numProjectiles = num;
	}
#endregion
}
