/*
 * Draggable napkin for the cleaning game: while dragged, it follows the pointer on the z 0 plane.
 * Touching a collider tagged "Target" is reported to the CleaningController, which decides whether
 * the napkin snaps back to its start position and shows its arrows again.
 */
using UnityEngine;

public class Napkin : MonoBehaviour {
	public CleaningController Controller;
	public GameObject Arrows;
	bool dragged;
	Vector3 startPosition;

	void Start(){
		startPosition = transform.position;
	}

	void Update()
	{
		if (dragged)
		{
			transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// The converted point takes the camera's depth, so z is reset to keep the napkin on
			// the sprite plane.
			transform.position = new Vector3( transform.position.x, transform.position.y, 0);
		}
	}

	void OnTriggerEnter2D (Collider2D other){	
		Debug.Log (other.gameObject);
		if (other.gameObject.tag == "Target") {
			if (Controller.NeedReset (other)) {
				StopDrag ();
			}
		}
	}

	public void StartDrag()
	{
		dragged = true;
		Arrows.SetActive (false);
	}

	public void StopDrag()
	{
		dragged = false;

		transform.position = startPosition;
		Arrows.SetActive (true);
	}
}
