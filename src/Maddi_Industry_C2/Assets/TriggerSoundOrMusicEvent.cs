/*
 * Sends named audio events through AppMaster when triggered, either by the inspector flag or by
 * ActivateTrigger, optionally holding the trigger back during cutscenes or enemy pause. A latch
 * lets it fire once, and it can re-arm itself after a cooldown counted in pool delta time.
 */
using UnityEngine;
using EZObjectPools;

public class TriggerSoundOrMusicEvent : MonoBehaviour
{
	[SerializeField] private bool m_PlaySound = false;
	[SerializeField] private string m_SoundToPlay;
	[SerializeField] private bool m_PlayMusic = false;
	[SerializeField] private string m_MusicToPlay;
	[SerializeField] private bool m_PlayOtherAudio = false;
	[SerializeField] private string m_OtherFile;
	[SerializeField] private string m_OtherType;
	[SerializeField] private bool m_Trigger = false;
	[SerializeField] private bool m_Reset = false;
	[SerializeField] private bool m_ResetOnCooldown = false;
	[SerializeField] private float m_Cooldown = 1.0f;
	[SerializeField] private bool m_PauseOnCutscene = false;
	[SerializeField] private bool m_PauseOnEnemyPaused = false;
	private float coolDown;
	/// <summary>
	/// While true, further triggers wait until ResetTrigger clears it.
	/// </summary>
	private bool wasTriggered = false;
	
	//use this for initialization
	void Start()
	{
		coolDown = m_Cooldown;
	}
	
	//update is called once per frame
	void Update()
	{
		// Pool deltas are updated here so getObjDelta below reads this frame's value.
		EZObjectPool.UpdateDeltas(Time.deltaTime);

		if (m_Reset == true)
		{
			ResetTrigger();
			m_Reset = false;
		}

		if (m_Trigger == true && wasTriggered == false)
		{
			// When held back, m_Trigger stays set, so the sound fires on the first frame the pause
			// ends.
			if (m_PauseOnCutscene == false || EZObjectPool.isCutscene() == false)
			{
				if (m_PauseOnEnemyPaused == false || EZObjectPool.isEnemyPaused() == false)
				{
					PerformTrigger();
					wasTriggered = true;
					m_Trigger = false;
				}
			}
		}

		if (m_ResetOnCooldown == true && wasTriggered == true)
		{
			// For example, with m_Cooldown 1.0 the trigger re-arms after about one second of pool
			// time following a fire.
			if (coolDown <= 0.0f)
			{
				coolDown = m_Cooldown;
				ResetTrigger();
			}
			else
			{
				coolDown = Mathf.Max(0.0f, coolDown - (1.0f * EZObjectPool.getObjDelta()));
			}
		}
	}

	/// <summary>
	/// Called directly, this skips the latch and pause checks; each enabled flag sends its own
	/// event, so up to three per call.
	/// </summary>
	public void PerformTrigger()
	{
		if (m_PlaySound == true)
		{
			AppMaster.OnNamedAudioEvent(m_SoundToPlay, "SOUND");
		}
		if (m_PlayMusic == true)
		{
			AppMaster.OnNamedAudioEvent(m_MusicToPlay, "MUSIC");
		}
		if (m_PlayOtherAudio == true)
		{
			AppMaster.OnNamedAudioEvent(m_OtherFile, m_OtherType);
		}
	}

	public void ActivateTrigger()
	{
		m_Trigger = true;
	}

	public void ResetTrigger()
	{
		wasTriggered = false;
	}
}
