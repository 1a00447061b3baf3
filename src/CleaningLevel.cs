/*
 * Holds a level's marker colliders; Reset re-activates all of them so they can be touched again.
 */
using UnityEngine;

public class CleaningLevel : MonoBehaviour {
	public Collider2D[] Markers;

	public void Reset(){
		foreach (Collider2D m in Markers) {
			m.gameObject.SetActive (true);
		}
	}
}
