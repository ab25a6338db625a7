/*
 * Runs the title screen as a per-frame state machine on menuStage: 0 is the soundtrack picker, 1
 * is press start, 2 is the main menu, 3 is options, and -1 follows a level switch, where no branch
 * runs. Each Update finds the GameMaster-tagged object and loads the saved music and scan-line
 * bools once. It then reduces stick input to directions and applies a shared cooldown before the
 * current stage handles the input. Choices are written back through masterScript quest bools
 * followed by saveRam, while sounds and music go through AppMaster. The main menu stays closed
 * until mainMenuCanOpen is set from the title animation.
 */
using UnityEngine;
using UnityStandardAssets;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;

public class TitleScreen : MonoBehaviour
{
    [SerializeField] private float m_InputCooldown = 0.15f;
    [SerializeField] GameObject m_ChooseSoundtrack;
    [SerializeField] RectTransform rectSoundtrackPatcher;
    [SerializeField] RectTransform rectArcadeSoundtrack;
    [SerializeField] RectTransform rectOrchestralSoundtrack;
    [SerializeField] GameObject m_PressStartObj;
    [SerializeField] GameObject m_TitleGraphicsHolder;
    [SerializeField] GameObject m_GameMenu;
    [SerializeField] RectTransform rectMainMenuPatcher;
    [SerializeField] RectTransform rectStoryMode;
    [SerializeField] RectTransform rectDebugMenu;
    [SerializeField] RectTransform rectExitButton;
    [SerializeField] GameObject m_Options;
    [SerializeField] RectTransform rectOptionsPatcher;
    [SerializeField] RectTransform rectScanLinesOnOff;
    [SerializeField] Text m_ScanLinesText;
    [SerializeField] RectTransform rectSoundtrack;
    [SerializeField] Text m_Soundtrack;
    [SerializeField] RectTransform rectResetData;
    [SerializeField] RectTransform rectBackButton;
    /// <summary>
    /// Quest bool keys: the music key holds true for arcade, and the stage-1 key decides where
    /// story mode goes.
    /// </summary>
    [SerializeField] string m_MusicBool = "UseArcadeMusic";
    [SerializeField] string m_ScanlineBool = "UseScanLines";
    [SerializeField] string m_CompletedStg1Bool = "Stg1-1Cmplt";
    /// <summary>
    /// When true, stage 0 is replaced by stage 1 every frame, so the soundtrack picker is never
    /// shown.
    /// </summary>
    [SerializeField] bool m_SkipSelectSoundtrack = true;

    bool arcadeMusic = true;
    bool scanlines = true;

    bool clearNoInputDir = false;
    [SerializeField] CutsceneLevelSwitch m_GoToStg0Cut;
    [SerializeField] CutsceneLevelSwitch m_GoToMap;
    bool mainMenuCanOpen = false;
    /// <summary>
    /// If false, the main menu may open at once; if true, it waits for titleAnim.isFinished().
    /// </summary>
    [SerializeField] bool m_WaitForTitleAnimFinish;
    [SerializeField] AnimationFinishedBoolSet titleAnim;
    int menuStage = 0;
    int itemSelected = 0;
    GameObject gameMaster;
    GameMaster masterScript;
    float coolDown = 0;
    bool checkedSoundtrack = false;
    /// <summary>
    /// Makes stage 1 start the title music only once.
    /// </summary>
    bool playedMuzak = false;

    void Update () {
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


        // Runs once after masterScript is found; a saved music choice jumps straight to press
        // start even when m_SkipSelectSoundtrack is false.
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
            masterScript.setScanLineOn(scanlines);


            checkedSoundtrack = true;
        }

        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);

        // read inputs
        Vector2 m_input = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
        // Reduces each axis to -1, 0 or 1; for example -0.4 becomes -1.
        if (m_input.x != 0f) m_input.x = Mathf.Sign(m_input.x);
        if (m_input.y != 0f) m_input.y = Mathf.Sign(m_input.y);

        bool attack = CrossPlatformInputManager.GetButtonDown("Attack");
        bool jump = CrossPlatformInputManager.GetButtonDown("Jump");
        bool menuOpen = CrossPlatformInputManager.GetButtonDown("Pause");

        // Suppresses all input until the timer runs out or, after a menu move, until the stick is
        // released; a held direction therefore repeats about every m_InputCooldown seconds.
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

        // Works as a latch: once set, mainMenuCanOpen stays true for the scene, so the animation
        // is polled only until it finishes.
        if (!mainMenuCanOpen)
        {
            if (!m_WaitForTitleAnimFinish || titleAnim.isFinished())
            {
                mainMenuCanOpen = true;
            }
        }

        if(m_SkipSelectSoundtrack && menuStage == 0)
        {
            menuStage = 1;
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
                if(itemSelected == 0)
                {
                    arcadeMusic = true;
                }
                else
                {
                    arcadeMusic = false;
                }
                // Stage 0 only saves the choice; the music itself starts in stage 1 from
                // arcadeMusic.
                masterScript.setQuestBool(m_MusicBool, arcadeMusic);

                masterScript.saveRam();

                menuStage = 1;

            }



        }

        //menu B - Press Start
        else if (menuStage == 1)
        {
            if (m_ChooseSoundtrack.activeInHierarchy) m_ChooseSoundtrack.SetActive(false);
            if (!m_PressStartObj.activeInHierarchy) m_PressStartObj.SetActive(true);
            if (!m_TitleGraphicsHolder.activeInHierarchy) m_TitleGraphicsHolder.SetActive(true);
            // Picks the track from arcadeMusic, whether it came from the save or the picker, and
            // plays it once.
            if (!playedMuzak)
            {
                if (arcadeMusic)
                {
                    AppMaster.ArcadeMusic();
                }
                else
                {
                    AppMaster.OrchestralMusic();
                }
                playedMuzak = true;
            }




            // Any of the three buttons counts as start. Resetting itemSelected makes the main menu
            // open on its first item.
            if (jump || attack || menuOpen)
            {
                menuStage = 2;
                itemSelected = 0;
                if (m_PressStartObj.activeInHierarchy) m_PressStartObj.SetActive(false);

                AppMaster.OnTitlePressStart();
            }
        }


        //Menu C - The Hub for Story Mode, Options, or Exit Game
        else if (menuStage == 2 && mainMenuCanOpen)
        {
            // Reached only after start is pressed and the animation gate is open; until then stage
            // 2 shows neither the prompt nor the menu. Hiding m_Options here also closes the
            // options panel when Back returns from stage 3.
            if (m_PressStartObj.activeInHierarchy) m_PressStartObj.SetActive(false);
            if (!m_GameMenu.activeInHierarchy) m_GameMenu.SetActive(true);
            if (m_Options.activeInHierarchy) m_Options.SetActive(false);
            //Use D-Pad to select menu items
            if (m_input.y < 0f && itemSelected < 2)
            {
                itemSelected++;
                coolDown = m_InputCooldown;
                clearNoInputDir = true;
                AppMaster.OnTitleMenuChangeSelect();
            }
            else if (m_input.y > 0f && itemSelected > 0)
            {
                itemSelected--;
                coolDown = m_InputCooldown;
                clearNoInputDir = true;
                AppMaster.OnTitleMenuChangeSelect();
            }

            //UI reaction when hovering over menu item
            if (itemSelected == 0)
            {
                // Indexes 0, 1 and 2 match story mode, the options stage and exit in the select
                // handler below.
                rectMainMenuPatcher.position = rectStoryMode.position;
                rectMainMenuPatcher.sizeDelta = rectStoryMode.sizeDelta;
            }
            else if (itemSelected == 1)
            {
                rectMainMenuPatcher.position = rectDebugMenu.position;
                rectMainMenuPatcher.sizeDelta = rectDebugMenu.sizeDelta;
            }
            else
            {
                rectMainMenuPatcher.position = rectExitButton.position;
                rectMainMenuPatcher.sizeDelta = rectExitButton.sizeDelta;
            }

            //When we press select on a menu item...
            if (jump || menuOpen || attack)
            {
                
                if (itemSelected == 0)
                {
                    //Go to story mode
                    if (masterScript.getQuestBool(m_CompletedStg1Bool)) {
                        // A completed stage-1 bool sends the player to the map, otherwise to the
                        // stage-0 cutscene. menuStage -1 then keeps every stage branch from
                        // running while the level changes.
                        m_GoToMap.SwitchLevel();
                    }
                    else
                    {
                        m_GoToStg0Cut.SwitchLevel();
                    }
                    menuStage = -1;

                }
                else if (itemSelected == 1)
                {
                    //Go to options menu
                    menuStage = 3;

                }
                else
                {



                    //Save the RAM! Save the RAM!
                    masterScript.saveRam();


                    //Exit The Game
                    Application.Quit();
                }
                // Plays the select sound and resets the highlight for the next screen, so options
                // opens on its first item.
                AppMaster.OnTitleMenuItemSelect();
                itemSelected = 0;

            }



        }

        //Menu D - Options Menu
        else if (menuStage == 3)
        {
            if (m_GameMenu.activeInHierarchy) m_GameMenu.SetActive(false);
            if (!m_Options.activeInHierarchy) m_Options.SetActive(true);
            //Use D-Pad to select menu items
            if (m_input.y < 0f && itemSelected < 3)
            {
                // The options list runs 0..3: scan lines, soundtrack, reset data and back.
                itemSelected++;
                coolDown = m_InputCooldown;
                clearNoInputDir = true;
                AppMaster.OnTitleMenuChangeSelect();
            }
            else if (m_input.y > 0f && itemSelected > 0)
            {
                itemSelected--;
                coolDown = m_InputCooldown;
                clearNoInputDir = true;
                AppMaster.OnTitleMenuChangeSelect();
            }

            //UI reaction when hovering over menu item
            if (itemSelected == 0)
            {
                rectOptionsPatcher.position = rectScanLinesOnOff.position;
                rectOptionsPatcher.sizeDelta = rectScanLinesOnOff.sizeDelta;
            }
            else if (itemSelected == 1)
            {
                rectOptionsPatcher.position = rectSoundtrack.position;
                rectOptionsPatcher.sizeDelta = rectSoundtrack.sizeDelta;
            }
            else if (itemSelected == 2)
            {
                rectOptionsPatcher.position = rectResetData.position;
                rectOptionsPatcher.sizeDelta = rectResetData.sizeDelta;
            }
            else if (itemSelected == 3)
            {
                rectOptionsPatcher.position = rectBackButton.position;
                rectOptionsPatcher.sizeDelta = rectBackButton.sizeDelta;
            }

            // Labels are refreshed every frame from the current flags, so they match after a
            // toggle or a reset.
            if (scanlines)
            {
                m_ScanLinesText.text = "on";
            }
            else
            {
                m_ScanLinesText.text = "off";
            }
            if (arcadeMusic)
            {
                m_Soundtrack.text = "arcade";
            }
            else
            {
                m_Soundtrack.text = "orchestral";
            }
            // Left or right acts as a select press only when it would change the value: left turns
            // scan lines off or switches to orchestral, right turns them on or switches to arcade.
            // Holding a direction toggles once, because the next frame finds the value already
            // set, so no cooldown is set here.
            if (m_input.x < 0f)
            {
                if (itemSelected == 0 && scanlines)
                {
                    jump = true;
                }
                else if (itemSelected == 1 && arcadeMusic)
                {
                    jump = true;
                }
            }
            else if (m_input.x > 0f)
            {
                if (itemSelected == 0 && !scanlines)
                {
                    jump = true;
                }
                else if (itemSelected == 1 && !arcadeMusic)
                {
                    jump = true;
                }
            }

            //When we press select on a menu item...
            if(jump || attack || menuOpen)
            {
                if(itemSelected == 0)
                {
                    // Applies the new scan-line state at once, stores it in its quest bool and
                    // saves.
                    scanlines = !scanlines;
                    AppMaster.OnTitleMenuItemSelect();
                    masterScript.setScanLineOn(scanlines);
                    masterScript.setQuestBool(m_ScanlineBool, scanlines);
                    masterScript.saveRam();
                }
                else if (itemSelected == 1)
                {
                    // Switches the playing track at once, unlike stage 0, then stores and saves
                    // the choice.
                    arcadeMusic = !arcadeMusic;
                    AppMaster.OnTitleMenuItemSelect();
                    if(arcadeMusic){
                        AppMaster.ArcadeMusic();
                    }
                    else
                    {
                        AppMaster.OrchestralMusic();
                    }
                    masterScript.setQuestBool(m_MusicBool, arcadeMusic);

                    masterScript.saveRam();
                }
                else if (itemSelected == 2)
                {
                    AppMaster.OnTitleMenuItemSelect();
                    // Passes the soundtrack key and the current choice along with the reset
                    // request.
                    masterScript.resetData(m_MusicBool, arcadeMusic);
                    AppMaster.OnDataReset();
                }
                else if (itemSelected == 3)
                {
                    // Back returns to the main menu on its first item; stage 2 then swaps the
                    // panels.
                    menuStage = 2;
                    itemSelected = 0;
                    AppMaster.OnTitleGoBack();
                }
            }



        }
        

        
    }

}
