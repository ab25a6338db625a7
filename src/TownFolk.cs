/*
 * Runs a non-player character that paces between two marker transforms and opens a cutscene
 * conversation when the player overlaps it and presses up. Each Update first handles walking, then
 * talk input, then counts down the shared pause and random-turn cooldowns. Movement and cooldowns
 * are timed by EZObjectPool's object delta rather than Time.deltaTime directly. A talk passes
 * through two flags: isDoTalk requests it, startedTalk records that the current stage was handed
 * to the cutscene, and both clear once the cutscene stops reporting itself activated.
 */
using UnityEngine;
using EZObjectPools;
using System.Collections.Generic;

using UnityStandardAssets.CrossPlatformInput;


public class TownFolk : MonoBehaviour {

	[SerializeField]
	private float walkSpd = 1;
	[SerializeField]
	private float minStandTime = 1f, maxStandTime = 1f;
	[SerializeField]
	Transform walkPosA, walkPosB;
	[SerializeField]
	private bool standAtChangeDir = true;
	[SerializeField]
	private bool canWalk = true;
	/// <summary>
	/// Walking direction as +1 or -1; reversals multiply it by -1.
	/// </summary>
	float dir = 0;
	float xSpd = 0;
	float standCoolDown;
	[SerializeField]
	GameObject m_TalkIcon;
	[SerializeField]
	bool isDoTalk;
	bool startedTalk;
	[SerializeField]
	private List<CutSceneStage> m_NPCStages = new List<CutSceneStage>( );
	[SerializeField]
	CutsceneController m_Cutscene;
	[SerializeField]
	int currCutStage;
	[SerializeField]
	string standAnimBool = "Stand", walkAnimBool = "Walk";
	[SerializeField]
	Animator m_Anim;
	[SerializeField]
	SpriteRenderer m_Sprite;
	[SerializeField]
	private bool m_Random_Dir_Changes, m_Stand_At_Rand_Dir_Change;
	[SerializeField]
	private float m_Random_Dir_Wait_Min = 5f, m_Random_Dir_Wait_Max = 9f;
	private float randDirCoolDown;

	// If the sprite for this TownFolk should be flipped when starting a cutscene
	[SerializeField]
	private bool invertFlipX;

	private bool m_PlayerOverlap;

	// Fix for TownFolk starting their movement and animation when they spawn instead of when they appear on screen
	[SerializeField]
	bool m_Start_On_Screen = true;
	/// <summary>
	/// Stays false until the sprite becomes visible when m_Start_On_Screen is set, holding the
	/// character still until then.
	/// </summary>
	bool m_Started_Yet = true;
	[SerializeField]
	float m_Start_Dir = 1f;

	// Use this for initialization
	void Awake () {
	
	}

	void Start(){
		if ( m_Anim == null ) {
			m_Anim = GetComponent<Animator>();
		}

		if ( m_Sprite == null ) {
			m_Sprite = GetComponent<SpriteRenderer>( );
		}

		if ( m_Random_Dir_Changes ) {
			randDirCoolDown = Random.Range( m_Random_Dir_Wait_Min, m_Random_Dir_Wait_Max );
		}
		if ( m_Start_On_Screen ) {
			m_Started_Yet = false;
		}
		dir = m_Start_Dir;
		m_TalkIcon.SetActive(false);

	}

	void OnEnable(){
		dir = m_Start_Dir;
		xSpd = 0;
		randDirCoolDown = m_Random_Dir_Changes ? Random.Range( m_Random_Dir_Wait_Min, m_Random_Dir_Wait_Max ) : 0;
		// Re-enabling rearms the on-screen wait so the character again stays idle until it is next
		// seen.
		if ( m_Start_On_Screen && m_Started_Yet ) {
			m_Started_Yet = false;
		}
	}
	// Update is called once per frame
	void Update () {
		// Feeds this frame's time into EZObjectPool so getObjDelta below returns the step used for
		// movement and cooldowns.
		EZObjectPool.UpdateDeltas( Time.deltaTime );
		if (!m_Started_Yet) {
			xSpd = 0;
		}
		else if (!isDoTalk){
			if (standCoolDown <= 0f && walkPosA != null && walkPosB != null && canWalk){

				if ( !m_Anim.GetBool( walkAnimBool ) ) {
					m_Anim.SetBool( walkAnimBool, true );
				}
				if ( m_Anim.GetBool( standAnimBool ) ) {
					m_Anim.SetBool( standAnimBool, false );
				}
				float cx = transform.position.x;

				float posAx = walkPosA.position.x;
				float posBx = walkPosB.position.x;

				// Moving in +x continues only while left of walkPosA; moving in -x only while
				// right of walkPosB. Past the marker, xSpd is no longer refreshed.
				if ( dir == 1 ) {
					m_Sprite.flipX = false;
					if ( invertFlipX ) {
						m_Sprite.flipX = true;
					}
					if (cx < posAx) {
						xSpd = walkSpd;
					}

				}
				else {
					m_Sprite.flipX = true;
					if ( invertFlipX ) {
						m_Sprite.flipX = false;
					}
					if (cx > posBx) {
						xSpd = walkSpd;
					}

				}

				transform.position = new Vector3(cx + xSpd * dir * EZObjectPool.getObjDelta( ), transform.position.y, transform.position.z);

				// xSpd reaching 0 means the marker was passed and speed has decayed away, e.g.
				// walkSpd 1 drops by 0.2 per frame until clamped at 0, then the character turns.
				if (xSpd <= 0) {
					if (standAtChangeDir){
						standCoolDown = Random.Range(minStandTime, maxStandTime);
					}
					xSpd = 0;
					dir *= -1;
				} else if ( m_Random_Dir_Changes && randDirCoolDown <= 0 ) {
					if ( m_Stand_At_Rand_Dir_Change ) {
						standCoolDown = Random.Range( minStandTime, maxStandTime );
					}
					xSpd = 0;
					dir *= -1;
					randDirCoolDown = Random.Range( m_Random_Dir_Wait_Min, m_Random_Dir_Wait_Max );
				}
			}
			else {
				if ( !m_Anim.GetBool( standAnimBool ) ) {
					m_Anim.SetBool( standAnimBool, true );
				}
				if ( m_Anim.GetBool( walkAnimBool ) ) {
					m_Anim.SetBool( walkAnimBool, false );
				}
			}
			// While walking toward a marker this is undone next frame by the reset to walkSpd, so
			// decay only shows once past the marker or when stopped.
			xSpd = Mathf.Max(0, xSpd - 0.2f);
		}
		Vector2 move = new Vector2( CrossPlatformInputManager.GetAxis( "Horizontal" ), CrossPlatformInputManager.GetAxis( "Vertical" )  );
		// Reduces the axis to its sign so any upward press counts.
		if ( move.y != 0 )
			move.y = Mathf.Sign( move.y );
		// A talk can begin only with the icon showing, the player inside the trigger, no cutscene
		// open and at least one stage.
		if (m_TalkIcon.activeInHierarchy && !isDoTalk && move.y > 0 && !m_Cutscene.isOpened() && m_PlayerOverlap && m_NPCStages.Count > 0){
			isDoTalk = true;
		}
		if (!isDoTalk){
			startedTalk = false;
		}
		// Runs once per talk; startedTalk prevents re-adding the stage every frame.
		if (isDoTalk && !startedTalk && !m_Cutscene.isOpened()) {
			m_Sprite.flipX = false;
			if ( invertFlipX ) {
				m_Sprite.flipX = true;
			}

			// currCutStage must be a valid index into m_NPCStages.
			m_Cutscene.AddStage(m_NPCStages[currCutStage]);
			m_Cutscene.makeActive();
			m_Cutscene.boxOpen();
			m_TalkIcon.SetActive(false);

			if ( !m_Anim.GetBool( standAnimBool ) ) {
				m_Anim.SetBool( standAnimBool, true );
			}
			if ( m_Anim.GetBool( walkAnimBool ) ) {
				m_Anim.SetBool( walkAnimBool, false );
			}
	
			startedTalk = true;
		}
		// The talk ends once the cutscene reports it is no longer activated, allowing a new talk.
		if (isDoTalk && startedTalk && !m_Cutscene.isActivated()) {
			isDoTalk = false;
		}

		randDirCoolDown = Mathf.Max( 0f, randDirCoolDown - 1f * EZObjectPool.getObjDelta( ) );
		standCoolDown = Mathf.Max(0, standCoolDown - 1f * EZObjectPool.getObjDelta( ));
	}

	void OnBecameVisible() {
		if ( m_Start_On_Screen && !m_Started_Yet ) {
			m_Started_Yet = true;
		}
	}

	void OnBecameInvisible() {

	}

	void OnTriggerExit2D( Collider2D collision ) {
		if ( collision.tag == "Player" ) {
			m_PlayerOverlap = false;
		}
	}

	void OnTriggerEnter2D( Collider2D collision ) {
		if ( collision.tag == "Player" ) {
			m_PlayerOverlap = true;
		}
	}

	public bool isTalk(){
		return isDoTalk;
	}

	public void doTalk( bool _tf ) {
		isDoTalk = _tf;
	}

	/// <summary>
	/// Stage changes are ignored mid-talk so the active stage index stays unchanged until the
	/// conversation finishes.
	/// </summary>
	public void setCutStage(int stage) {
		if (!isDoTalk) {
			currCutStage = stage;
		}
	}

	public void nextCutStage() {
		if (!isDoTalk) {
			currCutStage++;
		}
	}

	public void backCutStage() {
		if (!isDoTalk) {
			currCutStage--;
		}
	}

	public void showIcon() {
		m_TalkIcon.SetActive(true);
	}

	public void hideIcon() {
		m_TalkIcon.SetActive(false);
	}

	public void setWalkSpd(float spd){
		walkSpd = spd;
	}

	public void setWalkDir(float _d){
		dir = _d;
	}

	public void addCutStage(CutSceneStage stg) {
		m_NPCStages.Add(stg);
	}

	/// <summary>
	/// Sets the pause directly; walking resumes when it counts down to 0 in Update.
	/// </summary>
	public void walkWait(float _time) {
		standCoolDown = _time;
		Debug.Log(standCoolDown.ToString());
	}

	public void startWalking() {
		canWalk = true;
	}

	public void stopWalking() {
		canWalk = false;
	}

}
