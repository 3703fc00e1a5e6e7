/*
 * Draws the energy page of the how-to-play pages, using the same 700 by 500 area as the controls
 * page. It explains how energy is gained and spent, then shows a legend of power-button colours.
 * The legend is a horizontal row of two vertical columns: colour explanations on the left, and the
 * powers1 and powers2 images on the right. Each column is padded with flexible space so the pair
 * sits centred.
 */
using UnityEngine;

public class HowToPlayMenuEnergy : HowToPlayPage
{
    public Texture2D powers1;
    public Texture2D powers2;

    protected override void OnChildGUI()
    {
        var h1 = skin.FindStyle("H1");
        var h2 = skin.FindStyle("H2");
        var h3 = skin.FindStyle("H3");
        var h4 = skin.FindStyle("H4");
        
        // Uses the same placement rule as the controls page, keeping 80 pixels free below the
        // area; at height 700, min(100, 120) = 100.
        GUILayout.BeginArea(new Rect((Screen.width - 700)/2, Mathf.Min((Screen.height - 500)/2, Screen.height - 580), 700, 500));
        
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Energy"), h1);
        GUILayout.FlexibleSpace();

        GUILayout.Label(Lang.GetText("Get_Energy"), h2);
        GUILayout.Label(Lang.GetText("Clear_Bubbles"), h3);
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Use_Energy"), h2);
        GUILayout.Label(Lang.GetText("Toggle_Powers_with_123"), h3);
        GUILayout.Label(Lang.GetText("OR"), h3);
        GUILayout.Label(Lang.GetText("Click_Power_Buttons"), h3);
        GUILayout.Label(Lang.GetText("Energy_not_spent_until_launch"), h4);
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("When_Powers_can_be_Activated"), h2);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        // Each colour word is wrapped in a rich-text colour tag of that colour and followed by its
        // localized meaning; the rest of the line keeps the H3 style's colour.
        GUILayout.Label(string.Format("<color=#8888ff>{0}</color>: {1}", Lang.GetText("Blue"), Lang.GetText("Not_Enough_Energy")), h3);
        GUILayout.Label(string.Format("<color=#00ffff>{0}</color>: {1}", Lang.GetText("Cyan"), Lang.GetText("Enough_Energy")), h3);
        GUILayout.Label(string.Format("<color=#ffff00>{0}</color>: {1}", Lang.GetText("Yellow"), Lang.GetText("Power_is_Active")), h3);
        GUILayout.Label(string.Format("<color=#aaaaaa>{0}</color>: {1}", Lang.GetText("Grey"), Lang.GetText("Power_Combination_Locked")), h3);
        GUILayout.Label(Lang.GetText("Unlock_in_upgrades"), h4);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Label(powers1, h3);
        GUILayout.Label(powers2, h3);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        
        GUILayout.EndArea();
    }
}
