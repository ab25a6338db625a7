/*
 * Moves a selection cursor over doll shelves and makes a platformer character follow it. Update
 * reads input and tracks which DollStand-tagged trigger the cursor overlaps, as recorded by the
 * trigger callbacks. It shows a border on the selected stand, and a jump press over that stand
 * queues either the shelf's cutscene or the no-doll stage into m_Cutscene. The cursor moves by
 * Rigidbody2D velocity. FixedUpdate then pulls it back inside the scene edges and a box around the
 * character, and SimulateMaddiInput feeds the character walk and drop-through input toward the
 * cursor.
 */
using UnityEngine;
using EZObjectPools;
using UnityStandardAssets.CrossPlatformInput;

public class CursorSelect : MonoBehaviour
{
    /// <summary>
    /// Horizontal gap beyond which the character walks toward the cursor; FixedUpdate's horizontal
    /// correction also tests it.
    /// </summary>
    [SerializeField] float m_XMaxDiff = 5f;
    /// <summary>
    /// How far the cursor must be below the character before drop-through input is sent.
    /// </summary>
    [SerializeField] float m_DropDownAtDiff = 2f;
    [SerializeField] CutsceneController m_Cutscene;
    [SerializeField] float m_LeftEdgeX = 10f;
    [SerializeField] float m_RightEdgeX = 140f;
    [SerializeField] GameObject m_MaddiObj;
    [SerializeField] Platformer m_MaddiPlatformer;
    /// <summary>
    /// Limits of the box around the character that FixedUpdate keeps the cursor inside.
    /// </summary>
    [SerializeField] float m_MaxYAboveMaddi = 10f;
    [SerializeField] float m_MaxXBesideMaddi = 6f;
    [SerializeField] float m_MaxYBelowMaddi = 5f;
    [SerializeField] float m_CursorSpeed = 10f;

    [SerializeField] GameObject m_SelectBorder;
    /// <summary>
    /// Joined with a shelf's doll number to form its quest bool key; with the default, doll 3 gives
    /// HASDOLL3.
    /// </summary>
    [SerializeField] string m_DollQuestBoolPrefix = "HASDOLL";
    [SerializeField] CutSceneStage m_NoDoll;
    [SerializeField] bool m_IgnoreDollCheck = false;

    Rigidbody2D m_Character;
    GameObject gameMaster;
    GameMaster masterScript;

    /// <summary>
    /// selectedObj and selectedShelf are the stand with the border; lastHighlighted and lastShelf
    /// are the stand the cursor overlaps now.
    /// </summary>
    GameObject selectedObj;
    ShelfItem selectedShelf;
    GameObject lastHighlighted;
    ShelfItem lastShelf;
	// Use this for initialization
	void Start () {
        // Update moves the cursor only through this body's velocity.
        m_Character = GetComponent<Rigidbody2D>();
    }
	
	// Update is called once per frame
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

        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);

        // read inputs
        Vector2 m_input = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));

        bool attack = CrossPlatformInputManager.GetButtonDown("Attack");
        bool jump = CrossPlatformInputManager.GetButtonDown("Jump");
        bool menuOpen = CrossPlatformInputManager.GetButtonDown("Pause");

        // Pausing drops all input, but the rest of Update still runs, so the cursor velocity
        // becomes zero and the character gets no walk input from the stick.
        if (EZObjectPools.EZObjectPool.isPaused())
        {
            m_input.x = 0f;
            m_input.y = 0f;
            attack = false;
            jump = false;
            menuOpen = false;
        }

        // Attack cancels the selection unless a cutscene box is open.
        if (attack && !m_Cutscene.isOpened())
        {
            selectedObj = null;
            selectedShelf = null;
            m_SelectBorder.SetActive(false);
        }

        // With nothing hovered and nothing selected the border is hidden; moving off a stand while
        // one is selected leaves the border on it.
        if(lastHighlighted == null && selectedObj == null)
        {
            m_SelectBorder.SetActive(false);
            selectedShelf = null;
        }

        if (lastHighlighted != null)
        {
            // Hovering a different stand, or any stand with none selected, moves the selection and
            // border there. The !attack test stops an attack press from reselecting in the same
            // frame.
            if ((selectedObj != null && 
                lastHighlighted.GetInstanceID() != selectedObj.GetInstanceID()) || 
                selectedObj == null)
            {
                if (!attack && !m_Cutscene.isOpened())
                {
                    selectedObj = lastHighlighted;
                    selectedShelf = lastShelf;
                    m_SelectBorder.SetActive(true);
                    m_SelectBorder.transform.position = selectedObj.transform.position;
                }

            }
        }

        // Opening needs the cursor still over the selected stand and no box already open, so a
        // jump during a cutscene does nothing.
        if(jump && selectedObj != null && lastHighlighted != null && selectedObj.GetInstanceID() == lastHighlighted.GetInstanceID()
            && !m_Cutscene.isOpened())
        {
            // A doll counts as seen if its quest bool is set, the shelf reports it unlocked, or
            // m_IgnoreDollCheck is on; otherwise the no-doll stage is queued.
            bool canSee = false;
            int theDoll = selectedShelf.getDoll();
            string dollQuestBool = m_DollQuestBoolPrefix + theDoll;
            if (masterScript.getQuestBool(dollQuestBool))
            {
                canSee = true;
            }
            else if (selectedShelf.doWeHaz())
            {
                canSee = true;
            }

            if (m_IgnoreDollCheck)
            {
                canSee = true;
            }

            if (canSee)
            {
                m_Cutscene.AddStage(selectedShelf.getCutscene());
            }
            else
            {
                m_Cutscene.AddStage(m_NoDoll);
            }
            
            // The stage is added first, then the controller is activated and its box opened.
            m_Cutscene.makeActive();
            m_Cutscene.boxOpen();
        }

        if (!EZObjectPools.EZObjectPool.isCutscene() && !m_Cutscene.isOpened())
        {
            // The cursor stops while a cutscene runs or the box is open; otherwise full right
            // stick at the default speed gives a velocity of (10, 0).
            m_Character.velocity = new Vector2(m_input.x * m_CursorSpeed, m_input.y * m_CursorSpeed);
        }
        else
        {
            m_Character.velocity = Vector2.zero;
        }
        // Runs every frame, even during a cutscene, so the character keeps following the cursor.
        SimulateMaddiInput();

        if (menuOpen){
            // The pause press is passed on to the character's platformer.
            m_MaddiPlatformer.activatePauseObj();
        }

        
    }

    void FixedUpdate()
    {
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);
        // A newx or newy of 0 means no correction on that axis; when only one is set, the other is
        // filled from the current position.
        float newx = 0;
        float newy = 0;
        float z = this.transform.position.z;

        // With the defaults, x 8 is below m_LeftEdgeX 10, so newx becomes 10.
        if(this.transform.position.x < m_LeftEdgeX)
        {
            newx = m_LeftEdgeX;
        }
        if(this.transform.position.x > m_RightEdgeX)
        {
            newx = m_RightEdgeX;
        }

        // Snaps the cursor to m_MaxXBesideMaddi from the character only when it is farther than
        // that and also beyond m_XMaxDiff on that side.
        if (Mathf.Abs(this.transform.position.x - m_MaddiObj.transform.position.x) > m_MaxXBesideMaddi)
        {
            if (this.transform.position.x < m_MaddiObj.transform.position.x - m_XMaxDiff)
            {
                newx = m_MaddiObj.transform.position.x - m_MaxXBesideMaddi;
            }
            else if (this.transform.position.x > m_MaddiObj.transform.position.x + m_XMaxDiff)
            {
                newx = m_MaddiObj.transform.position.x + m_MaxXBesideMaddi;
            }
        }

        // With the defaults, a character at y 0 and a cursor at y 12 moves the cursor to y 10; a
        // cursor more than 5 below moves to y -5.
        if (this.transform.position.y - m_MaddiObj.transform.position.y > m_MaxYAboveMaddi)
        {
            if (this.transform.position.y > m_MaddiObj.transform.position.y)
            {
                newy = m_MaddiObj.transform.position.y + m_MaxYAboveMaddi;
            }
        }
        if (m_MaddiObj.transform.position.y - this.transform.position.y > m_MaxYBelowMaddi)
        {
            if (this.transform.position.y < m_MaddiObj.transform.position.y)
            {
                newy = m_MaddiObj.transform.position.y - m_MaxYBelowMaddi;
            }
        }

        if (newx != 0 || newy != 0)
        {
            if (newx == 0) {
                newx = this.transform.position.x;
            }
            if (newy == 0) {
                newy = this.transform.position.y;
            }

            this.transform.position = new Vector3(newx, newy, z);

        }
    }

    void SimulateMaddiInput()
    {
        Vector2 m_input = Vector2.zero;
        bool dropDown = false;

        //First, try moving horizontal
        if (Mathf.Abs(this.transform.position.x - m_MaddiObj.transform.position.x)> m_XMaxDiff)
        {
            if (this.transform.position.x < m_MaddiObj.transform.position.x - m_XMaxDiff)
            {
                m_input.x = -1f;
            }
            else if (this.transform.position.x > m_MaddiObj.transform.position.x + m_XMaxDiff)
            {
                m_input.x = 1f;
            }
        }

        if (Mathf.Abs(this.transform.position.y - m_MaddiObj.transform.position.y) > m_DropDownAtDiff)
        {
            // Drop input is sent only when the cursor is more than m_DropDownAtDiff below and the
            // character is on the ground on a jump-through platform.
            if (this.transform.position.y < m_MaddiObj.transform.position.y - m_DropDownAtDiff 
                && m_MaddiPlatformer.collisions.jumpthrough 
                && m_MaddiPlatformer.onGround())
            {
                m_input.y = -1f;
                dropDown = true;
            }
        }
       
        // Zero input is sent when neither rule applies.
        m_MaddiPlatformer.Input(m_input, dropDown);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Enter and Stay both record the stand, so after an Exit the hover comes back on the next
        // Stay from a stand still overlapped.
        if (collision.tag == "DollStand")
        {
            lastHighlighted = collision.gameObject;
            lastShelf = lastHighlighted.GetComponent<ShelfItem>();
        }
    }


    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "DollStand")
        {
            lastHighlighted = collision.gameObject;
            lastShelf = lastHighlighted.GetComponent<ShelfItem>();
        }
        
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving any DollStand clears the hover, whichever stand is still recorded.
        if (collision.tag == "DollStand")
        {
            lastHighlighted = null;
            lastShelf = null;
        }
    }


}
