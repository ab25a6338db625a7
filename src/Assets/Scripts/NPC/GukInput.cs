/*
 * Drives a companion NPC by working out, each frame, a movement vector plus jump and attack flags
 * and passing them to PlatformerNPC.Input. Objects tagged "Enemy" are gathered by the 2D trigger
 * callbacks. When the NPC is grounded and its attack cooldown has run out, the nearest visible one
 * becomes the hunted target; otherwise the NPC follows m_Player, steering by horizontal offsets
 * and vertical thresholds. After input is sent, xSpd and ySpd decay by 0.2 per frame and the
 * cooldowns count down by frame time. Start must run before Update, because Update dereferences
 * m_Character and maddiScript, which Start fills.
 */
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine;

/// <summary>
/// Guarantees the PlatformerNPC that Start fetches into m_Character is present.
/// </summary>
[RequireComponent (typeof (PlatformerNPC))]
public class GukInput : MonoBehaviour {
	PlatformerNPC m_Character;							/// A reference to the PlatformerNPC on the object
	[SerializeField]
	private GameObject m_Player						= null; 		/// the player to follow
	[SerializeField]
	private bool m_Control_With_Player				= false; 		/// control with player
	[SerializeField]
	private bool m_Disable_Control					= false; 		/// disable control
	[SerializeField]
	private bool m_Disable_At_Distance				= false; 		/// enable it only if near player
	[SerializeField]
	private float m_Sleep_Distance					= 40f;		 	/// only awake if within distance from player
	[SerializeField]
	private bool m_Random_Dir_Changes				= false;		/// enable random direction changing
	[SerializeField]
	private float m_Random_Dir_Wait_Min 			= 5f;		 	/// min time goes until direction changes
	[SerializeField]
	private float m_Random_Dir_Wait_Max 			= 9f;		 	/// max time goes until direction changes
	[SerializeField]
	private bool m_Start_On_Screen					= true;		 	/// choose to awake on screen
	[SerializeField]
	private float m_Start_Dir						= 1f;		 	/// start dir
	[SerializeField]
	private bool m_Kill_Off_Screen					= false;		/// kill off screen
	[SerializeField]
	private bool m_Jump_Cooldown					= true;			/// if true can only jump after cooldown
	[SerializeField]
	private float m_Jump_Cooldown_Time				= 1.5f;			/// 1.5 seconds normal
	[SerializeField]
	private float m_AttkCooldownTime				= 0.5f;			/// cooldown time seconds
	[SerializeField]
	private float m_AttackWithinDist				= 5f;			/// only attack if within distance
	[SerializeField]
	private float m_MaxDistFromMaddi				= 20f;			/// max distance from maddi
	[SerializeField]
	private float m_MinJumpUpDist					= 5f;			/// min distance required to hunt them
	[SerializeField]
	private float m_MinDropDownDist					= 10f;			/// min distance required to hunt them
	[SerializeField]
	private float m_ClimbYDiff						= 5f;			/// for ladder detections
	[SerializeField]
	private bool m_PreventOvershoot					= true;			/// stop early
	[SerializeField]
	private float m_StopWithinDist					= 8f;			/// stop within this dist of maddi early
	[SerializeField]
	private bool m_TeleToMaddiOffScreen				= true;			/// if off screen, follow maddi if off screen
	[SerializeField]
	private Vector3 m_TPOffset						= new Vector3(0f, 0f, 0f);
	[SerializeField]
	private string m_TPEffectPool					= "armorOnEffect";	/// pool of tp effect
	[SerializeField]
	private Vector3 m_TPEffectOffset				= new Vector3(0f, 0f, 0f);
	[SerializeField]
	private float m_OffScreenTime					= 3f;			/// off screen threshold if enabled
	[SerializeField]
	private List<string> m_DontAttkBad				= new List<string>();
	[SerializeField]
	private float m_MaddiOffGroundTimer				= 3f;			/// maddi off ground time

	private EZObjectPools.EZObjectPool tpEffectPool			= null;			/// the tp effect pool
	/// <summary>
	/// Grows by the pool's object delta while the player is airborne or on a ladder, and resets to
	/// zero when the player is grounded off a ladder.
	/// </summary>
	private float maddiOffGroundTime				= 0f;			/// thingy for off ground
	private float keyDelay = 0.3f;
	private float timePassed;
	private bool hasAttacked						= false;
	private bool m_Started_Yet						= true;
	private bool m_hasSpawned						= false;
	float dir										= 0f;			/// direction
	/// <summary>
	/// xSpd and ySpd are magnitudes; the horizontal sign is held separately in dir, and both are
	/// clamped at zero when they decay.
	/// </summary>
	float xSpd										= 0f;			/// xspd
	float ySpd										= 0f;			/// yspd
	bool m_Jump										= false;
	bool m_Push										= false;
	bool m_Attk										= false;
	float attkCoolDown								= 0f;
	float randDirCoolDown							= 0f;
	float jumpCoolDown								= 0f;
	float spawnedCoolDown							= 0f;
	/// <summary>
	/// Sent to the animator as "LandingTimer"; it grows only while the "fallAttk" animation plays.
	/// </summary>
	float landingTimer								= 0f;			/// landing timer for falling attack
	float offScreenTimer							= 0f;			/// the tp ya
	bool m_GroundTouchSlope							= false;		/// have to touch slope to determine slope
	bool m_Doing_Fall_Attack						= false;
	/// <summary>
	/// Filled and emptied by the trigger callbacks, and also pruned during the target scan.
	/// </summary>
	List<GameObject> Enemies						= new List<GameObject>();
	int numAttacks									= 0;
	bool wokeUp										= false;
	bool triedWakeup								= false;
	/// <summary>
	/// Cached so setDamage is called only when the player's damage value changes.
	/// </summary>
	int lastPlayerDmg								= 1;				/// last player dmg

	/// <summary>
	/// Current hunt target; cleared when the NPC strays too far from the player, and whenever the
	/// NPC follows the player.
	/// </summary>
	GameObject badGuy								= null;
	bool onTheHunt									= false;

	Platformer maddiScript							= null;
	bool spawnedAtPlayer							= false;

	// Use this for initialization
	void Awake () {
	}

	void Start () {
		m_Character = GetComponent<PlatformerNPC>();
		if (m_Random_Dir_Changes) {
			randDirCoolDown 						= Random.Range(m_Random_Dir_Wait_Min, m_Random_Dir_Wait_Max);
		}
		if (m_Start_On_Screen) {
			m_Started_Yet							= false;
		}
		dir											= m_Start_Dir;
		// Fails if m_Player is still null here.
		maddiScript									= m_Player.GetComponent<Platformer>();

		sprite = GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Resets per-activation state so a re-enabled object starts fresh. On the first enable this
	/// runs before Start, which then overwrites dir with m_Start_Dir; on later enables dir stays 0
	/// until setPlayer or the AI sets it.
	/// </summary>
	void OnEnable() {
		hasAttacked									= false;
		dir											= 0f;
		xSpd										= 0f;
		ySpd 										= 0f;
		m_Jump 										= false;
		m_Push 										= false;
		m_Attk 										= false;
		attkCoolDown								= 0f;
		spawnedCoolDown								= 0f;
		randDirCoolDown 							= 0f;
		landingTimer 								= 0f;
		jumpCoolDown								= 0f;
		offScreenTimer								= m_OffScreenTime;
		m_GroundTouchSlope 							= false;
		m_Doing_Fall_Attack 						= false;
		m_hasSpawned 								= true;
		numAttacks									= 0;
		wokeUp										= true;
		triedWakeup									= false;
		badGuy 										= null;
		onTheHunt 									= false;
		spawnedAtPlayer								= false;
		// A re-enabled NPC with m_Start_On_Screen waits again until its sprite becomes visible.
		if (m_Start_On_Screen) {
			if (m_Started_Yet) {
				m_Started_Yet 						= false;
			}
		}
	}

	SpriteRenderer sprite							= null;
	bool onScreen									= false;
	// Update is called once per frame
	void Update () {
		// Advances the pool timing with frame time; getObjDelta feeds the player off-ground timer
		// below.
		EZObjectPools.EZObjectPool.UpdateDeltas( Time.deltaTime );
		
		// Looks the shared pool up lazily. On failure the name is cleared, so the lookup is not
		// repeated every frame.
		if (tpEffectPool 	== null && m_TPEffectPool != string.Empty) {
			tpEffectPool 							= EZObjectPools.EZObjectPool.GetSharedPool( m_TPEffectPool);
			if (tpEffectPool == null) {
				m_TPEffectPool 						= string.Empty;
			}
		}

		// Runs once per activation after the player reports spawned: if spawnNo is at least 1, the
		// NPC jumps to the player's position; the flag is set either way.
		if (!spawnedAtPlayer) {
			if (maddiScript.isSpawned()) {
				if (maddiScript.spawnNo() >= 1) {
					transform.position				= m_Player.transform.position;
				}
				spawnedAtPlayer						= true;
			}
		}

		timePassed									+= Time.deltaTime;

		// Finishes the wake sequence: once the "Wake" animation ends, the bool is cleared and the
		// NPC counts as awake.
		if (triedWakeup && !wokeUp) {
			if (m_Character.isAnimFinished()) {
				m_Character.setAnimBool("Wake", false);
				wokeUp 								= true;
				triedWakeup 						= false;
			}
		}
		// Known enemies start the wake animation once, while the NPC is not yet awake.
		if (Enemies.Count > 0 && !wokeUp) {
			if (!triedWakeup) {
				m_Character.setAnimBool("Wake", true);
				triedWakeup							= true;
			}	
		}

		// maddi specific
		float maddiX 								= m_Player.transform.position.x;
		float maddiY 								= m_Player.transform.position.y;
		if (maddiScript.getDamage() != lastPlayerDmg) {
			lastPlayerDmg 							= maddiScript.getDamage();
			m_Character.setDamage(lastPlayerDmg);
		}
		if (maddiScript.onGround() && !maddiScript.isOnLadder()) {
			maddiOffGroundTime 						= 0f;
		} else {
			maddiOffGroundTime 						+= 1f * EZObjectPools.EZObjectPool.getObjDelta();
		}
		// if disable control at distance
		bool disablecontrol 						= false;
		if (m_Disable_At_Distance) {
			if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), 
									new Vector2(maddiX, maddiY)) >= m_Sleep_Distance) {
				disablecontrol 						= true;
			}
		}


		// The whole decision block is skipped while an animation tagged "atk" plays, so xSpd and
		// ySpd keep their decaying values.
		if (!m_Character.checkAnimTag("atk")) {
			if (!m_Disable_Control && !disablecontrol && m_Started_Yet && wokeUp) {
				
				// Kept so airborne frames can restore horizontal motion after xSpd is zeroed
				// below.
				float prevxSpd						= xSpd;
				xSpd 								= 0f;
				ySpd 								= 0f;
				landingTimer 						= 0f;
				
				bool floored 						= m_Character.isGrounded();
				// if far away from maddi
				bool stopHunting 					= false;
				// Example with defaults: 25 units from a grounded player exceeds 20, so the target
				// is dropped; if the player has been airborne for 3 seconds or more, hunting
				// continues.
				if (Vector3.Distance(transform.position, m_Player.transform.position) > m_MaxDistFromMaddi
					&& maddiOffGroundTime < m_MaddiOffGroundTimer) {
					stopHunting 					= true;		/// so it ignores hunting on ladders
				}
				
				if (stopHunting) {
					badGuy 							= null;
				}
				
				
				// New targets are chosen only when grounded, with enemies known, the attack
				// cooldown expired, no current target and no stop request.
				if (floored && (Enemies.Count > 0) && attkCoolDown <= 0f && badGuy == null && !stopHunting) {
					// Sentinel for the squared distance, since candidates are compared by
					// sqrMagnitude.
					float distance2				= 9999f;
					float tdirx					= 1f;
					float tdiry					= 1f;
					GameObject target 			= null;
					// Every removal is followed by a break out of this loop, which avoids
					// enumerating the list after Remove, something List<T> rejects. The rest of
					// the list is scanned on later frames, so a target may not be found this
					// frame.
					foreach (GameObject go in Enemies) {
						// for force dont attack
						if (m_DontAttkBad.Count > 0) {
							bool dontAttk		= false;
							foreach (string str in m_DontAttkBad) {
								// A destroyed entry is removed before its name is read.
								if (go == null) {
									Enemies.Remove(go);
									dontAttk	= true;
									break;
								}
								if (go.name.Contains(str)) {
									Enemies.Remove(go);
									dontAttk	= true;
									break;
								}
							}
							if (dontAttk) {
								break;
							}
						}
						
						// normal script continues below
						if (go == null){
							Enemies.Remove(go);
							break;
						}
						if (go.activeInHierarchy == false) {
							Enemies.Remove(go);
							break;
						}
						
						// Visibility is read from the enemy's SpriteRenderer or, failing that,
						// from one on a child named "Character". Off-screen enemies are dropped;
						// enemies with neither renderer are kept.
						SpriteRenderer spr = go.GetComponent<SpriteRenderer>();
						if (spr == null) {
							Transform child = go.transform.Find("Character");
							if (child != null) {
								spr = child.gameObject.GetComponent<SpriteRenderer>();
							}
						}
						if (spr != null) {
							if (spr.isVisible == false) {
								Enemies.Remove(go);
								break;
							}
						}
						
						Vector3 diff 			= transform.position - go.transform.position;
						float currDistance 		= diff.sqrMagnitude;
						// The strict comparison keeps the earlier enemy when two are equally near.
						if (currDistance < distance2) {
							// which way to turn
							if (go.transform.position.x <= transform.position.x) {
								distance2 		= currDistance;
								tdirx 			= -1f;
								target 			= go;
								
							} else {
								distance2 		= currDistance;
								tdirx 			= 1f;
								target 			= go;
							}
						}
					}
					if (target != null) {
						onTheHunt 				= true;
						badGuy 					= target;
					}
				}
				
				
				// if on the hunt
				if (onTheHunt) {
					if (badGuy == null) {
						onTheHunt 				= false;
					} else {
						// A target that is inactive or has been retagged "Untagged" ends the hunt.
						if (badGuy.activeInHierarchy == false || badGuy.tag == "Untagged") {
							onTheHunt 			= false;
						} else {
							float tdirx			= 0f;
							float tdiry			= 0f;
							// A 2-unit dead zone: with the NPC at x = 10 and the target at x = 11,
							// tdirx stays 0 and the NPC does not turn.
							if (badGuy.transform.position.x <= transform.position.x - 2f) {
								tdirx = -1f;
							} else if (badGuy.transform.position.x >= transform.position.x + 2f) {
								tdirx = 1f;
							}
							if (badGuy.transform.position.y > transform.position.y + m_MinJumpUpDist) {
								tdiry = 1f;
							} else if (badGuy.transform.position.y < transform.position.y - m_MinDropDownDist) {
								tdiry = -1f;
							}
							// On a ladder, vertical intent is simply the sign of the y offset,
							// overriding both thresholds.
							if (m_Character.collisions.onladder) {							/// on ladder targetting
								tdiry			= Mathf.Sign(badGuy.transform.position.y - transform.position.y);
							}
							// A frame that needs a turn only turns and moves; attacking and
							// jumping are considered on a later frame.
							if (dir != tdirx && tdirx != 0f) {
								xSpd			= 1f;
								dir				= tdirx;
							} else {
								// Attacks only when the x gap is within m_AttackWithinDist and
								// tdiry is 0. With defaults, a target 4 units away and 3 units
								// higher is attacked, starting the 0.5-second attack cooldown.
								if (Mathf.Abs(transform.position.x - badGuy.transform.position.x) <= m_AttackWithinDist &&
									tdiry > -1f && tdiry < 1f) {
									m_Attk 		= true;
									xSpd 		= 0f;
									dir 		= tdirx;
									ySpd 		= 0f;
									m_Attk 		= true;
									attkCoolDown = m_AttkCooldownTime;
								} else {								///// not in attacking range
									// Keeps walking while beyond half the attack range; with the
									// default 5, that means 2.5 units or more.
									if (Mathf.Abs(transform.position.x - badGuy.transform.position.x) >= m_AttackWithinDist/2) {
										xSpd 	= 1f;				/// far out
									}
									// Jumps need an expired jump cooldown and neither the NPC nor
									// the player on a ladder. A drop is sent as a jump with ySpd =
									// -1 and arms the fall attack.
									if (jumpCoolDown <= 0f && !m_Character.collisions.onladder && !maddiScript.isOnLadder()) {	/// on the ladder, cant jump off it
										if (tdiry > 0) {
											m_Jump	= true;
											ySpd 	= 1f;
										}
										if (tdiry < 0f) {	/// down counts as jump
											m_Jump 	= true;
											ySpd 	= -1f;
											if (!m_Doing_Fall_Attack) {
												m_Doing_Fall_Attack = true;
											}
										}
										if (m_Jump && m_Jump_Cooldown) {
											jumpCoolDown	= m_Jump_Cooldown_Time;
										}
									} else {
										// When a jump is not allowed, an NPC on a ladder jumps off
										// it toward the target, and a grounded one holds up input
										// if the target is high enough.
										if (m_Character.collisions.onladder) {
											m_Jump 	= true;
											xSpd 	= 1f;
											ySpd 	= 0f;
										} else if (m_Character.collisions.below) {
											if (tdiry > 0f ||
												badGuy.transform.position.y >= transform.position.y + m_ClimbYDiff) {
												ySpd 	= 1f;
											}
										}
									}
								}
							}
						}
					}
				} else if (!maddiScript.isInKillZone() && !maddiScript.isOverrided() && 
							maddiOffGroundTime < m_MaddiOffGroundTimer) {
					badGuy 								= null;
					/// otherwise follow maddi
					float tdirx						= 0f;
					float tdiry						= 0f;
					if (m_Player.transform.position.x <= transform.position.x - 2f) {
						tdirx = -1f;
					} else if (m_Player.transform.position.x >= transform.position.x + 2f) {
						tdirx = 1f;
					}
					if (m_Player.transform.position.y > transform.position.y + m_MinJumpUpDist) {
						tdiry = 1f;
					} else if (m_Player.transform.position.y < transform.position.y - m_MinDropDownDist) {
						tdiry = -1f;
					}
					if (m_Character.collisions.onladder) {							/// on ladder targetting
						tdiry							= Mathf.Sign(m_Player.transform.position.y - transform.position.y);
					}
					if (dir != tdirx && tdirx != 0f) {
						// With overshoot prevention, turning toward the player happens only beyond
						// m_StopWithinDist; with the default 8, a player 6 units away does not
						// make the NPC turn.
						if (!m_PreventOvershoot || Vector3.Distance(m_Player.transform.position, transform.position) > m_StopWithinDist) {
							xSpd 							= 1f;
							dir 							= tdirx;
						}
					} else {
						// Keeps moving while the x gap exceeds the stop distance, or while the NPC
						// is airborne so it does not stall mid-jump.
						if (!m_PreventOvershoot || (Mathf.Abs(m_Player.transform.position.x - transform.position.x) > m_StopWithinDist 
													|| !m_Character.collisions.below)) {
							xSpd 						= 1f;
						}
						if (jumpCoolDown <= 0f && !m_Character.collisions.onladder && !maddiScript.isOnLadder()) {	/// on the ladder, cant jump off it
							// Jumps up only while the player is standing on something.
							if (tdiry > 0 && maddiScript.collisions.below) {
								m_Jump							= true;
								ySpd 							= 1f;
							}
							if (tdiry < 0f) {	/// down counts as jump
								m_Jump 			= true;
								ySpd 			= -1f;
								if (!m_Doing_Fall_Attack) {
									m_Doing_Fall_Attack = true;
								}
							}
							if (m_Jump && m_Jump_Cooldown) {
								jumpCoolDown	= m_Jump_Cooldown_Time;
							}
						} else {
							// Climbs along tdiry with no horizontal input when on a ladder and a
							// jump is not allowed.
							if (m_Character.collisions.onladder) {
								xSpd 							= 0f;
								ySpd 							= tdiry;
							} else if (m_Character.collisions.below) {
								if (tdiry > 0f ||
									m_Player.transform.position.y >= transform.position.y + m_ClimbYDiff) {
									ySpd 							= 1f;
								}
							}
						}
					}
				} else {
					xSpd 								= 0f;
				}
				
				// While airborne or jumping, last frame's decayed speed is restored so horizontal
				// motion fades over a few frames instead of stopping.
				if (!m_Character.collisions.below || m_Jump) {
					if (xSpd == 0f) {
						xSpd 							= prevxSpd;
					}
				}
			}
		}
		
		// jump block
		if (!m_Jump && m_Character.onNPCJumpBlock() && m_Character.getYVel() <= 0f) {
			// Jump blocks act outside the AI block as well: if grounded and moving, the NPC jumps;
			// if falling, it jumps and is forced forward.
			if (m_Character.collisions.below && xSpd*dir != 0f) {
				m_Jump 							= true;
			} else if (!m_Character.collisions.below && m_Character.getYVel() < 0f) {
				m_Jump 							= true;
				if (xSpd*dir == 0f) {
					xSpd 						= 1f;
				}
			}
		}
		
		// Only the sign reaches Input; for example, xSpd 0.4 with dir -1 becomes -1, so any
		// leftover speed gives full input.
		Vector2 inputDir 						= new Vector2(xSpd * dir, ySpd);
		if (inputDir.x != 0f) {
			inputDir.x 							= Mathf.Sign(inputDir.x);
		}
		
		if (m_Character.isAnimBool("BackToIdle") && m_Character.isAnimName("Idle")) {
			m_Character.setAnimBool("BackToIdle", false);
		}
		// Landing from a fall attack cancels the jump, resets its timers, zeroes x input and
		// returns to idle.
		if (m_Character.collisions.below) {
			if (m_Character.isAnimName("fallAttk") 
				|| m_Character.isAnimName("land")) {
				m_Jump							= false;
				landingTimer 					= 0f;
				jumpCoolDown  					= 0f;
				
				inputDir.x 						= 0f;
				m_Character.setAnimBool("FallAtk", false);
				m_Character.setAnimBool("BackToIdle", true);
			}
			// An armed fall attack starts its animation on a grounded frame, which can be the same
			// frame the drop was chosen.
			if (m_Doing_Fall_Attack && spawnedCoolDown <= 0f) {
				m_Character.setAnimBool("FallAtk", true);
				m_Doing_Fall_Attack				= false;
			}
		}
		m_Character.setAnimFloat("LandingTimer", landingTimer);
		if (m_Character.isAnimName("fallAttk")) {
			landingTimer 						= Mathf.Max(0f, landingTimer + 1f * Time.deltaTime);
		}
		
		// Death during a fall attack switches to the death animation unless it is already playing.
		if (m_Character.isDead()) {
			if (m_Doing_Fall_Attack || m_Character.isAnimName("fallAttk")) {
				if (!m_Character.isAnimName("dead")) {
					m_Doing_Fall_Attack				= false;
					m_Character.setAnimBool("FallAtk", false);
					m_Character.setAnimBool("BackToIdle", false);
					m_Character.setAnimBool("GoToDeath", true);
				}
			}
		}
		
		if (!m_Character.isDead() && hasAttacked && m_Character.collisions.below) {
		}
		
		
		// this shit for control with player
		if (m_Control_With_Player) {
			// Manual control replaces the AI's vector, jump and attack with CrossPlatformInput
			// values; the buttons are true only on the frame they are pressed.
			inputDir 							= new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
		}
		if (m_Control_With_Player) {
			m_Jump								= CrossPlatformInputManager.GetButtonDown("Jump");
		}
		if (m_Control_With_Player) {
			m_Attk								= CrossPlatformInputManager.GetButtonDown("Attack");
		}
		
		// Zeroes movement while disabled or not started; the jump and attack flags still reach
		// Input.
		if (m_Disable_Control || disablecontrol || !m_Started_Yet) {
			xSpd = 0f;
			ySpd = 0f;
			inputDir = Vector2.zero;
		}
		
		// perform input
		m_Character.Input(inputDir, m_Jump, m_Attk);
		
		xSpd 									= Mathf.Max(0f, xSpd - 0.2f);
		ySpd 									= Mathf.Max(0f, ySpd - 0.2f);
		// The jump request is repeated every frame until the character actually rises.
		if (m_Jump && m_Character.getYVel() > 0f) {
			m_Jump 								= false;
		}
		m_Push 									= false;
		m_Attk 									= false;
		
		if (timePassed >= keyDelay) {
			timePassed 							= 0;
		}
		
		// Cooldowns tick after Input, so a cooldown set this frame already loses one frame of
		// time.
		attkCoolDown							= Mathf.Max(0f, attkCoolDown - 1f * Time.deltaTime);
		spawnedCoolDown							= Mathf.Max(0f, spawnedCoolDown - 1f * Time.deltaTime);
		randDirCoolDown							= Mathf.Max(0f, randDirCoolDown - 1f * Time.deltaTime);
		jumpCoolDown							= Mathf.Max(0f, jumpCoolDown - 1f * Time.deltaTime);
		
		// The NPC's own visibility starts it and, if enabled, deactivates it off screen.
		if (sprite != null) {
			if (sprite.isVisible) {
				onScreen						= true;
				if (m_Start_On_Screen) {
					if (!m_Started_Yet) {
						m_Started_Yet			= true;
					}
				}
			} else {
				onScreen						= false;
				if (m_Kill_Off_Screen) {
					if (m_Started_Yet) {
						gameObject.SetActive(false);
					}
				}
			}
		}
		// The countdown restarts while the NPC is on screen. Once it reaches zero it waits at zero
		// until the player is grounded off a ladder, then teleports the NPC, plays the pooled
		// effect and the audio event, and restarts.
		if (m_TeleToMaddiOffScreen) {
			if (onScreen) {
				offScreenTimer					= m_OffScreenTime;
			} else {
				offScreenTimer					= Mathf.Max(0f, offScreenTimer - 1f * Time.deltaTime);
				if (offScreenTimer <= 0f) {
					if (maddiScript.onGround() && !maddiScript.isOnLadder()) {
						transform.position				= m_Player.transform.position + m_TPOffset;
						if (tpEffectPool != null) {
							tpEffectPool.TryGetNextObject(transform.position + m_TPEffectOffset, Quaternion.identity);
						}
						offScreenTimer					= m_OffScreenTime;
						AppMaster.OnNamedAudioEvent("GUKTPTOMADDI", "SOUND");
					}
				}
			}
		} else {
			offScreenTimer							= m_OffScreenTime;
		}
	}

	/// <summary>
	/// Entries whose names contain "m_" are never tracked, so only other enemies are removed here.
	/// </summary>
	void OnTriggerExit2D(Collider2D collision) {
		if (collision.tag == "SlopeMeetsGround") {
			m_GroundTouchSlope 						= false;
		}
		if (collision.tag == "Enemy") {
			if (!collision.gameObject.name.Contains("m_")) {
				if (Enemies.Contains(collision.gameObject)) {
					Enemies.Remove(collision.gameObject);
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D collision) { 
		if (collision.tag == "SlopeMeetsGround") {
			m_GroundTouchSlope 						= true;
		}
		
		if (collision.tag == "Enemy") {
			
			if (!collision.gameObject.name.Contains("m_")) {
				// The Contains check prevents duplicate entries when a collider re-enters.
				if (!Enemies.Contains(collision.gameObject)) {
					Enemies.Add(collision.gameObject);
				}
			}
		}
	}

	
	/// <summary>
	/// Sets the player and faces toward it. For example, NPC x = 3 and player x = 7 gives 1, while
	/// equal x gives -1. maddiScript is read only in Start, so calling this after Start leaves the
	/// old Platformer in use.
	/// </summary>
	public void setPlayer(GameObject _player) {
		m_Player							= _player;
		float maddix				 		= m_Player.transform.position.x;
		if (transform.position.x < maddix) {
			m_Start_Dir						= 1f;
			dir								= 1f;
		} else {
			m_Start_Dir						= -1f;
			dir								= -1f;
		}
	}
}
