using System;
using UnityEngine;

/// <summary>
/// Starts the game at its first scene and reads commands, one a line, until the input ends or the
/// game quits. Options: --editor runs as the editor, --seed N fixes the random numbers.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        bool editor = Array.IndexOf(args, "--editor") >= 0;
        int seedAt = Array.IndexOf(args, "--seed");
        int seed = seedAt >= 0 && seedAt + 1 < args.Length ? int.Parse(args[seedAt + 1]) : Environment.TickCount;
        var player = new Player(editor, seed);
        string line;
        while ((line = Console.ReadLine()) != null && player.Execute(line))
        {
        }
        // Unity writes the preferences out when the game closes.
        PlayerPrefs.Save();
    }
}
