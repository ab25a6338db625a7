using UnityEngine;
using System.Collections.Generic;
using EZObjectPools;

/// <summary>
/// Fires quest-bool setters, generic actions, sounds and the animator when a listed tag enters (or
/// exits, with m_InverseTrigger) or a script forces it. Stage counts, quest-bool and generic
/// conditions, and key checks must all pass first.
/// </summary>
public class TriggerAnimation : MonoBehaviour {

	private BoxCollider2D m_Box;
	private Animator m_Anim;
	private AnimatorStateInfo m_A;
	private GameObject gameMaster;
	private GameMaster masterScript;
	private Platformer maddiScript;

	//conditions related to quest bools
	[SerializeField] private bool m_TriggerOnce = true;
	[SerializeField] private int m_ActivateStages = 1;
	[SerializeField] private bool m_CondGenIsOR;
	[SerializeField] private List <ConditionalQuestBool> m_ConditionalBools = new List <ConditionalQuestBool> ();
	[SerializeField] private List <ConditionalGeneric> m_ConditionalGenerics = new List <ConditionalGeneric> ();
	[SerializeField] private bool m_Anim_Finished;
	[SerializeField] private string m_TriggerName = string.Empty;
	[SerializeField] private List <string> m_CheckForTags;
	[SerializeField] private List <string> m_DeactivateTags;
	[SerializeField] private bool m_InverseTrigger;
	[SerializeField] private bool m_InverseFunction;
	[SerializeField] private bool m_ResetAfterTimer;
	[SerializeField] private float m_TriggerResetTime;
	[SerializeField] private bool m_ResetNoCollide;
	[SerializeField] private bool m_SetCustomParam;
	[SerializeField] private bool m_CustomParamVal;
	[SerializeField] private string m_CustomParamName = "realFinished";
	[SerializeField] private bool m_ForceTrigger;
	[SerializeField] private bool m_HoldForceTrigger;
	[SerializeField] private float m_HoldForceTime;
	[SerializeField] private bool m_RequiresMaddiKey;
	[SerializeField] private bool m_AntiReqMaddiKey;
	[SerializeField] private bool m_RemoveKey = true;
	[SerializeField] private QuestGetSetter m_SetQuestBools;
	[SerializeField] private List<ActionGeneric> m_GenericActions = new List<ActionGeneric> ();
	[SerializeField] private bool m_PlaySound;
	[SerializeField] private string m_SoundToPlay;
	[SerializeField] private bool m_PlayMusic;
	[SerializeField] private string m_MusicToPlay;

	private int currStage = 1;
	private bool m_AnimReset;
	private bool colTriggered;
	private float m_TriggerTimer;
	private bool m_WasTriggered;
	private bool m_WasReset;
	private bool wasForced;
	private float forceTime;

	void Start()
	{
		m_Box = GetComponent <BoxCollider2D>();
		m_Anim = GetComponent <Animator> ();

		// With m_InverseFunction the animator runs from the start and firing stops it; otherwise
		// firing starts it.
		if (m_InverseFunction) 
		{
			m_Anim.enabled = true;
		} else 
		{
			m_Anim.enabled = false;
		}
	}

	void Update()
	{
		// The timers below count down with EZObjectPool.getObjDelta, not Time.deltaTime.
		EZObjectPool.UpdateDeltas (Time.deltaTime);

		if (gameMaster == null) 
		{
			gameMaster = GameObject.FindWithTag ("GameMaster");
			if (gameMaster == null) 
			{
				Debug.Log ("No GameMaster tagged object detected! Has Maddi's character created it in Start() ?");
			} else 
			{
				masterScript = gameMaster.GetComponent<GameMaster> ();
			}
		}
		// maddiScript stays null until a GameMaster-tagged object is found, and the key checks
		// below read it.
		if (masterScript != null && maddiScript == null) 
		{
			maddiScript = masterScript.getPlayerScript ();
		}

		// Completes a ResetTrigger. m_WasTriggered is only cleared here, so the trigger cannot
		// fire again until the animator is re-enabled (inverse mode) or reaches a state named
		// NullAnim or tagged nullanim.
		if (m_AnimReset) {
			if (m_InverseFunction && !m_Anim.enabled) {
				m_AnimReset = false;
				m_Anim.enabled = true;
				currStage = 1;
				m_WasTriggered = false;
				m_WasReset = false;
			}
			if (!m_InverseFunction && m_Anim.enabled) {
				m_A = m_Anim.GetCurrentAnimatorStateInfo (0);
				if (m_A.IsName ("NullAnim") || m_A.IsTag ("nullanim") || m_InverseFunction) {
					m_AnimReset = false;
					m_Anim.enabled = false;
					currStage = 1;
					m_WasTriggered = false;
					m_WasReset = false;
				}
			}
		}

		//if forcing a trigger, need to check first, before trigger conditions
		if (m_ForceTrigger) { //if this is to be from a script
			colTriggered = true;
			if (!m_HoldForceTrigger) { //is holding?
				m_ForceTrigger = false; //if not, just do one
			} 
			else 
			{ //if holding...
				// The first held frame loads the countdown and later frames tick it down, clamped
				// at zero. The frame that finds it at zero drops the force. E.g. 0.5 with 0.2
				// deltas: 0.3, 0.1, 0, then released.
				if (wasForced) 
				{
					if (forceTime >= 0) 
					{
						if (forceTime == 0) 
						{
							m_ForceTrigger = false;
						} 
						else
						{
							forceTime = Mathf.Max (0f, forceTime - (1f * EZObjectPool.getObjDelta ()));
						}
					}
				}
				else
				{
					forceTime = m_HoldForceTime;
				}
			}
			// A forced trigger skips the stage count below.
			currStage = m_ActivateStages; //make sure staging is completed
			wasForced = true;
		}
		else if (wasForced) 
		{//if it wasn't held or stopped before time elapsed, then reset it
			// Runs on the frame after the force ends, so a forced colTriggered does not linger.
			colTriggered = false;
			wasForced = false;
		}

		// Each entry counts as one stage and is consumed. With m_ActivateStages 3, the first two
		// entries only advance currStage and the third passes through.
		if (colTriggered && currStage < m_ActivateStages && m_ActivateStages > 1)
		{ //if there are enough times interacted with the collider, trigger it
			currStage++;
			colTriggered = false;
		}

		if (colTriggered && m_ConditionalBools.Count > 0)
		{ //go through the conditional bools and require all and only those to be triggered and no others
			bool anyFound = false;
			foreach (ConditionalQuestBool cb in m_ConditionalBools)
			{
				// Entries without m_CheckAgainstBools are ignored. OR-block entries skip every
				// single check except m_OnNoBoolsExist and are judged together by orBlocksHold.
				if (cb.m_CheckAgainstBools != null) 
				{
					anyFound = true;
					if (cb.m_OnAnyBoolsTrue && !cb.m_CheckAgainstBools.getWasAnyTrue () && !cb.m_OrBlock) 
					{ //if at least one is true and none are false
						colTriggered = false;
						break;
					} else if (cb.m_OnAnyBoolsFalse && !cb.m_CheckAgainstBools.getWasAnyFalse () && !cb.m_OrBlock) 
					{ //if at least one is false and none are true
						colTriggered = false;
						break;
					} else if (cb.m_OnAllBoolsTrue && !cb.m_CheckAgainstBools.getWasAllTrue () && !cb.m_OrBlock) 
					{ //if all are true and none are false
						colTriggered = false;
						break;
					} else if (cb.m_OnAllBoolsFalse && !cb.m_CheckAgainstBools.getWasAllFalse () && !cb.m_OrBlock) 
					{ //if all are false and none are true
						colTriggered = false;
						break;
					} else if (cb.m_OnAllBoolsExist && !cb.m_CheckAgainstBools.getWasAllExist () && !cb.m_OrBlock) 
					{ //if not all of them exist
						colTriggered = false;
						break;
					} else if (cb.m_OnNoBoolsExist && cb.m_CheckAgainstBools.getWasAnyExist ()) 
					{ //if any exist when requiring nonexistence
						colTriggered = false;
						break;
					}
				} 
			}
			// Also fails when no entry has m_CheckAgainstBools.
			if (!anyFound || !ConditionalQuestBool.orBlocksHold(m_ConditionalBools)) 
			{
				colTriggered = false;
			}
		}
		if (colTriggered && m_ConditionalGenerics.Count > 0) 
		{
			bool anyIsTrue = false;
			foreach (ConditionalGeneric cg in m_ConditionalGenerics) 
			{
				// In AND mode the first false result cancels. In OR mode the first true result
				// ends the scan, and none true cancels.
				if (!cg.checkResult () && !m_CondGenIsOR) 
				{
					colTriggered = false;
					break;
				}
				if (m_CondGenIsOR && cg.checkResult ()) 
				{
					anyIsTrue = true;
						break;
				}
			}
			if (!anyIsTrue && m_CondGenIsOR) 
			{
				colTriggered = false;
			}
		}
		if (colTriggered && m_RequiresMaddiKey && !maddiScript.hasKey()) 
		{
			colTriggered = false;
		}

		if (colTriggered && m_AntiReqMaddiKey && maddiScript.hasKey()) 
		{
			colTriggered = false;
		}

		//if all conditions are satisfied, then start
		{
			// m_WasTriggered, set last, makes actions, sounds and key use happen once per trigger
			// cycle.
			if (colTriggered && !m_WasTriggered) 
			{//if we are doing this the first time and all conditions are satisfied
				if (m_RequiresMaddiKey && m_RemoveKey) 
				{
					maddiScript.useKey ();
				}
				if (m_SetQuestBools != null) 
				{
					m_SetQuestBools.setBools ();
				}
				foreach (ActionGeneric a in m_GenericActions) 
				{
					a.performAction ();
				}
				if (m_TriggerOnce) 
				{
					m_Box.enabled = false;
				}
				if (m_InverseFunction) 
				{
					m_Anim.enabled = false;
				} else {
					m_Anim.enabled = true;
				}
				if (!m_TriggerOnce) 
				{
					// Starts the countdown read by m_ResetAfterTimer.
					m_TriggerTimer = m_TriggerResetTime;
				}
				currStage = 1;
				if (m_PlaySound) 
				{
					AppMaster.OnNamedAudioEvent (m_SoundToPlay, "SOUND");
				}
				if (m_PlayMusic) 
				{
					AppMaster.OnNamedAudioEvent (m_MusicToPlay, "MUSIC");
				}
				m_WasTriggered = true;
			}
		}
		if (!m_TriggerOnce && m_WasTriggered) {
			m_TriggerTimer -= 1f * EZObjectPool.getObjDelta ();
			// m_WasReset stops ResetTrigger repeating every frame while the animator reset is
			// pending.
			if (!colTriggered && m_ResetNoCollide && !m_WasReset)
			{
				ResetTrigger ();
			}
			if (m_ResetAfterTimer && m_TriggerTimer <= 0f && !m_WasReset) 
			{
				ResetTrigger ();
			}
		}
		// "Reset" mirrors m_AnimReset, so the controller can return to the NullAnim state the
		// reset block waits for.
		if (m_Anim.enabled) {
			m_Anim.SetBool ("AnimFinished", m_Anim_Finished);
			if (!m_InverseFunction) {
				m_Anim.SetBool ("Reset", m_AnimReset);
			}
			if (m_SetCustomParam) {
				m_Anim.SetBool (m_CustomParamName, m_CustomParamVal);
			}
		}
	}

	void OnTriggerExit2D(Collider2D collision)
	{
		if (m_CheckForTags.Contains (collision.tag)) 
		{
			if (m_InverseTrigger) 
			{ //default is to trigger when exited
				colTriggered = true;
			} else
			{
				colTriggered = false;
			}
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (m_CheckForTags.Contains (collision.tag)) 
		{
			if (m_InverseTrigger) 
			{ //default is to trigger when exited, but sometimes, we want the opposite behavior (preferrably through this script)
				colTriggered = false;
			} else 
			{
				colTriggered = true;
			}
		}
		//just have this to make things easier
		if (m_DeactivateTags.Contains(collision.tag))
		{
			// Deactivates any collider with a listed tag, whether or not it is in m_CheckForTags.
			collision.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// A call with no arguments binds to this overload, not the one below, so it forces even after
	/// a prior trigger.
	/// </summary>
	public void Trigger() { //this is to be called from outside
		m_ForceTrigger = true;
	}

	/// <summary>
	/// Without ignoreTriggerOnce this does nothing once the trigger has fired and not yet been
	/// reset.
	/// </summary>
	public void Trigger(bool ignoreTriggerOnce = false) { //alternative - may want to trigger more than once without overriding the inspector
		if (ignoreTriggerOnce || !m_WasTriggered) {
			m_ForceTrigger = true;
		}
	}

	/// <summary>
	/// Does nothing for trigger-once components. The state is cleared later in Update, once the
	/// animator reset completes.
	/// </summary>
	public void ResetTrigger() {
		if (!m_TriggerOnce) {
			m_Box.enabled = true;
			m_TriggerTimer = 0;
			m_AnimReset = true;
			m_WasReset = true;
		}
	}

	//getter/setters
	public string getTriggerName()
	{
		return m_TriggerName;
	}

	public bool isTriggerOnce()
	{
		return m_TriggerOnce;
	}

	public void replaceTags(List<string> tags)
	{
		// Keeps the caller's list itself, so later edits to it change which tags trigger.
		m_CheckForTags = tags;
	}

	public void setTriggerOnce(bool _tf)
	{
		m_TriggerOnce = _tf;
	}

	public bool getInverseTrigger()
	{
		return m_InverseTrigger;
	}

	public void setInverseTrigger(bool _tf)
	{
		m_InverseTrigger = _tf;
	}

	public bool getInverseFunction()
	{
		return m_InverseFunction;
	}

	public void setInverseFunction(bool _tf)
	{
		m_InverseFunction = _tf;
	}

	public void setTriggerResetTime(float time)
	{
		m_TriggerResetTime = time;
	}

	public void setResetNoCollide(bool _tf)
	{
		m_ResetNoCollide = _tf;
	}

}
