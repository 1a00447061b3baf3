using UnityEngine;

public class Screenshoter : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown("s"))
		{
			// The time in the file name keeps each capture from replacing the last.
			ScreenCapture.CaptureScreenshot("Screenshot" + Time.time + ".png");
		}
	}
}
