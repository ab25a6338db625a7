/*
 * Runs a four-entry pause menu each frame: it reads cross-platform directional and button input,
 * moves a highlight rect onto the selected entry and carries out the chosen action on Jump or
 * Attack. Object pools are set paused on every frame the menu runs, and unpaused on every way out.
 * Entry indices are 0 resume, 1 return to map, 2 quit to title and 3 quit to desktop, and index 1
 * is skipped while returning to the map is blocked. A cooldown swallows input after the menu opens
 * and after each move.
 */
using UnityEngine;
using UnityEngine.UI;
using EZObjectPools;

using UnityStandardAssets.CrossPlatformInput;

public class PauseMenu : MonoBehaviour
{
	[SerializeField] private RectTransform rectPausePatcher;
	[SerializeField] private RectTransform rectResume;
	[SerializeField] private RectTransform rectReturnMap;
	[SerializeField] private RectTransform rectQuitTitle;
	[SerializeField] private RectTransform rectQuitDesktop;
	[SerializeField] private CutsceneLevelSwitch m_GoToMap;
	[SerializeField] private CutsceneLevelSwitch m_GoToTitle;
	[SerializeField] private bool m_BlockReturnToMap = false;
	[SerializeField] private QuestGetSetter m_AllowReturnToMapIfBools;
	[SerializeField] private float m_InputCooldown = 0.15f;
	[SerializeField] private float m_StartCooldown = 1.0f;
	private int itemSelected;
	/// <summary>
	/// While true, a neutral stick during a cooldown ends that cooldown at once, so tapping a
	/// direction repeatedly moves faster than holding it.
	/// </summary>
	private bool clearNoInputDir = true;
	private GameObject gameMaster;
	private GameMaster masterScript;
	/// <summary>
	/// Ensures the quest condition that can lift the map block is checked only once, on the first
	/// frame the block is seen.
	/// </summary>
	private bool checkedAllowExitToMap = false;
	/// <summary>
	/// Once a level switch or quit has begun, all further menu input is ignored so a confirm cannot
	/// fire twice.
	/// </summary>
	private bool quitting = false;
	private float coolDown;
	
	// Use this for initialization
	void Start()
	{
		coolDown = m_StartCooldown;
	}
	
	// Update is called once per frame
	void Update()
	{
		// The GameMaster is searched for each frame until found; masterScript is only used by quit
		// to desktop.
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

		if (m_BlockReturnToMap == true)
		{
			if (rectReturnMap.gameObject.activeInHierarchy == true)
			{
				rectReturnMap.gameObject.SetActive(false);
			}

			if (checkedAllowExitToMap == false)
			{
				if (m_AllowReturnToMapIfBools != null && m_AllowReturnToMapIfBools.getWasAllTrue() == true)
				{
					m_BlockReturnToMap = false;
				}

				checkedAllowExitToMap = true;
			}
		}
		else if (rectReturnMap.gameObject.activeInHierarchy == false)
		{
			rectReturnMap.gameObject.SetActive(true);
		}


		EZObjectPool.setPaused(true);
		Vector2 dir = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
		// Axes are snapped to -1, 0 or 1 so only direction matters, not stick depth.
		if (dir.x != 0.0f)
			dir.x = Mathf.Sign(dir.x);
		if (dir.y != 0.0f)
			dir.y = Mathf.Sign(dir.y);
		bool atkPressed = CrossPlatformInputManager.GetButtonDown("Attack");
		bool jmpPressed = CrossPlatformInputManager.GetButtonDown("Jump");
		bool pausePressed = CrossPlatformInputManager.GetButtonDown("Pause");

		if (coolDown > 0.0f)
		{
			// Because clearNoInputDir starts true, a neutral stick on the first frame clears the
			// start cooldown immediately; it only holds while a direction is still held.
			if (clearNoInputDir == true && dir.x == 0.0f && dir.y == 0.0f)
			{
				coolDown = 0.0f;
				clearNoInputDir = false;
			}
			else
			{
				dir.x = 0.0f;
				dir.y = 0.0f;
				jmpPressed = false;
				atkPressed = false;
				pausePressed = false;
				coolDown = Mathf.Max(0.0f, coolDown - (1.0f * Time.deltaTime));//unscaled time in menus
			}
		}

		if (quitting == false)
		{
			// Moving stays within 0 to 3; with the map blocked, down from 0 lands on 2 and up from
			// 2 lands on 0.
			if (dir.y < 0 && itemSelected < 3)
			{
				itemSelected += 1;
				if (m_BlockReturnToMap == true && itemSelected == 1)
				{
					itemSelected = 2;
				}
				coolDown = m_InputCooldown;
				clearNoInputDir = true;
				AppMaster.OnPauseMenuChangeSelect();
			}
			else if (dir.y > 0 && itemSelected > 0)
			{
				itemSelected -= 1;
				if (m_BlockReturnToMap == true && itemSelected == 1)
				{
					itemSelected = 0;
				}
				coolDown = m_InputCooldown;
				clearNoInputDir = true;
				AppMaster.OnPauseMenuChangeSelect();
			}

			if (itemSelected == 0)
			{
				// The highlight copies both position and size of the selected entry's rect.
				rectPausePatcher.position = rectResume.position;
				rectPausePatcher.sizeDelta = rectResume.sizeDelta;
			}
			else if (itemSelected == 1)
			{
				rectPausePatcher.position = rectReturnMap.position;
				rectPausePatcher.sizeDelta = rectReturnMap.sizeDelta;
			}
			else if (itemSelected == 2)
			{
				rectPausePatcher.position = rectQuitTitle.position;
				rectPausePatcher.sizeDelta = rectQuitTitle.sizeDelta;
			}
			else if (itemSelected == 3)
			{
				rectPausePatcher.position = rectQuitDesktop.position;
				rectPausePatcher.sizeDelta = rectQuitDesktop.sizeDelta;
			}

			if (jmpPressed || atkPressed)
			{
				if (itemSelected == 0)
				{
					EZObjectPool.setPaused(false);
					// Deactivating this object stops Update until the menu is shown again.
					gameObject.SetActive(false);
					AppMaster.OnGameUnpaused();
				}
				else if (itemSelected == 1)
				{
					EZObjectPool.setPaused(false);
					quitting = true;
					m_GoToMap.SwitchLevel();
				}
				else if (itemSelected == 2)
				{
					EZObjectPool.setPaused(false);
					quitting = true;
					m_GoToTitle.SwitchLevel();
				}
				else if (itemSelected == 3)
				{
					EZObjectPool.setPaused(false);
					quitting = true;
					// RAM is saved before the application quits.
					masterScript.saveRam();
					Application.Quit();
				}
			}
			else if (pausePressed)
			{
				EZObjectPool.setPaused(false);
				gameObject.SetActive(false);
				AppMaster.OnGameUnpaused();
			}
		}
	}
}
