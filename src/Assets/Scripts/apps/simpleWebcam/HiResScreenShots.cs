using UnityEngine;
using System;
using System.IO; // needed for saving files onto drive!

public class HiResScreenShots : MonoBehaviour {
	[SerializeField] private bool canTakePics = false;
	[SerializeField] private bool uberMode = false;
	[SerializeField] private string key = "d"; /* Key to take pic */
	[SerializeField] private string storPicsTo = "E:/ScreenShots"; // In a web release the screenshots will not save! No write permission.
	public int resWidth = 1280;
	public int resHeight = 720;


	private bool takeHiResShot = false;
	private Camera cam;

	// Use this for initialization
	void Start () {
		cam = GetComponent<Camera>();
		if(canTakePics) {
			Debug.Log("[HiResScreenShot] WARNING! This script was enabled before starting! Screenshots will be enabled in a release build!");
		}
		if(canTakePics && uberMode) {
			Debug.Log("[HiResScreenShot] WARNING! Uber Mode is active! This will take many screenshots per second!!");
		}
		// Without this fallback, writing to a missing folder would throw an IOException on every
		// shot.
		if(canTakePics && !Directory.Exists(storPicsTo)) { // In a web release the screenshots will not save! No write permission! AND ACCESSING anything that doesn't exist will I/O throw Exception.
			Debug.Log("[HiResScreenShot] Directory does not exist! "+storPicsTo);
			storPicsTo = Application.dataPath;
			Debug.Log("[HiResScreenShot] Trying to save to this folder instead: "+storPicsTo);
		}
	}

	public string ScreenShotName(int width, int height) {
		// The last field is the current file count in the folder, so shots within the same second
		// still differ: 5 files gives "_05", 12 gives "_012".
		return string.Format("{0}/screen_{1}x{2}_{3}_0{4}.png",
		                     storPicsTo,
		                     width, height, 
		                     System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"),
							 Directory.GetFiles(storPicsTo).Length);
	}

	public void TakeHiResShot() {
		takeHiResShot = true;
	}

	void LateUpdate() {
		if(canTakePics) {
			// GetKeyDown fires once per press. Uber mode also ORs in GetKey, so a shot is taken
			// every frame while the key is held.
			takeHiResShot |= Input.GetKeyDown( key );
			if(uberMode) {
				takeHiResShot |= Input.GetKey( key );
			}
			if(takeHiResShot) {
				RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
				// Order matters: the camera renders into rt, rt is made active so ReadPixels reads
				// it, then both are reset to null so the camera draws to the screen again.
				cam.targetTexture = rt;
				Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
				cam.Render();
				RenderTexture.active = rt;
				screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
				cam.targetTexture = null;
				RenderTexture.active = null; // added to avoid errors
				Destroy(rt);
				byte[] bytes = screenShot.EncodeToPNG();
				Destroy(screenShot);
				string filename = ScreenShotName(resWidth, resHeight);
				File.WriteAllBytes(filename, bytes);
				Debug.Log(string.Format("[HiResScreenShot] Took screenshot to: {0}", filename));
				takeHiResShot = false;
			}
		}
		else {
			// Clears requests made through TakeHiResShot while disabled, so they don't fire once
			// canTakePics is switched on.
			takeHiResShot = false;
		}
	}
}
