/*
 * Draws the credits screen as a MenuBase page through OnChildGUI, using the inherited skin's H1 to
 * H4 styles. Section headings come from Lang.GetText keys, so they follow the chosen language,
 * while names are literal labels. FlexibleSpace calls share out the spare vertical and horizontal
 * room between sections. Every Begin call is paired with a matching End; breaking that pairing
 * corrupts the immediate-mode layout.
 */
using UnityEngine;

public class CreditsMenu : MenuBase
{
    protected override void OnChildGUI()
    {
        GUIStyle h1 = skin.FindStyle("H1");
        GUIStyle h2 = skin.FindStyle("H2");
        GUIStyle h3 = skin.FindStyle("H3");
        GUIStyle h4 = skin.FindStyle("H4");

        // A 700-pixel column is centred horizontally, and 84 pixels at the bottom stay free; a
        // 1024-wide screen puts the column at x = 162.
        GUILayout.BeginArea(new Rect((Screen.width - 700) / 2, 0, 700, Screen.height - 84));

        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Programming_Design"), h1);
        GUILayout.Label("Alex Doe", h2);

        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Additional_Assets"), h1);

        // The size tag is rich-text markup inside the label string and shrinks the licence line to
        // size 10.
        GUILayout.Label("<size=10>" + Lang.GetText("Licensed_under") + " Creative Commons: By Attribution 3.0 (creativecommons.org/licenses/by/3.0/)</size>", h4);

        GUILayout.FlexibleSpace();
        // Three columns, each 180 pixels wide, sit in a row 150 pixels tall, with flexible spaces
        // on every side spreading them evenly across the area.
        GUILayout.BeginHorizontal(GUILayout.Height(150));
        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical(GUILayout.Width(180));
        GUILayout.Label(Lang.GetText("Sounds"), h2);
        GUILayout.Label("SoundMaker01", h3);
        GUILayout.Label("AudioFan02", h3);
        GUILayout.Label("NoiseSmith03", h3);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical(GUILayout.Width(180));
        GUILayout.Label(Lang.GetText("Art"), h2);
        GUILayout.Label("<color=Silver>" + Lang.GetText("Skyboxes") + ":</color>", h4);
        GUILayout.Label("Jordan \"Jay\" Example", h3);
        GUILayout.Label("<color=Silver>" + Lang.GetText("Medusa_Nebula") + ":</color>", h4);
        GUILayout.Label("SkyPainter04", h3);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical(GUILayout.Width(180));
        GUILayout.Label(Lang.GetText("Music"), h2);
        GUILayout.Label("TuneWriter05", h3);
        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Fonts"), h2);
        GUILayout.Label("Typodermic Fonts", h3);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Label(Lang.GetText("Asset_Sources"), h1);

        GUILayout.BeginHorizontal();
        GUILayout.Label("OpenGameArt.org", h3);
        GUILayout.Label("FreeSound.org", h3);
        GUILayout.Label("FontGal.com", h3);
        GUILayout.Label("WikiMedia.org", h3);
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();
        GUILayout.Label(Lang.GetText("Special_Thanks"), h1);
        GUILayout.Label("Casey Sample", h3);

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // Pressing the button hands a fixed web address to Application.OpenURL, which opens it
        // outside the game.
        if (GUILayout.Button(Lang.GetText("Give_Feedback"), GUILayout.Height(60)))
        {
            Application.OpenURL("http://feedback.example/");
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.EndArea();
    }
}
