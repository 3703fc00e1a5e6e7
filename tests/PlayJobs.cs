/*
 * Plays levels in the game scene through typed commands and checks the bubbles, launcher aim,
 * energy, powers, pausing, cursor lock, level end and scenery. Each test starts a Game, in editor
 * mode where it needs the shortcut keys, reaches a level with Play, and then reads positions and
 * components of scene objects found by name or tag. EditorHelpers shows those keys doing nothing
 * outside editor mode.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 11-19, 21 and 22: playing a level in the game scene.</summary>
public class PlayJobs
{
    /// <summary>
    /// Depth of the Walls object. A smaller value means the board has moved nearer the launcher end
    /// at z 0.5.
    /// </summary>
    private static float WallsZ { get { return GameObject.Find("Walls").transform.position.z; } }

    [Fact]
    public void PlayALevel()
    {
        using (var game = new Game())
        {
            game.Play(1);
            var bubbles = Game.Bubbles();
            // Level 1 holds 20 * 10 + 2 bubbles. The first factor grows with the level (21 for
            // level 2, 37 for level 11) while the 2 stays.
            Assert.Equal(20 * 10 + 2, bubbles.Count);
            Assert.Equal(new[] { 0, 1, 2 }, bubbles.Select(b => b.ColorIndex).Distinct().OrderBy(i => i));
            Assert.True(UnityEngine.Screen.lockCursor);
            // A straight shot lands on the board and links to what it touches.
            float walls = WallsZ;
            // One straight shot moves the counter to 1/30 and brings the walls nearer. The new
            // bubble joins the board more than 17.5 nearer than the walls' depth.
            game.Run("key Space", "wait 1");
            Assert.True(game.Shows("1/30"));
            Assert.True(WallsZ < walls);
            Assert.Contains(Game.Bubbles(), b => b.transform.position.z < WallsZ - 17.5f && b.GetComponents<Joint>().Length > 0);
            // Aimed at a front bubble of its own colour that has a neighbour of that colour, the shot
            // makes a set that explodes.
            game.Run("wait 1");
            // The loaded shot waits at (0, 0, 0.5). The board is every bubble beyond z 10 with two
            // or more joints, and its front row lies within 0.1 of the smallest z.
            var current = Game.Bubbles().First(b => Vector3.Distance(b.transform.position, new Vector3(0, 0, 0.5f)) < 0.1f);
            var board = Game.Bubbles().Where(b => b.transform.position.z > 10 && b.GetComponents<Joint>().Length > 1).ToList();
            float front = board.Min(b => b.transform.position.z);
            var target = board.First(b => b.transform.position.z < front + 0.1f && b.ColorIndex == current.ColorIndex
                && board.Any(n => n != b && n.ColorIndex == b.ColorIndex && Vector3.Distance(n.transform.position, b.transform.position) < 1.1f));
            // The aim angle is taken in degrees from the shot's place at z 0.5. It is divided by
            // 0.4 because each mouse unit turns the launcher 0.4 degrees.
            double angle = System.Math.Atan2(target.transform.position.x, target.transform.position.z - 0.5f) * Mathf.Rad2Deg;
            game.Run("mouse " + (angle / 0.4).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0", "key Mouse0", "wait 2");
            int exploded = Game.Bubbles().Count(b => b.IsDieing());
            Assert.True(exploded >= 3);
            // Each exploded bubble gives 15 energy, so 3 bubbles would give 45.
            Assert.Equal(15 * exploded, Game.Find<EnergyBar>("EnergyBar").Energy);
            var launcher = GameObject.Find("Launcher").transform;
            game.Run("hold D 4");
            // D held 4 s gives 80 degrees. LeftArrow held 6 s ends at 280, which is −80 in
            // eulerAngles' 0 to 360 range.
            Assert.Equal(80, launcher.rotation.eulerAngles.y, 1);
            game.Run("hold LeftArrow 6");
            Assert.Equal(280, launcher.rotation.eulerAngles.y, 1);
            game.Run("mouse 30 0");
            // 30 mouse units at 0.4 degrees each add 12, taking the launcher from 280 to 292.
            Assert.Equal(292, launcher.rotation.eulerAngles.y, 1);
            // Aimed at the left wall, the shot bounces back toward the middle and joins the board.
            var shot = Game.Bubbles().First(b => Vector3.Distance(b.transform.position, new Vector3(0, 0, 0.5f)) < 0.1f);
            var xs = new System.Collections.Generic.List<float>();
            game.Run("key Space");
            // Steps of 0.05 s, at most 40 of them (2 s), until the shot gets a joint, recording
            // its x after each step.
            for (int i = 0; i < 40 && shot.GetComponents<Joint>().Length == 0; i++)
            {
                game.Run("wait 0.05");
                xs.Add(shot.transform.position.x);
            }
            // The leftmost x marks the bounce: it must lie below −4.5, and the shot must later
            // come back more than 2 toward the middle.
            int atWall = xs.IndexOf(xs.Min());
            Assert.True(xs[atWall] < -4.5f && xs.Skip(atWall).Max() > xs[atWall] + 2);
            Assert.NotEmpty(shot.GetComponents<Joint>());
        }
    }

    [Fact]
    public void WinALevel()
    {
        using (var game = new Game(true))
        {
            // In editor mode Alpha0 ends the level as won. Level 1 gets three stars and level 2
            // unlocks with none.
            game.Play(1).Run("key Alpha0", "wait 3");
            Assert.True(game.Shows("Level 1 Complete"));
            Assert.Equal(3, game.Screen.Count(c => c.Image == "Star"));
            Assert.Equal(new[] { 3, 0 }, new[] { Level.Stars(1), Level.Stars(2) });
            Assert.True(Level.Unlocked(2));
            game.Run("key Space", "wait 3");
            Assert.Equal(2, Level.Current.Index);
            Assert.Equal(21 * 10 + 2, Game.Bubbles().Count);
            // Winning level 2 and pressing R replays it rather than moving on, with its counter
            // back at 0/31.
            game.Run("key Alpha0", "wait 3", "key R", "wait 3");
            Assert.Equal(2, Level.Current.Index);
            Assert.True(game.Shows("0/31"));
            game.Run("key Alpha0", "wait 3", "click Main Menu", "wait 0.1");
            Assert.Equal(1, Engine.LoadedScene);
        }
    }

    [Fact]
    public void WinningEntersANewSector()
    {
        using (var game = new Game(true))
        {
            game.Play(30).Run("key Alpha0", "wait 3");
            Assert.True(game.Shows("New Sector Reached") && game.Shows("Click to Unlock"));
            // Substring(10) drops the "BubbleIcon" prefix and Substring(6) drops the "Bubble"
            // prefix of the textures. That lets the icons offered on unlocking be compared with
            // the bubble colours on level 31.
            var icons = game.Screen.Where(c => c.Image.StartsWith("BubbleIcon")).Select(c => c.Image.Substring(10)).OrderBy(c => c);
            game.Run("click Andomeda");
            Assert.True(game.Shows("New Sector Unlocked"));
            game.Run("key Space", "wait 3");
            Assert.Equal(31, Level.Current.Index);
            Assert.Equal(icons, Game.Bubbles().Select(b => b.renderer.material.mainTexture.name.Substring(6)).Distinct().OrderBy(c => c));
        }
    }

    [Fact]
    public void LoseALevel()
    {
        // MaxShield=1 gives a shield strength of 5.
        using (var game = new Game(false, null, "MaxShield=1"))
        {
            game.Play(1);
            var shield = Game.Find<Shield>("Shield");
            Assert.Equal(5, shield.ShieldStrength);
            // Once the shield is down to 0 the level fails, all three stars are gray and level 2
            // stays locked.
            game.Run("hold C 8", "wait 1");
            Assert.True(shield.TookDamage);
            Assert.Equal(0, shield.ShieldStrength);
            Assert.True(game.Shows("Level 1 Failed"));
            Assert.Equal(3, game.Screen.Count(c => c.Image == "StarGray"));
            Assert.False(Level.Unlocked(2));
        }
    }

    [Fact]
    public void Powers()
    {
        // Full energy here is 2500. Choosing Rocket leaves 1500 pending, and clicking its icon
        // again returns to 2500. A Bomb shot spends 1000, leaving 1500. After a refill, Wild with
        // Bomb leaves 500.
        using (var game = new Game(true, null, "EnergyBar=1", "MaxEnergy=3", "Rocket=1", "Wild=1", "Bomb=1", "WildBomb=1"))
        {
            game.Play(1).Run("key Alpha4");
            var energy = Game.Find<EnergyBar>("EnergyBar");
            var hud = Game.Find<HudMenu>("HudMenu");
            game.Run("key Alpha1");
            Assert.Equal(PowerFlags.Rocket, hud.CurrentPowers);
            Assert.Equal(1500, energy.PendingEnergy);
            game.Run("key Alpha2");
            // With Rocket chosen, Alpha2 leaves the choice unchanged and the Wild icon is drawn in
            // the Locked style.
            Assert.Equal(PowerFlags.Rocket, hud.CurrentPowers);
            Assert.Contains(game.Screen, c => c.Image == "WildIcon" && c.Style == "Locked");
            float landing = GameObject.Find("Arrow").transform.position.z;
            // Holding S brings the arrow's landing point nearer.
            game.Run("hold S 1");
            Assert.True(GameObject.Find("Arrow").transform.position.z < landing);
            game.Run("click RocketIcon");
            Assert.Equal(2500, energy.PendingEnergy);
            game.Run("key Alpha3", "key Space", "wait 2");
            Assert.Equal(1500, energy.Energy);
            Assert.True(Game.Bubbles().Count(b => b.IsDieing()) >= 3);
            game.Run("wait 1", "key Alpha4", "key Alpha2", "key Alpha3");
            Assert.Equal(PowerFlags.Wild | PowerFlags.Bomb, hud.CurrentPowers);
            Assert.Equal(500, energy.PendingEnergy);
        }
    }

    [Fact]
    public void EnergyBarShowsOnceBought()
    {
        using (var game = new Game())
        {
            game.Play(1);
            Assert.False(game.Shows("EnergyFrame"));
        }
        using (var game = new Game(false, null, "EnergyBar=1", "MaxEnergy=1", "StartingEnergy=2", "EnergyRegen=3"))
        {
            game.Play(1, 0.1f);
            // Play waits only 0.1 s so the starting 300 is read before it grows. After 2 s more it
            // reads 306, 3 per second.
            Assert.True(game.Shows("300/1500"));
            game.Run("wait 2");
            Assert.True(game.Shows("306/1500"));
        }
    }

    [Fact]
    public void PullBubblesDown()
    {
        using (var game = new Game())
        {
            game.Play(1);
            float walls = WallsZ;
            // Holding the pull for 1.2 s brings the walls at least 2 nearer. Once it is released
            // they move less than 0.5 in a second.
            game.Run("hold PullBubbles 1.2");
            Assert.True(walls - WallsZ >= 2);
            walls = WallsZ;
            game.Run("wait 1");
            Assert.True(walls - WallsZ < 0.5f);
        }
    }

    [Fact]
    public void Pause()
    {
        using (var game = new Game())
        {
            // Pausing stops time and frees the cursor. Space pressed while paused fires nothing:
            // the walls stay put and the counter stays at 0/30.
            game.Play(1).Run("key P", "wait 1");
            Assert.Equal(0, Time.timeScale);
            Assert.False(UnityEngine.Screen.lockCursor);
            Assert.Equal(new[] { "Resume", "Restart", "Select Level", "Main Menu" }, game.Screen.Where(c => c.Kind == "Button" && c.Text != string.Empty).Select(c => c.Text));
            float walls = WallsZ;
            game.Run("key Space", "wait 1");
            Assert.Equal(walls, WallsZ);
            Assert.True(game.Shows("0/30"));
            game.Run("click Resume", "wait 1");
            Assert.Equal(1, Time.timeScale);
            Assert.True(UnityEngine.Screen.lockCursor);
            // PauseIcon opens the same menu, whose Select Level shows the sector list. After Back
            // and P, the game runs at timeScale 1.
            game.Run("click PauseIcon", "wait 1", "click Select Level", "wait 1");
            Assert.True(game.Shows("Milky Way"));
            game.Run("click Back", "wait 1", "key P", "wait 1");
            Assert.Equal(1, Time.timeScale);
        }
    }

    [Fact]
    public void CursorLock()
    {
        using (var game = new Game())
        {
            // With the cursor freed by Mouse1, Mouse0 does not shoot.
            game.Play(1).Run("key Mouse1");
            Assert.False(UnityEngine.Screen.lockCursor);
            Assert.True(game.Shows("MouseFree"));
            game.Run("key Mouse0", "wait 1");
            Assert.True(game.Shows("0/30"));
            game.Run("key Mouse1");
            Assert.True(UnityEngine.Screen.lockCursor);
            Assert.True(game.Shows("MouseLocked"));
        }
    }

    [Fact]
    public void TrialEnd()
    {
        using (var game = new Game())
        {
            // Level 11 opens on the trial end: its board is built (37 * 10 + 2 bubbles), but time
            // is stopped and the pause icon is gone.
            game.Play(11);
            Assert.Equal(37 * 10 + 2, Game.Bubbles().Count);
            Assert.True(game.Shows("Demo Complete") && !game.Shows("PauseIcon"));
            Assert.Equal(0, Time.timeScale);
            // Space, P and Mouse1 neither resume play nor shoot. The store line is the last one
            // printed, and no bubble has been shot.
            game.Run("key Space", "key P", "key Mouse1", "wait 1");
            Assert.Equal("open http://store.example/full-version", game.Printed.Last());
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(0, Game.Find<Launcher>("Launcher").BubblesShot);
            // R from the trial end loads level 10 fresh, at 0/45.
            game.Run("click Give Feedback", "key R", "wait 1");
            Assert.Equal("open http://feedback.example/", game.Printed.Last());
            Assert.Equal(10, Level.Current.Index);
            Assert.True(game.Shows("0/45") && !game.Shows("Demo Complete"));
            Game.Find<LevelEndMenu>("LevelEndMenu");
            // Leaving by Main Menu loads the menu scene and restores timeScale 1.
            game.Play(11).Run("click Main Menu", "wait 0.1");
            Assert.Equal(1, Engine.LoadedScene);
            Assert.Equal(1, Time.timeScale);
        }
    }

    [Fact]
    public void Scenery()
    {
        using (var game = new Game())
        {
            game.Menu();
            var camera = GameObject.Find("Main Camera").transform;
            // On the main menu the camera keeps turning.
            var turned = camera.rotation;
            game.Run("wait 1");
            Assert.True(camera.rotation != turned);
            // Level 31 uses Skybox2 and, 9 s in, has the camera at height 15. The scene dump names
            // the skybox and lists each bubble by name and tag with its texture.
            game.Play(31, 9);
            Assert.Equal("Skybox2", RenderSettings.skybox.name);
            game.Run("scene");
            Assert.Contains(game.Printed, l => l.StartsWith("skybox Skybox2, cursor"));
            Assert.Contains(game.Printed, l => l.StartsWith("Bubble [Bubble] (") && l.EndsWith(") BubbleYellow"));
            camera = GameObject.Find("Main Camera").transform;
            Assert.Equal(15, camera.position.y, 3);
            // Level 1, 13 s in, has the camera at (0, 9, −6) and uses Skybox1.
            game.Play(1, 13);
            camera = GameObject.Find("Main Camera").transform;
            Assert.Equal(new[] { 0f, 9f, -6f }, new[] { camera.position.x, camera.position.y, camera.position.z });
            Assert.Equal("Skybox1", RenderSettings.skybox.name);
        }
    }

    [Fact]
    public void EditorHelpers()
    {
        using (var game = new Game(false, null, "EnergyBar=1"))
        {
            // Outside editor mode the shortcut keys change nothing (still 202 bubbles and 0/1000),
            // and Orion stays shut, so the Milky Way list is still up.
            game.Play(1).Run("key Alpha0", "key Equals", "key Alpha4", "key P", "wait 1", "click Select Level", "wait 1", "click Orion", "wait 1");
            Assert.Equal(202, Game.Bubbles().Count);
            Assert.True(game.Shows("0/1000") && !game.Shows("Programming") && !game.Shows("Orion\n"));
            Assert.True(game.Shows("Milky Way"));
        }
        using (var game = new Game(true, null, "EnergyBar=1"))
        {
            // In editor mode Equals then Minus leave 2000/1500, past the top of the bar, and
            // Alpha4 sets it to 1500/1500.
            game.Play(1).Run("key Equals", "key Minus");
            Assert.True(game.Shows("2000/1500"));
            game.Run("key Alpha4");
            Assert.True(game.Shows("1500/1500"));
            game.Run("key P", "wait 1", "click Select Level", "wait 1", "click Orion", "wait 1");
            // Orion's level 61 opens by its place in Screen, found with FindIndex.
            game.Run("click " + game.Screen.FindIndex(c => c.Text == "61"), "wait 0.1");
            Assert.Equal(61, Level.Current.Index);
            // All Stars on the upgrades screen brings the total to 450/450.
            game.Play(1).Run("key Alpha0", "wait 3", "click Upgrades", "wait 1", "click All Stars");
            Assert.True(game.Shows("450/450"));
        }
    }
}
