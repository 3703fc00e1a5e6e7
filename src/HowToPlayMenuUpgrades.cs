/*
 * Draws a help page explaining how stars are earned and what they are spent on, inside one 700x500
 * layout area stacked top to bottom with flexible space between sections. Each entry is a
 * horizontal row with flexible space on both sides so it centres, holding a 30-pixel icon beside a
 * localized label. The icon textures are assigned from outside, and the GUI skin comes from the
 * base menu class.
 */
using UnityEngine;

public class HowToPlayMenuUpgrades : HowToPlayPage
{
	public Texture2D starIcon;
	public Texture2D mousePlusMinusIcon;
	public Texture2D powerIcon;
	public Texture2D energyIcon;
	public Texture2D shieldIcon;

	protected override void OnChildGUI ()
	{
		var h1 = skin.FindStyle("H1");
		var h2 = skin.FindStyle("H2");
		var h3 = skin.FindStyle("H3");

		// The 700-wide area is centred horizontally. Its top is the smaller of the centred
		// position and Screen.height - 580. On a 720-pixel screen that is min(110, 140) = 110. On
		// a 600-pixel screen it is min(50, 20) = 20, which lifts the panel and leaves 80 pixels
		// free below it.
		GUILayout.BeginArea(new Rect((Screen.width - 700)/2, Mathf.Min((Screen.height - 500)/2, Screen.height - 580), 700, 500));

		GUILayout.FlexibleSpace();

		GUILayout.Label(Lang.GetText("Stars"), h1);

		GUILayout.FlexibleSpace();
		GUILayout.Label(Lang.GetText("Gain_one_Star_for_each"), h2);

		// Each of the three star rows pairs the same star icon with one condition that awards a
		// star.
		GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(starIcon, h3, GUILayout.Height(30), GUILayout.Width(30));
			GUILayout.Label(Lang.GetText("Survive_the_level"), h3, GUILayout.Height(30));
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(starIcon, h3, GUILayout.Height(30), GUILayout.Width(30));
			GUILayout.Label(Lang.GetText("Prevent_shield_damage"), h3, GUILayout.Height(30));
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(starIcon, h3, GUILayout.Height(30), GUILayout.Width(30));
			GUILayout.Label(Lang.GetText("Use_fewer_bubbles"), h3, GUILayout.Height(30));
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();
		GUILayout.Label(Lang.GetText("Upgrades"), h1);

		GUILayout.FlexibleSpace();
		GUILayout.Label(Lang.GetText("Controls"), h2);

		// The mouse icon sits in its own vertical group between flexible spaces, so it centres
		// vertically against the three control labels stacked beside it.
		GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				GUILayout.Label(mousePlusMinusIcon, h3);
				GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.BeginVertical();
				GUILayout.Label(Lang.GetText("Left_click_to_give_stars"), h3);
				GUILayout.Label(Lang.GetText("Right_click_to_take_stars"), h3);
				GUILayout.Label(Lang.GetText("Click_Reset"), h3);
			GUILayout.EndVertical();
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();
		GUILayout.Label(Lang.GetText("Uses"), h2);

		// These three rows reuse the fixed 30x30 icon size of the star rows so both lists line up
		// alike.
		GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(powerIcon, h3, GUILayout.Height(30), GUILayout.Width(30));
			GUILayout.Label(Lang.GetText("Unlock_Powers"), h3, GUILayout.Height(30));
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(energyIcon, h3, GUILayout.Height(30), GUILayout.Width(30));
			GUILayout.Label(Lang.GetText("Increase_energy"), h3, GUILayout.Height(30));
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(shieldIcon, h3, GUILayout.Height(30), GUILayout.Width(30));
			GUILayout.Label(Lang.GetText("Strengthen_your_shield"), h3, GUILayout.Height(30));
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}
}
