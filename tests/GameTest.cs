using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The game is static (GameManager.instance, PlayerPrefs), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own PlayerPrefs file and reads what the game and the host print.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly string directory = Directory.GetCurrentDirectory();
    readonly StringWriter output = new StringWriter();
    protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.SetCurrentDirectory(directory);
        File.Delete(prefsFile);
    }

    /// <summary>Everything printed since the last call.</summary>
    protected string Output()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>Saved settings written before the start, as an earlier session would have left them.</summary>
    protected void SavePrefs(Dictionary<string, object> values)
    {
        PlayerLoop.Reset();
        foreach (KeyValuePair<string, object> pair in values)
        {
            if (pair.Value is int) PlayerPrefs.SetInt(pair.Key, (int)pair.Value);
            else PlayerPrefs.SetString(pair.Key, (string)pair.Value);
        }
        PlayerPrefs.Save();
    }

    /// <summary>Both tutorials passed, so the start opens the normal game.</summary>
    protected static Dictionary<string, object> Played()
    {
        return new Dictionary<string, object> { { ConstantKey.TUTORIAL_01_PASSED, 1 }, { ConstantKey.TUTORIAL_02_PASSED, 1 } };
    }

    /// <summary>A board string as GridManager.SaveGrid writes it, column by column; cells lists the filled "c,r".</summary>
    protected static string Board(Func<int, int, int> value)
    {
        string text = "";
        for (int c = 0; c < 8; c++)
            for (int r = 0; r < 8; r++) text += value(c, r) + ",";
        return text;
    }

    protected GameHost Start(int seed = 1)
    {
        GameHost host = new GameHost(seed);
        Output();
        return host;
    }

    protected string Run(GameHost host, string command)
    {
        host.Execute(command);
        return Output();
    }
}
