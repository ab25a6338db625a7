using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;
using EZObjectPools;

/// <summary>
/// One node of the map graph. Manual moves use the four direction links; auto-move nodes pick their
/// exit from the direction they were entered.
/// </summary>
public class MapNode : MonoBehaviour {
	[SerializeField] private int m_NodeNumber;
	[SerializeField] private string m_LevelName = "HELL ON EARTH"; // Level name shown by the map cursor on this node.
	[SerializeField] private MapNode m_UpDir; // another map node, set direction of this object
	[SerializeField] private MapNode m_DownDir; // another map node, set direction of this object
	[SerializeField] private MapNode m_LeftDir; // another map node, set direction of this object
	[SerializeField] private MapNode m_RightDir; // another map node, set direction of this object
	[SerializeField] float m_LerpSpeedMod; // tell map cursor to lerp faster/slower to this node. Like boss warn that's super fast

	[SerializeField] bool m_isSubNode = false; // this node is a sub node, something like a sub-branch node, it cannot be selected
	[SerializeField] List<string> m_UnlockIfQuestBools = new List<string>();
	[SerializeField] CutsceneLevelSwitch m_ThisStage; // gimme this stage to switch to
	[SerializeField] SpriteRenderer m_Sprite; // sprite hidden while a secret node is locked
	[SerializeField] bool m_IsLocked;
	[SerializeField] MapNode m_LockedIfOtherLocked; // this node is locked as long as that other node is locked
	[SerializeField] bool m_IsSecret;
	[SerializeField] List<string> m_StopAutoIfQuestBools = new List<string>();

	[SerializeField] bool m_IsWarpPipe; // this particular map node is a warp pipe, meaning the map character skips this node and directly goes to nextNode cuz it's a warp
	[SerializeField] bool m_AutoMoveMaddi; // automatically move Maddi char to next node upon arrival, very useful for map!
	[SerializeField] MapNode m_NextNodeFromUp; // where to go to next node when coming from up
	[SerializeField] int m_NextDirFromUp; // the direction to face
	[SerializeField] MapNode m_NextNodeFromDown; // where to go to next node when coming from down
	[SerializeField] int m_NextDirFromDown; // the direction to face
	[SerializeField] MapNode m_NextNodeFromLeft; // where to go to next node when coming from left
	[SerializeField] int m_NextDirFromLeft; // the direction to face
	[SerializeField] MapNode m_NextNodeFromRight; // where to go to next node when coming from right
	[SerializeField] int m_NextDirFromRight; // the direction to face

	/// <summary>
	/// Defaults to 0 (up) until setCameFromDir is called.
	/// </summary>
	private int cameFromDir; // this is only used for automovers so you know where you came from, no other purpose
	private bool lockChecked = false;
	private GameObject gameMaster;
	private GameMaster masterScript;
	private int goToDir;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(gameMaster == null) {
			gameMaster = GameObject.FindWithTag("GameMaster");
			if(gameMaster == null) {
				Debug.Log("No GameMaster tagged object detected! Has Maddi's character created it in Start() ?");
			}
			else {
				masterScript = gameMaster.GetComponent<GameMaster>();
			}
		}
		EZObjectPool.UpdateDeltas(Time.deltaTime);
		// Runs once, after the game master lookup above. m_AutoMoveMaddi, once cleared here, is
		// never set true again.
		if(!lockChecked) {
			if(m_Sprite == null) {
				m_Sprite = GetComponent<SpriteRenderer>();
			}
			// this relies on the game master finding itself which needs the scene to load up
			// as such needs to be in update
			if(m_IsLocked && canUnlock()) {
				m_IsLocked = false;
			}
			if(m_AutoMoveMaddi) {
				m_AutoMoveMaddi = willAutoMove();
			}

			lockChecked = true;
		}
		// For secret nodes, sprite visibility follows the lock state every frame.
		if(m_IsSecret && m_Sprite != null) {
			if(m_IsLocked && m_Sprite.enabled) {
				m_Sprite.enabled = false;
			}
			else if(!m_IsLocked && !m_Sprite.enabled) {
				m_Sprite.enabled = true;
			}
		}
	}

	/// <summary>
	/// An empty list returns false, so such a node never unlocks through this. Otherwise every
	/// listed quest bool must be set.
	/// </summary>
	public bool canUnlock() {
		bool canDoIt = true;
		if(m_UnlockIfQuestBools.Count <= 0) {
			canDoIt = false;
		}
		foreach(string questBool in m_UnlockIfQuestBools) {
			if(!masterScript.getQuestBool(questBool)) {
				canDoIt = false;
				break;
			}
		}
		return canDoIt;
	}

	/// <summary>
	/// An empty list returns true. Otherwise it returns true as soon as any listed quest bool is
	/// unset, and false only when all are set.
	/// </summary>
	public bool willAutoMove() {
		bool isClear = false;
		if(m_StopAutoIfQuestBools.Count <= 0) {
			isClear = true;
		}
		foreach(string questBool in m_StopAutoIfQuestBools) {
			if(!masterScript.getQuestBool(questBool)) {
				isClear = true;
				break;
			}
		}
		return isClear;
	}

	public bool isWarp() {
		return m_IsWarpPipe;
	}

	/// <summary>
	/// This has side effects: quest bools can clear the lock for good, while a linked node that is
	/// still locked sets it again. The check recurses along the chain of linked nodes.
	/// </summary>
	public bool isLocked() {
		if(m_IsLocked && canUnlock()) {
			m_IsLocked = false;
		}
		// auto locks if other node not unlocked/read
		if(m_LockedIfOtherLocked != null && (m_LockedIfOtherLocked.isLocked())) {
			m_IsLocked = true;
		}

		return m_IsLocked;
	}

	public bool isSecret() {
		return m_IsSecret;
	}

	public bool isSubNode() {
		return m_isSubNode;
	}

	public void activateStage() {
		if(m_ThisStage != null) {
			m_ThisStage.SwitchLevel();
		}
	}

	public float getLerpSpeed() {
		return m_LerpSpeedMod;
	}

	public void setCameFromDir(int dir = 0) {
		cameFromDir = dir;
	}

	public int getCameFromDir() {
		return cameFromDir;
	}

	public int getGoToDir() {
		return goToDir;
	}

	public int getNodeNum() {
		return m_NodeNumber;
	}

	public Vector3 getPosition() {
		return this.transform.position;
	}

	public string getLevelName() {
		return m_LevelName;
	}

	public bool isAutoMove() {
		return m_AutoMoveMaddi;
	}

	/// <summary>
	/// Auto-move nodes ignore tryDir and set goToDir for the caller to read through getGoToDir. A
	/// direction outside 0–3 returns null and leaves goToDir unchanged.
	/// </summary>
	public MapNode nextNode(int tryDir = 0) {
		MapNode whereToGo = null;
		if(m_AutoMoveMaddi) { // AUTOMATICALLY move to next node, with only 1 possible choice, so tryDir is ignored completely.
			if(cameFromDir == 0) { // UP
				goToDir = m_NextDirFromUp;
				whereToGo = m_NextNodeFromUp;
			}
			if(cameFromDir == 1) { // DOWN
				goToDir = m_NextDirFromDown;
				whereToGo = m_NextNodeFromDown;
			}
			if(cameFromDir == 2) { // LEFT
				goToDir = m_NextDirFromLeft;
				whereToGo = m_NextNodeFromLeft;
			}
			if(cameFromDir == 3) { // RIGHT
				goToDir = m_NextDirFromRight;
				whereToGo = m_NextNodeFromRight;
			}
		}
		else { // choose your own node, based on user input
			if(tryDir == 0) { // UP
				whereToGo = m_UpDir;
			}
			if(tryDir == 1) { // DOWN
				whereToGo = m_DownDir;
			}
			if(tryDir == 2) { // LEFT
				whereToGo = m_LeftDir;
			}
			if(tryDir == 3) { // RIGHT
				whereToGo = m_RightDir;
			}
		}
		return whereToGo;
	}
}
