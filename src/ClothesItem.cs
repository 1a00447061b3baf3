/*
 * Serializable description of one clothing item: id, price, relation value, preview sprite and up
 * to twelve scene objects that together display it. Hide and Show toggle every assigned object and
 * record visibility for IsShowed, and SetColor tints the objects.
 */
using UnityEngine;

[System.Serializable]
public class ClothesItem{
	public string Id;
	public int Price;
	public int RelationRange;
	public Sprite Preview;
	public GameObject Object0, Object1, Object2, Object3, Object4, Object5, Object6, Object7, Object8, Object9, Object10, Object11;
	GameObject[] objects;
	bool Visible = false;

	/// <summary>
	/// Gathers the twelve slots into an array on first use; unassigned slots stay null and every
	/// loop skips them.
	/// </summary>
	private void InitCheck(){
		if (objects == null) {
			objects = new GameObject[] { Object0, Object1, Object2, Object3, Object4, Object5, Object6, Object7, Object8, Object9, Object10, Object11 };
		}
	}

	public void Hide(){
		InitCheck ();
		Visible = false;
		foreach (GameObject go in objects) {
			if(go != null)
				go.SetActive(false);
		}
	}

	public void Show(){
		InitCheck ();
		Visible = true;
		foreach (GameObject go in objects) {
			if(go != null)
				go.SetActive(true);
		}
	}

	public bool IsShowed{
		get{
			return Visible;
		}
	}

	public void SetColor(Color color){
		InitCheck ();
		foreach (GameObject go in objects) {
			if (go != null) {
				SpriteRenderer sr = go.GetComponent<SpriteRenderer> ();
				if (sr != null)
					sr.color = color;
				var list = go.GetComponentsInChildren<SpriteRenderer> ();
				foreach (SpriteRenderer osr in list) {
					// Children tagged NonColorize keep their colour; GetComponentsInChildren also
					// returns the object's own renderer.
					if (osr.gameObject.tag != "NonColorize")
						osr.color = color;
				}
				// Colouring also activates the object but leaves Visible unchanged, so IsShowed
				// does not change.
				go.SetActive (true);
			}
		}
	}
}
