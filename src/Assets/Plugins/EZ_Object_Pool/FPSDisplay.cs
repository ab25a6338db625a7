using UnityEngine;

public class FPSDisplay : MonoBehaviour {
	[SerializeField] private int textSizeIncrease; // Dirty quick setup

	float deltaTime = 0.0f;
	
	// Use this for initialization
	void Start () {
		if(textSizeIncrease < 0) { // Cannot decrease size else won't show up
			textSizeIncrease = 0;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Exponential moving average giving each new frame a tenth of the weight: at 0.020 s with
		// a 0.030 s frame it becomes 0.021 s.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
	
	void OnGUI() {
		int w = Screen.width;
		int h = Screen.height;
		
		GUIStyle style = new GUIStyle();
		
		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		// Font size scales with screen height: at 1080 px it is 43 plus textSizeIncrease.
		style.fontSize = (h * 4 / 100) + textSizeIncrease;
		style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		
		float ms = deltaTime * 1000f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", ms, fps);
		GUI.Label(rect, text, style);
	}
}
