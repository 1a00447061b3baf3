using System;
using System.IO;
using Fungus;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the example's scene in a working directory of its own, reading what it prints.</summary>
public abstract class GameTest : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter oldOut = Console.Out;
    readonly string oldDir = Directory.GetCurrentDirectory();
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(Dir);
        Directory.SetCurrentDirectory(Dir);
        Console.SetOut(output);
        UnityEngine.Random.InitState(7);
        Scene.Build();
    }

    /// <summary>Plays host events and gives what they printed.</summary>
    protected string Play(params string[] events)
    {
        int from = output.GetStringBuilder().Length;
        Events.Do(events);
        return output.ToString().Substring(from);
    }

    /// <summary>Quits the game and starts it again, as a player would.</summary>
    protected void Restart()
    {
        Engine.Quit();
        Scene.Build();
    }

    protected static T Get<T>(string name)
    {
        return Events.Object(name).GetComponent<T>();
    }

    protected static int Var(string flowchart, string key)
    {
        return Get<Flowchart>(flowchart).GetIntegerVariable(key);
    }

    protected static string Saved(string key)
    {
        return PlayerPrefs.GetString(key, null);
    }

    public void Dispose()
    {
        Console.SetOut(oldOut);
        Directory.SetCurrentDirectory(oldDir);
        Directory.Delete(Dir, true);
    }
}
