/*
 * Shows one sector's level-select screen. RefreshStats tallies cleared levels and stars for the
 * sector into properties. OnChildGUI draws a title, a centred 5 by 6 grid of level buttons
 * numbered from startingIndex, and the totals. The totals read the properties, so they keep their
 * last values, zero before the first call, unless RefreshStats runs before drawing.
 */
using UnityEngine;

public class StageSelect : MenuBase
{
    public string title;

    public int startingIndex;
    public Texture2D starIcon, starGray;
    public Texture2D lockIcon;
    public Texture2D completeIcon;

    public Texture image;

    public Rect buttonPosition;

    public int StarsObtained { get; private set; }
    public int LevelsCleared { get; private set; }
    public bool Unlocked { get; private set; }
    public bool Complete { get; private set; }

    /// <summary>
    /// A level counts as cleared when it has at least one star. Complete needs three stars on every
    /// level of the sector. Unlocked only checks the sector's first level.
    /// </summary>
    public void RefreshStats()
    {
        StarsObtained = 0;
        LevelsCleared = 0;
        Unlocked = Level.Unlocked(startingIndex);

        for (int i = startingIndex; i < startingIndex + Level.LEVELS_PER_SECTOR; i++)
        {
            int numStars = Level.Stars(i);
            if (numStars > 0) LevelsCleared++;
            StarsObtained += numStars;
        }

        Complete = StarsObtained == Level.LEVELS_PER_SECTOR * 3;
    }

    protected override void OnChildGUI()
    {
        int buttonWidth = 80;
        int buttonHeight = 80;
        int buttonPad = 4;

        int buttonWidthPad = buttonWidth + buttonPad;
        int buttonHeightPad = buttonHeight + buttonPad;        
        
        int levelIndex = startingIndex;

        int numRows = 5;
        int numCols = 6;

        // The trailing pad is dropped so the grid has no gap on its far edges: 84 * 6 - 4 = 500
        // wide and 84 * 5 - 4 = 416 high.
        int gridWidth = buttonWidthPad * numCols - buttonPad;
        int gridHeight = buttonHeightPad * numRows - buttonPad;

        // Title
        GUIStyle titleStyle = new GUIStyle(GUI.skin.label);
        titleStyle.alignment = TextAnchor.MiddleCenter;
        titleStyle.fontSize = 28;
        // The title fills the band above the vertically centred grid, which is (Screen.height -
        // 416) / 2 high.
        GUI.Label(new Rect(0, 0, Screen.width, (Screen.height - gridHeight) / 2), title, titleStyle);

        GUI.BeginGroup(new Rect((Screen.width - gridWidth) / 2, (Screen.height - gridHeight) / 2, gridWidth, gridHeight));
        for (int i = 0; i < numRows; i++)
        {
            for (int j = 0; j < numCols; j ++)
            {
                // Each cell is its own 84 by 84 group, so the button, stars and lock below use
                // cell-local coordinates from 0,0.
                GUI.BeginGroup(new Rect(j * buttonWidthPad, i * buttonHeightPad, buttonWidthPad, buttonHeightPad));

                bool unlocked = false;
                // Styles are copied so the font size and padding changes below do not alter the
                // shared skin styles. An unlocked level picks its style by stars: 0 gives
                // NeedEnergy, 3 gives Active, and 1 or 2 gives Ready.
                GUIStyle style = new GUIStyle(skin.FindStyle("Locked"));
                if (Level.Unlocked(levelIndex))
                {
                    unlocked = true;
                    if (Level.Stars(levelIndex) == 0) style = new GUIStyle(skin.FindStyle("NeedEnergy"));
                    else if (Level.Stars(levelIndex) == 3) style = new GUIStyle(skin.FindStyle("Active"));
                    else style = new GUIStyle(skin.FindStyle("Ready"));
                }

                style.fontSize = 18;
                style.padding.top = 12;

                if (GUI.Button(new Rect(0, 0, buttonWidth, buttonHeight), levelIndex.ToString(), style))
                {
                    // In the editor, locked levels can be opened too.
                    if (unlocked || Application.isEditor)
                    {
                        // Level.Current is set before the scene loads so the game scene can read
                        // which level was chosen.
                        Level.Current = new Level(levelIndex);

                        Application.LoadLevel("GameScene");
                    }
                }

                if (unlocked)
                {
                    float arm = 10;
                    // starSize = (80 - 2 * 10) / 3 = 20, so the three stars sit at x 10, 30 and
                    // 50, vertically centred at y 30.
                    float starSize = (buttonWidth - 2 * arm) / 3;

                    for (int star = 0; star < 3; star++)
                    {
                        Texture2D starTex = starIcon;
                        // Stars past the earned count are grey. With 2 stars, index 2 is grey.
                        if (star > Level.Stars(levelIndex) - 1) starTex = starGray;
                        GUI.DrawTexture(new Rect(arm + star * starSize, (buttonHeight - starSize) / 2, starSize, starSize), starTex);
                    }
                }
                else
                {
                    GUI.DrawTexture(new Rect(0, buttonHeight / 2 - 8, buttonWidth, 36), lockIcon, ScaleMode.ScaleToFit);
                }

                // Indices advance row by row, so the cell at row i, column j shows startingIndex +
                // i * 6 + j.
                levelIndex ++;
                GUI.EndGroup();
            }
        }
        GUI.EndGroup();

        GUIStyle s = new GUIStyle(GUI.skin.label);
        s.alignment = TextAnchor.MiddleRight;
        s.fontSize = 24;
        int texSize = 32;

        // The star row sits 10 pixels above the bottom, and the levels row sits one icon height
        // plus 5 above it. Labels are right-aligned to end 5 pixels left of the icons at posX + 5.
        float statsTop = Screen.height - texSize - 10;
        float levelsTop = statsTop - texSize - 5;
        float posX = Screen.width / 2 + 40;

        // The level total is a sector's 30 levels, and the star total is 30 * 3 = 90.
        GUI.Label(new Rect(posX - 205, levelsTop, 200, texSize), string.Format("{0}/{1}", LevelsCleared, Level.LEVELS_PER_SECTOR), s);
        GUI.Label(new Rect(posX - 205, statsTop, 200, texSize), string.Format("{0}/{1}", StarsObtained, Level.LEVELS_PER_SECTOR * 3), s);
        GUI.DrawTexture(new Rect(posX + 5, levelsTop, texSize, texSize), completeIcon);
        GUI.DrawTexture(new Rect(posX + 5, statsTop, texSize, texSize), starIcon);
    }
}
