using UnityEngine;

public class MapCamFollow : MonoBehaviour {
	[SerializeField] GameObject objToFollow;
	[SerializeField] float minX;
	[SerializeField] float minY;
	[SerializeField] float maxX;
	[SerializeField] float maxY;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		float camX = objToFollow.transform.position.x;
		float camY = objToFollow.transform.position.y;
		float camZ = objToFollow.transform.position.z;

		//stop cam from moving out of small levels
		if(minX < 0 && camX < minX) {
			camX = minX;
		}
		if(minY < 0 && camY < minY) {
			camY = minY;
		}
		if(maxX > 0 && camX > maxX) {
			camX = maxX;
		}
		if(maxY > 0 && camY > maxY) {
			camY = maxY;
		}
		transform.position = new Vector3(camX, camY, camZ - 10);
	}
}
