/*
 * Base class for the game tests. The constructor silences engine output and starts a fresh game in
 * the given scene, which is the menu by default. The static helpers run typed host commands, find
 * objects by name and search the engine's log lines. Parallel runs are disabled for the whole
 * assembly because every test shares the same static engine state.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh game in the host's scenes and plays it with typed commands.
/// </summary>
public abstract class GameTest
{
    protected GameTest(string scene = "menu")
    {
        Engine.Output = TextWriter.Null;
        Game.Start(null, scene);
    }

    protected static string Do(params string[] commands)
    {
        // Each command's reply becomes one line of the result, so a test can compare a single
        // reply as text.
        return string.Join("\n", commands.Select(Commands.Run));
    }

    protected static T Get<T>(string name)
    {
        return Commands.Find(name).GetComponent<T>();
    }

    protected static bool Active(string name)
    {
        return Commands.Find(name).activeInHierarchy;
    }

    protected static bool Logged(string text)
    {
        return Engine.Logs.Any(line => line.Contains(text));
    }

    protected static int Count(string text)
    {
        return Engine.Logs.Count(line => line.Contains(text));
    }

    protected static GameSettingsScript Settings
    {
        get { return Get<GameSettingsScript>("GameSettings"); }
    }
}
