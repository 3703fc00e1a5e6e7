using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the player on its own preferences file and a fixed seed; the engine stand-in is one
/// static engine, so tests run one at a time. Fails the test if a script threw.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly List<string> Printed = new List<string>();
    public readonly string PrefsFile;
    private Player _player;

    public Game(bool editor = false, string prefsFile = null, params string[] prefs)
    {
        PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "bubbles-test-" + Guid.NewGuid() + ".txt");
        Environment.SetEnvironmentVariable("PLAYERPREFS", PrefsFile);
        if (prefs.Length > 0)
        {
            File.WriteAllLines(PrefsFile, prefs.Select(p => p.Replace('=', '\t')));
        }
        Engine.Print = Printed.Add;
        Start(editor);
    }

    /// <summary>A new process starts with no language chosen and nobody listening for one.</summary>
    private void Start(bool editor)
    {
        typeof(Lang).GetField("OnLanguageChange", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(Lang).GetField("_selectedLanguage", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Lang.LanguageCode.NONE);
        _player = new Player(editor, 7);
    }

    /// <summary>Starts again on the same preferences, as a restart of the player.</summary>
    public void Restart()
    {
        PlayerPrefs.Save();
        Start(Engine.IsEditor);
    }

    public Game Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            _player.Execute(line);
        }
        return this;
    }

    /// <summary>From the logo to the main menu.</summary>
    public Game Menu()
    {
        return Run("key Escape", "wait 0.1");
    }

    /// <summary>The game scene on that level, as the level buttons open it.</summary>
    public Game Play(int level, float wait = 2.5f)
    {
        Menu();
        Level.Current = new Level(level);
        Application.LoadLevel("GameScene");
        return Run("wait " + wait);
    }

    public List<GUIControl> Screen { get { return GUI.LastFrame; } }

    public bool Shows(string text)
    {
        return Screen.Any(c => c.Text.Contains(text) || c.Image == text || c.Tooltip.Contains(text));
    }

    public static T Find<T>(string name) where T : class
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    public static List<Bubble> Bubbles()
    {
        return GameObject.FindGameObjectsWithTag("Bubble").Select(b => b.GetComponent<Bubble>()).ToList();
    }

    public void Dispose()
    {
        File.Delete(PrefsFile);
        Assert.Empty(Engine.Errors);
    }
}
