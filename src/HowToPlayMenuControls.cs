/*
 * Draws the controls page of the how-to-play pages. It lays out a fixed 700 by 500 area of
 * localized headings, each followed by its instruction lines, with flexible space spreading the
 * sections down the area. Two rows mix text and icons and are centred by flexible space on both
 * sides. The right-mouse row shows the unlocked and locked cursor icons. The pull-down row places
 * the pull icon, drawn in the ButtonThin style at 40x40, between its two labels.
 */
using UnityEngine;

public class HowToPlayMenuControls : HowToPlayPage
{
    public Texture2D mouseLockedIcon;
    public Texture2D mouseUnlockedIcon;
    public Texture2D pullBubblesIcon;

    protected override void OnChildGUI()
    {
        var h1 = skin.FindStyle("H1");
        var h2 = skin.FindStyle("H2");
        var h3 = skin.FindStyle("H3");
        
        // The top is the smaller of the centred position and 580 pixels above the bottom, so at
        // least 80 pixels stay free below the area. That is more than the 60-pixel strip where
        // HowToPlayMenuHost draws its buttons. At height 1080: min(290, 500) = 290; at height 600:
        // min(50, 20) = 20.
        GUILayout.BeginArea(new Rect((Screen.width - 700)/2, Mathf.Min((Screen.height - 500)/2, Screen.height - 580), 700, 500));
        
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Controls"), h1);
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Free_or_lock_the_mouse_cursor"), h2);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Right_mouse_button"), h3, GUILayout.Height(32));
        GUILayout.Label(mouseUnlockedIcon, h3);
        GUILayout.Label(mouseLockedIcon, h3);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Aim"), h2);
        GUILayout.Label(Lang.GetText("Move_the_mouse"), h3);
        GUILayout.Label(Lang.GetText("OR"), h3);
        GUILayout.Label(Lang.GetText("Press_ADLeftRight"), h3);
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Launch_Bubbles"), h2);
        GUILayout.Label(Lang.GetText("Left_Mouse_Button"), h3);
        GUILayout.Label(Lang.GetText("OR"), h3);
        GUILayout.Label(Lang.GetText("Space_bar"), h3);
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Clear_Bubbles"), h2);
        GUILayout.Label(Lang.GetText("Make_sets_of_3_bubbles"), h3);
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Complete_Levels"), h2);
        GUILayout.Label(Lang.GetText("Clear_all_bubbles"), h3);
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Pull_Bubbles_Down"), h2);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // Both labels in this row take the icon's 40-pixel height so the text lines up with it.
        GUILayout.Label(Lang.GetText("Click_and_hold"), h3, GUILayout.Height(40));
        GUILayout.Label(pullBubblesIcon, skin.FindStyle("ButtonThin"), GUILayout.Width(40), GUILayout.Height(40));
        GUILayout.Label(Lang.GetText("OR_hold_C"), h3, GUILayout.Height(40));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        
        GUILayout.EndArea();
    }
}
