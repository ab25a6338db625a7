/*
 * Fires a set of effects on a repeating random timer. triggerTime is drawn between m_MinWaitTime
 * and m_MaxWaitTime and counted down each Update by a delta chosen from the pause and cutscene
 * settings; when it reaches zero, PerformTrigger runs and a new time is drawn. PerformTrigger
 * evaluates quest-bool and generic conditions the same way LevelSwitch does, and only if they pass
 * does it call every listed trigger, spawner and action and notify the arena frenzy, the level
 * switch and AppMaster's audio events. A firing whose conditions fail still sets wasTriggered, and
 * m_TriggerOnce stops the timer after that until m_Reset or a re-enable with m_ResetTimeOnEnable
 * clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimedTrigger : MonoBehaviour
{

    // Goes with the animator
    // Any variables that the animator controls is tagged with "Animator Controlled"

    [SerializeField] bool m_CondGenIsOR = false;

    /// <summary>
    /// Random.Range is inclusive for floats, so equal minimum and maximum values give a fixed
    /// period.
    /// </summary>
    [Header("Trigger Settings")]
    [SerializeField] float m_MinWaitTime = 1f;
    [SerializeField] float m_MaxWaitTime = 10f;

    /// <summary>
    /// With this set, the countdown uses the cutscene delta, which overrides the pause setting
    /// below.
    /// </summary>
    [SerializeField] bool m_PlayDuringCutscene = true;
    [SerializeField] bool m_PlayDuringEnemyPause = true;

    [SerializeField] List<ConditionalQuestBool> m_ConditionalBools = new List<ConditionalQuestBool>();
    [SerializeField] List<ConditionalGeneric> m_ConditionalGenerics = new List<ConditionalGeneric>();

    /// <summary>
    /// While m_Reset is true, Update clears wasTriggered every frame, re-arming a once-only
    /// trigger.
    /// </summary>
    [Header("Animator Controlled")]
    [SerializeField] bool m_Reset;
    [SerializeField] bool m_ResetTimeOnEnable;
    /// <summary>
    /// With m_ResetTimeOnEnable, this redraws the timer without re-arming a trigger that has
    /// already fired.
    /// </summary>
    [SerializeField] bool m_ResetTimeOnly;
    [SerializeField] bool m_TriggerOnce;
    [SerializeField] bool m_PlayDuringPause;

    /// <summary>
    /// Set after every firing, whether or not the conditions passed.
    /// </summary>
    private bool wasTriggered;
    private float triggerTime;

    [Header("Trigger Effects")]
    [SerializeField] List<CutSceneTrigger> m_CutSceneTriggers = new List<CutSceneTrigger>();
    [SerializeField] List<GenericTrigger> m_GenericTriggers = new List<GenericTrigger>();
    [SerializeField] List<InteractionTrigger> m_InteractionTriggers = new List<InteractionTrigger>();
    [SerializeField] List<TriggerAnimation> m_AnimationTriggers = new List<TriggerAnimation>();
    [SerializeField] List<TriggerSpawn> m_Spawners = new List<TriggerSpawn>();
    [SerializeField] List<TriggerMultiSpawn> m_MultiSpawners = new List<TriggerMultiSpawn>();
    [SerializeField] List<ExplosionLootSpawner> m_ExplosionLoots = new List<ExplosionLootSpawner>();
    [SerializeField] List<ActionGeneric> m_GenericActions = new List<ActionGeneric>();
    /// <summary>
    /// Activated only while it is neither completed nor already active.
    /// </summary>
    [SerializeField] ArenaFrenzy m_ArenaFrenzy;
    [SerializeField] LevelSwitch m_LevelSwitch;
    [SerializeField] bool m_PlaySound;
    [SerializeField] string m_SoundToPlay;
    [SerializeField] bool m_PlayMusic;
    [SerializeField] string m_MusicToPlay;

    private void OnEnable()
    {
        if(m_ResetTimeOnEnable)
        {
            // On the first enable, Start runs after this and draws the time again.
            triggerTime = Random.Range(m_MinWaitTime, m_MaxWaitTime);
            if(!m_ResetTimeOnly)
            {
                wasTriggered = false;
            }
           
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        triggerTime = Random.Range(m_MinWaitTime, m_MaxWaitTime);
    }

    // Update is called once per frame
    void Update()
    {
        // Passes this frame's Time.deltaTime to the pool timing before reading its deltas below.
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);

        if (!wasTriggered || !m_TriggerOnce)
        {
            if (triggerTime <= 0)
            {
                PerformTrigger();
                triggerTime = Random.Range(m_MinWaitTime, m_MaxWaitTime);
                wasTriggered = true;
            }
            else
            {
                // Later settings override earlier ones: the pooled delta is the default, the pause
                // setting switches to Time.deltaTime, the cutscene setting replaces either one,
                // and an enemy pause can freeze the countdown entirely.
                float decreaseBy = 1f * EZObjectPools.EZObjectPool.getObjDelta();

                if (m_PlayDuringPause)
                {
                    decreaseBy = 1f * Time.deltaTime;
                }
                if (m_PlayDuringCutscene)
                {
                    decreaseBy = 1f * EZObjectPools.EZObjectPool.getCutsceneDelta();
                }
                if (!m_PlayDuringEnemyPause && EZObjectPools.EZObjectPool.isEnemyPaused())
                {
                    decreaseBy = 0;
                }

                // Clamped at zero, so the next Update fires rather than overshooting.
                triggerTime = Mathf.Max(0, triggerTime - decreaseBy);
            }
        }

        if(m_Reset)
        {
            wasTriggered = false;
        }
        
    }

    private void PerformTrigger()
    {
        // The conditions below follow the same rules as LevelSwitch: failing modes stop the check
        // unless the entry is in an OR block, an entry list with nothing assigned fails, and
        // generic conditions use AND or OR according to m_CondGenIsOR.
        bool conditionsAreMet = true;

        if(m_ConditionalBools.Count > 0)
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
                        conditionsAreMet = false;
                        break;
                    }
                    if (condQuestBool.m_OnAnyBoolsFalse && !condQuestBool.m_CheckAgainstBools.getWasAnyFalse()
                        && !condQuestBool.m_OrBlock)
                    {
                        conditionsAreMet = false;
                        break;
                    }
                    if (condQuestBool.m_OnAllBoolsTrue && !condQuestBool.m_CheckAgainstBools.getWasAllTrue()
                        && !condQuestBool.m_OrBlock)
                    {
                        conditionsAreMet = false;
                        break;
                    }
                    if (condQuestBool.m_OnAllBoolsFalse && !condQuestBool.m_CheckAgainstBools.getWasAllFalse()
                        && !condQuestBool.m_OrBlock)
                    {
                        conditionsAreMet = false;
                        break;
                    }
                    if (condQuestBool.m_OnAllBoolsExist && !condQuestBool.m_CheckAgainstBools.getWasAllExist()
                        && !condQuestBool.m_OrBlock)
                    {
                        conditionsAreMet = false;
                        break;
                    }
                    if (condQuestBool.m_OnNoBoolsExist && condQuestBool.m_CheckAgainstBools.getWasAnyExist())
                    {
                        conditionsAreMet = false;
                        break;
                    }
                }
            }

            // Fails when no entry had a set to check, or when the OR blocks do not hold.
            if (!anyRequireChecked || !ConditionalQuestBool.orBlocksHold(m_ConditionalBools))
            {
                conditionsAreMet = false;
            }
        }

        if (conditionsAreMet && m_ConditionalGenerics.Count > 0)
        {
            bool passedAnyGeneric = false;

            // An empty generic list is skipped and does not block the trigger.
            foreach (ConditionalGeneric genericCondition in m_ConditionalGenerics)
            {
                bool conditionResult = genericCondition.checkResult();

                if (!conditionResult && !m_CondGenIsOR)
                {
                    conditionsAreMet = false;
                    break;
                }
                else if(m_CondGenIsOR && conditionResult)
                {
                    passedAnyGeneric = true;
                    break;
                }
            }

            //OR is not satisfied
            if(!passedAnyGeneric && m_CondGenIsOR)
            {
                conditionsAreMet = false;
            }
        }

        if (conditionsAreMet)
        {
            // Effects run in list order: cutscenes, generic triggers, interactions, animations,
            // spawners, loot, then actions.
            foreach (CutSceneTrigger trig in m_CutSceneTriggers)
            {
                // null is passed as the triggering collider.
                trig.PerformTrigger(null);
            }

            foreach (GenericTrigger trig in m_GenericTriggers)
            {
                trig.PerformTrigger();
            }

            foreach (InteractionTrigger trig in m_InteractionTriggers)
            {
                trig.Trigger(false);
            }

            foreach (TriggerAnimation trig in m_AnimationTriggers)
            {
                trig.Trigger(false);
            }

            foreach (TriggerSpawn trig in m_Spawners)
            {
                trig.Trigger(false);
            }

            foreach (TriggerMultiSpawn trig in m_MultiSpawners)
            {
                trig.Trigger(false);
            }

            foreach (ExplosionLootSpawner trig in m_ExplosionLoots)
            {
                trig.SetActivate(true);
            }

            foreach (ActionGeneric trig in m_GenericActions)
            {
                trig.performAction();
            }

            if (m_ArenaFrenzy != null)
            {
                if(!m_ArenaFrenzy.isCompleted() && !m_ArenaFrenzy.isActivated())
                {
                    m_ArenaFrenzy.ActivateFrenzy();
                }
            }

            if(m_LevelSwitch != null)
            {
                // Arms a LevelSwitch that was waiting to be activated.
                m_LevelSwitch.setActivated(true);
            }

            if (m_PlaySound)
            {
                AppMaster.OnNamedAudioEvent(m_SoundToPlay, "SOUND");
            }

            if (m_PlayMusic)
            {
                AppMaster.OnNamedAudioEvent(m_MusicToPlay, "MUSIC");
            }
        }

        
        
    }
}
