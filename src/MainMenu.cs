/*
 * Runs the title screen: it picks the saved or system language, makes sure level 1 is unlocked,
 * and finds the highest level in the unbroken run of unlocked levels. The screen is drawn each GUI
 * pass in one of three modes: the clear-data dialog, the how-to-play prompt, or the main button
 * grid. The grid hands control to other menus through SwapMenu, or loads the game scene for the
 * highest unlocked level. Player progress, the language and the prompt opt-out are all kept in
 * PlayerPrefs.
 */
using UnityEngine;

using System;

public class MainMenu : MenuBase
{
    public Texture2D Logo;

    public GameObject levelSelectGO;

    public GameObject upgradesGO;
    private UpgradesMenu _upgradesMenu;
    /// <summary>
    /// Count of upgrades shown beside the Upgrades button. It is refreshed on start, whenever the
    /// menu is re-enabled, and after player data is cleared.
    /// </summary>
    private int _numUpgradesAvailable;

    public GameObject creditsGO;

    public GameObject howToPlayGO;

    private AudioHandler _audioHandler;

    /// <summary>
    /// These two flags pick what OnChildGUI draws. The reset dialog is checked first, so it wins if
    /// both are set.
    /// </summary>
    private bool _showResetDialog = false;
    private bool _showHowToPlayPrompt = false;

    /// <summary>
    /// Highest level in the unbroken run of unlocked levels starting at 1. InitPlayerPrefs
    /// recomputes it.
    /// </summary>
    private int _maxUnlockedLevel = 1;

    public Texture checkIcon;

    public Texture2D DemoImage;

    public Texture2D BetaImage;

    public Texture2D HellscapeLogo;

    private LanguagePicker _languagePicker;

    /// <summary>
    /// Stored as 0 or 1. A missing key reads as 0, so the prompt is shown by default; each set
    /// saves at once.
    /// </summary>
    private bool SkipHowToPlayPrompt
    {
        get { return (PlayerPrefs.GetInt("SkipHowToPlayPrompt", 0) != 0); }
        set { PlayerPrefs.SetInt("SkipHowToPlayPrompt", value ? 1 : 0 ); PlayerPrefs.Save(); }
    }

    protected override void Awake()
    {
        base.Awake();
        Time.timeScale = 1.0f;
        // Enable(true) calls OnEnabled before _upgradesMenu is assigned below, which is why
        // OnEnabled checks it for null.
        Enable(true);

        _audioHandler = GetComponent<AudioHandler>();
        InitPlayerPrefs();

        Lang.OnLanguageChange += OnLanguageChanged;

		// A stored language choice takes priority; only when none is saved does the
		// operating-system language apply.
		if (PlayerPrefs.HasKey("Language"))
		{
			Lang.selectedLanguage = (Lang.LanguageCode)PlayerPrefs.GetInt("Language");
		}
		else
		{
			Lang.selectedLanguage = Lang.GetOSLanguageCode();
		}

        _languagePicker = new LanguagePicker();

        _upgradesMenu = upgradesGO.GetComponent<UpgradesMenu>();
    }

    private void OnLanguageChanged(Lang.LanguageCode newLanguage)
    {
        PlayerPrefs.SetInt("Language", (int)newLanguage);
    }

    private void Start()
    {
        Screen.lockCursor = false;
        Screen.showCursor = true;

        if (Application.isPlaying)
        {
            _audioHandler.Play();
        }

        // Runs after Awake has assigned _upgradesMenu, so here the count is always read, unlike
        // the guarded read in OnEnabled.
        _numUpgradesAvailable = _upgradesMenu.NumAvailable();
    }

    protected override void OnEnabled()
    {
        base.OnEnabled();

        if (_upgradesMenu != null)
        {
            _numUpgradesAvailable = _upgradesMenu.NumAvailable();
        }
    }

    protected override void OnChildGUI()
    {
        if (_showResetDialog)
        {
            GUILayout.BeginArea(new Rect((Screen.width - 300) / 2, (Screen.height - 250) / 2, 300, 250), GUI.skin.box);
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.Label(Lang.GetText("Clear_player_data"), GUI.skin.FindStyle("DialogLabel"));
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(Lang.GetText("Yes"), GUILayout.MinWidth(120), GUILayout.MinHeight(60)))
            {
                // Mute is read before the wipe and written back after it, so clearing player data
                // leaves the sound setting as it was.
                var mutedState = _audioHandler.Mute;
                PlayerPrefs.DeleteAll();
                _audioHandler.Mute = mutedState;
                // Re-unlocks level 1 and recomputes the highest level, so after a wipe the Play
                // button reads level 1.
                InitPlayerPrefs();
                _numUpgradesAvailable = _upgradesMenu.NumAvailable();
                _showResetDialog = false;
            }
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(Lang.GetText("No"), GUILayout.MinWidth(120), GUILayout.MinHeight(60)))
            {
                _showResetDialog = false;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
        else if (_showHowToPlayPrompt)
        {
            GUILayout.BeginArea(new Rect((Screen.width - 300) / 2, (Screen.height - 300) / 2, 300, 300), GUI.skin.box);
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.Label(Lang.GetText("Know_how_to_play"), GUI.skin.FindStyle("DialogLabel"));
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(Lang.GetText("Yes"), GUILayout.MinWidth(120), GUILayout.MinHeight(60)))
            {
                PlayMaxUnlockedLevel();
            }
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(Lang.GetText("How_to_play"), GUILayout.MinWidth(120), GUILayout.MinHeight(60)))
            {
                _showHowToPlayPrompt = false;
                SwapMenu(howToPlayGO);
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(GUILayout.MaxHeight(40));
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            var content = new GUIContent();
            // The toggle shows the check icon only while the opt-out is set; otherwise it draws as
            // an empty box.
            if (SkipHowToPlayPrompt)
            {
                content.image = checkIcon;
            }
            // The toggle's result is written back through the property on every GUI pass while the
            // prompt is open.
            SkipHowToPlayPrompt = GUILayout.Toggle(SkipHowToPlayPrompt, content, skin.FindStyle("ButtonThin"), GUILayout.Width(30), GUILayout.MinHeight(30));
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.Label(Lang.GetText("Dont_show_this_again"), skin.FindStyle("LeftLabel"), GUILayout.MaxWidth(200));
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
        else
        {
            // The layout area is never smaller than 800x600, so on a small window the content runs
            // past the screen edge rather than squeezing.
            GUILayout.BeginArea(new Rect(0, 0, Mathf.Max(Screen.width, 800), Mathf.Max(Screen.height, 600)));
            GUILayout.FlexibleSpace();
            GUILayout.Label(Logo, GUILayout.Height(140));
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Space(400);
            GUILayout.Label(DemoImage, GUILayout.Height(37));
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            // While the language picker is open it takes the place of the whole button grid.
            if (!_languagePicker.Open)
            {
                var smallButtonWidth = 200;
                var smallButtonHeight = 60;
                GUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                // The Play_Level text is a format string that receives the level number, e.g.
                // "{0}" with 3 shows level 3.
                if (GUILayout.Button(string.Format(Lang.GetText("Play_Level"), _maxUnlockedLevel), GUILayout.Width(smallButtonWidth), GUILayout.Height(smallButtonHeight)))
                {
                    // The how-to-play prompt appears only until the player ticks the opt-out;
                    // after that, Play starts the level at once.
                    if (!SkipHowToPlayPrompt)
                    {
                        _showHowToPlayPrompt = true;
                    }
                    else
                    {
                        PlayMaxUnlockedLevel();
                    }
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (GUILayout.Button(Lang.GetText("Select_Level"), GUILayout.Width(smallButtonWidth), GUILayout.Height(smallButtonHeight)))
                {
                    SwapMenu(levelSelectGO);
                }

                string upgradesText;
                if (_numUpgradesAvailable == 0)
                {
                    upgradesText = Lang.GetText("Upgrades");
                }
                else
                {
                    // When upgrades are waiting, their count is appended in yellow rich text, e.g.
                    // 2 gives "Upgrades <color=#ffff00>2</color>".
                    upgradesText = String.Format("{0} <color=#ffff00>{1}</color>", Lang.GetText("Upgrades"), _numUpgradesAvailable);
                }

                if (GUILayout.Button(upgradesText, GUILayout.Width(smallButtonWidth), GUILayout.Height(smallButtonHeight)))
                {
                    SwapMenu(upgradesGO);
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (GUILayout.Button(Lang.GetText("How_to_play"), GUILayout.Width(smallButtonWidth), GUILayout.Height(smallButtonHeight)))
                {
                    SwapMenu(howToPlayGO);
                }
                if (GUILayout.Button(Lang.GetText("Credits"), GUILayout.Width(smallButtonWidth), GUILayout.Height(smallButtonHeight)))
                {
                    SwapMenu(creditsGO);
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (GUILayout.Button(Lang.GetText("Get_Full_Version"), GUILayout.Width(smallButtonWidth), GUILayout.Height(smallButtonHeight)))
                {
                    Application.OpenURL("http://bit.ly/TFeoy4");
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
            }
            else
            {
                _languagePicker.RenderPicker();
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndArea();
            // A 40-pixel bar along the bottom of the screen, drawn outside the 800x600 minimum
            // area.
            GUILayout.BeginArea(new Rect(0, Screen.height - 40, Screen.width, 40));
            GUILayout.BeginHorizontal();
            // Quit is hidden in the web player.
            if (!Application.isWebPlayer)
            {
                if (GUILayout.Button(Lang.GetText("Quit"),
                                     skin.FindStyle("ButtonThin"), GUILayout.Height(40)))
                {
                    Application.Quit();
                }
            }
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(Lang.GetText("Clear_Data"),
                                 skin.FindStyle("ButtonThin"), GUILayout.Height(40)))
            {
                // The button toggles the dialog on, but once the dialog is showing this bar is not
                // drawn; the dialog's own Yes and No buttons close it.
                _showResetDialog = !_showResetDialog;
            }
            _languagePicker.RenderButton(40);
            _audioHandler.Render(40);
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }

    private void InitPlayerPrefs()
    {
        if (!Level.Unlocked(1))
        {
            Level.Unlock(1);
        }

        // The loop stops at the first locked level. With levels 1, 2 and 3 unlocked, 4 locked and
        // 5 unlocked, the result is 3. Level 1 is unlocked just above, so the first pass always
        // resets the value to 1.
        for (int i = 1; i <= Level.TOTAL_LEVELS; ++i)
        {
            if (Level.Unlocked(i))
            {
                _maxUnlockedLevel = i;
            }
            else
            {
                break;
            }
        }
    }

    private void PlayMaxUnlockedLevel()
    {
        // Level.Current is set before the scene load so the game scene can read which level to
        // build.
        Level.Current = new Level(_maxUnlockedLevel);
        Application.LoadLevel("GameScene");
    }
}
