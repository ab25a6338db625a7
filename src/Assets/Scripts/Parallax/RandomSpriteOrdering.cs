/*
 * Raises a sprite's sorting order by a random amount above its original value, once at start and
 * again on every re-enable.
 */
using UnityEngine;

public class RandomSpriteOrdering : MonoBehaviour {

	[SerializeField] private int m_SpriteRandomizeOrderAmount = 100; //So this allows us to have 100 layers of foreground movement, wouuuhhh.

	private int m_SpriteStartOrder;
	private SpriteRenderer m_Sprite;
	private bool haveStartOrder=false;

	void Start () {
		m_Sprite = GetComponent<SpriteRenderer> ();

		m_SpriteStartOrder = m_Sprite.sortingOrder;
		// The integer Random.Range excludes its maximum, hence the +1: with 100, the offset ranges
		// from 0 to 100.
		m_Sprite.sortingOrder = m_SpriteStartOrder + UnityEngine.Random.Range(0,m_SpriteRandomizeOrderAmount+1);
		haveStartOrder = true;
	}

	void OnEnable () {
		// On the first enable, OnEnable precedes Start, so this waits until the base order is
		// known. Reusing the stored base keeps offsets from accumulating.
		if (haveStartOrder) {
			m_Sprite.sortingOrder = m_SpriteStartOrder + UnityEngine.Random.Range (0, m_SpriteRandomizeOrderAmount + 1);
		}
	}

}
