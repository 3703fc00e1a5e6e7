/*
 * Stores level progress in PlayerPrefs and derives each level's difficulty from where it sits in
 * its sector. The current level index lives under one key, and each level's stars under its own
 * key, whose presence alone marks the level unlocked. Sector lookups go through Sector, whose
 * arrays are filled once by its static constructor.
 */
using System;
using UnityEngine;

public class Level
{
	public const int LEVELS_PER_SECTOR = 30;
	public const int NUM_SECTORS = 5;
	/// <summary>
	/// 150 levels in all; Next never goes past this.
	/// </summary>
	public const int TOTAL_LEVELS = LEVELS_PER_SECTOR * NUM_SECTORS;
	/// <summary>
	/// Rows of unit bubbles packed so each touches two in the row above: the square root of 3, halved.
	/// </summary>
	public const float DISTANCE_BETWEEN_ROWS = 0.8660254f;

	private const string CURRENT_LEVEL_KEY = "Current Level";
	
	public Level(int index)
	{
		Index = index;
	}

	public int Index { get; set; }

	public static Level Current
	{
		get {
			// Defaults to level 1 when nothing is saved; each read builds a fresh Level, so
			// changing its Index persists only once assigned back here.
			var index = PlayerPrefs.GetInt(CURRENT_LEVEL_KEY, 1);
			return new Level(index);
		}
		set {
			PlayerPrefs.SetInt(CURRENT_LEVEL_KEY, value.Index);
			PlayerPrefs.Save();
		}
	}

	public static Level Next
	{
		get {
			// At level 150 this stays 150, so AdvanceCurrent leaves the last level current.
			var index = Math.Min(Current.Index + 1, TOTAL_LEVELS);
			return new Level(index);
		}
	}

	public static void AdvanceCurrent()
	{
		Current = Next;
	}

	private static string Key(Level level) { return Key(level.Index); }
	private static string Key(int index) { return string.Format ("Level {0}", index); }

	public static bool Unlocked(Level level) { return Unlocked(level.Index); }
	public static bool Unlocked(int index) { return PlayerPrefs.HasKey(Key(index)); }

	public static void Unlock(Level level) { Unlock(level.Index); }
	public static void Unlock(int index)
	{
		// Writing 0 only when the key is absent keeps stars already earned; SetStars also unlocks,
		// since it creates the key.
		if (!Unlocked(index)) {
			SetStars(index, 0);
		}
	}

	public static int Stars(Level level) { return Stars(level.Index); }
	public static int Stars(int index)
	{
		var stars = 0;
		// Locked levels report 0 instead of reading a missing key.
		if (Unlocked(index)) {
			stars = PlayerPrefs.GetInt(Key(index));
		}
		return stars;
	}

	public int Stars() { return Stars(Index); }

	public static void SetStars(Level level, int stars) { SetStars(level.Index, stars); }
	public static void SetStars(int index, int stars) {
		PlayerPrefs.SetInt(Key(index), stars);
		PlayerPrefs.Save();
	}

    public int NumSector()
    {
        return Sector.SectorIndex(Index);
    }

    public int NumColors()
    {
        return Sector.NumColors(Index);
    }

    private float SectorRatio()
    {
        // For example, level 45 is in sector 2, so this is 45 - 30 = 15 and the ratio is (15 - 1)
        // / 29, about 0.48.
        int indexInSector = Index - LEVELS_PER_SECTOR * (NumSector() - 1); // 1 to LEVELS_PER_SECTOR
        return Mathf.Lerp(0f, 1f, (indexInSector - 1) / (float)(LEVELS_PER_SECTOR - 1));
    }

    public float Speed()
    {
        int numSector = NumSector();
        // Both ends drop 0.01 per sector: sector 2 runs 0.08 to 0.12, so level 45 gets about
        // 0.099.
        float startingSpeed = 0.1f - 0.01f * numSector;
        float endingSpeed = 0.14f - 0.01f * numSector;
        return Mathf.Lerp(startingSpeed, endingSpeed, SectorRatio());
    }

    public int NumRows()
    {
        // Runs from 20 rows at a sector's first level to 70 at its last; level 45 gives 50 * 0.48
        // + 20, truncated to 44.
        return (int)(50f * SectorRatio() + 20f);
    }

    public int BubbleLimit()
    {
        // Level 45: 44 * 2 + 10 = 98.
        return NumRows() * NumSector() + 10;
    }

    public string SectorName()
    {
        return Sector.SectorName(Index);
    }

    public Texture2D SectorImage()
    {
        return Sector.SectorImage(Index);
    }
}

public class Sector
{
    public Sector()
    {
    }

    private static Texture2D[] _sectorImages;
    private static string[] _sectorNames;

    /// <summary>
    /// Names and textures are matched to sectors by position.
    /// </summary>
    static Sector()
    {
        _sectorNames = new string[] {"Milky Way", "Andomeda", "Orion", "Medusa", "Pillars of Creation"};
        _sectorImages = new Texture2D[] {
            Resources.Load<Texture2D>("MilkyWayCropped"),
            Resources.Load<Texture2D>("AndomedaCropped"),
            Resources.Load<Texture2D>("OrionCropped"),
            Resources.Load<Texture2D>("MedusaCropped"),
            Resources.Load<Texture2D>("PillarsOfCreationCropped"),
        };
    }

    public static int SectorIndex(int levelIndex)
    {
        // Integer division puts levels 1-30 in sector 1, 31-60 in sector 2.
        return (levelIndex - 1) / Level.LEVELS_PER_SECTOR + 1;
    }

    public static int NumColors(int levelIndex)
    {
        return SectorIndex(levelIndex) + 2;
    }

    public static string SectorName(int levelIndex)
    {
        return _sectorNames[SectorIndex(levelIndex) - 1];
    }

    public static Texture2D SectorImage(int levelIndex)
    {
        return _sectorImages[SectorIndex(levelIndex) - 1];
    }
}
