/*
 * Hosts the upgrade tree. Awake collects every Upgrade under this object, including inactive ones,
 * computes the star totals, then subscribes to each RankChanged so any rank change refreshes every
 * tooltip. TotalStars and UnusedStars are static and shared with Upgrade, which reads UnusedStars
 * for affordability and changes it on buy and refund. IsUnlocked tells from PlayerPrefs flags
 * whether a combination of powers may be used.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UpgradesMenu : MenuBase
{
    public Texture2D starTexture;
    public Texture2D linesTexture;
    public Texture2D mousePlusMinus;

    private Upgrade[] _upgrades;

    public static int TotalStars { get; set; }
    public static int UnusedStars { get; set; }

    #region Init
    protected override void Awake()
    {
        base.Awake();

        _upgrades = GetComponentsInChildren<Upgrade>(true);

        // This must follow the lookup, since RefreshAll walks _upgrades.
        OnEnabled();

        for (int i = 0; i < _upgrades.Length; i++)
        {
            _upgrades[i].RankChanged += RefreshUpgrades;
        }
    }
    #endregion

    protected override void OnChildGUI()
    {
        GUI.BeginGroup(new Rect((Screen.width - 590) / 2, (Screen.height - 500) / 2, 590, 500));
        
        for (int i = 0; i < _upgrades.Length; i++)
        {
            _upgrades[i].Render();
        }
        
        // The lines are drawn after the buttons, so they are painted over them.
        GUI.DrawTexture(new Rect(0, 0, 590, 500), linesTexture);

        GUI.EndGroup();

        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        GUILayout.BeginVertical();

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();

        if (GUILayout.Button(Lang.GetText("Reset"), skin.FindStyle("ButtonThin"), GUILayout.Height(40)))
        {
            // Stars are restored before ranks drop. Each rank change raises RankChanged and
            // refreshes all upgrades, and the explicit RefreshContent covers upgrades already at
            // rank 0, whose setter does nothing.
            UnusedStars = TotalStars;

            for (int i = 0; i < _upgrades.Length; i++)
            {
                _upgrades[i].Rank = 0;
                _upgrades[i].RefreshContent();
            }
        }

        GUILayout.Label(mousePlusMinus, GUILayout.Height(40));

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndArea();

        if (Application.isEditor)
        {
            if (GUI.Button(new Rect(Screen.width - 80, 160, 80, 80), "All Stars"))
            {
                // This overrides both totals until the next RefreshAll recomputes them from level
                // stars.
                TotalStars = 450;
                UnusedStars = TotalStars;
                RefreshUpgrades();
            }
        }

        GUIStyle s = new GUIStyle(GUI.skin.label);
        s.alignment = TextAnchor.MiddleRight;

        // The group is 132 wide: a 100-wide count plus a 32-pixel star icon.
        GUI.BeginGroup(new Rect((Screen.width - 132 - 80 - 60) / 2, Screen.height - 32, 132, 32)); 
        GUI.Label(new Rect(0, 0, 100, 32), string.Format("{0}/{1}", UnusedStars, TotalStars));
        GUI.DrawTexture(new Rect(100, 0, 32, 32), starTexture);
        GUI.EndGroup();
    }

    protected override void OnEnabled()
    {
        RefreshAll();
    }

    public static bool IsUnlocked(PowerFlags powers)
    {
        return IsUnlocked(
            (powers & PowerFlags.Rocket) != 0, 
            (powers & PowerFlags.Wild) != 0, 
            (powers & PowerFlags.Bomb) != 0);
    }

    /// <summary>
    /// Unlock keys form a chain by combination. For example, rocket with bomb checks Rocket and
    /// then RocketBomb, while rocket, wild and bomb check Rocket, WildRocket and WildRocketBomb. A
    /// missing key or a stored 0 counts as locked, and no powers at all gives true.
    /// </summary>
    public static bool IsUnlocked(bool rocket, bool wild, bool bomb)
    {
        bool toR = true;

        if (rocket)
        {
            if (PlayerPrefs.GetInt("Rocket", 0) == 0)
            {
                toR = false;
            }
            else if (wild)
            {
                if (PlayerPrefs.GetInt("WildRocket", 0) == 0)
                {
                    toR = false;
                }
                else if (bomb && PlayerPrefs.GetInt("WildRocketBomb", 0) == 0)
                {
                    toR = false;
                }
            }
            else
            {
                if (bomb && PlayerPrefs.GetInt("RocketBomb", 0) == 0)
                {
                    toR = false;
                }
            }
        }
        else if (wild)
        {
            if (PlayerPrefs.GetInt("Wild", 0) == 0)
            {
                toR = false;
            }
            else if (bomb && PlayerPrefs.GetInt("WildBomb", 0) == 0)
            {
                toR = false;
            }
        }
        else if (bomb && PlayerPrefs.GetInt("Bomb", 0) == 0)
        {
            toR = false;
        }

        return toR;
    }

    private void RefreshAll()
    {
        // Find amount spent
        int spent = 0;
        // Spent stars are the sum of the costs of the ranks held: rank 2 with costs {1,2,3} has
        // spent 3.
        for (int i = 0; i < _upgrades.Length; i++)
        {
            for (int j = 0; j < _upgrades[i].Rank; j++)
            {
                spent += _upgrades[i].rankCosts[j];
            }
        }

        // Find amount accumulated
        int accumulated = 0;
        // Level indices run from 1 to TOTAL_LEVELS inclusive.
        for (int i = 1; i <= Level.TOTAL_LEVELS; i++)
        {
            accumulated += Level.Stars(i);
        }

        // Unused stars are whatever was earned minus what the current ranks cost.
        UnusedStars = accumulated - spent;
        TotalStars = accumulated;


        RefreshUpgrades();
    }

    private void RefreshUpgrades()
    {
        for (int i = 0; i < _upgrades.Length; i++)
        {
            _upgrades[i].RefreshContent();
        }
    }

    // Recalculate total stars used and unused, and count upgrades that can be increased
    public int NumAvailable()
    {
        RefreshAll();

        int toR = 0;

        // Counts upgrades whose parents are complete and whose next rank is affordable.
        for (int i = 0; i < _upgrades.Length; i++)
        {
            if (_upgrades[i].CanIncrease)
            {
                toR++;
            }
        }

        return toR;
    }
}
