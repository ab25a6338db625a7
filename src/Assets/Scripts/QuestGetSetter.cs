/*
 * Keeps two parallel lists set in the Inspector, quest-bool names and values. The getWas methods
 * ask the GameMaster about every name, and setBools writes each value to the name at the same
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

// A list of quest-bool names with values: tests the names against the GameMaster's quest bools,
// or writes the values to it.
public class QuestGetSetter : MonoBehaviour
{
    [SerializeField] private List<string> m_BoolNames = new List<string>();
    [SerializeField] private List<bool> m_BoolValues = new List<bool>();

    /// <summary>
    /// Looks the GameMaster up by tag on every call, so each check below does one lookup per name
    /// it tests.
    /// </summary>
    private GameMaster Master()
    {
        return GameObject.FindWithTag("GameMaster").GetComponent<GameMaster>();
    }

    public bool getWasAllTrue()
    {
        // On an empty name list the TrueForAll checks (all true, all false, all exist) give true
        // and the Exists checks give false.
        return m_BoolNames.TrueForAll(name => Master().getQuestBool(name));
    }

    public bool getWasAnyTrue()
    {
        return m_BoolNames.Exists(name => Master().getQuestBool(name));
    }

    public bool getWasAllFalse()
    {
        return m_BoolNames.TrueForAll(name => !Master().getQuestBool(name));
    }

    public bool getWasAnyFalse()
    {
        return m_BoolNames.Exists(name => !Master().getQuestBool(name));
    }

    public bool getWasAllExist()
    {
        return m_BoolNames.TrueForAll(name => Master().questBoolExists(name));
    }

    public bool getWasAnyExist()
    {
        return m_BoolNames.Exists(name => Master().questBoolExists(name));
    }

    public void setBools()
    {
        for (int i = 0; i < m_BoolNames.Count; i++)
        {
            // Value i goes to name i. There must be at least as many values as names, or the list
            // index throws; extra values are never read.
            Master().setQuestBool(m_BoolNames[i], m_BoolValues[i]);
        }
    }
}
