/*
 * Flags whether a thrown weapon's child was killed: enabling clears it, while GotKilled or
 * disabling sets it.
 */
using UnityEngine;

public class KillParent : MonoBehaviour
{
    WeaponThrown parentScript;
    bool triedKill;

    // Use this for initialization
    void Start () {
    }
    void OnEnable()
    {
        // Re-reads the parent's WeaponThrown component on every enable.
        parentScript = transform.parent.gameObject.GetComponent<WeaponThrown>();
        triedKill = false;
    }
    // Update is called once per frame
    void Update () {
    }

    void OnDisable()
    {
        if (!triedKill)
        {
            triedKill = true;
        }
    }
    public void GotKilled()
    {
        triedKill = true;
    }
    public bool isKilled()
    {
        return triedKill;
    }
}
