/*
 * Deactivates its GameObject once the attached ParticleSystem has no live particles left, and
 * replays the system each time the object is enabled, so the effect can be reused after
 * reactivation.
 */
using UnityEngine;

public class DieOnNoEmit : MonoBehaviour {

	private ParticleSystem emitter;

	[SerializeField]
	private bool m_PlayOnStart=true;

	// Use this for initialization
	void Start () {
		emitter = GetComponent<ParticleSystem> ();
	}

	void OnEnable () {
		// On the first enable, OnEnable runs before Start, so the component is fetched here as
		// well.
		if (emitter == null) {
			emitter = GetComponent<ParticleSystem> ();
		}
		if (m_PlayOnStart && emitter != null) {
			emitter.Play ();
		}
	}

	// Update is called once per frame
	void Update () {
		if (emitter != null && !emitter.IsAlive()) {
			gameObject.SetActive (false);
		}
	}
}
