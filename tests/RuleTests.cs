/*
 * Tests pin down the game rules that other code relies on: level and sector tables, language
 * lookup, board building, matching, falling bubbles, the shield, energy, upgrade unlocks and the
 * trial limit. Most tests open a Game in a using block and drive it with scripted inputs such as
 * "wait", "hold", "key" and "click" through Run. They then read state back through Game.Find,
 * Game.Bubbles, Level and PlayerPrefs. The HitShield helper brings a level to the point where the
 * shield has been hit, and two of the shield tests start from it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void LevelProgress()
    {
        using (var game = new Game())
        {
            Assert.Equal(1, Level.Current.Index);
            Assert.Equal(0, Level.Stars(5));
            // Stars set for a level are read back by Stars, so level 5 shows 2 right after.
            Level.SetStars(5, 2);
            Level.Unlock(5);
            Assert.Equal(2, Level.Stars(5));
            Assert.False(Level.Unlocked(6));
            // Level 6 is given 3 stars through PlayerPrefs and then every pref is wiped, so
            // Stars(6) is expected to fall back to 0.
            PlayerPrefs.SetInt("Level 6", 3);
            PlayerPrefs.DeleteAll();
            Assert.Equal(0, Level.Stars(6));
            // Level 150 is the last one: Next stays at 150, and advancing from it leaves Current
            // at 150.
            Level.Current = new Level(150);
            Assert.Equal(150, Level.Next.Index);
            Level.AdvanceCurrent();
            Assert.Equal(150, Level.Current.Index);
            // Levels 1 and 30 fall in sector 1, 31 starts sector 2, and 150 is in sector 5.
            Assert.Equal(new[] { 1, 1, 2, 5 }, new[] { 1, 30, 31, 150 }.Select(Sector.SectorIndex));
            Assert.Equal(new[] { 3, 7 }, new[] { Sector.NumColors(30), Sector.NumColors(121) });
            Assert.Equal(new[] { "Milky Way", "Andomeda", "Pillars of Creation" }, new[] { 30, 31, 150 }.Select(Sector.SectorName));
            Assert.Equal("OrionCropped", Sector.SectorImage(61).name);
            // Row counts are not monotonic: level 30 has 70 rows while levels 1 and 31 have 20.
            Assert.Equal(new[] { 20, 70, 20 }, new[] { 1, 30, 31 }.Select(i => new Level(i).NumRows()));
            Assert.Equal(new[] { 30, 50 }, new[] { 1, 31 }.Select(i => new Level(i).BubbleLimit()));
            Assert.Equal(0.09f, new Level(1).Speed(), 4);
            Assert.Equal(0.12f, new Level(60).Speed(), 4);
        }
    }

    [Fact]
    public void LanguageTable()
    {
        using (var game = new Game())
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "TestStrings.txt");
            // The table is tab-separated with a key/en/de header, and Only_English has an empty
            // German cell.
            File.WriteAllText(file, "key\ten\tde\nOnly_English\tHello\t\nBoth\tYes\tJa\n");
            try
            {
                int changes = 0;
                // Each language change event adds one to changes, so repeated sets of the same
                // language can be counted.
                Action<Lang.LanguageCode> count = code => changes++;
                Lang.OnLanguageChange += count;
                Lang.AddDictionary("Test", "TestStrings");
                // DE is set twice, but only one change is expected from the pair, so a same-value
                // assignment must not raise the event.
                Lang.selectedLanguage = Lang.LanguageCode.DE;
                Lang.selectedLanguage = Lang.LanguageCode.DE;
                // Lookups fall back in three ways: an empty German cell gives the English text, an
                // unknown key comes back as the key itself, and "Next" still resolves from the
                // main table, so added dictionaries do not replace it.
                Assert.Equal(new[] { "Ja", "Hello", "No_Such_Key", "Weiter" }, new[] { "Both", "Only_English", "No_Such_Key", "Next" }.Select(Lang.GetText));
                Lang.selectedLanguage = Lang.LanguageCode.KO;
                // The count is 2, from the first DE set and the KO set.
                Assert.Equal(2, changes);
                // The test table has no Korean column, so the English text is returned.
                Assert.Equal("Yes", Lang.GetText("Both"));
                // The handler is removed so the static event holds no closure from this test once
                // it ends.
                Lang.OnLanguageChange -= count;
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    [Fact]
    public void EveryKeyHasEveryLanguage()
    {
        var lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Strings.txt"));
        Assert.Equal("key\ten\tzh\tes\tja\tpt\tde\tar\tfr\tru\tko", lines[0]);
        // Every row, the header included, must have exactly 11 non-empty tab-separated cells, one
        // key plus ten languages.
        Assert.All(lines, line => Assert.Equal(11, line.Split('\t').Count(cell => cell != string.Empty)));
        foreach (var key in new[] { "Play_Level", "Level_Complete", "Level_Failed", "Replay_Level_X", "Use_fewer_bubbles_for_star" })
        {
            // Keys whose text takes an argument must keep the {0} placeholder in every
            // translation.
            Assert.All(lines.First(l => l.StartsWith(key + "\t")).Split('\t').Skip(1), text => Assert.Contains("{0}", text));
        }
    }

    [Fact]
    public void BoardPerLevel()
    {
        using (var game = new Game())
        {
            game.Play(121, 1);
            // Only objects past z = 5 are counted as board bubbles, which leaves the launcher's
            // bubble out.
            var board = Game.Bubbles().Where(b => b.transform.position.z > 5).ToList();
            // Level 121 is expected to build 200 bubbles using 7 colours, matching
            // Sector.NumColors(121).
            Assert.Equal(200, board.Count);
            Assert.Equal(7, board.Select(b => b.ColorIndex).Distinct().Count());
            // Joints not linked to another bubble are anchors, and the board has ten each on the
            // top wall and the two side walls.
            var anchors = board.SelectMany(b => b.GetComponents<Joint>()).Select(j => j.connectedBody.name).Where(n => n != "Bubble").ToList();
            Assert.Equal(new[] { 10, 10, 10 }, new[] { "TopWall", "Left", "Right" }.Select(n => anchors.Count(a => a == n)));
            // Bubble-to-bubble joints total 20 * 9 + 19 * 19 = 541.
            Assert.Equal(20 * 9 + 19 * 19, board.Sum(b => b.GetComponents<Joint>().Count(j => j.connectedBody.name == "Bubble")));
            Assert.All(board, b => Assert.False(b.IsFalling));
            // Level 121 is expected to show "Demo Complete" with Time.timeScale at 0, and the
            // board still built.
            Assert.True(game.Shows("Demo Complete"));
            Assert.Equal(0, Time.timeScale);
        }
    }

    [Fact]
    public void MatchingAndFalling()
    {
        using (var game = new Game())
        {
            game.Play(1, 0.1f);
            var board = Game.Bubbles().Where(b => b.transform.position.z > 5).ToList();
            float front = board.Min(b => b.transform.position.z);
            // Picks the board bubble nearest to a given x and z on the plane.
            Func<float, float, Bubble> at = (x, z) => board.OrderBy(b => Vector3.Distance(b.transform.position, new Vector3(x, 0, z))).First();
            var corner = at(-4.25f, front);
            var red = board.First(b => b.ColorIndex != corner.ColorIndex);
            // Plain bubbles of different colours do not match.
            Assert.False(corner.Matches(red));
            corner.Powers = PowerFlags.Wild;
            // Wild makes a bubble match a different colour, and the match holds in both
            // directions.
            Assert.True(corner.Matches(red) && red.Matches(corner));
            corner.Powers = PowerFlags.Wild | PowerFlags.Bomb;
            // Adding Bomb to Wild stops any match, even with the adjacent bubble at x = -3.25.
            Assert.False(corner.Matches(red) || corner.Matches(at(-3.25f, front)));
            corner.Powers = PowerFlags.None;
            Assert.True(corner.Matches(board.First(b => b != corner && b.ColorIndex == corner.ColorIndex)));
            foreach (var neighbour in new[] { at(-4.75f, front + 0.87f), at(-3.75f, front + 0.87f), at(-3.25f, front) })
            {
                // Removing these three neighbours of the corner bubble leaves it with no link to
                // the rest of the board.
                neighbour.Explode();
            }
            game.Run("wait 0.1");
            // After 0.1 s the detached corner falls with all its joints gone, while the bubble at
            // x = -2.25 stays put.
            Assert.True(corner.IsFalling);
            Assert.Empty(corner.GetComponents<Joint>());
            Assert.False(at(-2.25f, front).IsFalling);
            // The energy bar is expected to read 45 after these explosions.
            Assert.Equal(45, Game.Find<EnergyBar>("EnergyBar").Energy);
        }
    }

    [Fact]
    public void LauncherDropsColoursThatLeftTheBoard()
    {
        using (var game = new Game())
        {
            game.Play(1, 1);
            // The loaded bubble is the one within 0.1 of (0, 0, 0.5).
            var launched = Game.Bubbles().First(b => Vector3.Distance(b.transform.position, new Vector3(0, 0, 0.5f)) < 0.1f);
            foreach (var bubble in Game.Bubbles().Where(b => b.ColorIndex == launched.ColorIndex && b.transform.position.z > 5))
            {
                bubble.Explode();
            }
            game.Run("wait 1");
            // Once no board bubble has its colour, the loaded bubble is expected to be dying after
            // one second.
            Assert.True(launched.IsDieing());
            var reloaded = Game.Bubbles().Where(b => Vector3.Distance(b.transform.position, new Vector3(0, 0, 0.5f)) < 0.1f).ToList();
            Assert.Single(reloaded);
            // Exactly one replacement is loaded, and its colour differs from the removed one.
            Assert.NotEqual(launched.ColorIndex, reloaded[0].ColorIndex);
        }
    }

    [Fact]
    public void WallsSpeedUp()
    {
        using (var game = new Game())
        {
            game.Play(1, 5);
            var walls = GameObject.Find("Walls").transform;
            float z = walls.position.z;
            game.Run("wait 1");
            float early = z - walls.position.z;
            game.Run("wait 10");
            z = walls.position.z;
            game.Run("wait 1");
            // Wall travel over the second one-second window must be more than double that of the
            // first, so the walls accelerate over time.
            Assert.True(z - walls.position.z > 2 * early);
        }
    }

    /// <summary>Level 1 with all but that many bubbles of the front row gone, pulled to the shield.</summary>
    private static Shield HitShield(Game game, int left)
    {
        game.Play(1, 0.1f);
        var board = Game.Bubbles().Where(b => b.transform.position.z > 5).ToList();
        float front = board.Min(b => b.transform.position.z);
        // Front-row bubbles are those within 0.1 of the minimum z, and all but the first left of
        // them are exploded.
        foreach (var bubble in board.Where(b => b.transform.position.z < front + 0.1f).Skip(left))
        {
            bubble.Explode();
        }
        var shield = Game.Find<Shield>("Shield");
        // Up to 20 holds of half a second each, at most 10 s in total, stop as soon as the shield
        // reports damage.
        for (int i = 0; i < 20 && !shield.TookDamage; i++)
        {
            game.Run("hold C 0.5");
        }
        return shield;
    }

    [Fact]
    public void StarsKeepTheBest()
    {
        // Runs once with no stored stars and once with 3 stored stars for level 1.
        foreach (int best in new[] { 0, 3 })
        {
            using (var game = new Game(true, null, "Level 1=" + best, "MaxShield=3", "ShieldRegen=3"))
            {
                var shield = HitShield(game, 1);
                Assert.Equal(6, shield.ShieldStrength);
                // After this input the result screen shows 2 stars and the hint that avoiding
                // shield damage earns another.
                game.Run("key Alpha0", "wait 3");
                Assert.Equal(2, game.Screen.Count(c => c.Image == "Star"));
                Assert.True(game.Shows("Prevent shield damage for another star"));
                // The saved count is the better of old and new: best 0 gives 2, best 3 stays 3.
                Assert.Equal(Math.Max(best, 2), Level.Stars(1));
                game.Run("wait 46");
                // Waiting 46 s is expected to raise the strength from 6 to 7.
                Assert.Equal(7, shield.ShieldStrength);
            }
        }
    }

    [Fact]
    public void ShieldDamageThenOverflow()
    {
        using (var game = new Game())
        {
            var shield = HitShield(game, 2);
            // With two front-row bubbles left, the hit leaves strength 2 while play goes on.
            Assert.Equal(2, shield.ShieldStrength);
            Assert.Equal(GameBoard.GameState.Playing, Game.Find<GameBoard>("GameBoard").CurrentState);
            game.Run("hold C 2", "wait 1");
            // Two more seconds of holding C and a one-second wait are expected to end the game as
            // Lost.
            Assert.Equal(GameBoard.GameState.Lost, Game.Find<GameBoard>("GameBoard").CurrentState);
        }
    }

    [Fact]
    public void PowerCostsAndRefunds()
    {
        using (var game = new Game(true, null, "EnergyBar=1", "MaxEnergy=3", "Rocket=1", "Wild=1", "WildRocket=1", "ComboMaster=2", "WildCost=2"))
        {
            game.Play(1).Run("key Alpha4");
            var energy = Game.Find<EnergyBar>("EnergyBar");
            game.Run("key Alpha2");
            // Pending energy changes with each key: 1600, then 700, then 1500, then 2500 after the
            // last Alpha1.
            Assert.Equal(1600, energy.PendingEnergy);
            game.Run("key Alpha1");
            Assert.Equal(700, energy.PendingEnergy);
            game.Run("key Alpha2");
            Assert.Equal(1500, energy.PendingEnergy);
            game.Run("key Alpha3");
            // After Alpha3 only Rocket stays active, and no bomb icon is shown.
            Assert.Equal(PowerFlags.Rocket, Game.Find<HudMenu>("HudMenu").CurrentPowers);
            Assert.False(game.Shows("BombIcon"));
            game.Run("key Alpha1");
            Assert.Equal(2500, energy.PendingEnergy);
        }
        using (var game = new Game())
        {
            PlayerPrefs.SetInt("Rocket", 1);
            PlayerPrefs.SetInt("Wild", 1);
            PlayerPrefs.SetInt("Bomb", 1);
            // No power, or Bomb on its own, counts as unlocked when Bomb is set.
            Assert.True(UpgradesMenu.IsUnlocked(PowerFlags.None) && UpgradesMenu.IsUnlocked(PowerFlags.Bomb));
            // Combining Bomb with Rocket or Wild needs its own combo pref, so these stay locked.
            Assert.False(UpgradesMenu.IsUnlocked(PowerFlags.Rocket | PowerFlags.Bomb) || UpgradesMenu.IsUnlocked(PowerFlags.Wild | PowerFlags.Bomb));
            PlayerPrefs.SetInt("WildRocket", 1);
            Assert.True(UpgradesMenu.IsUnlocked(PowerFlags.Rocket | PowerFlags.Wild));
            Assert.False(UpgradesMenu.IsUnlocked(PowerFlags.Rocket | PowerFlags.Wild | PowerFlags.Bomb));
            PlayerPrefs.SetInt("WildRocketBomb", 1);
            Assert.True(UpgradesMenu.IsUnlocked(PowerFlags.Rocket | PowerFlags.Wild | PowerFlags.Bomb));
            PlayerPrefs.SetInt("Rocket", 0);
            // Clearing Rocket locks the triple again even though WildRocketBomb is set, so a combo
            // also needs its parts.
            Assert.False(UpgradesMenu.IsUnlocked(PowerFlags.Rocket | PowerFlags.Wild | PowerFlags.Bomb));
        }
    }

    [Fact]
    public void UpgradeGates()
    {
        // Levels 1 to 6 each at 3 stars give 18 stars to spend.
        var prefs = Enumerable.Range(1, 6).Select(i => "Level " + i + "=3").Concat(new[] { "EnergyBar=1", "Rocket=1", "Wild=1", "Bomb=1", "WildRocket=1", "RocketBomb=1" }).ToArray();
        using (var game = new Game(false, null, prefs))
        {
            game.Menu().Run("click Upgrades", "wait 1", "click WildRocketBomb", "click ComboMaster");
            // WildRocketBomb stays unbought, while ComboMaster is bought once and the display
            // reads 3/18.
            Assert.Equal(new[] { 0, 1 }, new[] { PlayerPrefs.GetInt("WildRocketBomb"), PlayerPrefs.GetInt("ComboMaster") });
            Assert.True(game.Shows("3/18"));
            game.Run("rclick WildRocket");
            // A right click on WildRocket takes it back to 0.
            Assert.Equal(0, PlayerPrefs.GetInt("WildRocket"));
            game.Run("rclick RocketBomb", "rclick Rocket");
            // Right clicks on RocketBomb and Rocket are refused, and both stay at 1.
            Assert.Equal(new[] { 1, 1 }, new[] { PlayerPrefs.GetInt("RocketBomb"), PlayerPrefs.GetInt("Rocket") });
            game.Run("click ComboMaster", "click ComboMaster", "click MaxShield");
            Assert.Equal(new[] { 2, 1 }, new[] { PlayerPrefs.GetInt("ComboMaster"), PlayerPrefs.GetInt("MaxShield") });
            // ComboMaster reaches level 2 and MaxShield level 1, with the display at 2/18.
            Assert.True(game.Shows("2/18"));
            game.Run("click ShieldRegen");
            // The ShieldRegen purchase is refused and its pref stays 0.
            Assert.Equal(0, PlayerPrefs.GetInt("ShieldRegen"));
        }
    }

    [Fact]
    public void EnergyClampsAndPends()
    {
        using (var game = new Game(false, null, "StartingEnergy=3"))
        {
            game.Play(1, 0.1f);
            var energy = Game.Find<EnergyBar>("EnergyBar");
            // StartingEnergy=3 is expected to start the bar at 300.
            Assert.Equal(300, energy.Energy);
            energy.PendingEnergy -= 200;
            energy.Energy += 800;
            // Energy clamps at 1000, since 300 + 800 would be 1100, and pending reads 800
            // afterwards.
            Assert.Equal(new[] { 1000, 800 }, new[] { energy.Energy, energy.PendingEnergy });
            energy.PendingEnergy += 500;
            // Pending is capped at 1000 as well.
            Assert.Equal(1000, energy.PendingEnergy);
            energy.PendingEnergy = -5;
            energy.CommitPendingEnergy();
            // Committing a negative pending value leaves both energy and pending at 0.
            Assert.Equal(new[] { 0, 0 }, new[] { energy.Energy, energy.PendingEnergy });
        }
    }

    [Fact]
    public void LauncherTilt()
    {
        using (var game = new Game(true, null, "EnergyBar=1", "Rocket=1"))
        {
            game.Play(1).Run("hold W 1");
            var hinge = GameObject.Find("TiltHinge").transform;
            // Holding W with no power selected leaves the hinge untilted.
            Assert.True(hinge.localRotation == Quaternion.identity);
            game.Run("key Alpha4", "key Alpha1");
            // After this selection the hinge rests at 315 degrees, and holding S stops at 273
            // while holding W returns to 315.
            Assert.Equal(315, hinge.localRotation.eulerAngles.x, 1);
            game.Run("hold S 4");
            Assert.Equal(273, hinge.localRotation.eulerAngles.x, 1);
            game.Run("hold W 4");
            Assert.Equal(315, hinge.localRotation.eulerAngles.x, 1);
            game.Run("hold S 0.5", "key Alpha1");
            // Pressing Alpha1 again resets the hinge to no tilt.
            Assert.True(hinge.localRotation == Quaternion.identity);
            game.Run("key Alpha1");
            // Selecting again restores a tilt strictly between the two limits, not either end.
            Assert.InRange(hinge.localRotation.eulerAngles.x, 274, 314);
        }
    }

    [Fact]
    public void TrialLimit()
    {
        using (var game = new Game(true))
        {
            game.Play(10).Run("key Alpha0", "wait 3");
            // Finishing level 10 unlocks level 11.
            Assert.True(Level.Unlocked(11));
            game.Run("key Space", "wait 3");
            Assert.Equal(11, Level.Current.Index);
            // Moving on to level 11 makes it current and shows "Demo Complete".
            Assert.True(game.Shows("Demo Complete"));
            game.Run("click Replay Level 10", "wait 3");
            Assert.Equal(10, Level.Current.Index);
            // Replaying level 10 from that screen makes it current again and hides the message.
            Assert.False(game.Shows("Demo Complete"));
            game.Play(150);
            Assert.True(game.Shows("Demo Complete"));
        }
    }
}
