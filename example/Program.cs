// The host's part: builds the scene as Unity would load it, then plays the host events read from
// standard input, one a line; at the end of input the game quits.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene.Build();
        // In Unity a scene starts (Awake, Start, a first frame) before any input.
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
            Events.Do(line);
        Engine.Quit();
    }
}
