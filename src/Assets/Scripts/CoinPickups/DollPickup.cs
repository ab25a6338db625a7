/*
 * Holds inspector-set data for a doll pickup: a quest flag name (default HasDoll1) and a
 * forced-save flag.
 */
using UnityEngine;

public class DollPickup : MonoBehaviour
{

    [SerializeField]
    private bool m_ForceRamSave;
    [SerializeField]
    string m_DollQuestBool = "HasDoll1";

    public string getQuestBool()
    {
        return m_DollQuestBool;
    }
    public bool forcedSave()
    {
        return m_ForceRamSave;
    }

}
