/*
 * Runs a title or info screen that moves to the next scene when its timer runs out or when Attack,
 * Jump or Pause is pressed after an input cooldown. Each frame it searches for the
 * GameMaster-tagged object until one is found. On the first frame it has the GameMaster script, it
 * reads the music and scanline quest bools, sets the soundtrack and scanlines, and may swap in the
 * alternate scene target. The goingToStage flag makes SwitchLevel fire a single time.
 */
using UnityEngine;
using EZObjectPools;

using UnityStandardAssets.CrossPlatformInput;

public class InfoScreenPressKey : MonoBehaviour
{

	[SerializeField] private CutsceneLevelSwitch m_GoNextScene;
	[SerializeField] private CutsceneLevelSwitch m_AltGoTo;
	[SerializeField] private bool GoToAltIfSoundtrackSelect;
	[SerializeField] private bool m_PlaysMusic = false;
	[SerializeField] private float m_InputCooldown = 1.0f;
	[SerializeField] private float m_AutoSwitchScene = 4.0f;
	[SerializeField] private string m_MusicBool = "UseArcadeMusic";
	[SerializeField] private string m_ScanlineBool = "UseScanLines";
	private bool checkedSoundtrack = false;
	private GameObject gameMaster;
	private GameMaster masterScript;
	private float switchTime;
	private float coolDown;
	private bool goingToStage;
	private bool scanlines = true;

	// Use this for initialization
	void Start()
	{
		// Both countdowns restart from the inspector values, so with the defaults, input is
		// ignored for the first second and the scene switches by itself after four.
		coolDown = m_InputCooldown;
		switchTime = m_AutoSwitchScene;
		goingToStage = false;
		Cursor.visible = false;
	}
	
	void Awake()
	{
		Application.targetFrameRate = 60;
	}

	// Update is called once per frame
	void Update()
	{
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

		// If the music bool does not exist, the target scene and soundtrack are left alone, but
		// setScanLineOn still runs, using the default of true.
		if (masterScript != null && checkedSoundtrack == false)
		{
			if (masterScript.questBoolExists(m_MusicBool) == true)
			{
				bool useArcadeMusic = masterScript.getQuestBool(m_MusicBool);
				AppMaster.SetIfArcadeMusic(useArcadeMusic);
				if (m_PlaysMusic == true)
				{
					if (useArcadeMusic == true)
					{
						AppMaster.ArcadeMusic();
					}
					else
					{
						AppMaster.OrchestralMusic();
					}
				}
				if (GoToAltIfSoundtrackSelect == true)
				{
					// The swap stays in place, so a later skip or timeout both go to m_AltGoTo.
					m_GoNextScene = m_AltGoTo;
				}
			}

			if (masterScript.questBoolExists(m_ScanlineBool) == true)
			{
				scanlines = masterScript.getQuestBool(m_ScanlineBool);
			}
			masterScript.setScanLineOn(scanlines);
			checkedSoundtrack = true;
		}

		bool skipped = false;
		
		if (coolDown <= 0)
		{
			bool atkPressed = CrossPlatformInputManager.GetButtonDown("Attack");
			bool jmpPressed = CrossPlatformInputManager.GetButtonDown("Jump");
			bool pausePressed = CrossPlatformInputManager.GetButtonDown("Pause");
			if (jmpPressed || atkPressed || pausePressed)
			{
				skipped = true;
				coolDown = m_InputCooldown;
			}
		}
		
		// Once switchTime reaches 0 it stays there, so without goingToStage, SwitchLevel would be
		// called on every later frame.
		if ((switchTime <= 0) || skipped == true)
		{
			if (goingToStage == false)
			{
				m_GoNextScene.SwitchLevel();
				goingToStage = true;
			}
		}

		coolDown = Mathf.Max(0.0f, coolDown - (1.0f * Time.deltaTime));//unscaled time in scenes
		switchTime = Mathf.Max(0.0f, switchTime - (1.0f * Time.deltaTime));
	}
}
