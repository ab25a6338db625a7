/*
 * Forwards enemy trigger hits from a melee weapon collider to the Platformer script on its
 * grandparent, which handles the damage.
 */
using UnityEngine;

public class MeleeWeaponReport : MonoBehaviour
{
    [SerializeField]
    Platformer m_PlayerScript;
    private bool failedToLoad;

    // Update is called once per frame
    void Update () {
        // The lookup runs while no script is held; after one failed lookup, failedToLoad stops all
        // further attempts.
        if (!failedToLoad && m_PlayerScript == null)
        {
            GameObject player = transform.parent.parent.gameObject;
            m_PlayerScript = player.GetComponent<Platformer>();//find the player
            if (m_PlayerScript == null){
                failedToLoad = true;
                Debug.Log("ERROR: Can't find Maddi script!");
            }
        }
	}

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (m_PlayerScript != null && collision.tag == "Enemy")
        {
            GameObject enemy = collision.gameObject;
            // A hit on a child named EnemyHitZone under a Character object reports the Character's
            // parent as the enemy, not the collider's own object.
            if (collision.gameObject.name == "EnemyHitZone" && collision.transform.parent.name == "Character" && collision.transform.parent.parent.gameObject != null)
            {
                enemy = collision.transform.parent.parent.gameObject;
            }
            m_PlayerScript.meleeTouchEnemy(this.transform.position, collision.transform.position, collision.gameObject.name, enemy); //call the player to deal with this collision properly
        }
    }
}
