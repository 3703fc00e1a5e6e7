/*
 * Shows the end-of-demo screen. When enabled, it marks the pause menu as demo-complete and paused.
 * Each GUI pass then draws a full-screen panel with localized headings, one row per full-version
 * feature, and action buttons. Keyboard shortcuts in Update and the on-screen buttons share two
 * helpers: Restart builds a new level at LevelLimit and raises PlaySelected, and GetFullVersion
 * opens a web page. The Main Menu button clears both pause-menu flags before loading
 * menuSceneIndex. The pause menu is looked up once in Awake, so a GameObject named PauseMenu must
 * exist and be active at that point.
 */
using UnityEngine;

public class DemoEndMenu : MenuBase
{
    /// <summary>
    /// Level number that Restart builds; the replay button shows it in its label.
    /// </summary>
    public const int LevelLimit = 10;
    
    public Texture2D checkMarkIcon;
    public Texture2D starIcon;
    public Texture2D upgradeIcon1;
    public Texture2D upgradeIcon2;
    public Texture2D wildIcon1;
    public Texture2D wildIcon2;

    /// <summary>
    /// Build index of the scene that the Main Menu button loads.
    /// </summary>
    public int menuSceneIndex = 1;
    
    /// <summary>
    /// Raised after Restart has replaced Level.Current, so listeners already see the new level;
    /// with no subscribers nothing is raised.
    /// </summary>
    public event System.Action PlaySelected;
    
    private PauseMenu _pauseMenu;

    protected override void Awake()
    {
        base.Awake();

        _pauseMenu = GameObject.Find("PauseMenu").GetComponent<PauseMenu>();
    }

    protected override void OnEnabled()
    {
        base.OnEnabled();
        
        // Only the Main Menu button below clears these two flags; Restart does not touch them.
        _pauseMenu.DemoComplete = true;
        _pauseMenu.Paused = true;
    }

    private void Update()
    {
        // R is checked first, so if R and the Launch button go down in the same frame, only
        // Restart runs.
        if (Input.GetKeyDown(KeyCode.R))
        {
            Restart();
        }
        else if (Input.GetButtonDown("Launch"))
        {
            GetFullVersion();
        }
    }

    protected override void OnChildGUI()
    {
        var h1 = skin.FindStyle("H1");
        var h2 = skin.FindStyle("H2");
        var h3 = skin.FindStyle("H3");
        var h4 = skin.FindStyle("H4");

        const int actionButtonHeight = 60;

        // Top padding is the larger of two values: the offset that centres a 500-pixel block, and
        // 24% of the screen height. The integer division runs before Max. At 1080 pixels,
        // (1080-500)/2 = 290 beats 259.2, giving 290; at 600 pixels, 50 loses to 144, giving 144.
        var mainPaddingY = (int) Mathf.Max((Screen.height - 500) / 2, Screen.height * 0.24f);
        
        // The box is 6 pixels larger than the screen on every side, so its border falls outside
        // the visible area while the box still covers the whole screen.
        GUI.Box(new Rect(-6, -6, Screen.width + 12, Screen.height + 12), GUIContent.none);
        // A 700-pixel column centred horizontally, running from the padding down to the bottom of
        // the screen.
        GUILayout.BeginArea(new Rect((Screen.width - 700) / 2, mainPaddingY, 700, Screen.height - mainPaddingY));
        GUILayout.BeginVertical();
        
        GUILayout.Label(Lang.GetText("Demo_Complete"), h1);
        GUILayout.Label(string.Format("<color=white>{0}</color>", Lang.GetText("Thanks_for_playing")), h2);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // The key hint goes on a second line of the button text, in angle brackets, next to the
        // Launch shortcut handled in Update.
        if (GUILayout.Button(string.Format("{0}\n<{1}>", Lang.GetText("Get_Full_Version"), Lang.GetText("space")), GUILayout.Height(actionButtonHeight)))
        {
            GetFullVersion();
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        
        GUILayout.Label(string.Format("<color=white>{0}</color>", Lang.GetText("Full_version_includes")), skin.FindStyle("H3"));
        
        // Each feature row is icon, label, icon between two flexible spaces, which centres the
        // row; icons are fixed at 30x30 and labels share the 30-pixel height.
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(checkMarkIcon, skin.FindStyle("H3"), GUILayout.Width(30), GUILayout.Height(30));
        GUILayout.Label(Lang.GetText("150_Levels"), skin.FindStyle("H3"), GUILayout.Height(30));
        GUILayout.Label(checkMarkIcon, skin.FindStyle("H3"), GUILayout.Width(30), GUILayout.Height(30));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(starIcon, skin.FindStyle("H3"), GUILayout.Width(30), GUILayout.Height(30));
        GUILayout.Label(Lang.GetText("More_Stars"), skin.FindStyle("H3"), GUILayout.Height(30));
        GUILayout.Label(starIcon, skin.FindStyle("H3"), GUILayout.Width(30), GUILayout.Height(30));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(upgradeIcon1, skin.FindStyle("H3"), GUILayout.Width(30), GUILayout.Height(30));
        GUILayout.Label(Lang.GetText("More_Upgrades"), skin.FindStyle("H3"), GUILayout.Height(30));
        GUILayout.Label(upgradeIcon2, skin.FindStyle("H3"), GUILayout.Width(30), GUILayout.Height(30));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(wildIcon1, skin.FindStyle("H3"), GUILayout.Width(30), GUILayout.Height(30));
        GUILayout.Label(Lang.GetText("More_Colors"), skin.FindStyle("H3"), GUILayout.Height(30));
        GUILayout.Label(wildIcon2, skin.FindStyle("H3"), GUILayout.Width(30), GUILayout.Height(30));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // The localized format string receives LevelLimit (10). The second line shows the same R
        // key that Update checks.
        if (GUILayout.Button(string.Format("{0}\n<r>", string.Format(Lang.GetText("Replay_Level_X"), LevelLimit)), GUILayout.Height(actionButtonHeight)))
        {
            Restart();
        }
        if (GUILayout.Button(Lang.GetText("Give_Feedback"), GUILayout.Height(actionButtonHeight)))
        {
            Application.OpenURL("http://feedback.example/");
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(Lang.GetText("Main_Menu"), GUILayout.Height(actionButtonHeight)))
        {
            // Both flags are cleared before the scene load, so the pause menu is no longer marked
            // demo-complete or paused when the menu scene comes up.
            _pauseMenu.DemoComplete = false;
            _pauseMenu.Paused = false;
            Application.LoadLevel(menuSceneIndex);
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        
        GUILayout.FlexibleSpace();
        
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    private void GetFullVersion()
    {
        Application.OpenURL("http://store.example/full-version");
    }
    
    private void Restart()
    {
        Level.Current = new Level(LevelLimit);

        if (PlaySelected != null)
        {
            PlaySelected();
        }
    }
}
