/*
 * Runs a timed cleaning round. Levels are shown one at a time, and the markers of the active level
 * must be touched in array order before the next level appears. Finishing the last level runs the
 * CompleteCleaning block. When the timer reaches zero, the EndCleaning block runs and the object
 * is disabled.
 */
using UnityEngine;
using Fungus;

public class CleaningController : MonoBehaviour {
	public float RaundTime = 60;
	public Flowchart CafeFlowchart;
	public CleaningLevel[] Levels;
	float time;
	int currentLevel, currentMarker;

	void OnEnable(){
		Restart ();
	}

	void Update(){
		time -= Time.deltaTime;
		if (time <= 0)
			End();
	}

	/// <summary>
	/// Levels must hold at least one entry, since the first one is activated unconditionally.
	/// </summary>
	void Restart (){
        time = RaundTime;
		currentLevel = 0;
		currentMarker = 0;
		foreach (CleaningLevel level in Levels) {
			level.Reset();
			level.gameObject.SetActive (false);
		}
		Levels [currentLevel].gameObject.SetActive (true);
	}

	void End (){
		CafeFlowchart.ExecuteBlock ("EndCleaning");
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Returns true when the caller should stop dragging: either after a level's last marker, or
	/// after a wrong marker, which re-shows all of the level's markers and starts again from the
	/// first. With three markers, touching 0 and 1 returns false and touching 2 returns true.
	/// </summary>
	public bool NeedReset(Collider2D other){
		if (other == Levels [currentLevel].Markers [currentMarker]){
			other.gameObject.SetActive(false);
			if (Levels[currentLevel].Markers.Length == currentMarker + 1) {
				Levels [currentLevel].gameObject.SetActive (false);
				currentLevel++;
				currentMarker = 0;

				if (currentLevel == Levels.Length) {
					CafeFlowchart.ExecuteBlock ("CompleteCleaning");
				} else {
					Levels [currentLevel].gameObject.SetActive (true);
				}
				return true;
			}
			currentMarker++;				
			return false;
		}

		Levels [currentLevel].Reset();
		currentMarker = 0;
		return true;
	}
}
