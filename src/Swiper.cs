/*
 * Turns touches into four-way swipe events. A touch's start and end points are compared, and a
 * swipe fires only when the movement on either axis passes 2% of the screen width.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public enum Direction{
	Left,
	Right,
	Top,
	Down
}

public class Swiper : MonoBehaviour
{
	public event Action<Direction> OnSwipe;

	private Vector3 fp;
	private Vector3 lp;
	private float dragDistance;
	private List<Vector3> touchPositions = new List<Vector3> ();

	void Start()
	{
		// Uses integer arithmetic, so a 1080-pixel-wide screen gives 2160 / 100 = 21 pixels.
		dragDistance = Screen.width * 2 / 100; 
	}

	void Update()
	{
		foreach (Touch t in Input.touches)
        {
			if (t.phase == TouchPhase.Began) {
				fp = t.position;
				lp = t.position;
			}
			if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended) {
				lp = t.position;  
				TestSwipe (fp, lp);
			}
		}
	}

	private void TestSwipe (Vector3 fp, Vector3 lp)
	{
		if (Mathf.Abs (lp.x - fp.x) > dragDistance || Mathf.Abs (lp.y - fp.y) > dragDistance) {
			// The axis with the larger movement decides, so moving 30 right and 50 up yields Top;
			// y grows upward in screen coordinates.
			if (Mathf.Abs (lp.x - fp.x) > Mathf.Abs(lp.y - fp.y)) {
				if (lp.x > fp.x) {
					if(OnSwipe != null)
						OnSwipe(Direction.Right);	
				} else {
					if(OnSwipe != null)
						OnSwipe(Direction.Left);								
				}
			} else {
				if (lp.y > fp.y) {
					if(OnSwipe != null)
						OnSwipe(Direction.Top);
				} else {
					if(OnSwipe != null)
						OnSwipe(Direction.Down);	
				}
			}
		}
	}
}
