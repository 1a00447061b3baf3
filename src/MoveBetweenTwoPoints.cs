/*
 * Moves the object back and forth between Point1 and Point2, each leg taking moveTime seconds. The
 * first leg after enabling ends at a random fraction of that time, so copies start out of step.
 */
using UnityEngine;

public class MoveBetweenTwoPoints : MonoBehaviour {
	public Vector3 Point1;
	public Vector3 Point2;
	public float moveTime;
	float startTime;
	float targetTime;
    

    private void OnEnable()
    {
        startTime = Time.time;
        targetTime = startTime + moveTime;

        targetTime = Mathf.Lerp(startTime, targetTime, Random.Range(0f, 1f));
    }

    void Update()
    {
        float f = (Time.time - startTime) / (targetTime - startTime);
        transform.position = Vector3.Lerp(Point1, Point2, f);
        
        if (f > 1)
        {
            var v = Point1;
            Point1 = Point2;
            Point2 = v;
            startTime = Time.time;
            targetTime = startTime + moveTime;
        }
    }
}
