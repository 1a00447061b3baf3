/*
 * Cycles a UI Image through Colors. Each step fades from the previous entry to the current one
 * over Cooldown seconds, then advances, wrapping to index 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class Flicker : MonoBehaviour
{
    public Image Image;
    public Color[] Colors;
    public float Cooldown = 1.4f;

    private int id;
    private float startTime;
    private float nextTime;

    void Start()
    {
        startTime = Time.time;
        nextTime = Time.time + Cooldown;
    }

    void Update()
    {
        // t runs from 0 to 1 over one Cooldown; e.g. 0.7 s into a 1.4 s cycle gives 0.5.
        float t = (Time.time - startTime) / (nextTime - startTime);

        Image.color = Color.Lerp(Last, Current, t);

        if(t >= 1)
        {
            startTime = Time.time;
            nextTime = Time.time + Cooldown;
            id++;
            if (id >= Colors.Length)
                id = 0;
        }
    }

    Color Last
    {
        get
        {
            if (id != 0)
                return Colors[id - 1];
            // At index 0 the previous colour is the last entry, so the cycle wraps without a jump.
            return Colors[Colors.Length - 1];
        }
    }

    Color Current
    {
        get
        {
            return Colors[id];
        }
    }
}
