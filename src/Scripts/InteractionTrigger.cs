using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using EZObjectPools;
using System.Linq;
using UnityEngine.Video;

/// <summary>
/// THIS IS THE CUSTOMIZABLE TRIGGER THAT YOU CAN DROP INTO ENVIRONMENTS
/// AS YOU PLEASE!
/// 
/// IMPORTANT NOTE: 
/// You will have to attach this script to an object that has some type of
/// collider that can work with the onTriggerEnter2D functions. You will 
/// also need to make the Collider a trigger object by clicking the 
/// checkbox in the collider script. Lastly, it is possible that you may 
/// need a Rigidbody here as well to make the trigger function properly, 
/// but not 100% sure :/
/// 
/// The best place to attach this is to a workable collider on a cone or
/// cube that has no mesh renderer since the collider is all you really need
/// to trigger this.
/// </summary>
public class InteractionTrigger : MonoBehaviour
{
    #region Private Variables ------------------------------------------------
    // Setup basic necessities for trigger.
    GameObject gameMaster;
    GameMaster masterScript;
    Platformer maddiScript;

    // Trigger basic references.
    GameObject m_FirstDetectedObj;
    /// <summary>
    /// Kept index-aligned with m_DetectedObjIDs. Removal uses one shared index for both.
    /// </summary>
    List<GameObject> m_DetectedObjs = new List<GameObject>();
    List<int> m_DetectedObjIDs = new List<int>();
    List<Animator> m_DetectedAnimators = new List<Animator>();
    /// <summary>
    /// Object ID to the Animator that entry added, used to remove that Animator on exit.
    /// </summary>
    Dictionary<int, Animator> detectedPair = new Dictionary<int, Animator>();
    /// <summary>
    /// Object ID to whether a spawn has already happened at that object during its current stay.
    /// </summary>
    Dictionary<int, bool> triggerPair = new Dictionary<int, bool>();

    // Trigger basic play booleans.
    bool m_IsTriggered = false;
    /// <summary>
    /// Latched after PerformTrigger runs. It blocks re-detection until the reset in UpdateTrigger
    /// or a repeat clears it.
    /// </summary>
    bool m_WasTriggered = false;
    bool m_IsRepeat = false;
    bool m_OrigTriggerLeft = false;
    [SerializeField]
    bool m_TriggerOncePerObj = true;
    bool m_DelayedTrigger = false;

    // Trigger basic pool stuff.
    [SerializeField]
    bool m_RemoveKey = true;
    float delayTimer = 0.0f;
    int repeatedTimes = 0;
    float repeatTimer = 0.0f;

    // Actions that are optional.
    Animator m_Anim;
    EZObjectPool m_Pool;
    bool getsQuestBools = false;
    bool spawnsThings = false;
    bool spawnOther = false;
    bool animOther = false;
    bool randomSpawn = false;
    bool frenzyStart = false;
    bool destroyOther = false;
    bool playSnd = false;
    bool playMus = false;
    bool resetsNotifyAppMaster = false;
    bool setsQuestBools = false;
    bool genericTriggers = false;
    bool cutsceneTriggers = false;
    bool genericActions = false;
    #endregion -----------------------------------------------------------

    #region Inspector Variables -----------------------------------------
    // Main way to set off the trigger.
    [SerializeField]
    List<string> m_OnTagsOverlap = new List<string>();

    // Trigger complex condition types.
    [Header("Trigger Conditions")]
    [SerializeField]
    bool m_SkipTags = false;
    [SerializeField]
    bool m_PickFirstObject = false;
    [SerializeField]
    List<ConditionalQuestBool> m_ConditionalBools = new List<ConditionalQuestBool>();

    // OR block for all generic conditions combined in this Trigger.
    [SerializeField]
    bool m_CondGenIsOR = false;
    [SerializeField]
    List<ConditionalGeneric> m_ConditionalGenerics = new List<ConditionalGeneric>();

    // Trigger actions (optional).
    [Header("Trigger Actions")]
    [SerializeField]
    [Space(10)]
    bool m_ForceTrigger = false;
    [SerializeField][Space(10)]
    [Header("Trigger Effects")]
    string m_SpawnFromSharedPool = null;
    [SerializeField]
    bool m_SpawnAtTriggered = false;
    [SerializeField]
    GameObject m_SpawnAtOther = null;
    [SerializeField]
    List<GameObject> m_SpawnAtMulti = new List<GameObject>();
    [SerializeField]
    Vector3 m_SpawnOffset = new Vector3(0.0f, 0.0f, 0.0f);
    [SerializeField]
    bool m_SetAnimBools = false;
    [SerializeField]
    bool m_SetAnimBoolsOnSelf = false;
    [SerializeField]
    bool m_SetAnimBoolsOnTriggered = false;
    [SerializeField]
    Animator m_SetAnimBoolsOnOther = null;
    [SerializeField]
    List<Animator> m_SetAnimBoolsOnMulti = new List<Animator>();
    [SerializeField]
    List<string> m_AnimBoolNames = new List<string>();
    [SerializeField]
    List<bool> m_AnimBoolValues = new List<bool>();
    [SerializeField]
    RandSpawnTrigger m_RandomSpawner = null;
    [SerializeField]
    ArenaFrenzy m_FrenzyActivate = null;
    [SerializeField]
    bool m_DestroyTriggered = false;
    [SerializeField]
    GameObject m_DestroyOther = null;
    [SerializeField]
    bool m_PlaySound = false;
    [SerializeField]
    string m_SoundToPlay = null;
    [SerializeField]
    bool m_PlayMusic = false;
    [SerializeField]
    string m_MusicToPlay = null;
    [SerializeField]
    NotifyAppMaster m_ResetNotifyApMast = null;
    [SerializeField]
    QuestGetSetter m_SetQuestBools = null;
    [SerializeField]
    List<GenericTrigger> m_GenericTriggers = new List<GenericTrigger>();
    [SerializeField]
    List<CutSceneTrigger> m_CutSceneTriggers = new List<CutSceneTrigger>();
    [SerializeField]
    List<ActionGeneric> m_GenericActions = new List<ActionGeneric>();

    // Trigger specification stuff (optional).
    [Header("Trigger Settings")]
    [SerializeField]
    [Space(10)]
    bool m_RunAtLateUpdate = false;
    [SerializeField]
    bool m_OneTime = false;
    [SerializeField]
    float m_DelayEffectTime = 0.0f;
    [SerializeField]
    bool m_StopOnTriggeredLeave = false;
    [SerializeField]
    bool m_RequiresMaddiKey = false;
    [SerializeField]
    bool m_AntiReqMaddiKey = false;
    [SerializeField]
    bool m_DebugTrigger = false;

    // Repeat stuff a Trigger can do if needed.
    [Header("Effect Repeat Settings")]
    [SerializeField]
    [Space(10)]
    bool m_RepeatsEffect = false;
    [SerializeField]
    bool m_InfiniteRepeat = false;
    [SerializeField]
    int m_RepeatsNTimes = 0;
    [SerializeField]
    float m_RepeatEveryNSeconds = 0.0f;
    [SerializeField]
    bool m_RandomizeRepeatTime = false;
    [SerializeField]
    float m_RandomRepeatMinTime = 0.0f;
    #endregion -------------------------------------------------

    // «««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««
    // F U N C T I O N S
    // «««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««««



    #region Basic Life-Cycle Methods ------------------------------------------
    // Call start and initialize necessary variables.
    void Start()
    {
        // A disabled object gets no Update or trigger callbacks, so this trigger stays inert.
        if (m_OnTagsOverlap.Count <= 0 && !m_SkipTags)
        {
            Debug.Log("NO TAGS DETECTED. DISABLED!");
            this.gameObject.SetActive(false);
        }

        else
        {
            if (m_SkipTags)
            {
                // This adds an entry, so the list is never empty after Start. The disable check
                // above only applies when tags are not skipped.
                m_OnTagsOverlap.Add("NULLZ");
            }

            // check for obj pools
            if (m_SpawnFromSharedPool != string.Empty && m_SpawnFromSharedPool != null)
            {
                m_Pool = EZObjectPool.GetSharedPool(m_SpawnFromSharedPool);
                spawnsThings = true;

                if (m_SpawnAtOther != null)
                {
                    spawnOther = true;
                }
            }

            // Check anim component.
            if (m_SetAnimBools)
            {
                if (m_SetAnimBoolsOnSelf)
                {
                    m_Anim = GetComponent<Animator>();
                    // With no Animator on this object, self animation is turned off.
                    if (m_Anim == null)
                    {
                        m_SetAnimBoolsOnSelf = false;
                    }
                }

                if (m_SetAnimBoolsOnOther != null)
                {
                    animOther = true;
                }

                // If nothing is true, then anim bool stuff is wrong anyway.
                if (!m_SetAnimBoolsOnSelf && !animOther && m_SetAnimBoolsOnMulti.Count <= 0)
                {
                    m_SetAnimBools = false;
                } else
                {
                    // check for difference in size where if m_AnimBoolNames.Size is greater 
                    // than values size, add a false to values to match the sizes.
                    while (m_AnimBoolNames.Count > m_AnimBoolValues.Count)
                    {
                        m_AnimBoolValues.Add(false);
                    }
                }
            }

            // Check null triggers.
            if (m_RandomSpawner != null)
            {
                randomSpawn = true;
            }

            if (m_FrenzyActivate != null)
            {
                frenzyStart = true;
            }

            if (m_DestroyOther != null)
            {
                destroyOther = true;
            }

            if (m_PlaySound)
            {
                playSnd = true;
            }

            if (m_PlayMusic)
            {
                playMus = true;
            }

            if (m_ResetNotifyApMast != null)
            {
                resetsNotifyAppMaster = true;
            }

            if (m_SetQuestBools != null)
            {
                setsQuestBools = true;
            }

            if (m_GenericTriggers.Count > 0)
            {
                genericTriggers = true;
            }

            if (m_CutSceneTriggers.Count > 0)
            {
                cutsceneTriggers = true;
            }

            if (m_GenericActions.Count > 0)
            {
                genericActions = true;
            }
        }
    }

    // Don't want recursion, so we control in this 
    // method if the trigger stuff happens.
    void PerformTrigger()
    {
        bool performed = true;

        // Need to allow false or Maddi to get key.
        if (m_RequiresMaddiKey && !maddiScript.hasKey())
        {
            performed = false;
        }

        // Anti Required Trigger is performed if Maddi already has key, no good!
        if (m_AntiReqMaddiKey && maddiScript.hasKey())
        {
            performed = false;
        }

        // If we are now true, but conditional bools exist, test against those.
        if (performed && m_ConditionalBools.Count > 0)
        {
            bool anyQuestAdded = false;
            foreach (ConditionalQuestBool checkBool in m_ConditionalBools)
            {
                // Entries without a QuestGetSetter are skipped entirely. If every entry lacks one,
                // the check below blocks the trigger.
                if (checkBool.m_CheckAgainstBools != null)
                {
                    anyQuestAdded = true;
                    // Enhance checks by adding in checks for true and false bools!
                    if (checkBool.m_OnAnyBoolsTrue &&
                        !checkBool.m_CheckAgainstBools.getWasAnyTrue() && !checkBool.m_OrBlock)
                    {
                        performed = false;
                        break;
                    }

                    // Enhance checks by adding in checks for false bools!
                    if (checkBool.m_OnAnyBoolsFalse &&
                        !checkBool.m_CheckAgainstBools.getWasAnyFalse() && !checkBool.m_OrBlock)
                    {
                        performed = false;
                        break;
                    }

                    if (checkBool.m_OnAllBoolsTrue &&
                        !checkBool.m_CheckAgainstBools.getWasAllTrue() && !checkBool.m_OrBlock)
                    {
                        performed = false;
                        break;
                    }

                    if (checkBool.m_OnAllBoolsFalse &&
                        !checkBool.m_CheckAgainstBools.getWasAllFalse() && !checkBool.m_OrBlock)
                    {
                        performed = false;
                        break;
                    }

                    if (checkBool.m_OnAllBoolsExist &&
                        !checkBool.m_CheckAgainstBools.getWasAllExist() && !checkBool.m_OrBlock)
                    {
                        performed = false;
                        break;
                    }

                    // Unlike the checks above, the no-bools-exist check also applies to OR blocks.
                    if (checkBool.m_OnNoBoolsExist &&
                        checkBool.m_CheckAgainstBools.getWasAnyExist())
                    {
                        performed = false;
                        break;
                    }
                }
            }

            // If no quest bools were assigned at all, or none of the OR blocks holds, don't perform.
            if (!anyQuestAdded || !ConditionalQuestBool.orBlocksHold(m_ConditionalBools))
            {
                performed = false;
            }
        }

        // Check to make sure nothing else is blocking this from happening.
        if (performed && m_ConditionalGenerics.Count > 0)
        {
            // By default every generic condition must hold. With m_CondGenIsOR, one passing
            // condition is enough.
            bool isOr = false;
            foreach (ConditionalGeneric gen in m_ConditionalGenerics)
            {
                // if it's not an OR, then if any false, don't do this.
                if (!gen.checkResult() && !m_CondGenIsOR)
                {
                    performed = false;
                    break;
                }

                if (m_CondGenIsOR && gen.checkResult())
                {
                    isOr = true;
                    break;
                }
            }

            if (!isOr && m_CondGenIsOR)
            {
                performed = false;
            }
        }

        // On Trigger, do all of the spawns and things as set (no delays, etc).
        if (performed)
        {
            // Use key here.
            if (m_RequiresMaddiKey && m_RemoveKey)
            {
                maddiScript.useKey();
            }

            // Check for pool spawning (must have triggered actions AND something in that action).
            if (spawnsThings)
            {
                // The pool may not exist yet at Start. If the lookup fails again here, spawning
                // stays off for the rest of this component's life.
                if (m_Pool == null)
                {
                    m_Pool = EZObjectPool.GetSharedPool(m_SpawnFromSharedPool);
                    // double check if we broken something. 
                    if (m_Pool == null)
                    {
                        spawnsThings = false;
                        spawnOther = false;
                        Debug.Log("CANT SPAWN! Are you sure pool exists?");
                    }
                }

                // So, you should only spawn from pools that you
                // make persist (should not spawn Maddi Pools on scene change).
                if (m_Pool != null)
                {
                    if (m_SpawnAtTriggered) {
                        // spawn something at position of triggered obj list.
                        foreach (GameObject obj in m_DetectedObjs)
                        {
                            if (obj.activeInHierarchy)
                            { 
                                // If we need it trigger once
                                if (!m_TriggerOncePerObj || !triggerPair[obj.GetInstanceID()])
                                {
                                    m_Pool.TryGetNextObject(obj.transform.position + m_SpawnOffset, Quaternion.identity);
                                    triggerPair[obj.GetInstanceID()] = true;
                                }
                            }
                        }
                    }

                    // In case we want to spawn at the position of the:
                    if (spawnOther && m_SpawnAtOther.activeInHierarchy)
                    {
                        m_Pool.TryGetNextObject(m_SpawnAtOther.transform.position + m_SpawnOffset, Quaternion.identity);
                    }

                    // Potentially spawn multiple objects:
                    if (m_SpawnAtMulti.Count > 0)
                    {
                        foreach (GameObject obj in m_SpawnAtMulti)
                        {
                            if (obj.activeInHierarchy)
                            {
                                m_Pool.TryGetNextObject(obj.transform.position + m_SpawnOffset, Quaternion.identity);
                            }
                        }
                    }

                    // if both bools are false, then we are at this Trigger's position
                    if (!m_SpawnAtTriggered && !spawnOther && m_SpawnAtMulti.Count <= 0)
                    {
                        m_Pool.TryGetNextObject(transform.position + m_SpawnOffset, Quaternion.identity);
                    }
                }
            }

            // Perform animations here.
            if (m_SetAnimBools)
            {
                // Passed setup, anims should be valid, but do a sanity check just to be safe.
                if (m_SetAnimBoolsOnSelf && m_Anim != null)
                {
                    // The bound comes from the names list. Start padded the values list to at
                    // least that length.
                    for (int i = 0; i <= m_AnimBoolNames.Count - 1; i++)
                    {
                        m_Anim.SetBool(m_AnimBoolNames[i], m_AnimBoolValues[i]);
                    }
                }

                if (m_SetAnimBoolsOnTriggered && m_DetectedAnimators.Count > 0)
                {
                    foreach (Animator anim in m_DetectedAnimators)
                    {
                        if (anim != null)
                        {
                            for (int i = 0; i <= m_AnimBoolNames.Count - 1; i++)
                            {
                                anim.SetBool(m_AnimBoolNames[i], m_AnimBoolValues[i]);
                            }
                        }
                    }
                }

                // if we did set other and it exists, run code.
                if (m_SetAnimBoolsOnOther != null && animOther)
                {
                    for (int i = 0; i <= m_AnimBoolNames.Count - 1; i++)
                    {
                        m_SetAnimBoolsOnOther.SetBool(m_AnimBoolNames[i], m_AnimBoolValues[i]);
                    }
                }

                if (m_SetAnimBoolsOnMulti.Count > 0)
                {
                    // In case we have animations there than just a single other...
                    // Let's set these animations then!
                    foreach (Animator multi in m_SetAnimBoolsOnMulti)
                    {
                        if (multi != null)
                        {
                            for (int i = 0; i <= m_AnimBoolNames.Count - 1; i++)
                            {
                                multi.SetBool(m_AnimBoolNames[i], m_AnimBoolValues[i]);
                            }
                        }
                    }
                }
            }

            // perform Random Spawn Trigger event.
            if (randomSpawn)
            {
                m_RandomSpawner.AllowSpawn(true);
            }
            
            // Start the ArenaFrenzyEvent.
            if (frenzyStart)
            {
                // A completed frenzy is reset first so that activation can start it again.
                if (m_FrenzyActivate.isCompleted())
                {
                    m_FrenzyActivate.ResetFrenzy();
                }

                m_FrenzyActivate.ActivateFrenzy();
            }

            // Call onTriggeredObject Destroyed.
            if (m_DestroyTriggered)
            {
                foreach (GameObject obj in m_DetectedObjs)
                {
                    obj.SetActive(false);
                }
            }

            // This one is also often useful, when you need to remove an enemy before...
            // Say for instance after killing a Boss, and a cutscene happens wherein 
            // the Boss triggers said cutscene, and then dies...
            if (destroyOther)
            {
                m_DestroyOther.SetActive(false);
            }

            // play some sounds or music from AppMaster!
            if (playSnd)
            {
                AppMaster.OnNamedAudioEvent(m_SoundToPlay, "SOUND");
            }

            if (playMus)
            {
                // Remember that AppMaster tracks music differently. If you press play on a music, whatever
                // was last played is paused. If you play the same music, it continues, so use that
                // to your advantage when you are designing your music transitions and choosing states!
                AppMaster.OnNamedAudioEvent(m_MusicToPlay, "MUSIC");
            }

            // Reset Notify App Master (called when enough secret items found, etc).
            if (resetsNotifyAppMaster)
            {
                m_ResetNotifyApMast.Reset();
            }

            // Get Quests Bools and set them here.
            if (setsQuestBools)
            {
                m_SetQuestBools.setBools();
            }

            // Perform all AFTER Maddi effect occurs:
            if (genericTriggers)
            {
                foreach (GenericTrigger trig in m_GenericTriggers)
                {
                    trig.PerformTrigger();
                }
            }

            // Perform all CutSceneTriggers now:
            if (cutsceneTriggers)
            {
                foreach(CutSceneTrigger trig in m_CutSceneTriggers)
                {
                    trig.PerformTrigger(null);
                }
            }

            // Perform all Generic Actions Now:
            if (genericActions)
            {
                foreach(ActionGeneric act in m_GenericActions)
                {
                    act.performAction();
                }
            }
        }
    }

    // Because Update or LateUpdate can run this method, we
    // use EZObjectPool DeltaTime to ensure we don't have
    // bugginess when changing scenes.
    void UpdateTrigger()
    {
        // Check if we are not triggered yet, just in case previous variables didn't update.
        if (!m_WasTriggered && !m_DelayedTrigger)
        {
            // Only pick first object is specified.
            if (m_PickFirstObject)
            {
                // In pick-first mode, only the locked object can arm the trigger.
                if (m_FirstDetectedObj != null &&
                   m_DetectedObjs.Count > 0)
                {
                    m_IsTriggered = true;
                }
            }

            // Use complex triggers if no Object is first anointed.
            else
            {
                // No targets?
                if (m_DetectedObjs.Count > 0)
                {
                    m_IsTriggered = true;
                }
            }
        }

        // Check Forcing the Trigger.
        if (m_ForceTrigger)
        {
            m_IsTriggered = true;
            m_ForceTrigger = false;
        }
        // Check if enable trigger through the Condition and Delayed-Once Conditions.
        // If both not true, stop it from being triggered.
        if (m_DetectedObjs.Count <= 0 && m_WasTriggered && !m_OneTime)
        {
            if (!m_DelayedTrigger || (m_DelayedTrigger))
            {
                m_IsTriggered = false;
                m_OrigTriggerLeft = false;
            }
        }

        // If we are not triggered and we have passed the conditional, allow
        // repeats to trigger again if possible.
        if (!m_IsTriggered && m_WasTriggered)
        {
            m_DetectedObjs.Clear();
            m_DetectedObjIDs.Clear();
            m_DetectedAnimators.Clear();
            detectedPair.Clear();
            triggerPair.Clear();
            delayTimer = 0.0f;
            repeatedTimes = 0;
            repeatTimer = 0.0f;
            m_DelayedTrigger = false;
            m_IsRepeat = false;
            m_OrigTriggerLeft = false;
            m_FirstDetectedObj = null;

            m_WasTriggered = false;
        }

        else if (m_IsTriggered && !m_WasTriggered)
        {
            // Check setting up of delay timer + add in math logic.
            if (m_DelayEffectTime > 0.0f && !m_DelayedTrigger) 
            {
                delayTimer = m_DelayEffectTime;
                m_DelayedTrigger = true;
            }

            // Check relationship between the two.
            if (delayTimer <= 0.0f)
            {
                PerformTrigger();
                m_DelayedTrigger = false;

                // Set up so not perpetually triggering since
                // we check at end of cycle.
                m_WasTriggered = true;
            }

            // check after everything here.
            if (m_DelayedTrigger)
            {
                // The timer reads the shared delta fed by EZObjectPool.UpdateDeltas in Update.
                // Mathf.Max clamps it at 0 so the <= 0 test is reached.
                delayTimer = Mathf.Max(0.0f, delayTimer - 1.0f * EZObjectPool.getObjDelta());
            }
        }

        // Infinite or not?
        if (m_RepeatsEffect)
        {
            // With m_RepeatsNTimes 3, repeatedTimes passes through 0, 1 and 2, giving three extra
            // firings. A count of 0 or less without m_InfiniteRepeat gives no repeats.
            if (m_InfiniteRepeat || (!m_InfiniteRepeat && m_RepeatsNTimes > 0 && repeatedTimes != m_RepeatsNTimes))
            {
                if (!m_IsRepeat)
                {
                    m_IsRepeat = true;
                    ResetRepeatTime();
                }
            } else
            {
                m_IsRepeat = false;
            }

            // Allow Repeat
            if (m_IsRepeat)
            {
                // This clock runs whether or not the trigger is armed. repeatedTimes therefore
                // counts timer expiries, not performed effects.
                repeatTimer = Mathf.Max(0.0f, repeatTimer - 1.0f * EZObjectPool.getObjDelta());

                if (repeatTimer <= 0.0f)
                {
                    // Clearing the latch lets the armed branch above fire again next frame, as
                    // long as m_IsTriggered still holds.
                    m_WasTriggered = false;
                    ResetRepeatTime();

                    // if not infinite repeat, add up counter.
                    if (!m_InfiniteRepeat)
                    {
                        repeatedTimes++;
                    }
                }
            }
        }

        // Run checks at end of update (also, IsRepeat still works if WasTriggered!).
        if (m_IsTriggered)
        {
            // A one-time trigger drops m_IsTriggered on the frame it fires, unless a repeat or a
            // pending delay still needs it. The next frame then runs the full reset, which empties
            // the detected lists. An object still standing inside is not counted again until it
            // leaves and re-enters, so "one time" means once per entry.
            if ((m_OneTime && !m_IsRepeat && !m_DelayedTrigger) || (m_StopOnTriggeredLeave && m_OrigTriggerLeft))
            {
                m_IsTriggered = false;
            }

            // Anoint new guy.
            if (!m_IsTriggered && m_PickFirstObject)
            {
                m_FirstDetectedObj = null;
                m_DetectedObjs.Clear();
                m_DetectedObjIDs.Clear();
                m_DetectedAnimators.Clear();
                detectedPair.Clear();
                triggerPair.Clear();
            }
        }
    }

    // Seprated to allow Randomized Repeats in opposite order
    // from code writings, or just to keep code all in order
    // without debug splitting the middle of functions.
    void ResetRepeatTime()
    {
        // Check if we are refreshing with a new random timer:
        if (m_RandomizeRepeatTime)
        {
            // A random period is drawn only when the minimum is below m_RepeatEveryNSeconds. For
            // example, min 1 and every 3 gives a value from 1 to 3. Otherwise the fixed period is
            // used.
            if (m_RandomRepeatMinTime < m_RepeatEveryNSeconds)
            {
                repeatTimer = UnityEngine.Random.Range(m_RandomRepeatMinTime, m_RepeatEveryNSeconds);
            }

            // Straight up use m_RepeatEveryNSeconds for valid outcome.
            else
            {
                repeatTimer = m_RepeatEveryNSeconds;
            }
        }
        else
        {
            repeatTimer = m_RepeatEveryNSeconds;
        }
    }

    // Update method used for even driven stuff. Controlled by
    // events, OnTriggers, and optionally late update for
    // even based updates.
    void Update()
    {
        // used to ensure obj pools have correct times.
        EZObjectPool.UpdateDeltas(Time.deltaTime);

        // FindWithTag is retried every frame until a GameMaster-tagged object exists.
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

        // Guaranteed once the gameMaster Exists... Maddi also exists.
        if (masterScript != null && maddiScript == null)
        {
            maddiScript = masterScript.getPlayerScript();
        }

        // Determines if we are updating in the Update
        // method, or the LateUpdate method of Unity.
        if (!m_RunAtLateUpdate)
        {
            UpdateTrigger();
        }

        // Update for debug logic.
        if (m_DebugTrigger)
        {
            Debug.Log(
                "isTrig: " + m_IsTriggered + ", " + 
                "wasTrig: " + m_WasTriggered + ", " + 
                "isRepeat: " + m_IsRepeat + ", " +
                "OrigTrigLeft: " + m_OrigTriggerLeft + ", " + 
                "delayTrig: " + m_DelayedTrigger + ", " + 
                "detectedObjs: " + m_DetectedObjs.Count + ", " +
                "detectedAnims: " + m_DetectedAnimators.Count + ", " + 
                "detectedPairs: " + detectedPair.Count + ", " + 
                "triggerPairs: " + triggerPair.Count
            );
        }
    }

    // Optional update run if we need late frame accurate code 
    // updates, or coroutine stuff, etc.
    void LateUpdate()
    {
        if (m_RunAtLateUpdate)
        {
            UpdateTrigger();
        }
    }
    #endregion ----------------------------------------------------------------

    #region Trigger Condition Methods -----------------------------------------
    // This is for detecting objects that exit our trigger.
    private void OnTriggerExit2D(Collider2D collision)
    {
        // Our generic detection for all trigger enter events that detect.
        if (m_OnTagsOverlap.Contains(collision.tag) &&
            m_DetectedObjIDs.Contains(collision.gameObject.GetInstanceID()))
        {
            // m_DetectedObjs and m_DetectedObjIDs are kept index-aligned, so one index removes the
            // same object from both.
            int index = m_DetectedObjIDs.IndexOf(collision.gameObject.GetInstanceID());
            m_DetectedObjs.RemoveAt(index);
            m_DetectedObjIDs.RemoveAt(index);

            // Basic save data trackers - pairs to objects
            // existing in triggers that might leave and re-enter.
            if (m_SetAnimBoolsOnTriggered && detectedPair.ContainsKey(collision.gameObject.GetInstanceID()))
            {
                m_DetectedAnimators.Remove(detectedPair[collision.gameObject.GetInstanceID()]);
                detectedPair.Remove(collision.gameObject.GetInstanceID());
            }

            // Trigger tracking!
            if (triggerPair.ContainsKey(collision.gameObject.GetInstanceID()))
            {
                triggerPair.Remove(collision.gameObject.GetInstanceID());
            }

            // Follow the original trigger leaving if stop on triggered leave is checked.
            if (m_StopOnTriggeredLeave && m_FirstDetectedObj != null && m_FirstDetectedObj.GetInstanceID() == collision.gameObject.GetInstanceID())
            {
                // Basic stop event of the original's leaving.
                m_OrigTriggerLeft = true;
            }
        }
    }

    // This is for detecting objects that enter our trigger.
    private void OnTriggerEnter2D(Collider2D collision)
    {

        // Lock in a specific trigger if we have selected to do so.
        if (m_FirstDetectedObj == null || !m_PickFirstObject)
        {
            // Check for our trigger tags based on what we set.
            if (m_OnTagsOverlap.Contains(collision.tag))
            {
                if (m_PickFirstObject)
                {
                    // Lock in first object.
                    m_FirstDetectedObj = collision.gameObject;

                    // Override tags - clear all
                    // just in case - they shouldn't 
                    // be filled yet.
                    m_DetectedObjs.Clear();
                    m_DetectedObjIDs.Clear();
                    m_DetectedAnimators.Clear();
                    detectedPair.Clear();
                    triggerPair.Clear();
                }

                // Don't double enter, for multiple trigger zones.
                if (!m_DetectedObjIDs.Contains(collision.gameObject.GetInstanceID()))
                {
                    // Our detected objects for generic list use!
                    m_DetectedObjs.Add(collision.gameObject);
                    m_DetectedObjIDs.Add(collision.gameObject.GetInstanceID());
                }

                // If we are setting anims on detected objs, add 'em.
                if (m_SetAnimBoolsOnTriggered && !detectedPair.ContainsKey(collision.gameObject.GetInstanceID()))
                {
                    Animator anim = collision.gameObject.GetComponent<Animator>();
                    if (anim != null)
                    {
                        m_DetectedAnimators.Add(anim);
                        detectedPair.Add(collision.gameObject.GetInstanceID(), anim);
                    }
                }

                // This setup ensures that each object that triggers this, is couched
                // in a dictionary to know if triggered once, or store off to true
                // after other checks, and triggered once (so obj/obj pairs are tracked as
                // well!).
                if (!triggerPair.ContainsKey(collision.gameObject.GetInstanceID()))
                {
                    triggerPair.Add(collision.gameObject.GetInstanceID(), false);
                }
            }
        }
    }
    #endregion --------------------------------------------------------

    #region Public Functions --------------------------------------
    // Public function that can let programmatically
    // Force the trigger to trigger, though 
    // after its one time trigger event
    // has expired if applicable.
    public void Trigger()
    {
        m_ForceTrigger = true;
    }

    // Used to trigger a Trigger after it's been
    // triggered once. If conditions for trigger once,
    // or none of the others are specified, then it works
    // every time it's called unless said conditions
    // are hit.
    public void Trigger(bool ignoreTriggerOnce = false)
    {
        // Without ignoreTriggerOnce, the call does nothing while a previous firing is still
        // latched.
        if (ignoreTriggerOnce || !m_WasTriggered)
        {
            m_ForceTrigger = true;
        }
    }
    #endregion --------------------------------------------------
}

/// <summary>
/// Inspector Serialized Class that gets use on the inspector.
/// </summary>
[Serializable]
public class ConditionalQuestBool
{
    #region - VARIABLES -
    // Trigger setup for optional quest bool trigger values added.
    public QuestGetSetter m_CheckAgainstBools;

    /// <summary>
    /// Each set flag adds one check against m_CheckAgainstBools, and all the set checks must pass.
    /// </summary>
    public bool m_OnAnyBoolsTrue = false;
    public bool m_OnAnyBoolsFalse = false;
    public bool m_OnAllBoolsTrue = false;
    public bool m_OnAllBoolsFalse = false;
    public bool m_OnAllBoolsExist = false;
    public bool m_OnNoBoolsExist = false;
    /// <summary>
    /// OR blocks skip the per-entry checks in PerformTrigger and are judged together by
    /// orBlocksHold.
    /// </summary>
    public bool m_OrBlock = false;

    #endregion --------------------------------------

    // True when every check this block is set to make holds.
    public bool checkResult()
    {
        // A flag that is not set passes its term. A block with no flags set always returns true.
        // m_CheckAgainstBools must be assigned, and both callers check this first.
        return (!m_OnAnyBoolsTrue || m_CheckAgainstBools.getWasAnyTrue()) && (!m_OnAnyBoolsFalse || m_CheckAgainstBools.getWasAnyFalse())
            && (!m_OnAllBoolsTrue || m_CheckAgainstBools.getWasAllTrue()) && (!m_OnAllBoolsFalse || m_CheckAgainstBools.getWasAllFalse())
            && (!m_OnAllBoolsExist || m_CheckAgainstBools.getWasAllExist()) && (!m_OnNoBoolsExist || !m_CheckAgainstBools.getWasAnyExist());
    }

    // OR blocks pass together when any one of them holds: false only when the list has OR blocks and none holds.
    public static bool orBlocksHold(List<ConditionalQuestBool> conditionalBools)
    {
        // For example, two OR blocks where one holds give true. A list with no OR blocks also
        // gives true.
        bool anyOrBlock = false;
        foreach (ConditionalQuestBool condBool in conditionalBools)
        {
            // Entries without a QuestGetSetter never count as OR blocks.
            if (condBool.m_CheckAgainstBools != null && condBool.m_OrBlock)
            {
                anyOrBlock = true;
                if (condBool.checkResult())
                {
                    return true;
                }
            }
        }
        return !anyOrBlock;
    }
}
