using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host's part: starts the engine stand-in on the game's scenes and turns typed commands into
/// frames, key presses, mouse moves and clicks.
/// </summary>
public class Player
{
    public Player(bool editor, int seed)
    {
        Engine.SceneNames = Scenes.Names;
        Engine.BuildScene = Scenes.Build;
        Engine.Start(editor, seed);
    }

    /// <summary>Runs one command line; false once the game has quit.</summary>
    public bool Execute(string line)
    {
        line = line.Trim();
        if (line == string.Empty || line.StartsWith("#"))
        {
            return !Engine.HasQuit;
        }
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                case "wait":
                    Wait(Number(words[1]));
                    break;
                case "key":
                    Input.SetKey(Key(words[1]), true);
                    Wait(0);
                    Input.SetKey(Key(words[1]), false);
                    Wait(0);
                    break;
                case "hold":
                    Hold(line.Substring(5, line.LastIndexOf(' ') - 5).Trim(), Number(words[words.Length - 1]));
                    break;
                case "click":
                case "rclick":
                    // A frame more after the click, so that the screen shows what it did.
                    GUI.Click(rest, words[0] == "click" ? 0 : 1);
                    Wait(0);
                    if (!GUI.LastClickLanded)
                    {
                        Engine.Print("no control to click: " + rest);
                    }
                    Wait(0);
                    break;
                case "hover":
                    GUI.Hover(rest);
                    Wait(0);
                    Wait(0);
                    break;
                case "mouse":
                    Input.MoveMouse(Number(words[1]), Number(words[2]));
                    Wait(0);
                    break;
                case "screen":
                    for (int i = 0; i < GUI.LastFrame.Count; i++)
                    {
                        Engine.Print(string.Format("{0,3} {1}", i, GUI.LastFrame[i]));
                    }
                    break;
                case "scene":
                    Engine.Print(string.Format("skybox {0}, cursor {1}, {2}", RenderSettings.skybox != null ? RenderSettings.skybox.name : "none",
                        Screen.showCursor ? "shown" : "hidden", Screen.lockCursor ? "locked" : "free"));
                    foreach (var go in Engine.ActiveObjects())
                    {
                        var material = go.renderer != null ? go.renderer.sharedMaterial : null;
                        string texture = material != null && material.mainTexture != null ? " " + material.mainTexture.name : string.Empty;
                        Engine.Print(string.Format("{0} [{1}] {2} {3}{4}", go.name, go.tag, go.transform.position, go.transform.rotation.eulerAngles, texture));
                    }
                    break;
                default:
                    Engine.Print("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Engine.Print("bad command: " + line);
        }
        return !Engine.HasQuit;
    }

    /// <summary>Frames for that many seconds; at least one.</summary>
    private void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
        for (int i = 0; i < frames && !Engine.HasQuit; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>Holds a key, or the mouse on a control when the name is no key.</summary>
    private void Hold(string target, float seconds)
    {
        KeyCode key;
        if (Enum.TryParse(target, out key) && Enum.IsDefined(typeof(KeyCode), key))
        {
            Input.SetKey(key, true);
            Wait(seconds);
            Input.SetKey(key, false);
        }
        else
        {
            GUI.Hold(target);
            Wait(seconds);
            GUI.Hold(null);
        }
    }

    private static KeyCode Key(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
