/*
 * Keeps an OLDTVTube effect on this object switched on or off to match the GameMaster's scanline
 * setting. It searches for the GameMaster-tagged object each frame, logging each miss, until one
 * exists.
 */
using UnityEngine;

public class ScanlineToggle : MonoBehaviour {

	private OLDTVTube m_Effect;
	private GameObject gameMaster;
	private GameMaster masterScript;

	void Start () {
		m_Effect = gameObject.GetComponent<OLDTVTube>();
	}
	
	// Update is called once per frame
	void Update () {
		if (gameMaster == null) {
			gameMaster = GameObject.FindWithTag ("GameMaster");
			if (gameMaster == null) {
				Debug.Log ("No GameMaster tagged object detected! Has Lantenia's character created it in Start() ?");
			} else {
				masterScript = gameMaster.GetComponent<GameMaster> ();
			}
		} else {
			// Once the GameMaster is found, the setting is mirrored every frame, so changes apply
			// without further calls.
			if (m_Effect != null) {
				if (masterScript.enableScanlines()) {
					m_Effect.enabled = true;
				} else {
					m_Effect.enabled = false;
				}
			}
		}
	}


	/**
	 * GETTERS
	 */

	public bool isEffectOn(){
		return m_Effect.enabled;
	}
}
