/*
 * Stores status flags on a game object for other scripts to set and poll; the chomp and pogod
 * flags clear on read, so each set is reported once, while the held flag stays until set again.
 */
using UnityEngine;

public class DamageStatus : MonoBehaviour
{
    private bool dogChomped;
    /// <summary>
    /// Keeps its last value across OnEnable, which resets only the three flags.
    /// </summary>
    private int chompDmg = 3;
    private bool dogHeld;
    private bool pogod;
    void Start()
    {
        
    }

    void OnEnable()
    {
        dogChomped = false;
        dogHeld = false;
        pogod = false;
    }

	public void setHeld(bool _tf)
	{
		dogHeld = _tf;
	}

	public void setChomped (bool _tf, int _dmg)
	{
		dogChomped = _tf;
		chompDmg = _dmg;
	}

	public bool getHeld()
	{
		return dogHeld;
	}

	public bool getChomped ()
	{
		if (dogChomped)
		{
            dogChomped = false;
			return true;
		}
		else
		{
			return false;
		}
	}

    public int getChompDmg ()
    {
        return chompDmg;
    }

    public void setPogod (bool _tf)
    {
        pogod = _tf;
    }

    public bool getPogod ()
    {
        if (pogod)
        {
            pogod = false;
            return true;
        }
        else
        {
            return false;
        }
    }
}
