/*
 * Sector overview screen: on each enable it asks every sibling StageSelect to refresh its stats
 * and sums the levels cleared and stars earned. The totals are drawn near the bottom centre of the
 * screen. Each sector is drawn inside a centred 800x600 group as an image button placed by its own
 * buttonPosition, styled by its state and labelled with its counts or a lock. Clicking an unlocked
 * sector slides to that StageSelect menu.
 */
using UnityEngine;


public class SectorSelect : MenuBase
{
    private StageSelect[] _sectors;

    public Texture2D completeIcon;
    public Texture2D starIcon;
    public Texture2D lockIcon;

    private int StarsObtained { get; set; }
    private int LevelsCleared { get; set; }
    private int TotalLevels { get; set; }
    private int TotalStars { get; set; }

    protected override void Awake()
    {
        base.Awake();
        // Collects the StageSelect components under this menu's parent, which makes them siblings
        // of this menu; StageSelect is passed to SwapMenu below, so it is a MenuBase.
        _sectors = transform.parent.GetComponentsInChildren<StageSelect>();
    }

    protected override void OnEnabled()
    {
        base.OnEnabled();
        LevelsCleared = 0;
        StarsObtained = 0;
        // The sums are reset above and rebuilt each time, so progress made inside a sector shows
        // on return.
        for (int i = 0; i < _sectors.Length; ++i)
        {
            _sectors[i].RefreshStats();
            LevelsCleared += _sectors[i].LevelsCleared;
            StarsObtained += _sectors[i].StarsObtained;
        }

        // Three stars per level: 150 levels and 450 stars. The per-sector labels below use a
        // sector's 30 levels and 90 stars to match.
        TotalLevels = Level.TOTAL_LEVELS;
        TotalStars = TotalLevels * 3;
    }

    protected override void OnChildGUI()
    {
        var statsStyle = new GUIStyle(GUI.skin.label);
        statsStyle.alignment = TextAnchor.MiddleRight;
        statsStyle.fontSize = 24;

        int iconSize = 32;

        float levelStatY = Screen.height - iconSize - 10;
        float starStatY = levelStatY - iconSize - 5;
        // Right-aligned 200-wide labels end 5 pixels left of statsX and the icons begin 5 pixels
        // right of it. On a 1024-wide screen, statsX is 552, the labels span 347 to 547 and the
        // icons start at 557.
        float statsX = Screen.width / 2 + 40;
        GUI.Label(new Rect(statsX - 205, starStatY, 200, iconSize),
                  string.Format("{0}/{1}", LevelsCleared, TotalLevels), statsStyle);
        GUI.Label(new Rect(statsX - 205, levelStatY, 200, iconSize),
                  string.Format("{0}/{1}", StarsObtained, TotalStars), statsStyle);
        GUI.DrawTexture(new Rect(statsX + 5, starStatY, iconSize, iconSize), completeIcon);
        GUI.DrawTexture(new Rect(statsX + 5, levelStatY, iconSize, iconSize), starIcon);


        var center = new Rect((Screen.width - 800) / 2, (Screen.height - 600) / 2, 800, 600);
        GUI.BeginGroup(center);
        for (int i = 0; i < _sectors.Length; ++i)
        {
            GUI.BeginGroup(_sectors[i].buttonPosition);
            GUI.DrawTexture(new Rect(8, 8, 184, 184), _sectors[i].image, ScaleMode.ScaleToFit);

            // Complete takes priority over Unlocked; a sector that is neither keeps the Locked
            // style.
            GUIStyle stageButtonStyle = new GUIStyle(skin.FindStyle("Locked"));
            if (_sectors[i].Complete)
            {
                stageButtonStyle = new GUIStyle(skin.FindStyle("Active"));
            }
            else if (_sectors[i].Unlocked)
            {
                stageButtonStyle = new GUIStyle(skin.FindStyle("Ready"));
            }
            stageButtonStyle.fontSize = 28;
            stageButtonStyle.padding = new RectOffset(12, 12, 12, 12);
            if (GUI.Button(new Rect(0, 0, _sectors[i].buttonPosition.width, _sectors[i].buttonPosition.height),
                           _sectors[i].title, stageButtonStyle))
            {
                // In the editor, locked sectors can still be opened.
                if (_sectors[i].Unlocked || Application.isEditor)
                {
                    if (_sectors[i])
                    {
                        SwapMenu(_sectors[i]);
                    }
                }
            }

            if (!_sectors[i].Unlocked)
            {
                GUI.Label(new Rect(0, 78, 200, 50), lockIcon);
            }
            else
            {
                GUI.Label(
                    new Rect(0, 95, 111, 32), string.Format("{0}/{1}", _sectors[i].LevelsCleared, Level.LEVELS_PER_SECTOR), statsStyle);
                GUI.Label(
                    new Rect(0, 132, 111, 32), string.Format("{0}/{1}", _sectors[i].StarsObtained, Level.LEVELS_PER_SECTOR * 3), statsStyle);
                GUI.DrawTexture(new Rect(121, 95, iconSize, iconSize), completeIcon);
                GUI.DrawTexture(new Rect(121, 132, iconSize, iconSize), starIcon);
            }
            GUI.EndGroup();
        }
        GUI.EndGroup();
    }
}
