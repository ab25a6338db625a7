using UnityEngine;

public class PushableJumpThrough : MonoBehaviour
{
    [SerializeField] private GameObject playerObj;
    [SerializeField] private bool m_AlwaysFaceUp = true;   // creates its currnet surface to always face up

    private void Awake()
    {
        Physics2D.IgnoreCollision(this.gameObject.GetComponent<BoxCollider2D>(), playerObj.GetComponent<BoxCollider2D>());
        Physics2D.IgnoreCollision(this.gameObject.GetComponent<BoxCollider2D>(), playerObj.GetComponent<CircleCollider2D>());
    }

    private void FixedUpdate()
    {
        if (m_AlwaysFaceUp)
        {
            //turn back upright once tipped too far to either side
            //prevents downjumps from replacement weirdness
            if (this.gameObject.transform.rotation.z >= 0.38397244f)
            {
                this.gameObject.transform.Rotate(Vector3.forward * -89f);
            }
            if (this.gameObject.transform.rotation.z <= -0.38397244f)
            {
                this.gameObject.transform.Rotate(Vector3.forward * 89f);
            }
        }
    }

    private void Start()
    {

    }
    private void Update()
    {

    }
}
