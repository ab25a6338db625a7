using UnityEngine;
using System;
using System.Collections.Generic;
using EZObjectPools;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Each stage (Maddi, animator, active objects, inactive objects, NPCs) ANDs its failures into one
/// result and records in a shared flag whether any single check passed. A block with nothing
/// configured returns true, or false when inverted.
/// </summary>
[Serializable]
public class ConditionalGeneric
{
    //ConditionalGeneric is a more general version of ConditionalQuestBool, and was made for added flexability.
    // *** If for any reason the lists below are empty, it will check as TRUE, since it does not check them! ***

    //ConditionalGeneric will only check other components if they are not null
    public Platformer maddiScript;

    //value checks
    public bool checkHP;
    public int lessOrEqualHP;
    public int greaterOrEqualHP;

    //if MP is less than 0, then Maddi cannot use magic, so this is good for checking for that
    public bool checkMP;
    public float lessOrEqualMP;
    public float greaterOrEqualMP;

    //check Maddi's armor and weapon
    //** MAKE SURE TO SET THE ARMOR AND WEAPON TO -1 IF THEY DO NOT EXIST FOR MADDI!!! **
    //if allowedWeapons size = 0, then ignore it
    public List<int> allowedWeapons = new List<int>(); //if Maddi is using ANY weapons in this list, it will return true

    //if disallowedWeapons size = 0, then ignore it
    public List<int> disallowedWeapons = new List<int>(); //if Maddi is using ANY weapons in this list, it will return false

    //if allowedArmors size = 0, then ignore it
    public List<int> allowedArmors = new List<int>(); //if Maddi is using ANY armors in this list, it will return true

    //if disallowedArmors size = 0, then ignore it
    public List<int> disallowedArmors = new List<int>(); //if Maddi is using ANY armors in this list, it will return false

    //check if Maddi has a specific object or not
    public List<GameObject> dogeCarryingOneOf = new List<GameObject>(); //if Maddi is carrying ANY object in this list, it will return true

    public List<GameObject> dogeNotCarryingOneOf = new List<GameObject>(); //if Maddi is carrying ANY object in this list, it will return false
    
    //Use Animators to check objects or triggers as conditionals
    //generally, make sure you are checking all of the same types, so get all of the gameObjects from their scripts to use here
    public Animator anim;
    public List<string> isAnimName = new List<string>(); //true if the animator is currently playing this name, false if not
    public List<string> isAnimTag = new List<string>(); //true if the animator's current state has any of these tags
    public List<string> isAnimBools = new List<string>(); //true if the animator has ANY of the following bools set to true
    public List<string> isNotAnimBools = new List<string>(); //true if the animator has ANY of the following bools set to false
    
    //object visibility
    //empty lists don't check
    public bool allActive; //set this to true if ALL of the items need to be active, or false if ANY of them can be active before we can proceed to next step in check
    public List<GameObject> isActiveObjects = new List<GameObject>(); //checked with .activeInHierarchy
    public bool allInactive; //set this to true if ALL of the items need to be inactive, or false if ANY of them can be inactive before we can proceed to next step in check
    public List<GameObject> isInactiveObjects = new List<GameObject>(); //checked with .activeInHierarchy

    //list of NPCs who to check when they are done talking. If this list is not empty, ALL in it require that they are not talking!
    public List<TownFolk> m_NotTalkingNPCs = new List<TownFolk>();

    //if not empty, none of the quest bools in this list may be true
    public List<string> m_QuestBoolFalseOrNoExist = new List<string>();

    //If true, allow OR branching, so only THIS result needs to check to true.
    public bool m_OrBlock;

    //If true, performs a reversal on the entire result of the block.
    public bool m_InverseBlock;

    //function to return the result of all the items in this block checking to true
    public bool checkResult()
    {
        //we declare initially as true that it all checks out, until we define that one condition fails, so it proceeds with logic
        bool checkItOut = true;

        //if it is true, then it allows will return true if ANY of the true checks in the block returned true (logical OR operator effect)
        bool orTrue = false;

        //bool to determine if one item failed its check
        bool oneFailed = false;

        //sanity check if the maddi script is null, and it needs to be used
        if (maddiScript == null)
        {
            //if any of these items are true, then we will need a maddi script to use for these functions
            if (checkHP || checkMP || allowedArmors.Count > 0 || allowedWeapons.Count > 0 || disallowedArmors.Count > 0 || disallowedWeapons.Count > 0 || dogeCarryingOneOf.Count > 0 || dogeNotCarryingOneOf.Count > 0 || m_QuestBoolFalseOrNoExist.Count > 0)
            {
                //find Maddi, and get her script
                GameObject maddi = GameObject.FindWithTag("Player");
                // Found once and kept in the field for later calls. When no Maddi check is
                // configured, the lookup is skipped and the Maddi stage runs only if a script was
                // assigned.
                maddiScript = maddi.GetComponent<Platformer>();
            }
        }

        oneFailed = false;

        //check maddi items first
        if (maddiScript != null)
        {
            // The HP range is inclusive at both ends. Example: 3 to 5 passes for 3, 4 and 5. If
            // greaterOrEqualHP is above lessOrEqualHP, no value passes.
            if (checkHP)
            {
                //get current hp
                int hp = maddiScript.getHP();

                //compare it
                if (hp >= greaterOrEqualHP && hp <= lessOrEqualHP)
                {
                    //it checked out
                    orTrue = true;
                }
                else
                {
                    oneFailed = true;
                }
            }

            // Inclusive like HP, so a lessOrEqualMP of 0 also accepts exactly 0.
            if (checkMP)
            {
                //get current mp
                float mp = maddiScript.getMP();

                //compare it
                if (mp >= greaterOrEqualMP && mp <= lessOrEqualMP)
                {
                    //it checked out
                    orTrue = true;
                }
                else
                {
                    oneFailed = true;
                }
            }

            //get weapon and armor states
            int weapon = maddiScript.getWeapon();
            // Both values are read even when no armor or weapon list is set. Empty lists leave the
            // result unchanged.
            int armor = maddiScript.getArmor();

            //check if armor is allowed to be active
            if (allowedArmors.Contains(armor))
            {
                orTrue = true;
            }
            else if (allowedArmors.Count > 0)
            {
                // A non-empty allowed list fails when the current armor is not in it. Armor and
                // weapon lists are judged separately, so a plain block needs both to match.
                oneFailed = true;
            }

            //check if weapon is allowed to be active
            if (allowedWeapons.Contains(weapon))
            {
                orTrue = true;
            }
            else if (allowedWeapons.Count > 0)
            {
                oneFailed = true;
            }



            //check if armor is allowed to be active
            if (!disallowedArmors.Contains(armor))
            {
                //if it's allowed, don't do anything, since we only need one check to pass here to go, not both!
                if (disallowedArmors.Count > 0)
                {
                    // Only a non-empty list counts as a pass. An empty disallowed list adds
                    // neither a pass nor a failure.
                    orTrue = true;
                }
            }
            else
            {
                oneFailed = true;
            }

            //check if weapon is allowed to be active
            if (!disallowedWeapons.Contains(weapon))
            {
                //if it's allowed, don't do anything, since we only need one check to pass here to go, not both!
                if (disallowedWeapons.Count > 0)
                {
                    orTrue = true;
                }
            }
            else
            {
                oneFailed = true;
            }

            //check against the ID of everything Maddi's holding in her hands
            if (dogeCarryingOneOf.Count > 0)
            {
                //get maddi's object ID that she can potentially be holding
                int maddiHold = maddiScript.getDogeHoldID();

                //check each against maddi's ID
                bool setTrue = false;
                foreach (GameObject check in dogeCarryingOneOf)
                {
                    // This matches only if getDogeHoldID returns the instance ID of this same
                    // object. A prefab asset in the list has its own ID, different from any placed
                    // copy.
                    if (check.GetInstanceID() == maddiHold)
                    {
                        setTrue = true;
                        break;
                    }
                }

                if (setTrue)
                {
                    orTrue = true;
                }
                else
                {
                    oneFailed = true;
                }
            }

            if (dogeNotCarryingOneOf.Count > 0)
            {
                //get maddi's object ID that she can potentially be holding
                int maddiHold = maddiScript.getDogeHoldID();

                //check each against maddi's ID
                bool setTrue = false;
                foreach (GameObject check in dogeNotCarryingOneOf)
                {
                    if (check.GetInstanceID() == maddiHold)
                    {
                        setTrue = true;
                        break;
                    }
                }

                if (!setTrue)
                {
                    orTrue = true;
                }
                else
                {
                    oneFailed = true;
                }
            }

            //if a bool isnt there, or its false, check to true
            if (m_QuestBoolFalseOrNoExist.Count > 0)
            {
                bool setTrue = false;

                //check each one
                foreach (string check in m_QuestBoolFalseOrNoExist)
                {
                    if (maddiScript.checkQuestBool(check))
                    {
                        setTrue = true;
                        break;
                    }
                }

                //if none of the bools in the list were true, then we did check to true
                if (!setTrue)
                {
                    orTrue = true;
                }
                else
                {
                    oneFailed = true;
                }
            }
        }

        //if one of our checks failed, and this is not an OR group, then exit out here
        checkItOut &= !oneFailed;
        // Blocks marked OR or inverse never return early, so every stage runs and the final
        // branches decide. A plain block stops at the first stage that fails.
        if (oneFailed && !m_OrBlock && !m_InverseBlock)
        {
            return false;
        }


        //now check animator options
        oneFailed = false;
        if (anim != null)
        {
            // Only layer 0 is inspected, so states on other animator layers are not seen by the
            // name and tag checks.
            AnimatorStateInfo animState = anim.GetCurrentAnimatorStateInfo(0);

            //check if it's playing a specific animation
            bool isName = false;
            if (isAnimName.Count > 0)
            {
                foreach (string animName in isAnimName)
                {
                    if (animState.IsName(animName))
                    {
                        isName = true;
                    }
                }

                if (isName)
                {
                    orTrue = true;
                }
                else
                {
                    oneFailed = true;
                }
            }

            //check if it's playing a specific animation
            bool isTag = false;
            if (isAnimTag.Count > 0)
            {
                foreach (string animTag in isAnimTag)
                {
                    if (animState.IsTag(animTag))
                    {
                        isTag = true;
                    }
                }

                if (isTag)
                {
                    orTrue = true;
                }
                else
                {
                    oneFailed = true;
                }
            }

            //check if animator bool is set
            bool isBools = false;
            if (isAnimBools.Count > 0)
            {
                foreach (string animBool in isAnimBools)
                {
                    if (anim.GetBool(animBool))
                    {
                        isBools = true;
                    }
                }

                if (isBools)
                {
                    orTrue = true;
                }
                else
                {
                    oneFailed = true;
                }
            }

            //check if animator bool is NOT set
            bool isNotBools = false;
            if (isNotAnimBools.Count > 0)
            {
                foreach (string animBool in isNotAnimBools)
                {
                    if (!anim.GetBool(animBool))
                    {
                        isNotBools = true;
                    }
                }

                if (isNotBools)
                {
                    orTrue = true;
                }
                else
                {
                    oneFailed = true;
                }
            }
        }

        //if one of our checks failed, and this is not an OR group, then exit out here
        checkItOut &= !oneFailed;
        if (oneFailed && !m_OrBlock && !m_InverseBlock)
        {
            return false;
        }



        //now check object visibility
        oneFailed = false;

        // With allActive false, an inactive object is simply ignored, so this stage can never
        // fail. A plain block passes even when none of these objects is active, and only the
        // shared pass flag is affected.
        foreach (GameObject activeObj in isActiveObjects)
        {
            if (activeObj.activeInHierarchy)
            {
                orTrue = true;
            }
            else if (allActive)
            {
                oneFailed = true;
            }
        }

        //we redundantly set it like this in case the list is empty. We want to start at true if there were no entries
        if (oneFailed && allActive)
        {
            // This clears passes recorded by every earlier stage, not just this list. In an OR
            // block one inactive object under allActive discards any earlier pass, and only a
            // later stage can set the flag again.
            orTrue = false;
        }

        //if one of our checks failed, and this is not an OR group, or not an inverse group, then exit out here
        checkItOut &= !oneFailed;
        if (oneFailed && !m_OrBlock && !m_InverseBlock)
        {
            return false;
        }

        oneFailed = false;

        // Mirrors the active list: with allInactive false, an active object is ignored, so this
        // stage fails only in all-inactive mode.
        foreach (GameObject inactiveObj in isInactiveObjects)
        {
            if (!inactiveObj.activeInHierarchy)
            {
                orTrue = true;
            }
            else if (allInactive)
            {
                oneFailed = true;
            }
        }

        //we redundantly set it like this in case the list is empty. We want to start at true if there were no entries
        if (oneFailed && allInactive)
        {
            // As above, this also discards passes from the Maddi, animator and active-object
            // stages when any listed object is still active.
            orTrue = false;
        }
        // No early return follows this stage. A failure still leaves checkItOut false, so a plain
        // block ends false at the final branches once the NPC stage has run.
        checkItOut &= !oneFailed;

        //now check NPCs
        oneFailed = false;

        //first check to see if they are talking
        foreach (TownFolk toCheck in m_NotTalkingNPCs)
        {
            // An empty list adds nothing. Otherwise every NPC must be silent, since one talking
            // NPC fails the stage even when the others are quiet.
            if (!toCheck.isTalk())
            {
                orTrue = true;
            }
            else
            {
                oneFailed = true;
            }
        }

        //if not in inverse mode, a talking NPC cancels the OR result
        if (oneFailed && !m_InverseBlock)
        {
            // Nothing after this line sets the pass flag again. In a non-inverse OR block, any
            // talking NPC therefore makes the whole block false, whatever passed before.
            orTrue = false;
        }

        //if one of our checks failed, and this is not an OR group, then exit out here
        checkItOut &= !oneFailed;
        if (oneFailed && !m_OrBlock && !m_InverseBlock)
        {
            return false;
        }

        //if we don't need an OR group because all checked out to true, then we are done!
        if (!m_InverseBlock)
        {
            // Example: HP is in range but a disallowed armor is worn, so checkItOut is false and
            // the pass flag is true. An OR block returns true here, while a plain block already
            // returned false after the first stage.
            if (checkItOut)
            {
                return true;
            }
            else if (orTrue && m_OrBlock)
            {
                return true; //only need one group to check to true if it's built that way
            }
        }
        else
        {
            //if we are in inverse mode, then we return the opposite!
            if (checkItOut)
            {
                return false;
            }
            else if (orTrue && m_OrBlock)
            {
                return false; //only need one group to check to true if it's built that way
            }
            else
            {
                // Reached whenever the block would fail in normal mode, so an inverse plain block
                // is true as soon as any single check fails.
                return true;
            }
        }

        //if it didn't check to true, return false
        return false;
    }
}

/// <summary>
/// Applies every configured effect in a fixed order: Maddi, enabling, disabling, moving, animator
/// bools, NPC, then tiles. Effects whose target is null are skipped. Opposing flags set together
/// both run, and the later call decides the final state.
/// </summary>
[Serializable]
public class ActionGeneric
{
    //generally, you want to use this if you need to do more than 1 action, but otherwise, you can just call it directly instead

    //this will only perform actions on objects that are not null, so you can pump everything through here, if you don't feel like doing a lot of scripting

    //Maddi related stuff
    //when doing things to Maddi, use this position to perform them
    public Platformer maddiScript;
    public bool addHP;
    public int minAddHP;
    public int maxAddHP;
    public bool addMP;
    public float minAddMP;
    public float maxAddMP;
    public bool setWeapon;
    public List<int> randomWeapon = new List<int>();
    public bool setArmor;
    public List<int> randomArmor = new List<int>();
    public bool giveKey;
    public bool giveDoll;
    public string dollQuestBool = "HasDoll1";
    public bool saveDollToDisk = true;
    public bool setQuestBools;
    public List<string> questBoolNames = new List<string>();
    public List<bool> questBoolValues = new List<bool>(); //missing values are filled in as true
    public bool saveBoolsToDisk = true;
    public GameObject dogeHoldObj;

    //object related options here:
    public bool moveInactive;
    public bool moveToObjsInstead;
    public List<GameObject> enableObjects = new List<GameObject>();
    public List<GameObject> disableObjects = new List<GameObject>();
    public List<GameObject> moveObjects = new List<GameObject>();
    public List<Vector3> randomPosition = new List<Vector3>(); //one of these is picked at random for each moved object
    public List<Transform> moveObjsTo = new List<Transform>();

    //Animator related object options
    public Animator anim;
    public List<string> setAnimBoolsTrue = new List<string>();
    public List<string> setAnimBoolsFalse = new List<string>();

    //NPC related options here:
    public TownFolk npcScript;
    public bool npcShowQuestIcon;
    public bool npcHideQuestIcon;
    public bool npcForceTalk;
    public bool npcEndTalk;
    public bool npcSetCutStg;
    public int npcSetCutNum;
    public bool npcNextCutStg;
    public bool npcPrevCutStg;
    public bool npcSetWalkSpd;
    public float npcWalkSpd = 1f;
    public bool npcSetWalkDir;
    public float npcWalkDir = 1f;
    public bool npcStandStill;
    public float npcStandTime = 1f;
    public bool npcDisableWalk;
    public bool npcEnableWalk;

    //tile related options here:
    public bool tileBreak;
    public bool tileRegrow;
    public List<TileDestruct> tileDestructs = new List<TileDestruct>();

    //action function
    public void performAction()
    {
        //sanity check if the maddi script is null, and it needs to be used
        if (maddiScript == null)
        {
            //if any of these items are true, then we will need a maddi script to use for these functions
            if (addHP || addMP || setWeapon || setArmor || giveKey || giveDoll || setQuestBools || dogeHoldObj != null)
            {
                //find Maddi, and get her script
                GameObject maddi = GameObject.FindWithTag("Player");
                // Found once and kept in the field, as in ConditionalGeneric.
                maddiScript = maddi.GetComponent<Platformer>();
            }
        }

        if (maddiScript != null)
        {
            if (addHP)
            {
                // Example: minAddHP 2 and maxAddHP 5 gives 2, 3, 4 or 5 with equal chance.
                maddiScript.addHP(UnityEngine.Random.Range(minAddHP, maxAddHP + 1)); //+1, since the int range leaves out its max
            }

            if (addMP)
            {
                // The float overload includes both ends, so no adjustment is needed. Equal min and
                // max give a fixed amount.
                maddiScript.addMP(UnityEngine.Random.Range(minAddMP, maxAddMP));
            }

            if (setWeapon)
            {
                int weaponIndex = UnityEngine.Random.Range(0, randomWeapon.Count);
                // Each entry is equally likely, so listing an id twice doubles its chance.
                maddiScript.setWeapon(randomWeapon[weaponIndex]);
            }

            if (setArmor)
            {
                int armorIndex = UnityEngine.Random.Range(0, randomArmor.Count);
                maddiScript.setArmor(randomArmor[armorIndex]);
            }

            if (giveKey)
            {
                maddiScript.giveKey();
            }

            if (giveDoll)
            {
                maddiScript.giveDoll(dollQuestBool, saveDollToDisk);
            }

            if (setQuestBools)
            {
                // Pads the list in place, so the log appears once and later calls find the counts
                // equal. Example: 3 names and 1 value adds 2 values. Values beyond the name count
                // are ignored.
                if (questBoolValues.Count < questBoolNames.Count)
                {
                    for (int i = questBoolValues.Count; i < questBoolNames.Count; i++)
                    {
                        questBoolValues.Add(true);
                    }

                    Debug.Log("Adding true bools to quests, since they weren't set in the ActionGeneric script!");
                }

                for (int i = 0; i < questBoolNames.Count; i++)
                {
                    maddiScript.giveQuestBool(questBoolNames[i], questBoolValues[i], false);
                }

                if (saveBoolsToDisk)
                {
                    //only need to do this once for all of the bools
                    maddiScript.forceSaveBools();
                }
            }

            if (dogeHoldObj != null)
            {
                maddiScript.tryGiveDogeObj(dogeHoldObj);
            }
        }

        foreach (GameObject enableObj in enableObjects)
        {
            // activeInHierarchy is false under an inactive parent, so SetActive(true) is still
            // called there. The object shows once the parent is enabled.
            if (!enableObj.activeInHierarchy)
            {
                enableObj.SetActive(true);
            }
        }

        foreach (GameObject disableObj in disableObjects)
        {
            // An object that is active itself but under an inactive parent is skipped here. It
            // keeps its own active flag and reappears when the parent is enabled.
            if (disableObj.activeInHierarchy)
            {
                disableObj.SetActive(false);
            }
        }

        foreach (GameObject moveThis in moveObjects)
        {
            // Inactive objects move only when moveInactive is set. Each object draws its own
            // target, so two objects can land on the same spot.
            if (moveThis.activeInHierarchy || moveInactive)
            {
                //perform the right type of moving
                if (moveToObjsInstead)
                {
                    int whichPos = UnityEngine.Random.Range(0, moveObjsTo.Count);
                    // The world position is copied at this moment only, so the object does not
                    // follow the target afterwards.
                    moveThis.transform.position = moveObjsTo[whichPos].position;
                }
                else
                {
                    int whichPos = UnityEngine.Random.Range(0, randomPosition.Count);
                    moveThis.transform.position = randomPosition[whichPos];
                }
            }
        }

        if (anim != null)
        {
            foreach (string setBool in setAnimBoolsTrue)
            {
                anim.SetBool(setBool, true);
            }

            // False is applied after true, so a name in both lists ends false.
            foreach (string setBool in setAnimBoolsFalse)
            {
                anim.SetBool(setBool, false);
            }
        }

        if (npcScript != null)
        {
            if (npcShowQuestIcon)
            {
                npcScript.showIcon();
            }

            if (npcHideQuestIcon)
            {
                npcScript.hideIcon();
            }

            // Cut stage calls run set, then next, then back, in this order.
            if (npcSetCutStg)
            {
                npcScript.setCutStage(npcSetCutNum);
            }

            if (npcNextCutStg)
            {
                npcScript.nextCutStage();
            }

            if (npcPrevCutStg)
            {
                npcScript.backCutStage();
            }

            if (npcSetWalkSpd)
            {
                npcScript.setWalkSpd(npcWalkSpd);
            }

            if (npcSetWalkDir)
            {
                npcScript.setWalkDir(npcWalkDir);
            }

            if (npcStandStill)
            {
                npcScript.walkWait(npcStandTime);
            }

            if (npcEnableWalk)
            {
                npcScript.startWalking();
            }

            // stopWalking is called after startWalking, so with both flags set the last call stops
            // walking.
            if (npcDisableWalk)
            {
                npcScript.stopWalking();
            }

            if (npcForceTalk)
            {
                npcScript.doTalk(true);
            }

            // doTalk(false) comes after doTalk(true), so with both flags set the last call ends
            // the talk.
            if (npcEndTalk)
            {
                npcScript.doTalk(false);
            }
        }

        // When both flags are set, each tile gets forceBreak before forceRestore.
        foreach (TileDestruct tile in tileDestructs)
        {
            if (tileBreak)
            {
                tile.forceBreak();
            }

            if (tileRegrow)
            {
                tile.forceRestore();
            }
        }
    }
}

/// <summary>
/// Keytrigger checks for the existence of keys or trigger points
/// most triggers require that Maddi have a key, but it's not hard and fast requirement
/// you have to hold the configured buttons for the hold time to get the trigger
/// </summary>
public class KeyTrigger : MonoBehaviour
{
    [SerializeField]
    private List<ConditionalQuestBool> m_ConditionalBools = new List<ConditionalQuestBool>();

    //conditional generics are more generic versions of the Conditional Questbools
    [SerializeField]
    private List<ConditionalGeneric> m_ConditionalGenerics = new List<ConditionalGeneric>();

    [SerializeField]
    private bool m_CondGenIsOR; //if true, we allows the conditional generics to be checked in 'OR' mode instead of 'AND' mode (OR means one needs to be true to check to true, AND means all need to be true to check to true)

    [SerializeField]
    private List<string> m_CheckForTags; //tags that require that Maddi touch the trigger

    /// <summary>
    /// Counted down from Start whether or not Maddi is inside, using the same counter as the
    /// cooldown.
    /// </summary>
    [SerializeField]
    private float m_LevelStartDelay = 4f; //this allows no activation for a period of time after Maddi starts moving around (4 seconds is default)
    [SerializeField]
    private float m_HoldTime = 1f; //how long the hold button down to activate
    /// <summary>
    /// After firing, checkIt blocks further activation until Reset or SetOneTime(false). The object
    /// itself is not disabled or destroyed.
    /// </summary>
    [SerializeField]
    private bool m_OneTime = true; //if true, then this trigger only works one time, then goes away
    [SerializeField]
    private float m_CooldownTime = 3f; //how long to wait for this to check for key or trigger again
    [SerializeField]
    private bool m_RemoveKey = true; //true if using up keys, false if not
    [SerializeField]
    private TriggerSpawn m_TrigSpawn; //in case we want to get a spawn trigger activated when trigger triggers
    [SerializeField]
    private TriggerMultiSpawn m_TrigMultSpawn;
    [SerializeField]
    private InteractionTrigger m_InteracTrig; //fires interaction triggers
    [SerializeField]
    private TriggerAnimation m_AnimTrig; //fires animation triggers
    [SerializeField]
    private NotifyAppMaster m_NotifyApMasTrig; //resets notifyAppMaster triggers
    [SerializeField]
    private RandSpawnTrigger m_RandomSpawner; //effects RandSpawnTrigger spawners
    [SerializeField]
    private ArenaFrenzy m_FrenzyActivate; //activates any arena frenzy
    [SerializeField]
    private List<GenericTrigger> m_GenericTriggers;
    [SerializeField]
    private bool m_CollisionRequired = true; //Maddi must be touching the box to trigger this
    [SerializeField]
    private LevelSwitch m_ActivateLevelTrigger; //in case we want to force this to set the playerTriggered bool in LevelSwitch
    [SerializeField]
    private bool m_IgnoreTriggerOnce; //if true, then only the first one will execute, and then the rest will just not actually call their trigger functions, but they WILL act like they did

    //list of buttons to hold for the trigger
    //choices are: "DOWN", "UP", "LEFT", "RIGHT", "Action", "Jump", "Boss"
    //Note that DOWN, UP, LEFT, and RIGHT are special, since they are compared directly to the joystick, but all others use input manager buttons
    [SerializeField]
    private List<string> m_ButtonsHeld;

    [SerializeField]
    private bool m_HoldAnyButton; //if true, then it checks to see if ANY of the buttons are held, not all of them

    //list of actions for Maddi to perform if we are checking via ConditionalGenerics
    [SerializeField]
    private List<ActionGeneric> m_GenericActions = new List<ActionGeneric>();

    [SerializeField]
    private bool m_RequiresMaddiKey; //if a key is required to activate trigger

    [SerializeField]
    private bool m_AntiReqMaddiKey; //if a key is NOT required to activate trigger

    //quest bools to set when the trigger activates
    [SerializeField]
    private QuestGetSetter m_SetQuestBools;

    [SerializeField]
    private bool m_PlaySound;
    [SerializeField]
    private string m_SoundToPlay;

    [SerializeField]
    private bool m_PlayMusic;
    [SerializeField]
    private string m_MusicToPlay;

    //local variables
    private BoxCollider2D m_Box;
    /// <summary>
    /// Shared by the level start delay and the cooldown after firing. Reset sets it to zero.
    /// </summary>
    private float coolDown; //how much cooldown left
    private float holdTimer; //how long the player is holding the key
    /// <summary>
    /// Set after firing, and only consulted while m_OneTime is true.
    /// </summary>
    private bool checkIt; //check this to see if we need to reset it

    /// <summary>
    /// Set by enter and stay and cleared by exit, for colliders whose tag is in m_CheckForTags.
    /// </summary>
    private bool colTriggered; //did the box specifically collide

    //maddi game masters script
    GameObject gameMaster;
    GameMaster masterScript;
    Platformer maddiScript;

    // Use this for initialization
    void Start ()
    {
        //get box collider
        m_Box = GetComponent<BoxCollider2D>();

        //start up a delay
        coolDown = m_LevelStartDelay;
    }
	
	// Update is called once per frame
	void Update ()
    {
        //update the pool delta times here
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // Retried every frame until a GameMaster-tagged object exists, with a log line on each
        // frame it is missing. maddiScript is taken from it once and then kept.
        if (gameMaster == null)
        {
            gameMaster = GameObject.FindWithTag("GameMaster");
            if (gameMaster == null)
            {
                Debug.Log("No GameMaster tagged object detected! Has Maddi's character created it in Start() ?");
            }
            else
            {
                masterScript = gameMaster.GetComponent<GameMaster>();
            }
        }
        if (masterScript != null)
        {
            if (maddiScript == null)
                maddiScript = masterScript.getPlayerScript();
        }

        //enforce that we have a collider, and we hit it, otherwise don't do anything
        if ((m_Box != null && colTriggered) || !m_CollisionRequired)
        {
            // While the cooldown is above zero only the countdown runs. Input is first read on the
            // frame after it reaches zero.
            if (coolDown <= 0f)
            {
                //enforce that we are allowed to activate, and self disable if it's one time only and we already activated
                if (!m_OneTime || (m_OneTime && !checkIt))
                {
                    //determine if the press has to be an AND or OR group
                    bool anyButtonHeld = false;

                    //flag to track when all individual bools are true
                    bool allBools = true;

                    //fetch joystick first, because it's a special case
                    Vector2 joyValue = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));

                    //we define that triggers cannot be true, unless they are being held
                    foreach (string triggerBut in m_ButtonsHeld)
                    {
                        //use this to determine if we use normal buttons for input
                        bool joystickDirection = false;

                        //check joystick directions first
                        if (triggerBut == "DOWN")
                        {
                            // Any nonzero axis reading counts as held. There is no dead zone here,
                            // and a tilt on the other axis does not cancel a held direction.
                            joystickDirection = true;
                            if (joyValue.y < 0f)
                            {
                                anyButtonHeld = true;
                            }
                            else
                            {
                                allBools = false;
                            }
                        }
                        else if (triggerBut == "UP")
                        {
                            joystickDirection = true;
                            if (joyValue.y > 0f)
                            {
                                anyButtonHeld = true;
                            }
                            else
                            {
                                allBools = false;
                            }
                        }
                        else if (triggerBut == "LEFT")
                        {
                            joystickDirection = true;
                            if (joyValue.x < 0f)
                            {
                                anyButtonHeld = true;
                            }
                            else
                            {
                                allBools = false;
                            }
                        }
                        else if (triggerBut == "RIGHT")
                        {
                            joystickDirection = true;
                            if (joyValue.x > 0f)
                            {
                                anyButtonHeld = true;
                            }
                            else
                            {
                                allBools = false;
                            }
                        }

                        //check cross platform input manager
                        if (!joystickDirection)
                        {
                            // Names other than the four directions are passed to the input manager
                            // as given. The comparison is case sensitive, so "down" is looked up
                            // as a button name.
                            if (CrossPlatformInputManager.GetButton(triggerBut))
                            {
                                anyButtonHeld = true;
                            }
                            else
                            {
                                allBools = false;
                            }
                        }
                    }

                    //if we are not holding anything, don't even bother with prequels
                    if (!anyButtonHeld)
                    {
                        // An empty m_ButtonsHeld leaves anyButtonHeld false, so allBools is
                        // cleared and holdTimer is reset to zero every frame. Such a trigger can
                        // fire only when m_HoldTime is zero or less.
                        allBools = false;
                    }

                    //build whether the press can proceed for activation, the button(s) can be held for the time specified
                    if (allBools || (anyButtonHeld && m_HoldAnyButton))
                    {
                        // The timer keeps growing past m_HoldTime while the buttons stay held. If
                        // the conditions only become true later in the same hold, the trigger
                        // fires on that frame without a new hold. Example: m_HoldTime 1 at 0.02
                        // per frame needs 50 held frames.
                        holdTimer += EZObjectPool.getMaddiDelta();
                    }
                    else
                    {
                        // Letting go of any required button, or of all of them in any-button mode,
                        // restarts the hold from zero.
                        holdTimer = 0f;
                    }

                    //now that we are done holding the key, the next checks decide if we really should activate the trigger
                    bool checkAct = true;

                    //we need to hold both keys down, to check for a requirement
                    if (holdTimer >= m_HoldTime)
                    {
                        //assist for keys
                        if (m_RequiresMaddiKey)
                        {
                            // Reached only once the hold time is met. With both key flags set, no
                            // state satisfies both, so activation always fails.
                            if (!maddiScript.hasKey())
                            {
                                checkAct = false;
                            }
                        }

                        //assist for anti key requirements
                        if (m_AntiReqMaddiKey)
                        {
                            if (maddiScript.hasKey())
                            {
                                checkAct = false;
                            }
                        }

                        //assist for quest bools
                        if (checkAct && m_ConditionalBools.Count > 0)
                        {
                            //flag to track if we checked the list
                            bool checkedList = false;

                            //succeed on a successful group check
                            foreach (ConditionalQuestBool condBool in m_ConditionalBools)
                            {
                                // Entries without m_CheckAgainstBools are skipped. If every entry
                                // lacks one, checkedList stays false and activation is refused.
                                if (condBool.m_CheckAgainstBools != null)
                                {
                                    //flag that we checked the list
                                    checkedList = true;

                                    //check to see if we are doing an OR
                                    if (condBool.m_OnAnyBoolsTrue && !condBool.m_CheckAgainstBools.getWasAnyTrue() && !condBool.m_OrBlock)
                                    {
                                        // Non-OR entries fail on the first unmet rule and stop the
                                        // loop. OR entries skip these rules and are judged
                                        // together by orBlocksHold below.
                                        checkAct = false;
                                        break;
                                    }
                                    if (condBool.m_OnAnyBoolsFalse && !condBool.m_CheckAgainstBools.getWasAnyFalse() && !condBool.m_OrBlock)
                                    {
                                        checkAct = false;
                                        break;
                                    }

                                    //check to see if we are doing an AND
                                    if (condBool.m_OnAllBoolsTrue && !condBool.m_CheckAgainstBools.getWasAllTrue() && !condBool.m_OrBlock)
                                    {
                                        checkAct = false;
                                        break;
                                    }
                                    if (condBool.m_OnAllBoolsFalse && !condBool.m_CheckAgainstBools.getWasAllFalse() && !condBool.m_OrBlock)
                                    {
                                        checkAct = false;
                                        break;
                                    }

                                    //special AND check for all of the bools existing at once
                                    if (condBool.m_OnAllBoolsExist && !condBool.m_CheckAgainstBools.getWasAllExist() && !condBool.m_OrBlock)
                                    {
                                        checkAct = false;
                                        break;
                                    }


                                    //special check on no bool existing at all
                                    if (condBool.m_OnNoBoolsExist)
                                    {
                                        // This rule does not test m_OrBlock, so it also applies to
                                        // entries marked as OR.
                                        if (condBool.m_CheckAgainstBools.getWasAnyExist())
                                        {
                                            checkAct = false;
                                            break;
                                        }
                                    }
                                }
                            }

                            //reset to false if we didn't check anything, or none of the OR blocks checked to true
                            if (!checkedList || !ConditionalQuestBool.orBlocksHold(m_ConditionalBools))
                            {
                                checkAct = false;
                            }
                        }

                        //if ALL of our other checks passed, we then proceed to check our list of conditionals
                        if (checkAct && m_ConditionalGenerics.Count > 0)
                        {
                            //there are a list of conditionals, they must be either ANDs or ORs, to proceed
                            bool checkOR = false;
                            foreach (ConditionalGeneric check in m_ConditionalGenerics)
                            {
                                bool result = check.checkResult();
                                // AND mode stops at the first false result and OR mode at the
                                // first true one, so later entries' checkResult is not called that
                                // frame.
                                if (!result && !m_CondGenIsOR)
                                {
                                    checkAct = false;
                                    break;
                                }
                                else if (result && m_CondGenIsOR)
                                {
                                    checkOR = true;
                                    break;
                                }
                            }

                            //if we didn't check to true from the OR check, then turn this off!
                            if (!checkOR && m_CondGenIsOR)
                            {
                                // In OR mode with no entry passing, activation is refused.
                                checkAct = false;
                            }
                        }
                    }

                    //now that all of our checks are as complete as they are going to be, proceed if necessary
                    if (holdTimer >= m_HoldTime && checkAct)
                    {
                        //maddi made her sacrifice for this, so remove the key
                        if (m_RequiresMaddiKey)
                        {
                            if (m_RemoveKey)
                            {
                                // A key is consumed only when it was required and m_RemoveKey is
                                // set.
                                maddiScript.useKey();
                            }
                        }

                        if (m_TrigSpawn != null)
                        {
                            m_TrigSpawn.Trigger(m_IgnoreTriggerOnce);
                        }

                        if (m_SetQuestBools != null)
                        {
                            m_SetQuestBools.setBools();
                        }

                        if (m_TrigMultSpawn != null)
                        {
                            m_TrigMultSpawn.Trigger(m_IgnoreTriggerOnce);
                        }

                        if (m_InteracTrig != null)
                        {
                            m_InteracTrig.Trigger(m_IgnoreTriggerOnce);
                        }

                        if (m_AnimTrig != null)
                        {
                            m_AnimTrig.Trigger(m_IgnoreTriggerOnce);
                        }

                        if (m_NotifyApMasTrig != null)
                        {
                            m_NotifyApMasTrig.Reset();
                        }

                        if (m_RandomSpawner != null)
                        {
                            m_RandomSpawner.AllowSpawn(true);
                        }

                        //handle starting arena frenzy
                        if (m_FrenzyActivate != null)
                        {
                            //if we are already completed, then reset it first
                            if (m_FrenzyActivate.isCompleted())
                            {
                                // The frenzy is reset first only when already completed, and is
                                // then activated in either case.
                                m_FrenzyActivate.ResetFrenzy();
                            }

                            m_FrenzyActivate.ActivateFrenzy();
                        }

                        foreach (GenericTrigger trigger in m_GenericTriggers)
                        {
                            trigger.PerformTrigger();
                        }

                        //perform generic actions if we have any
                        foreach (ActionGeneric act in m_GenericActions)
                        {
                            act.performAction();
                        }

                        if (m_ActivateLevelTrigger != null)
                        {
                            //set playerTriggered
                            m_ActivateLevelTrigger.setActivated(true);
                        }

                        if (m_PlaySound)
                        {
                            AppMaster.OnNamedAudioEvent(m_SoundToPlay, "SOUND");
                        }
                        if (m_PlayMusic)
                        {
                            AppMaster.OnNamedAudioEvent(m_MusicToPlay, "MUSIC");
                        }

                        // Clearing the hold means a repeatable trigger needs a full new hold after
                        // the cooldown, even if the buttons were never released.
                        holdTimer = 0f;
                        checkIt = true;

                        //reset cooldown
                        coolDown = m_CooldownTime;
                    }
                }
            }
            else
            {
                // The countdown uses getMaddiDelta, the same clock as the hold timer, and is
                // clamped so it never goes below zero.
                coolDown = Mathf.Max(0f, coolDown - EZObjectPool.getMaddiDelta());
            }
        }
        else
        {
            //the start delay and cooldown run down while Maddi is away too
            coolDown = Mathf.Max(0f, coolDown - EZObjectPool.getMaddiDelta());
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (m_CheckForTags.Contains(collision.tag))
        {
            // Exit clears the flag even if another tagged collider is still inside.
            // OnTriggerStay2D from that collider sets it again on a following physics step.
            colTriggered = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (m_CheckForTags.Contains(collision.tag))
        {
            colTriggered = true;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (m_CheckForTags.Contains(collision.tag))
        {
            colTriggered = true;
        }
    }

    /// <summary>
    /// Resets the trigger so it can be used again
    /// </summary>
    public void Reset()
    {
        // Setting the cooldown to zero also skips any remaining level start delay. holdTimer is
        // cleared, so a full new hold is still needed.
        checkIt = false;
        coolDown = 0f;
        holdTimer = 0f;
    }

    /// <summary>
    /// Allows controlling the on/off enforcement of one time only
    /// </summary>
    /// <param name="_tf"></param>
    public void SetOneTime(bool _tf)
    {
        // Turning one-time off lets an already fired trigger fire again, because checkIt is only
        // consulted while m_OneTime is true.
        m_OneTime = _tf;
    }
}
