/*
 * Cycles a SpriteRenderer through Colors. Each step fades from the previous entry to the current
 * one over Cooldown seconds, then advances with wrap-around.
 */
using UnityEngine;

public class FlickerSprite : MonoBehaviour
{
    public SpriteRenderer Sprite;
    public Color[] Colors;
    public float Cooldown = 1.4f;

    private int id;
    private float startTime;
    private float nextTime;

    /// <summary>
    /// Restarting the timing on each enable makes the fade begin afresh after inactivity; id is
    /// kept.
    /// </summary>
    void OnEnable()
    {
        startTime = Time.time;
        nextTime = Time.time + Cooldown;
    }

    void Update()
    {
        float t = (Time.time - startTime) / (nextTime - startTime);

        Sprite.color = Color.Lerp(Last, Current, t);

        if (t >= 1)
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
            // At index 0 the fade starts from the last entry.
            if (id != 0)
                return Colors[id - 1];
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
