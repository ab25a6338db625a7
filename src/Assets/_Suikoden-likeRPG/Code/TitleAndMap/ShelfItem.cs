using UnityEngine;

public class ShelfItem : MonoBehaviour {
    [SerializeField] int m_DollNumber;
    [SerializeField] CutSceneStage m_DollCutScene;
    [SerializeField] SpriteRenderer m_LockedSprite;
    [SerializeField] SpriteRenderer m_UnlockedSprite;
    [SerializeField] QuestGetSetter m_EnableSpriteWhen;

    bool m_WeHaz;
    bool m_CheckWeHaz = true;
	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	    //This checks for the doll unlock quest lists, and enables/disables the right sprite based on whether or not we have it.
        if (m_CheckWeHaz && m_EnableSpriteWhen != null)
        {
            if (m_EnableSpriteWhen.getWasAllTrue()){
                if(m_LockedSprite != null) m_LockedSprite.enabled = false;
                if(m_UnlockedSprite != null) m_UnlockedSprite.enabled = true;
                m_WeHaz = true;
            }
            else
            {
                if (m_LockedSprite != null) m_LockedSprite.enabled = true;
                if (m_UnlockedSprite != null) m_UnlockedSprite.enabled = false;
                m_WeHaz = false;
            }
            m_CheckWeHaz = false;
        }
	}

    public int getDoll()
    {
        return m_DollNumber;
    }

    public CutSceneStage getCutscene()
    {
        return m_DollCutScene;
    }

    public bool doWeHaz()
    {
        return m_WeHaz;
    }

    public SpriteRenderer getLockSprite()
    {
        return m_LockedSprite;
    }

    public SpriteRenderer getUnlockSprite()
    {
        return m_UnlockedSprite;
    }

}
