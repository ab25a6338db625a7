using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using EZObjectPools;

public class firstBossWeakpoint : MonoBehaviour
{
    private firstBoss bossScript;
    // Start is called before the first frame update
    void Start()
    {
        // The boss component is looked up on the root object and retried each frame until found.
        bossScript = transform.root.gameObject.GetComponent<firstBoss>();
    }

    // Update is called once per frame
    void Update()
    {
        if (bossScript == null)
        {
            bossScript = transform.root.gameObject.GetComponent<firstBoss>();
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        bossScript.headTriggered(collision);
    }
}
