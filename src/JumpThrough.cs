using UnityEngine;

namespace UnityStandardAssets._2D
{
	public class JumpThrough : MonoBehaviour {
		private bool playerWasOnTop;
		private PlatformEffector2D m_PE2D;
		private PlatformerCharacter2D2 p_PC2D;
		private Vector2 pointOfContact;
		
		[SerializeField] private bool m_JumpThrough = true;
		[SerializeField] private int m_Layer = 9;
		[SerializeField]
		private bool m_OverrideSurfaceArc = true;


		void Awake(){
			gameObject.layer = m_Layer;
			m_PE2D = GetComponent<PlatformEffector2D>();
			m_PE2D.useColliderMask = false;
			if (m_OverrideSurfaceArc){
				m_PE2D.surfaceArc = 180f - 90f;
			}
		
		}

		void Start () {
		
		}

		private void OnCollisionStay2D(Collision2D collision){
			// Collision with player
			if (collision.collider.tag == "Player")
			{
				if (p_PC2D == null){
					p_PC2D = collision.gameObject.GetComponent<PlatformerCharacter2D2>();
				}
				// Compare y component of normal with x component of normal to find the side
				// of the object we are on and also check if the value of angle of collision
				// is negative, i.e. we are colliding with the part of the platform on which
				// we can actually jump through
				pointOfContact = collision.contacts[0].normal;
				if(Mathf.Abs(pointOfContact.y) > Mathf.Abs(pointOfContact.x) && pointOfContact.y < 0)
				{
					// We are on top of the platform
					p_PC2D.CanJumpThrough(m_JumpThrough, m_PE2D);
					playerWasOnTop = true;
				}
				else
				{
					// We are somewhere else other than the top of the platform or jumping through
					// and jumping through should not be allowed
					if (playerWasOnTop){
						p_PC2D.CanJumpThrough(false);
					}
					playerWasOnTop = false;
				}

			}
		}

		private void OnCollisionExit2D(Collision2D collision){
			// Collision with player
			if (collision.collider.tag == "Player")
			{
				// Block jumping through again when the player is not colliding
				// with the object anymore IF the player has already been colliding
				// with the platform
				if (playerWasOnTop){
					p_PC2D.CanJumpThrough(false);
				}
				playerWasOnTop = false;
			}
		}
		
		// Update is called once per frame
		void Update () {
		
		}
	}

}
