/*
 * Shows a two-option soundtrack picker, saves the choice, then moves on to the next scene. Each
 * Update first looks for the object tagged GameMaster. On the first frame that object is
 * available, Update reads the saved music and scan-line quest bools, and a saved music bool skips
 * the picker. Stick and button input then passes through a shared cooldown. menuStage steps from 0
 * (the picker) to 1 (hide the picker and call m_GoNextScn.SwitchLevel) to 2, where no branch runs.
 */
using UnityEngine;
using UnityStandardAssets;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;

public class SelectSoundtrack : MonoBehaviour
{
    /// <summary>
    /// Seconds of input lockout after a menu move; returning the stick to neutral ends it early.
    /// </summary>
    [SerializeField] private float m_InputCooldown = 0.15f;
    [SerializeField] GameObject m_ChooseSoundtrack;
    [SerializeField] RectTransform rectSoundtrackPatcher;
    [SerializeField] RectTransform rectArcadeSoundtrack;
    [SerializeField] RectTransform rectOrchestralSoundtrack;
    /// <summary>
    /// Quest bool key for the soundtrack: true means arcade (itemSelected 0), false means
    /// orchestral (itemSelected 1).
    /// </summary>
    [SerializeField] string m_MusicBool = "UseArcadeMusic";
    [SerializeField] string m_ScanlineBool = "UseScanLines";

    bool arcadeMusic = true;
    bool scanlines = true;

    bool clearNoInputDir = false;
    [SerializeField] CutsceneLevelSwitch m_GoNextScn;
    bool mainMenuCanOpen = false;
    /// <summary>
    /// 0 shows the picker, 1 hides it and requests the scene switch, 2 is idle after that request.
    /// </summary>
    int menuStage = 0;
    int itemSelected = 0;
    GameObject gameMaster;
    GameMaster masterScript;
    float coolDown = 0;
    bool checkedSoundtrack = false;
    bool playedMuzak = false;

    void Update()
    {
        if (gameMaster == null)
        {
            //GameMaster data script check for whether we can continue or need to start from scratch.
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


        // Runs once, after masterScript is found; checkedSoundtrack keeps later frames from
        // re-reading the save or resetting menuStage.
        if (masterScript != null && !checkedSoundtrack)
        {
            if (masterScript.questBoolExists(m_MusicBool))
            {
                arcadeMusic = masterScript.getQuestBool(m_MusicBool);
                AppMaster.SetIfArcadeMusic(arcadeMusic);
                menuStage = 1;
            }
            if (masterScript.questBoolExists(m_ScanlineBool))
            {
                scanlines = masterScript.getQuestBool(m_ScanlineBool);
            }
            // Called even when no value is saved, so the default of true is applied on a first
            // run.
            masterScript.setScanLineOn(scanlines);


            checkedSoundtrack = true;
        }

        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);

        // read inputs
        Vector2 m_input = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
        // Collapses analog axes to -1, 0 or 1, so menu code only tests direction; for example 0.3
        // becomes 1 and -0.7 becomes -1.
        if (m_input.x != 0f) m_input.x = Mathf.Sign(m_input.x);
        if (m_input.y != 0f) m_input.y = Mathf.Sign(m_input.y);

        bool attack = CrossPlatformInputManager.GetButtonDown("Attack");
        bool jump = CrossPlatformInputManager.GetButtonDown("Jump");
        bool menuOpen = CrossPlatformInputManager.GetButtonDown("Pause");

        // While cooling down, all input is dropped and the timer runs down in real time. If the
        // stick returns to neutral after a move that set clearNoInputDir, the cooldown ends at
        // once, so a tap followed by a quick re-press registers immediately, while a held stick
        // repeats about every 0.15 seconds.
        if (coolDown > 0)
        {
            if (clearNoInputDir && m_input.x == 0f && m_input.y == 0f)
            {
                coolDown = 0;
                clearNoInputDir = false;
            }
            else
            {
                m_input.x = 0f;
                m_input.y = 0f;
                jump = false;
                attack = false;
                menuOpen = false;
                coolDown = Mathf.Max(0, coolDown - 1f * Time.deltaTime);
            }
        }



        //menu A - Choose Soundtrack
        if (menuStage == 0)
        {
            if (!m_ChooseSoundtrack.activeInHierarchy) m_ChooseSoundtrack.SetActive(true);
            //Use D-Pad to select menu items
            if (m_input.x < 0f && itemSelected == 1)
            {
                itemSelected = 0;
                coolDown = m_InputCooldown;
                clearNoInputDir = true;
                AppMaster.OnTitleMenuChangeSelect();
            }
            else if (m_input.x > 0f && itemSelected == 0)
            {
                itemSelected = 1;
                coolDown = m_InputCooldown;
                clearNoInputDir = true;
                AppMaster.OnTitleMenuChangeSelect();
            }

            //UI reaction when hovering over menu item
            if (itemSelected == 0)
            {
                rectSoundtrackPatcher.position = rectArcadeSoundtrack.position;
                rectSoundtrackPatcher.sizeDelta = rectArcadeSoundtrack.sizeDelta;
            }
            else
            {
                rectSoundtrackPatcher.position = rectOrchestralSoundtrack.position;
                rectSoundtrackPatcher.sizeDelta = rectOrchestralSoundtrack.sizeDelta;
            }

            //When we press select on a menu item...
            if (jump || attack || menuOpen)
            {
                AppMaster.OnTitleMenuItemSelect();
                if (itemSelected == 0)
                {
                    arcadeMusic = true;
                }
                else
                {
                    arcadeMusic = false;
                }
                // Stores the choice and saves before moving on, so the next launch finds the key
                // and skips the picker.
                masterScript.setQuestBool(m_MusicBool, arcadeMusic);
                AppMaster.SetIfArcadeMusic(arcadeMusic);

                masterScript.saveRam();

                menuStage = 1;

            }



        }


        //Menu B
        else if (menuStage == 1)
        {
            if (m_ChooseSoundtrack.activeInHierarchy) m_ChooseSoundtrack.SetActive(false);

            // menuStage moves to 2 straight after, so SwitchLevel is requested only once.
            m_GoNextScn.SwitchLevel();
            menuStage = 2;
        }






    }
}
