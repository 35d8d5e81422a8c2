using System;

/// <summary>
/// The start: builds the scene in code, runs the stand-in player loop and reads typed commands from standard input,
/// one per line. "--editor" opens the tutorial editor scene (GameEditor) instead of the game; "--seed N" fixes the
/// random numbers.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int seed = Environment.TickCount;
        int index = Array.IndexOf(args, "--seed");
        if (index >= 0 && index + 1 < args.Length) seed = int.Parse(args[index + 1]);
        Console.WriteLine("PlayerPrefs file: " + UnityEngine.PlayerPrefs.FilePath);
        Host host = Array.IndexOf(args, "--editor") >= 0 ? (Host)new EditorHost() : new GameHost(seed);
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            host.Execute(line);
        }
        return 0;
    }
}
