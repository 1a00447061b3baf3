/*
 * Cycles sr through images, showing each sprite for d seconds and wrapping to the first after the
 * last, while the object is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoChanger : MonoBehaviour {
	public Sprite[] images;
	public SpriteRenderer sr;
	int i;
	public float d;

	void OnEnable(){
		// The coroutine is started by its name, so renaming the method breaks this call.
		StartCoroutine("CameraFlipCoroutine");
	}

	public IEnumerator CameraFlipCoroutine(){
		while(true){
			sr.sprite = images[i];
			yield return new WaitForSeconds(d);
			i++;
			if(i >= images.Length){
				i = 0;
			}
		}
	}
}
