/*
 * Draws a life bar by stretching this object's x scale in proportion to the Doge-tagged object's
 * current life over its maximum. It can also show the values as text. The Doge object is looked up
 * each frame until it is found.
 */
using UnityEngine;
using UnityEngine.UI;

public class DogeHUD : MonoBehaviour {

    private GameObject dogeObj;

    private DogeScript dogeScript;

    [SerializeField]
    private Text m_DoggoMP;

    [SerializeField]
    private string m_MPTextStart = "MP:";

    private Vector3 m_Scale = new Vector3(1.0f, 1.0f, 1.0f);
    [SerializeField]
    private float m_MaxScale = 9.0f;

	// Use this for initialization
	void Start ()
    {
        // Keeps the scene's y and z scale, so Update changes only x.
        m_Scale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update ()
    {

	    if(dogeObj == null)
        {
            dogeObj = GameObject.FindWithTag("Doge");

            if (dogeObj == null)
            {
                Debug.Log("No Doge tagged object detected! Has Lantenia's character created it in Start() ?");
            }
            else
            {
                dogeScript = dogeObj.GetComponent<DogeScript>();
            }
        }

        if (dogeScript == null)
        {
            return;
        }

        // For example, 30 life out of 60 with m_MaxScale 9 gives an x scale of 4.5.
        m_Scale.x = (dogeScript.getLifeMeter()) / (dogeScript.getMaxLife()) * m_MaxScale;
        transform.localScale = m_Scale;

        if(m_DoggoMP != null)
        {
            // The "00" format pads to at least two digits, so 5 out of 60 shows as "MP:05/60".
            m_DoggoMP.text = m_MPTextStart + dogeScript.getLifeMeter().ToString("00") + "/" 
                + dogeScript.getMaxLife().ToString("00");
        }
    }
}
