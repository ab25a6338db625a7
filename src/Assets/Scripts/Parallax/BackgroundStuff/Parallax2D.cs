using UnityEngine;

/// <summary>
/// Places this object along a tracked object's movement, scaled by a per-axis ratio, so backgrounds
/// scroll at different speeds.
/// </summary>
public class Parallax2D : MonoBehaviour {

	[SerializeField]
	private GameObject m_Scroll_With;

	//Used for the track ratio equation
	private float internalX;
	private float internalY;

	//Tracks the offset of the tracked object and the background
	private float startTrackX;
	private float startTrackY;
	[SerializeField]
	private float m_Scroll_X_Ratio = 1.0f;
	[SerializeField]
	private float m_Scroll_Y_Ratio = 1.0f;
	private float scrollX;
	private float scrollY;

	//LERp use, that extra smoothness.
	[SerializeField]
	private bool m_Use_Lerp=false;
	[SerializeField]
	private float m_Lerp_Per_Second = 1.0f;

	//Border Check
	[SerializeField]
	private bool m_Use_Border_Check=false;
	private bool outOfBorder = false;

	[SerializeField]
	private float m_Min_X = 26.0f;
	[SerializeField]
	private float m_Min_Y = -300.0f;
	[SerializeField]
	private float m_Max_X = 2000.0f;
	[SerializeField]
	private float m_Max_Y = 100.0f;

	void Start () {
		// m_Scroll_With must be assigned before Start runs. These are the anchors that all later
		// scroll offsets are measured from.
		startTrackX = m_Scroll_With.transform.position.x;
		startTrackY = m_Scroll_With.transform.position.y;

		internalX = gameObject.transform.position.x;
		internalY = gameObject.transform.position.y;
	}
	
	// Update is called once per frame
	void Update () {
		// Pushes this frame's Time.deltaTime into EZObjectPool before getObjDelta() is read for
		// the Lerp below.
		EZObjectPools.EZObjectPool.UpdateDeltas (Time.deltaTime);

		float currX = m_Scroll_With.transform.position.x;
		float currY = m_Scroll_With.transform.position.y;

		bool shouldUpdate = false;

		if (m_Use_Border_Check) {
			// While the tracked object is outside the bounds, the background stays frozen where it
			// is.
			if ( !(currX < m_Min_X || currX > m_Max_X || currY < m_Min_Y || currY > m_Max_Y)) {
				//We are back from out of border
				shouldUpdate = true;
				if (outOfBorder) {
					//We need to reset START offsets
					startTrackX = m_Scroll_With.transform.position.x;
					startTrackY = m_Scroll_With.transform.position.y;

					internalX = gameObject.transform.position.x;
					internalY = gameObject.transform.position.y;

					outOfBorder = false;
				}
			} else {
				outOfBorder = true;
			}
		} else {
			shouldUpdate = true;
		}

		if (shouldUpdate) {
			scrollX = currX - startTrackX;
			scrollY = currY - startTrackY;

			// Ratio 1 keeps the axis fixed at internalX. Ratio 0 follows the tracked object fully.
			// Example: moving 10 units at ratio 0.25 shifts the background 7.5.
			float upX = internalX + scrollX * (1 - m_Scroll_X_Ratio);
			float upY = internalY + scrollY * (1 - m_Scroll_Y_Ratio);

			if (m_Use_Lerp) {
				//Perform some Lerp 
				//PER SECOND BASED!!!
				if (m_Scroll_X_Ratio != 1.0f) {
					// Mathf.Lerp clamps t to 0..1, so at 1 per second and a 1/60 s delta the
					// background closes about 1.7% of the gap each frame.
					upX = Mathf.Lerp (gameObject.transform.position.x, upX, m_Lerp_Per_Second*EZObjectPools.EZObjectPool.getObjDelta());
				}
				if (m_Scroll_Y_Ratio != 1.0f) {
					upY = Mathf.Lerp (gameObject.transform.position.y, upY, m_Lerp_Per_Second*EZObjectPools.EZObjectPool.getObjDelta());
				}
			}

			// Z is kept so draw depth is unaffected.
			gameObject.transform.position = new Vector3(upX,
			                                            upY, 
			                                            gameObject.transform.position.z);
		}
	}

	/// <summary>
	/// Reposition the internal tracker. This defines the parallax background's relative position
	/// </summary>
	/// <param name="xPos">X position</param>
	/// <param name="yPos">Y position</param>
	public void Reposition(float xPos, float yPos){
		internalX=xPos;
		internalY=yPos;
	}

	/// <summary>
	/// Move the internal tracker. This defines the parallax background's relative position
	/// </summary>
	/// <param name="xPos">X position</param>
	/// <param name="yPos">Y position</param>
	public void Move(float xPos, float yPos){
		internalX+=xPos;
		internalY+=yPos;
	}

	/// <summary>
	/// Set new tracking object
	/// </summary>
	/// <param name="track">The new tracking object</param>
	/// <param name="resetInternal">If set to <c>true</c>, we will call Reposition() with the objects existing position</param>
	public void NewTrackObj(GameObject track, bool resetInternal=false){
		// Without resetInternal, startTrack still holds the previous object's position, so the
		// next Update measures the new object against it.
		m_Scroll_With = track;

		if (resetInternal) {
			//Reposition with curr pos
			internalX = gameObject.transform.position.x;
			internalY = gameObject.transform.position.y;
			startTrackX = track.transform.position.x;
			startTrackY = track.transform.position.y;
		}
	}

	/// <summary>
	/// Set new scroll ratio (how fast the object scrolls as a ratio of the camera speed)
	/// </summary>
	/// <param name="xRatio">The new X ratio.</param>
	/// <param name="yRatio">The new Y ratio.</param>
	public void NewScrollRate(float xRatio, float yRatio){
		m_Scroll_X_Ratio = xRatio;
		m_Scroll_Y_Ratio = yRatio;
	}
}
