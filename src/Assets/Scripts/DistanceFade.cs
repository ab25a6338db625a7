/*
 * Sets a sprite's alpha each frame from its distance to a tracked Transform, measured in full 3D
 * or along one axis. The alpha blends between a minimum and a maximum across a distance band, and
 * an option inverts which end is more opaque.
 */
using UnityEngine;

public class DistanceFade : MonoBehaviour {

	[SerializeField] private float m_MinDist = 0f;
	[SerializeField] private float m_MaxDist = 100f;
	[SerializeField] private float m_MinAlpha = 0f;
	[SerializeField] private float m_MaxAlpha = 1f;
	[SerializeField] private bool m_Check_X_Only=false;
	[SerializeField] private bool m_Check_Y_Only=false;
	[SerializeField] private Transform m_ObjToTrack = null;
	[SerializeField] private SpriteRenderer m_Sprite= null;
	[SerializeField] private bool m_InverseFade = false;


	// Use this for initialization
	void Start () {
		if (m_Sprite == null) {
			m_Sprite = GetComponent<SpriteRenderer> ();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (m_Sprite != null && m_ObjToTrack!=null) {
			float currAlpha = m_MinAlpha;
			float dist = Vector3.Distance (m_ObjToTrack.position, transform.position);

			// When both axis flags are set, the Y check runs last and wins.
			if (m_Check_X_Only || m_Check_Y_Only) {
				if (m_Check_X_Only) {
					dist = Mathf.Abs(m_ObjToTrack.position.x - transform.position.x);
				}
				if (m_Check_Y_Only) {
					dist = Mathf.Abs(m_ObjToTrack.position.y - transform.position.y);
				}
			}

			if (dist <= m_MinDist) {
				currAlpha = m_MaxAlpha;
				if (m_InverseFade) {
					currAlpha = 1f - m_MaxAlpha;
				}
			} else if (dist <= m_MaxDist) {
				// This is the fraction of the way through the band, clamped to 0..1; for example,
				// a band of 0..100 and a distance of 25 gives 0.25.
				float fadeDist = Mathf.Min ((dist - m_MinDist) / (m_MaxDist - m_MinDist), 1f);
				if (fadeDist < 0f) {
					fadeDist = 0f;
				}
				currAlpha = (m_MaxAlpha - m_MinAlpha) * fadeDist + m_MinAlpha;
				// Continuing the example with alpha 0..1, 0.25 becomes 0.75 here, so without
				// inversion the sprite grows more transparent as distance increases within the
				// band.
				if (!m_InverseFade) {
					currAlpha = 1f - currAlpha;
				}
			} else if (m_InverseFade && dist > m_MaxDist) {
				currAlpha = m_MaxAlpha;
			}
	
			m_Sprite.color = new Color (m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, currAlpha);
		}
	}
}
