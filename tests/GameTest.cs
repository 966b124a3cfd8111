// Runs the game as the player does: a fresh data folder, the engine stand-in started from scene
// "main", and the player's commands; what the game logs is kept for the test to read.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    private readonly TextWriter stdout = Console.Out;
    private readonly TextWriter stderr = Console.Error;
    protected readonly StringWriter log = new StringWriter();
    protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "brick-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Application.persistentDataPath = dataFolder;
        Console.SetOut(log);
        Console.SetError(log);
        UnityEngine.Random.InitState(7);
        Player.Boot();
    }

    protected GameStage Stage { get { return GameDirector.Instance.stage; } }
    protected UserAssets Asset { get { return GameDirector.Instance.asset; } }

    protected void Do(params string[] commands)
    {
        foreach (string c in commands) Player.Execute(c);
    }

    public void Dispose()
    {
        // Saves run on worker threads and find the data folder when they run: let them land here.
        System.Threading.Thread.Sleep(150);
        Console.SetOut(stdout);
        Console.SetError(stderr);
        Assert.Equal(0, Debug.exceptionCount);
    }
}
