using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI; // allow to use Text UI.
using UnityStandardAssets.CrossPlatformInput;
using EZObjectPools;

public class CursorMap : MonoBehaviour {
	// Ars Infernalis (Hell Cursor) in script called CursorMap, basically uses current position of the node to determine new one.
	// keeps track of the Map Node it's currently on, and animates and plays text description, activates stage at the right times, etc
	[SerializeField] float lerpSpeedModifier = 1f;
	[SerializeField] int m_CurrMapNode;
	[SerializeField] GameObject m_MapNodeHolder; /* The gameObject containing all the map nodes, its MapNode children are searched for the last visited node. */
	[SerializeField] Text m_TextBox; // The text box displaying the level name on select.

	//temp stage system, can be done better but whatever
	[SerializeField] List<string> m_LastSceneGoTo = new List<string>(); // if the last level matches an entry of this list, go to the node at the same position
	[SerializeField] List<MapNode> m_LastNodeGoTo = new List<MapNode>(); // in this list position are at the same indexes as previous list
	[SerializeField] private string prefixText; // It's like "Stage: 1"
    [SerializeField] private SpriteRenderer m_MaddiCharSprite; // Sprite renderer of the map character
    [SerializeField] private Animator m_MaddiCharAnim; // Animator component for the animation
    [SerializeField] private AnimationFinishedBoolSet m_MaddiCharBools; // Need this so after you press the button it won't end instantly, need some time so the animation can see the boolean being activated.

	private MapNode myNode; // current map node
	private MapNode nextNode; // initially null, as the node to move to
	[SerializeField] private float newNodeCooldown = 0.5f; // 1 frame is not fast enough, add a delay before accepting new nodes
	private float lerpTime; // Used as a percentage value for lerp calculation.
	private GameObject gameMaster; // intially null, finds gameObject with tag of GameMaster
	private GameMaster masterScript; // The game master containing level reference for when entering stage.
	private bool loadedNode = false;
	private bool enteringStage = false;
	private float coolDown;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Looked up every frame until found, so the game master can appear after this component
		// starts.
		if(gameMaster == null) {
			gameMaster = GameObject.FindWithTag("GameMaster");
			if(gameMaster == null) {
				Debug.Log("No GameMaster tagged object detected! Has Maddi's character created it in Start() ?");
			}
			else {
				masterScript = gameMaster.GetComponent<GameMaster>();
			}
		}
		// Both lists must be non-empty and equal length. The first entry matching the last level
		// wins; if none match, the game master's stored node is used below.
		if(!loadedNode && m_LastSceneGoTo.Count > 0 && m_LastNodeGoTo.Count > 0 && m_LastSceneGoTo.Count == m_LastNodeGoTo.Count) {
			string lastScene = AppMaster.GetLastLevel();
			for(int i = 0; i < m_LastSceneGoTo.Count; i++) {
				if(m_LastSceneGoTo[i] == lastScene) {
					m_CurrMapNode = m_LastNodeGoTo[i].getNodeNum();
					myNode = m_LastNodeGoTo[i];
					loadedNode = true;
					break;
				}
			}
		}
		// loadedNode is set even if no child node has the stored number, so this search runs only
		// once.
		if(!loadedNode && masterScript != null) { // backup in case the last scene lookup found nothing: use the last map node stored in the game master.
			m_CurrMapNode = masterScript.getLastMapNode();

			// Search the last node to mark as current (switch the board to last we visited
			MapNode[] myNodeArray = m_MapNodeHolder.GetComponentsInChildren<MapNode>();
			foreach(MapNode aN in myNodeArray) {
				if(aN.getNodeNum() == m_CurrMapNode) {
					myNode = aN;
					break;
				}
			}
			loadedNode = true;
		}

		// EZObjectPool.getCutsceneDelta below drives both lerpTime and coolDown.
		EZObjectPool.UpdateDeltas(Time.deltaTime);
		if(loadedNode && !enteringStage) {
			//just move where you're told
			if(nextNode != null) {
				m_MaddiCharAnim.SetBool("Select", false);
				m_TextBox.text = string.Empty;
				// Vlerp clamps lerpTime above 1, so the frame that passes 1 lands exactly on
				// nextNode.
				transform.position = Vlerp(myNode.getPosition(), nextNode.getPosition(), lerpTime);
				if(lerpTime >= 1 ) {
					// Auto-move: the node just reached picks its exit from the direction it was
					// entered, and the walk continues without input.
					if(nextNode.isAutoMove()) { // This will auto move the character by itself to the next destination, possibly useful for maps.
						myNode = nextNode;
						MapNode targetNextNode = myNode.nextNode();
						if(targetNextNode != null) {
							targetNextNode.setCameFromDir(myNode.getGoToDir());
							// Read after myNode.nextNode(), which sets goToDir as a side effect.
							// The arriving node records it as its entry direction.
							int targetGoToDir = myNode.getGoToDir();

							if(targetGoToDir == 0) { // Moving Up
								m_MaddiCharAnim.SetBool("MovingUp", true);
								m_MaddiCharAnim.SetBool("MovingDown", false);
								m_MaddiCharSprite.flipX = true; // FLIP! lol because we're going to the left
							}
							else if(targetGoToDir == 1) { // Moving Down
								m_MaddiCharAnim.SetBool("MovingDown", true);
								m_MaddiCharAnim.SetBool("MovingUp", false);
								m_MaddiCharSprite.flipX = false; // FLIP again! lol because we're going to the right
							}
							else if(targetGoToDir == 2) { // Moving Left
								m_MaddiCharAnim.SetBool("MovingDown", true);
								m_MaddiCharAnim.SetBool("MovingUp", false);
								m_MaddiCharSprite.flipX = true;
							}
							else if(targetGoToDir == 3) { // Moving Right
								m_MaddiCharAnim.SetBool("MovingUp", true);
								m_MaddiCharAnim.SetBool("MovingDown", false);
								m_MaddiCharSprite.flipX = false;
							}

							nextNode = targetNextNode;
							// IF LERP MODIFIED, KEEP THAT MODIFIER
							if(nextNode.getLerpSpeed() > 0) {
								lerpSpeedModifier = nextNode.getLerpSpeed();
							}
						}
						else {
							Debug.Log("Null Node Error: Node "+myNode.getNodeNum()+" tried to go to: "+myNode.getGoToDir()+". If expecting traffic from right, try putting in left box ?");
							nextNode = null;
							coolDown = newNodeCooldown; //don't accept input for a moment, else it'll repeat very fast
						}
					}
					else { // Not automatically moving to next.
						myNode = nextNode;
						nextNode = null;
						coolDown = newNodeCooldown; //don't accept input for a moment, else it'll repeat very fast
					}
					// Reset, then advanced again below in this same frame.
					lerpTime = 0;
				}
				// With a modifier of 2 and a delta of 0.016, lerpTime reaches 1 in about 32 frames
				// (about 0.5 s).
				lerpTime += (1 * lerpSpeedModifier)*EZObjectPool.getCutsceneDelta();
				
			}
			// can only accept inputs when current node reached
			if(nextNode == null && coolDown <= 0) {

				// Set the sprite and animation to idle every time we're not moving
				if(m_MaddiCharSprite.flipX) {
					m_MaddiCharSprite.flipX = false;
				}
				m_MaddiCharAnim.SetBool("Select", false);
				m_MaddiCharAnim.SetBool("MovingUp", false);
				m_MaddiCharAnim.SetBool("MovingDown", false);

				m_CurrMapNode = myNode.getNodeNum(); // copies latest node num (node num only set WHEN NODE REACHED/ORIGIN)
				if(!myNode.isSubNode()) {
					m_TextBox.text = prefixText + myNode.getLevelName(); // Sweet, appending level name! lol
				}
				transform.position = myNode.getPosition();
				// accept input
				Vector2 moveComp = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical")); // move map cursor
				bool attackMap = CrossPlatformInputManager.GetButtonDown("Attack"); // allow level start
				bool jumpMap = CrossPlatformInputManager.GetButtonDown("Jump"); // and jump

				// Vertical input wins over horizontal, so a diagonal moves up or down. Codes 0 up,
				// 1 down, 2 left, 3 right match MapNode.nextNode.
				int moveDir = -1;
				if(moveComp.y > 0) {
					moveDir = 0; // UP
				}
				else if(moveComp.y < 0) {
					moveDir = 1; // DOWN
				}
				else if(moveComp.x < 0) {
					moveDir = 2; // LEFT
				}
				else if(moveComp.x > 0 ) {
					moveDir = 3; // RIGHT
				}

				if(moveDir >= 0) {

					MapNode possibleNode = myNode.nextNode(moveDir);
					if(possibleNode != null) {
						if(!possibleNode.isLocked()) {

							// Set it to the respective animation depending where we're going.
							if(moveDir == 0) { // Moving Up
								m_MaddiCharAnim.SetBool("MovingUp", true);
								m_MaddiCharAnim.SetBool("MovingDown", false);
								m_MaddiCharSprite.flipX = true; // FLIP! lol because we're going to the left
							}
							else if(moveDir == 1) { // Moving Down
								m_MaddiCharAnim.SetBool("MovingDown", true);
								m_MaddiCharAnim.SetBool("MovingUp", false);
								m_MaddiCharSprite.flipX = false; // FLIP again! lol because we're going to the right
							}
							else if(moveDir == 2) { // Moving Left
								m_MaddiCharAnim.SetBool("MovingDown", true);
								m_MaddiCharAnim.SetBool("MovingUp", false);
								m_MaddiCharSprite.flipX = true;
							}
							else if(moveDir == 3) { // Moving Right
								m_MaddiCharAnim.SetBool("MovingUp", true);
								m_MaddiCharAnim.SetBool("MovingDown", false);
								m_MaddiCharSprite.flipX = false;
							}

							// move to node!
							nextNode = possibleNode;
							// Stored so an auto-move node knows which exit to take on arrival.
							nextNode.setCameFromDir(moveDir);
							// IF LERP MODIFIED, KEEP THAT MODIFIER
							if(nextNode.getLerpSpeed() > 0) {
								lerpSpeedModifier = nextNode.getLerpSpeed();
							}
							else {
								// Unlike the auto-move path, a manual move resets the speed to 1
								// when the node sets none.
								lerpSpeedModifier = 1;
							}
							lerpTime = 0; // move the cursor from the top of this node to that of the next

							// If nextNode is a warp node, there's no point in walking to it! It is assumed that the node that comes after will be a better position to settle down.
							if(nextNode.isWarp()) {
								myNode = nextNode;
								nextNode = null;
							}


							AppMaster.OnMapMove();
						}
						else {
							AppMaster.OnMapInvalid();
						}
					}
					else {
						AppMaster.OnMapNoMove();
					} // can't move further in that direction


				}

				// This runs in the same frame as a move attempt, so starting a move blocks
				// selecting a stage.
				if(nextNode == null && !myNode.isSubNode()) { // can only select if not moving anywhere, and not a sub map.
					if(attackMap || jumpMap) { // gotta press a button to select the level.
						// Saved before entering, so the game master lookup above resumes on this
						// node when the map loads again.
						masterScript.setLastMapNode(m_CurrMapNode);
						// enteringStage stops all movement and input handling from the next frame
						// on.
						enteringStage = true;

                        AppMaster.OnMapSelect();
                        m_MaddiCharAnim.SetBool("Select", true);
					}
				}
			} // else do nothing
			// The cooldown decays by cutscene time and never goes below 0. A 0.5 cooldown at 0.016
			// per frame lasts about 32 frames.
			coolDown = Mathf.Max(0, coolDown - (1 * EZObjectPool.getCutsceneDelta()));
		}

		// Waits for the select animation to report finished before switching stage.
		if(enteringStage && m_MaddiCharBools.isFinished()) { // Only enter if finished animation, so when booleans are activated it will be flashing for a time before it ends.
			myNode.activateStage();
		}

	}

	/// <summary>
	/// Interpolates x and y only. z is always taken from pos1, so the cursor keeps its depth.
	/// </summary>
	Vector3 Vlerp(Vector3 pos1, Vector3 pos2, float lerp) {
		Vector3 outVect = Vector3.zero;

		if(lerp > 1) {
			lerp = 1;
		}
		outVect.x = Mathf.Lerp(pos1.x, pos2.x, lerp);
		outVect.y = Mathf.Lerp(pos1.y, pos2.y, lerp);
		outVect.z = pos1.z;

		return outVect;
	}
	
}
