/*
 * Copies another sprite's alpha onto this object's sprite each frame, scaled by a percentage and
 * keeping this sprite's own RGB.
 */
using UnityEngine;

public class InheritTransparency : MonoBehaviour {

	[SerializeField]
	private SpriteRenderer m_InheritFromSprite;
	private SpriteRenderer m_Renderer;

	[SerializeField] private float m_RelativeTransparency = 50f;

	// Use this for initialization
	void Start () {
		m_Renderer = GetComponent<SpriteRenderer> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (m_Renderer != null && m_InheritFromSprite != null) {
			float origTrans = m_InheritFromSprite.color.a;
			float relTrans = 0f;
			// A source alpha of zero or below gives zero; otherwise 0.8 at 50 percent yields 0.4,
			// capped at 1 when the percentage exceeds 100.
			if (origTrans > 0f) {
				relTrans = Mathf.Min (origTrans*(m_RelativeTransparency / 100.0f), 1.0f);
			}
			m_Renderer.color = new Color (m_Renderer.color.r, m_Renderer.color.g, m_Renderer.color.b, relTrans);
		}
	}
}
