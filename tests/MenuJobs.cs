/*
 * Drives the player through the logo, the main menu and the menu's screens, and checks what they
 * show and store. Each test opens a Game seeded with preferences written as "key=value" strings.
 * It then runs typed commands such as "click", "key" and "wait", and reads the result back from
 * the drawn controls, the printed lines, PlayerPrefs and the engine's static state. Disposing the
 * Game deletes its preferences file and fails the test if a script threw, so each using block
 * starts fresh.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1-10 and 20: the splash and what the main menu offers.</summary>
public class MenuJobs
{
    [Fact]
    public void Splash()
    {
        using (var game = new Game())
        {
            // The logo lasts between 2.9 and 3.1 seconds. After 2.9 s scene 0 is still loaded with
            // the cursor hidden, and 0.2 s later scene 1 has taken over and shows the cursor.
            game.Run("wait 2.9");
            Assert.Equal(0, Engine.LoadedScene);
            Assert.False(UnityEngine.Screen.showCursor);
            game.Run("wait 0.2");
            Assert.Equal(1, Engine.LoadedScene);
            Assert.True(UnityEngine.Screen.showCursor);
        }
        using (var game = new Game())
        {
            // A mouse press cuts the logo short, and the only lines printed are the two scene
            // loads, in that order.
            game.Run("key Mouse0");
            Assert.Equal(new[] { "scene Logo", "scene MainMenu" }, game.Printed);
        }
    }

    [Fact]
    public void PlayFromTheMainMenu()
    {
        using (var game = new Game(false, null, "Level 1=3", "Level 2=1", "Level 3=0", "Level 4=2", "Level 6=1"))
        {
            game.Menu().Run("click Play Level 4");
            Assert.True(game.Shows("Do you know how to play?"));
            // Answering the prompt stores SkipHowToPlayPrompt as 1, so the same Play button later
            // goes straight to the game scene on level 4 with no prompt.
            game.Run("click 3");
            Assert.Equal(1, PlayerPrefs.GetInt("SkipHowToPlayPrompt"));
            game.Run("click How to Play", "wait 1");
            Assert.True(game.Shows("Free or lock the mouse cursor"));
            game.Run("click Back", "wait 1", "click Play Level 4", "wait 0.1");
            Assert.Equal("scene GameScene", game.Printed.Last());
            Assert.Equal(4, Level.Current.Index);
        }
    }

    [Fact]
    public void LevelSelect()
    {
        using (var game = new Game(false, null, "Level 1=3", "Level 2=2", "Level 3=0", "Level 31=1"))
        {
            game.Menu().Run("click Select Level", "wait 1");
            // The 6 in the second figure equals the stars stored across the four levels, 3+2+0+1.
            Assert.Equal(new[] { "3/150", "6/450", "2/30", "5/90", "1/30", "1/90" }, game.Screen.Where(c => c.Text.Contains("/")).Select(c => c.Text).Take(6));
            Assert.Equal(3, game.Screen.Count(c => c.Image == "Lock"));
            game.Run("click Milky Way", "wait 1");
            // Three star images per level: level 1's three, level 2's two plus one gray, and level
            // 3's three gray give five Star followed by four StarGray.
            var grid = game.Screen.Where(c => c.Kind == "DrawTexture").Take(9).Select(c => c.Image);
            Assert.Equal(new[] { "Star", "Star", "Star", "Star", "Star", "StarGray", "StarGray", "StarGray", "StarGray" }, grid);
            Assert.Equal("Lock", game.Screen[14].Image);
            // A number after click is read as a place in Screen, as EditorHelpers builds it with
            // FindIndex. Clicking control 13, just before the Lock image at 14, leaves scene 1
            // loaded.
            game.Run("click 13", "wait 0.1");
            Assert.Equal(1, Engine.LoadedScene);
            game.Run("key Escape", "wait 1", "click Back", "wait 1");
            Assert.True(game.Shows("Play Level 3"));
            // Control 5 of the Milky Way grid opens level 2 in scene 2.
            game.Run("click Select Level", "wait 1", "click Milky Way", "wait 1", "click 5", "wait 0.1");
            Assert.Equal(2, Engine.LoadedScene);
            Assert.Equal(2, Level.Current.Index);
        }
    }

    [Fact]
    public void Upgrades()
    {
        using (var game = new Game(false, null, "Level 1=3", "Level 2=3"))
        {
            game.Menu();
            Assert.True(game.Shows("Upgrades <color=#ffff00>2</color>"));
            // Before EnergyBar is bought, MaxEnergy's tooltip lists EnergyBar as a requirement in
            // red.
            game.Run("click Upgrades", "wait 1", "hover MaxEnergy");
            Assert.Contains("Requires:\n<color=red>Energy Bar</color>", game.Screen.Last(c => c.Kind == "Box").Text);
            // Buying EnergyBar once and MaxEnergy twice spends 4 of the 6 points, leaving 2/6.
            game.Run("click EnergyBar", "click MaxEnergy", "click MaxEnergy");
            Assert.Equal(new[] { 1, 2 }, new[] { PlayerPrefs.GetInt("EnergyBar"), PlayerPrefs.GetInt("MaxEnergy") });
            Assert.True(game.Shows("2/6"));
            // EnergyBar is right-clicked first, while MaxEnergy still stands at 2, and it keeps
            // its level. MaxEnergy then drops to 1 and 2 points come back, giving 4/6.
            game.Run("rclick EnergyBar", "rclick MaxEnergy");
            Assert.Equal(new[] { 1, 1 }, new[] { PlayerPrefs.GetInt("EnergyBar"), PlayerPrefs.GetInt("MaxEnergy") });
            Assert.True(game.Shows("4/6"));
            // Reset takes both upgrades to 0 and returns all 6 points.
            game.Run("click Reset");
            Assert.Equal(new[] { 0, 0 }, new[] { PlayerPrefs.GetInt("EnergyBar"), PlayerPrefs.GetInt("MaxEnergy") });
            Assert.True(game.Shows("6/6"));
        }
    }

    [Fact]
    public void HowToPlay()
    {
        using (var game = new Game())
        {
            game.Menu().Run("click How to Play", "wait 1");
            // The first page has no Previous button and the third has no Next.
            Assert.True(game.Shows("Controls") && !game.Shows("Previous"));
            game.Run("click Next", "wait 1");
            Assert.True(game.Shows("Get Energy") && game.Shows("Previous"));
            game.Run("click Next", "wait 1");
            Assert.True(game.Shows("Gain one star for each") && !game.Shows("Next"));
            game.Run("click Previous", "wait 1");
            Assert.True(game.Shows("Get Energy"));
            // Leaving and reopening How to Play starts again from the first page.
            game.Run("click Back", "wait 1", "click How to Play", "wait 1");
            Assert.True(game.Shows("Free or lock the mouse cursor") && !game.Shows("Get Energy"));
        }
    }

    [Fact]
    public void Credits()
    {
        using (var game = new Game())
        {
            game.Menu().Run("click Credits", "wait 1");
            Assert.True(game.Shows("Programming & Design"));
            game.Run("click Give Feedback");
            Assert.Equal("open http://feedback.example/", game.Printed.Last());
            // The control named "Back" in full wins over "Give Feedback", which only holds it.
            game.Run("click Back", "wait 1");
            Assert.True(game.Shows("Play Level 1"));
        }
    }

    [Fact]
    public void ClearData()
    {
        // Language=6 makes the menu German, so the buttons are clicked by their German labels.
        using (var game = new Game(false, null, "Level 1=3", "Level 2=0", "Mute=2", "EnergyBar=1", "Language=6"))
        {
            game.Menu().Run("click Daten löschen");
            Assert.True(game.Shows("Alle Spielerdaten löschen?"));
            game.Run("click Nein");
            Assert.True(game.Shows("Verbesserungen <color"));
            game.Run("click Daten löschen", "click Ja");
            // Clearing keeps only the Mute and Level 1 keys of these five. Mute keeps its 2, level
            // 1 reads 0 stars, and the text stays German although the Language key is gone.
            Assert.Equal(new[] { "Mute", "Level 1" }, new[] { "Mute", "Level 1", "Level 2", "EnergyBar", "Language" }.Where(PlayerPrefs.HasKey));
            Assert.Equal(new[] { 2, 0 }, new[] { PlayerPrefs.GetInt("Mute"), Level.Stars(1) });
            Assert.True(game.Shows("Level 1 spielen"));
            // The upgrades label is now plain, with no coloured part after it.
            Assert.Contains(game.Screen, c => c.Text == "Verbesserungen");
        }
    }

    [Fact]
    public void Language()
    {
        // With no Language key the menu follows the UI culture, here French. The culture is put
        // back in finally so that later tests do not start in French.
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            using (var game = new Game())
            {
                game.Menu();
                Assert.True(game.Shows("Jouer le niveau 1"));
                game.Run("click fr");
                // The fr button opens the language choice, drawn as ten SelectionGrid controls.
                Assert.Equal(10, game.Screen.Count(c => c.Kind == "SelectionGrid"));
                game.Run("click de");
                Assert.True(game.Shows("Level 1 spielen") && game.Shows("Daten löschen"));
                // German survives a restart, so the choice is stored among the preferences that
                // Restart saves.
                game.Restart();
                game.Menu();
                Assert.True(game.Shows("Level 1 spielen"));
            }
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void Sound()
    {
        using (var game = new Game())
        {
            // The first Mute silences only the music (camera source at 0, listener at 1), and M
            // goes on to silence all. That state survives a restart. One more Mute from the pause
            // menu brings both volumes back to 1 and stores Mute as 0.
            game.Menu().Run("click Mute");
            Assert.Equal(new[] { 1f, 0f }, new[] { AudioListener.volume, Camera.main.audio.volume });
            Assert.True(game.Shows("MusicMuted"));
            game.Run("key M");
            Assert.Equal(0f, AudioListener.volume);
            game.Restart();
            game.Menu();
            Assert.True(game.Shows("AllMuted"));
            game.Play(1).Run("key P", "wait 1", "click Mute");
            Assert.Equal(new[] { 1f, 1f }, new[] { AudioListener.volume, Camera.main.audio.volume });
            Assert.Equal(0, PlayerPrefs.GetInt("Mute"));
        }
    }

    [Fact]
    public void FullVersionAndQuit()
    {
        using (var game = new Game())
        {
            game.Menu().Run("click Get Full Version", "click Quit");
            // Skip(2) passes over the two scene lines printed by the logo and the menu, as Splash
            // shows.
            Assert.Equal(new[] { "open http://bit.ly/TFeoy4", "quit" }, game.Printed.Skip(2));
            Assert.True(Engine.HasQuit);
        }
    }

    [Fact]
    public void LinkButton()
    {
        using (var game = new Game())
        {
            game.Menu().Run("click More Games");
            Assert.Equal("open http://games.example.com", game.Printed.Last());
        }
    }
}
