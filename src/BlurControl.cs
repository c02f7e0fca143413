using UnityEngine;

public class BlurControl : MonoBehaviour {

	float value;

	// Use this for initialization
	void Start () {
		value = 0.0f;
		//Access the material to change the blur size
		transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
	}

	void Update () {
		if (Input.GetButton ("Up")) {
			// Blur rises one unit per second held, so reaching the cap of 20 takes 20 seconds.
			value += Time.deltaTime;
			if (value > 20f) {
				value = 20f;	//set the maximum size a blur can be
			}
			// .material gives this renderer its own material copy, so other objects are
			// unaffected.
			transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
		}
		else if (Input.GetButton ("Down")) {
			value = (value - Time.deltaTime) % 20;
			if (value < 0f) {
				value = 0f; //set the minimum size a blur can be
			}
			transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
		}
	}

	// Used to display instructions for use
	void OnGUI() {
		GUI.TextArea(new Rect(10, 10, 200, 50), "Press the 'Up' and 'Down' arrows \nto interact with the blur plane\nCurrent value: " + value);
	}
}
