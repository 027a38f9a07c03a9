using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the example does: its scenes, its input commands, the engine stand-in's frames;
/// and reads what the scripts print and the sound stand-in reports.
/// </summary>
public abstract class Play : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected Play()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Game.current = null;
        Debug.isDebugBuild = true;
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Console.SetOut(output);
        Demo.AddScenes();
    }

    public void Dispose() => Console.SetOut(console);

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands) Demo.Command(command);
    }

    protected string[] Lines => output.ToString().Split(Environment.NewLine);
    protected int Count(string line) => Lines.Count(l => l == line);
    protected int At(string line) => Array.IndexOf(Lines, line);
    protected string Last(string start) => Lines.Last(l => l.StartsWith(start));

    /// <summary>Loads the demo level and runs until its intro narration has ended.</summary>
    protected static void Level()
    {
        SceneManager.LoadScene("Casa");
        Run("wait 2.1");
    }

    protected static GameObject Find(string name) => GameObject.all.First(g => g.name == name);
    protected static T Get<T>(string name) where T : class => Find(name).GetComponent<T>();
    protected static Vector3 PlayerAt => Find("Player").transform.position;

    /// <summary>Walks up to the desk, waits out its hint and interacts with it.</summary>
    protected static void InteractWithDesk() =>
        Run("hold Vertical", "wait 1.6", "release Vertical", "wait 2.5", "press Interaction", "wait 0.1");
}
