/*
 * Pause menu for the game scene, where pausing is expressed purely as Time.timeScale being 0.
 * Setting Paused stops or restores time, slides the menu in or out, pauses audio and raises
 * PauseChanged. The buttons resume, restart through the RestartSelected event, open the sector
 * selector with this menu set as its back target, or load the main-menu scene. Because MenuBase
 * slides using real time, the menu still animates while time is stopped.
 */
using System;
using UnityEngine;

public class PauseMenu : MenuBase
{
    public int menuSceneIndex = 1;

    private AudioHandler _audioHandler;
    private SectorSelect _sectorSelectMenu;

    public event Action RestartSelected;
    public event Action<bool> PauseChanged;

    /// <summary>
    /// When false, a request to pause falls through to the unpause branch, so time keeps running.
    /// </summary>
    public bool PauseEnabled { get; set; }
    /// <summary>
    /// Once set, unpausing neither restores time nor hides the menu, and pausing does not show the
    /// menu.
    /// </summary>
    public bool DemoComplete { get; set; }

    public bool Paused
    {
        // Derived from timeScale, so any other code that sets timeScale to 0 also reads as paused.
        get { return Time.timeScale == 0; }
        set
        {
            if (Paused != value)
            {
                if (value && PauseEnabled)
                {
                    Time.timeScale = 0f;
                    if (!DemoComplete)
                    {
                        Enable();
                    }
                }
                else
                {
                    if (!DemoComplete)
                    {
                        Time.timeScale = 1f;
                        Disable();
                    }
                }

                // Audio is paused or resumed to match the resulting state, and listeners receive
                // that same state, not the value that was requested.
                AudioListener.pause = Paused;
                PauseChanged(Paused);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        PauseEnabled = true;
        DemoComplete = false;
        _audioHandler = GetComponent<AudioHandler>();
        _sectorSelectMenu = GameObject.Find("SectorSelect").GetComponent<SectorSelect>();
    }

    protected override void OnChildGUI()
    {
        GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();

        int bWidth = 180;
        int bHeight = 60;

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(Lang.GetText("Resume"),
                             GUILayout.MaxWidth(bWidth), GUILayout.MinHeight(bHeight)))
        {
            Paused = false;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(Lang.GetText("Restart"),
                             GUILayout.MaxWidth(bWidth), GUILayout.MinHeight(bHeight)))
        {
            Paused = false;
            // Time is restored before subscribers handle the restart.
            RestartSelected();
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(Lang.GetText("Select_Level"),
                             GUILayout.MaxWidth(bWidth), GUILayout.MinHeight(bHeight)))
        {
            // Must be set before SwapMenu, because Enable resolves the back menu from this field;
            // Back then returns here rather than to the selector's default.
            _sectorSelectMenu.backMenuObject = gameObject;
            SwapMenu(_sectorSelectMenu);
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(Lang.GetText("Main_Menu"),
                             GUILayout.MaxWidth(bWidth), GUILayout.MinHeight(bHeight)))
        {
            // Unpausing first resets timeScale and resumes audio, since both persist across the
            // scene load.
            Paused = false;
            UnityEngine.Application.LoadLevel(menuSceneIndex);
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        _audioHandler.Render(40);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }
}
