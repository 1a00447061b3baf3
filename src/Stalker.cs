using UnityEngine;

/// <summary>
/// Keeps this object at the cursor position in world space each frame.
/// </summary>
public class Stalker : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// With an orthographic main camera, z comes from the camera's own z, since mousePosition
		// has z = 0.
		this.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
	}
}
