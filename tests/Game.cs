using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Trollpants.CloudOnce.Internal.Providers;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example's scene for a test, with the remote-settings stand-in on a free local port.
/// </summary>
public static class Game
{
    private static StringWriter output = new StringWriter();

    static Game()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        SettingsServer.Start(port);
        Environment.SetEnvironmentVariable("WWW_HOST", "http://127.0.0.1:" + port);
    }

    public static LevelManager Level
    {
        get { return LevelManager.instance; }
    }

    /// <summary>
    /// What the game printed since the scene was loaded.
    /// </summary>
    public static string Printed
    {
        get { return output.ToString(); }
    }

    /// <summary>
    /// A new run of the app: nothing left from the one before, and no premium, with the saved
    /// PlayerPrefs and cloud kept only when asked.
    /// </summary>
    public static void Reset(bool keepSaves = false)
    {
        Engine.Reset();
        GooglePlayGamesCloudProvider.ResetForTest();
        AppStore.ResetForTest();
        if (!keepSaves)
        {
            PlayerPrefs.DeleteAll();
            File.Delete("Cloud.json");
        }
    }

    public static void Load(LevelSize size = LevelSize.Small, int shuffleMoves = 1, bool keepSaves = false)
    {
        Reset(keepSaves);
        output = new StringWriter();
        Console.SetOut(output);
        Scene.Load(size, shuffleMoves);
    }

    /// <summary>
    /// Loads the scene and runs it until the board is ready and the remote settings are in.
    /// </summary>
    public static void Start(LevelSize size = LevelSize.Small, int shuffleMoves = 1, bool keepSaves = false)
    {
        Load(size, shuffleMoves, keepSaves);
        Until(() => Level.shuffled && GameMasterServer.instance.downloaded);
    }

    /// <summary>
    /// Runs frames until done; real time passes too, for the settings parsed on another thread.
    /// </summary>
    public static void Until(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
            Engine.Frame();
            Thread.Sleep(1);
        }
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Scene.Execute(command);
        }
    }

    public static Block At(int x, int y)
    {
        return Level.grid[x, y];
    }

    /// <summary>
    /// The board's numbers, cell by cell, 0 for the gap.
    /// </summary>
    public static int[] Numbers(LevelManager level)
    {
        return level.grid.Cast<Block>().Select(b => b == null ? 0 : b.number).ToArray();
    }

    /// <summary>
    /// The gap's cell.
    /// </summary>
    public static int[] Gap()
    {
        for (int x = 0; x < Level.columns; x++)
        {
            for (int y = 0; y < Level.rows; y++)
            {
                if (At(x, y) == null)
                {
                    return new[] { x, y };
                }
            }
        }
        return null;
    }

    /// <summary>
    /// A block that a tap slides into the gap.
    /// </summary>
    public static Block NextToGap()
    {
        int[] gap = Gap();
        int x = gap[0] > 0 ? gap[0] - 1 : gap[0] + 1;
        return At(x, gap[1]);
    }

    /// <summary>
    /// The follow button picks its mode at random when the scene starts.
    /// </summary>
    public static void ReloadUntilShown(string icon)
    {
        for (int i = 0; i < 100 && GameObject.Find(icon) == null; i++)
        {
            Application.LoadLevelAsync(0);
            Run("wait 0.1");
        }
        Assert.NotNull(GameObject.Find(icon));
    }
}
