/*
 * Moves the player to another scene when they stand in this trigger and every configured gate
 * passes. The trigger callbacks set playerTouched. Update then checks, in order, activation, the
 * start delay, the up/down key, key ownership, quest-bool conditions and generic conditions. When
 * all pass, it runs the exit side effects once: spending the key, setting quest bools, saving the
 * spawn point, calling levelFade and the optional gravity, collider, sort and audio changes. It
 * then starts the screen fade, immediately or after a delay, and loads levelName once the fader
 * reports it has finished. setActivated lets other scripts, such as TimedTrigger, arm a switch
 * that starts inactive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;

/*
 * Used to signal a change to a new level
 * This function is intended to be attached to
 * exit triggers and level start triggers
*/
public class LevelSwitch : MonoBehaviour
{

    /// <summary>
    /// Scene name passed to SceneManager.LoadScene once the fade has completed.
    /// </summary>
    [SerializeField] string levelName = "Scn2-Tiled";
    /// <summary>
    /// setFadeIn(false) on this fader starts the exit fade, and its isFadeIn and isDoingFade
    /// results decide when the scene load happens.
    /// </summary>
    [SerializeField] ScreenFader LevelScreenFader;
    /// <summary>
    /// Seconds after Start during which no exit can happen; when the countdown reaches zero, the
    /// start blocker is hidden.
    /// </summary>
    [SerializeField] float m_LevelStartDelay = 3f;

    // Sets up the conditions for level changing
    private bool playerTouched;

    // Prevents updates during fade animation
    private bool doingFade;

    // Prevents this trigger from doing the level switch more than once
    private bool levelSwitching;

    // Prevents saving the spawn point more than once, also prevents endless level cleared prompts
    private bool toldPlayerToSave;

    // Holds a reference to Maddi so the spawn point can be saved and
    // permission to change levels can be granted 
    [SerializeField] Platformer maddiScript;
    /// <summary>
    /// Spawn point saved to the player on exit. With m_BlockReturnToTarget, the exit also stays
    /// shut while the player's current spawn point already equals this value.
    /// </summary>
    [SerializeField] int GoToSpawnPoint;

    /// <summary>
    /// Kept active from Start until startDelay runs out, then deactivated.
    /// </summary>
    [SerializeField] GameObject m_LevelStartBlocker;
    /// <summary>
    /// False means every generic condition must pass; true means one passing condition is enough.
    /// </summary>
    [SerializeField] bool m_CondGenIsOR = false;

    // LEVEL EXIT OPTIONS
    [SerializeField] bool m_RequireUpOrDownKeyInput;
    /// <summary>
    /// Layer name handed to the player on exit when m_ChangePlayerSortLayer is set.
    /// </summary>
    [SerializeField] string m_SortLayer = "SortLayerName";
    /// <summary>
    /// With m_RequireUpOrDownKeyInput, true accepts a negative vertical axis and false a positive
    /// one; an axis of exactly zero never counts.
    /// </summary>
    [SerializeField] bool m_DownKeyAsInput = true;
    [SerializeField] bool m_BlockReturnToTarget;
    [SerializeField] bool m_UseCustomInvincibleTime;
    /// <summary>
    /// Duration passed to levelFade when m_UseCustomInvincibleTime is set.
    /// </summary>
    [SerializeField] float m_InvincibleTime;
    /// <summary>
    /// When true, Start clears activated, so the switch does nothing until setActivated(true) is
    /// called or m_ForceActive is set.
    /// </summary>
    [SerializeField] bool m_ActivatedByKeyTrigger = false;
    /// <summary>
    /// Runs the exit logic even while activated is false.
    /// </summary>
    [SerializeField] bool m_ForceActive = false;
    [SerializeField] bool m_ChangePlayerSortOrder = false;
    [SerializeField] bool m_ChangePlayerSortLayer = false;
    /// <summary>
    /// If assigned, this collider is disabled at the moment of exit.
    /// </summary>
    [SerializeField] Collider2D m_DisableColliderObj;
    [SerializeField] bool m_ForcedGravity;
    /// <summary>
    /// Gravity applied on exit when m_ForcedGravity is set. With m_GravValAsRatio it scales the
    /// player's current gravity, e.g. gravity 2 and value 0.5 give 1.
    /// </summary>
    [SerializeField] float m_GravVal = 1f;
    [SerializeField] bool m_GravValAsRatio;
    [SerializeField] bool m_DelayTheFade;
    /// <summary>
    /// With m_DelayTheFade, the fade starts this many seconds after the exit, and the same amount
    /// is added to the player's invincible time.
    /// </summary>
    [SerializeField] float m_DelayFadeTime = 1f;
    [SerializeField] int m_SortVal;
    [SerializeField] bool m_ApplyCustomInput;
    /// <summary>
    /// Horizontal and vertical values passed to levelFade when m_ApplyCustomInput is set.
    /// </summary>
    [SerializeField] Vector2 m_CustomInput = new Vector2(0f, 0f);
    [SerializeField] bool m_LevelCompleteExit = false;
    /// <summary>
    /// m_RequiresMaddiKey needs the player to hold a key and m_AntiReqMaddiKey needs them not to;
    /// with both set the gate can never pass. m_RemoveKey spends the key only when it was required.
    /// </summary>
    [SerializeField] bool m_RequiresMaddiKey = false;
    [SerializeField] bool m_AntiReqMaddiKey = false;
    [SerializeField] bool m_RemoveKey = true;
    /// <summary>
    /// setBools is called on this each time the exit passes its gates.
    /// </summary>
    [SerializeField] QuestGetSetter m_SetQuestBools;
    /// <summary>
    /// When non-empty, at least one entry needs an assigned m_CheckAgainstBools, and orBlocksHold
    /// must also pass.
    /// </summary>
    [SerializeField] List<ConditionalQuestBool> m_ConditionalBools = new List<ConditionalQuestBool>();
    [SerializeField] List<ConditionalGeneric> m_ConditionalGenerics = new List<ConditionalGeneric>();

    /// <summary>
    /// Sound and music names are sent to AppMaster.OnNamedAudioEvent with the "SOUND" or "MUSIC"
    /// tag on exit.
    /// </summary>
    [SerializeField] bool m_PlaySound;
    [SerializeField] string m_SoundToPlay;
    [SerializeField] bool m_PlayMusic;
    [SerializeField] string m_MusicToPlay;

    /// <summary>
    /// Starts true; Start clears it for key-triggered switches.
    /// </summary>
    private bool activated = true;
    /// <summary>
    /// Countdown copied from m_LevelStartDelay in Start.
    /// </summary>
    private float startDelay;
    /// <summary>
    /// Set when a delayed fade is scheduled; never cleared here, so no further exit attempt starts
    /// in this scene.
    /// </summary>
    private bool delayedFade;
    /// <summary>
    /// Seconds left before a delayed fade starts; kept at zero for an immediate fade, so the load
    /// check can proceed.
    /// </summary>
    private float delayFade;

    // Use this for initialization
    void Start()
    {
        // Key-triggered switches wait for setActivated(true).
        if (m_ActivatedByKeyTrigger)
        {
            activated = false;
        }

        playerTouched = false;
        doingFade = false;
        levelSwitching = false;
        toldPlayerToSave = false;

        // If no player script was assigned in the inspector, falls back to the object tagged
        // "Player"; Update uses this reference on every active frame.
        if (maddiScript == null)
        {
            GameObject p = GameObject.FindWithTag("Player");
            maddiScript = p.GetComponent<Platformer>();
        }

        startDelay = m_LevelStartDelay;

        if(m_LevelStartBlocker != null)
        {
            m_LevelStartBlocker.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Passes this frame's Time.deltaTime to the pool timing before the countdowns below read
        // getObjDelta.
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);

        if (activated || m_ForceActive)
        {
            bool playerPermittedToChange = true;

            // Keeps the exit shut while the player's spawn point already matches this switch's
            // target.
            if (GoToSpawnPoint == maddiScript.getSpawnPoint() && m_BlockReturnToTarget)
            {
                playerPermittedToChange = false;
            }

            //prevents player from transitioning into level until a few frames later
            if (startDelay > 0)
            {
                playerPermittedToChange = false;
            }
            else if(m_LevelStartBlocker != null && m_LevelStartBlocker.activeInHierarchy)
            {
                // Runs only while the blocker is still active in the hierarchy, so
                // SetActive(false) is not repeated every frame.
                m_LevelStartBlocker.SetActive(false);
            }
            

            // Only allow a level change from this script if the player is actually attempting to
            // exit the level
            if (playerTouched && playerPermittedToChange && !delayedFade && !doingFade)
            {
                //only change if they player pressed up or down
                bool keyWasPressed = false;

                if (m_RequireUpOrDownKeyInput)
                {
                    // e.g. -1 with m_DownKeyAsInput true counts as a press, while +1 in that case
                    // does not.
                    float playerInput = CrossPlatformInputManager.GetAxis("Vertical");
                    if (playerInput < 0 && m_DownKeyAsInput)
                    {
                        keyWasPressed = true;
                    }

                    if (playerInput > 0 && !m_DownKeyAsInput)
                    {
                        keyWasPressed = true;
                    }
                }

                // Each following gate can only clear this flag; later gates are skipped once it is
                // false.
                bool requiredItemFound = true;

                if (m_RequiresMaddiKey)
                {
                    if (!maddiScript.hasKey())
                    {
                        requiredItemFound = false;
                    }
                }

                if (m_AntiReqMaddiKey)
                {
                    if (maddiScript.hasKey())
                    {
                        requiredItemFound = false;
                    }
                }

                // For each entry with an assigned set, every enabled mode is tested. A failing
                // mode stops the search unless the entry is in an OR block, where orBlocksHold
                // judges it afterwards. m_OnNoBoolsExist has no OR-block exemption.
                if(requiredItemFound && m_ConditionalBools.Count > 0)
                {
                    bool anyRequireChecked = false;

                    foreach (ConditionalQuestBool condQuestBool in m_ConditionalBools)
                    {
                        if (condQuestBool.m_CheckAgainstBools != null)
                        {
                            anyRequireChecked = true;
                            if (condQuestBool.m_OnAnyBoolsTrue && !condQuestBool.m_CheckAgainstBools.getWasAnyTrue()
                                && !condQuestBool.m_OrBlock)
                            {
                                requiredItemFound = false;
                                break;
                            }
                            if (condQuestBool.m_OnAnyBoolsFalse && !condQuestBool.m_CheckAgainstBools.getWasAnyFalse()
                                && !condQuestBool.m_OrBlock)
                            {
                                requiredItemFound = false;
                                break;
                            }
                            if (condQuestBool.m_OnAllBoolsTrue && !condQuestBool.m_CheckAgainstBools.getWasAllTrue()
                                && !condQuestBool.m_OrBlock)
                            {
                                requiredItemFound = false;
                                break;
                            }
                            if (condQuestBool.m_OnAllBoolsFalse && !condQuestBool.m_CheckAgainstBools.getWasAllFalse()
                                && !condQuestBool.m_OrBlock)
                            {
                                requiredItemFound = false;
                                break;
                            }
                            if (condQuestBool.m_OnAllBoolsExist && !condQuestBool.m_CheckAgainstBools.getWasAllExist()
                                && !condQuestBool.m_OrBlock)
                            {
                                requiredItemFound = false;
                                break;
                            }
                            if (condQuestBool.m_OnNoBoolsExist && condQuestBool.m_CheckAgainstBools.getWasAnyExist())
                            {
                                requiredItemFound = false;
                                break;
                            }
                        }
                        
                    }

                    // Also fails when no entry had a set to check, so a list whose entries have
                    // nothing assigned keeps the exit closed.
                    if (!anyRequireChecked || !ConditionalQuestBool.orBlocksHold(m_ConditionalBools))
                    {
                        requiredItemFound = false;
                    }

                }

                // In AND mode the first false result closes the exit; in OR mode the first true
                // result ends the loop as a pass. An empty list is skipped.
                if (requiredItemFound && m_ConditionalGenerics.Count > 0)
                {
                    bool passedAnyGeneric = false;

                    foreach (ConditionalGeneric genericCondition in m_ConditionalGenerics)
                    {
                        bool conditionResult = genericCondition.checkResult();

                        if (!conditionResult && !m_CondGenIsOR)
                        {
                            requiredItemFound = false;
                            break;
                        }
                        else if (m_CondGenIsOR && conditionResult)
                        {
                            passedAnyGeneric = true;
                            break;
                        }
                    }

                    //OR is not satisfied
                    if (!passedAnyGeneric && m_CondGenIsOR)
                    {
                        requiredItemFound = false;
                    }
                }

                // Without the key-input requirement, standing in the trigger is enough; otherwise
                // the axis must be pushed during this same frame.
                if (!m_RequireUpOrDownKeyInput || keyWasPressed)
                {
                    if (requiredItemFound)
                    {
                        //spend the key if they get through
                        if (m_RequiresMaddiKey && m_RemoveKey)
                        {
                            maddiScript.useKey();
                        }

                        // record any level completion actions
                        if (m_SetQuestBools != null)
                        {
                            m_SetQuestBools.setBools();
                        }

                        // Save the place where the player should spawn when next loaded into the game
                        if (!toldPlayerToSave)
                        {
                            if (maddiScript == null)
                            {
                                GameObject p = GameObject.FindWithTag("Player");
                                maddiScript = p.GetComponent<Platformer>();
                            }
                            if (maddiScript != null)
                            {
                                // toldPlayerToSave limits this save and OnLevelComplete to one
                                // call for this switch.
                                maddiScript.saveToMaster(GoToSpawnPoint);
                            }

                            if (m_LevelCompleteExit)
                            {
                                AppMaster.OnLevelComplete();
                            }

                            toldPlayerToSave = true;
                        }


                        // Gives a flag that Maddi wants to change level to be read in
                        // the functions that control player movement. This prevents death from occurring in
                        // the new level
                        if (m_UseCustomInvincibleTime)
                        {
                            // Picks one of four levelFade overloads from the invincible-time and
                            // custom-input flags.
                            if (m_ApplyCustomInput)
                            {
                                maddiScript.levelFade(m_InvincibleTime, m_CustomInput.x, m_CustomInput.y);
                            }
                            else
                            {
                                maddiScript.levelFade(m_InvincibleTime);
                            }

                        }
                        else if(m_ApplyCustomInput)
                        {
                            maddiScript.levelFade(m_CustomInput.x, m_CustomInput.y);
                        }
                        else
                        {
                            maddiScript.levelFade();
                        }

                        float gravApply = m_GravVal;

                        if(m_GravValAsRatio)
                        {
                            // The ratio is read from the player's gravity at the moment of exit.
                            gravApply = maddiScript.getGravity() * m_GravVal;
                        }

                        if (m_ForcedGravity)
                        {
                            maddiScript.setGravity(gravApply);
                        }

                        if(m_DisableColliderObj != null)
                        {
                            m_DisableColliderObj.enabled = false;
                        }

                        if(m_ChangePlayerSortLayer)
                        {
                            maddiScript.setSortLayer(m_SortLayer);
                        }

                        if(m_ChangePlayerSortOrder)
                        {
                            maddiScript.setSortOrder(m_SortVal);
                        }

                        if(m_PlaySound)
                        {
                            AppMaster.OnNamedAudioEvent(m_SoundToPlay, "SOUND");
                        }

                        if(m_PlayMusic)
                        {
                            AppMaster.OnNamedAudioEvent(m_MusicToPlay, "MUSIC");
                            
                        }

                        // Set before the fade starts; the entry condition checks !doingFade, so
                        // the side effects above run only once.
                        doingFade = true;
                        if (!m_DelayTheFade)
                        {
                            // Zero delay lets the load check below start polling the fader in this
                            // same frame.
                            delayFade = 0;
                            LevelScreenFader.setFadeIn(false);
                        }
                        else
                        {
                            delayedFade = true;
                            delayFade = m_DelayFadeTime;


                            // Extends invincibility to cover the wait before the fade.
                            maddiScript.addInvincibleTime(m_DelayFadeTime);
                        }
                        
                    }


                }
                
            }

            if (delayedFade)
            {
                // delayedFade stays true, so once this reaches zero, setFadeIn(false) is repeated
                // every frame until the scene changes.
                delayFade = Mathf.Max(0f, delayFade - 1f * EZObjectPools.EZObjectPool.getObjDelta());

                if (delayFade <= 0)
                {
                    LevelScreenFader.setFadeIn(false);
                }
            }
        

            if (doingFade && delayFade <= 0)
            {
                // Loads only after the fader is neither fading in nor mid-fade; levelSwitching
                // limits LoadScene to one call.
                if (!LevelScreenFader.isFadeIn() && !LevelScreenFader.isDoingFade() && !levelSwitching)
                {
                    levelSwitching = true;
                    SceneManager.LoadScene(levelName);
                }
            }
        }

        // Counts down outside the activation check, so a switch activated later may already have
        // no start delay left.
        startDelay = Mathf.Max(0f, startDelay - 1f * EZObjectPools.EZObjectPool.getObjDelta());
        
    }

    /// <summary>
    /// Exit clears the touch flag, and Enter and Stay set it, so playerTouched follows whether the
    /// player is inside the trigger.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            playerTouched = false;
        }

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            playerTouched = true;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            playerTouched = true;
        }
    }

    /// <summary>
    /// Called by TimedTrigger to arm a switch that started inactive.
    /// </summary>
    public void setActivated(bool _tf)
    {
        activated = _tf;
    }

    public bool getActivated()
    {
        return activated;
    }

    

}
