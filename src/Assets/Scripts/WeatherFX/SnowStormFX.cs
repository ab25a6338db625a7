/*
 * Spawns snowflake effect objects in a band above this object and recycles them once a cap is
 * reached. Update fills several start layers once, either at start or after TriggerSnow. It then
 * adds one flake every frame, or m_Fast_Spawn_Amount flakes when fast fall is on. SpawnSnow
 * instantiates from the resource until the list holds m_MaxSnowObjs, then reuses existing flakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnowStormFX : MonoBehaviour {

	[SerializeField]
	private bool m_Fast_Fall=false;
	[SerializeField]
	private bool m_Trigger_Spawn=false;
	[SerializeField]
	private bool m_KillTheOldest=false;

	private bool m_Spawned_On_Start=false;

	[SerializeField]
	private float m_Left_X = 100.0f;
	[SerializeField]
	private float m_Right_X = 100.0f;
	[SerializeField]
	private float m_Top_Y = 40.0f;
	[SerializeField]
	private float m_Fast_Shrink_X = 20.0f;
	[SerializeField]
	private int m_Fast_Spawn_Amount = 3;
	[SerializeField]
	private bool m_Spawn_On_Start = true;
	[SerializeField]
	private float m_Start_Top_Y = 22.0f;
	[SerializeField]
	private int m_Start_Layers = 6;

	[SerializeField]
	private bool m_C2_Style_Snow=true;
	[SerializeField]
	private GameObject trackObj;

	/// <summary>
	/// Cap on created flakes; once the list holds this many, SpawnSnow reuses flakes instead of
	/// instantiating new ones.
	/// </summary>
	[SerializeField]
	private int m_MaxSnowObjs=512;

	private List<WeatherFXObj> snowflakes;

	// Use this for initialization
	void Start () {
		snowflakes = new List<WeatherFXObj> ();
	}
	
	// Update is called once per frame
	void Update () {

		if ((m_Spawn_On_Start && !m_Spawned_On_Start) || m_Trigger_Spawn) {
			float mycX;
			float mycY;
			float mycRX;
			float mycRY;
			float lyrMod;

			mycX = transform.position.x - m_Left_X;
			mycRX = transform.position.x + m_Right_X;
			// Vertical gap between start layers, e.g. (40 - 22) / 6 = 3, so the layers sit 40, 37,
			// ... 25 above this object; Max(1, ...) keeps the divisor from being zero.
			lyrMod = (m_Top_Y - m_Start_Top_Y) / Mathf.Max(1,m_Start_Layers);

			for (int i = 0; i < m_Start_Layers; i++) {
				mycRY = transform.position.y+m_Top_Y;
				mycRY -= i * lyrMod;

				if (m_Fast_Fall) {
					// This adds up across layers, so with fast fall the left edge moves right by
					// m_Fast_Shrink_X for each layer: with defaults, layer 0 starts at x - 80 and
					// layer 5 at x + 20.
					mycX += m_Fast_Shrink_X;
				}

				// Integer Range excludes its maximum, so each layer gets 6 to 15 flakes.
				int numOf = UnityEngine.Random.Range (6, 16);

				for (int j = 0; j < numOf; j++){
					mycY = UnityEngine.Random.Range (mycX, mycRX);
					SpawnSnow (mycY, mycRY+UnityEngine.Random.Range(0,lyrMod*0.3f));
				}
			}

			m_Spawned_On_Start = true;
			m_Trigger_Spawn = false;

		}

		int nToSpawn = 1;
		float myY;
		float myX;
		float myRX;

		myY=transform.position.y+m_Top_Y;
		myX = transform.position.x - m_Left_X;
		myRX = transform.position.x + m_Right_X;

		if (m_Fast_Fall) {
			nToSpawn = m_Fast_Spawn_Amount;
			myX += m_Fast_Shrink_X;
		}

		for (int i=0; i<nToSpawn; i++){
			myY = UnityEngine.Random.Range (myX, myRX);
			SpawnSnow (myY, transform.position.y+m_Top_Y);
		}
	}

	void SpawnSnow(float mX, float mY){
		WeatherFXObj newSnow = null;
		float oldest = 100;
		bool putToSleep = false;

		if (snowflakes.Count < m_MaxSnowObjs) {

			GameObject tempFX = Instantiate(Resources.Load("WeatherFX/snowfx"), new Vector3(mX, mY,0), Quaternion.identity) as GameObject;
			newSnow = tempFX.GetComponent<WeatherFXObj> ();

			newSnow.SetupFX(m_Fast_Fall,m_C2_Style_Snow);
			if (m_C2_Style_Snow) {
				newSnow.SetTrack (trackObj);
			}

			snowflakes.Add (newSnow);

		} else {

			// The first dead flake found is moved and set up again in place of a new one.
			foreach (WeatherFXObj snowObj in snowflakes) {
				if (snowObj.isDead ()) {
					newSnow = snowObj;
					//This guy is dead? Cool, I call dibs!
					newSnow.setPosition (new Vector3 (mX, mY, 0f));
					newSnow.setDead (false);

					newSnow.SetupFX(m_Fast_Fall,m_C2_Style_Snow);
					if (m_C2_Style_Snow) {
						newSnow.SetTrack (trackObj);
					}

					putToSleep = true;
					break;
				} 
			}

			//Didn't find a young one. Fight the big boys then :(
			if (!putToSleep && m_KillTheOldest) {
				// With no dead flake, this picks the flake with the smallest getAge value below
				// the starting 100; with m_KillTheOldest off, nothing spawns on this call.
				foreach (WeatherFXObj snowObj in snowflakes) {
					float score = snowObj.getAge ();
					if (score < oldest) {
						newSnow = snowObj;
						oldest = score;
					}
				}

				//Kill the oldest
				newSnow.setPosition (new Vector3 (mX, mY, 0f));
				newSnow.setDead (false);
			
				newSnow.SetupFX(m_Fast_Fall,m_C2_Style_Snow);
				if (m_C2_Style_Snow) {
					newSnow.SetTrack (trackObj);
				}
			}

				
		}



	}

	public void TriggerSnow(){
		m_Trigger_Spawn = true;
	}


}
