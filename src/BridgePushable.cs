/*
 * Sinks the object while a collider tagged "BridgePush" overlaps its trigger, and raises it back
 * once that collider leaves. Start records the resting height, the trigger callbacks set the flag,
 * and Update moves y by a fixed step per frame, clamped between the resting height and the resting
 * height minus m_Max_Sink_Y.
 */
using UnityEngine;

public class BridgePushable : MonoBehaviour {

	[SerializeField]
	float m_Max_Sink_Y = 0.2f;
	[SerializeField]
	float m_Sink_Speed = 0.05f;
	[SerializeField]
	float m_Raise_Speed = 0.05f;
	float originalY;
	bool beingPushed;

	// Use this for initialization
	void Start () {
		originalY = transform.position.y;
	}
	
	// Update is called once per frame
	void Update () {
		if ( beingPushed ) {
			// A step can land below the floor, for example at 0.79 from 0.84. The else branch
			// snaps it back to the floor on the next frame.
			if ( transform.position.y > originalY - m_Max_Sink_Y ) {
				transform.position = new Vector3( transform.position.x, transform.position.y - m_Sink_Speed, transform.position.z );
			}
			else {
				transform.position = new Vector3( transform.position.x, originalY - m_Max_Sink_Y, transform.position.z );
			} 
		}
		if ( !beingPushed ) {
			if ( transform.position.y < originalY ) {
				transform.position = new Vector3( transform.position.x, transform.position.y + m_Raise_Speed, transform.position.z );
			}
			else {
				transform.position = new Vector3( transform.position.x, originalY, transform.position.z );
			} 
		}
	}

	void OnTriggerExit2D( Collider2D collision ) {
		if ( collision.tag == "BridgePush" ) {
			beingPushed = false;
		}
	}

	void OnTriggerEnter2D( Collider2D collision ) {
		if ( collision.tag == "BridgePush" ) {
			beingPushed = true;
		}
	}
}
