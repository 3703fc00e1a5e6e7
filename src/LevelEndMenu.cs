/*
 * Shows the result screen after a level: a success or failure title, three stars that grow in one
 * after another with a sound, the shots used against the limit, and a hint for a missing star.
 * Callers set BubblesShot, ShieldTookDamage, StarsEarned, FirstEnable and NextLevelNewlyUnlocked
 * before the menu is enabled. OnEnabled reads these values to decide whether to animate and
 * whether to show a clickable panel for a newly reached sector. The lower half shows either that
 * panel or buttons to restart, continue, pick a level, open upgrades or return to the main menu.
 * Both restart and next end by raising PlaySelected.
 */
using System;
using UnityEngine;

public class LevelEndMenu : MenuBase
{
	public int menuSceneIndex = 1;
	public Texture starTexture;
	public Texture starGrayTexture;
	
	public Texture lockTexture;

	public AudioClip fireballSound;

	private UpgradesMenu _upgradesMenu;
	private SectorSelect _sectorSelectMenu;
	
	private bool _showUnlockSector;
	private bool _sectorLocked;
	private float _hideSectorUnlockedTime;
	private string _sectorName;
	private Texture2D _sectorImage;
	private Texture2D[] _bubbleColorIcons;
	private int _numUpgradesAvailable;
	
	private bool _starAnimationEnabled;
	private float _enabledTime;
	private int fireballCount;
	
	public event Action PlaySelected;

	public int BubblesShot { get; set; }
	public bool ShieldTookDamage { get; set; }
	public int StarsEarned { get; set; }
	public bool FirstEnable { get; set; }
	public bool NextLevelNewlyUnlocked { get; set; }

	protected override void Awake ()
	{
		base.Awake ();
		
		_upgradesMenu = GameObject.Find("UpgradesMenu").GetComponent<UpgradesMenu>();
		_sectorSelectMenu = GameObject.Find("SectorSelect").GetComponent<SectorSelect>();
		// Icon order matters here. The sector panel draws entries 0 to NumColors()-2 as old colors
		// and entry NumColors()-1 as the new color, so this layout covers at most seven colors.
		_bubbleColorIcons = new Texture2D[7];
		_bubbleColorIcons[0] = Resources.Load<Texture2D>("BubbleIconRed");
		_bubbleColorIcons[1] = Resources.Load<Texture2D>("BubbleIconGreen");
		_bubbleColorIcons[2] = Resources.Load<Texture2D>("BubbleIconBlue");
		_bubbleColorIcons[3] = Resources.Load<Texture2D>("BubbleIconYellow");
		_bubbleColorIcons[4] = Resources.Load<Texture2D>("BubbleIconCyan");
		_bubbleColorIcons[5] = Resources.Load<Texture2D>("BubbleIconMagenta");
		_bubbleColorIcons[6] = Resources.Load<Texture2D>("BubbleIconOrange");
	}

	protected override void OnEnabled ()
	{
		base.OnEnabled();

		// The sector panel appears only on the first enable after a win that newly unlocks a level
		// in a higher sector, so replays and returns from a submenu never show it again.
		_showUnlockSector = FirstEnable && NextLevelNewlyUnlocked && StarsEarned > 0 && Level.Current.NumSector() < Level.Next.NumSector() && Level.Next.Stars() == 0;
		// The panel starts locked on every enable and unlocks only when it is clicked during this
		// showing.
		_sectorLocked = true;
		if (_showUnlockSector) {
			_sectorName = Level.Next.SectorName();
			_sectorImage = Level.Next.SectorImage();
		}

		// Resetting the counter lets each earned star's sound play again on this enable.
		fireballCount = 0;

		_numUpgradesAvailable = _upgradesMenu.NumAvailable();

		// Only the first enable after a level ends animates the stars. Later enables, such as
		// coming back from the upgrades menu, draw the stars at full size.
		if (FirstEnable) {
			FirstEnable = false;
			_starAnimationEnabled = true;
		} else {
			_starAnimationEnabled = false;
		}

		_enabledTime = Time.realtimeSinceStartup;
	}
	
	private void Update()
	{
		// Keyboard shortcuts mirror the buttons. NextLevel does nothing while the next level is
		// still locked.
		if (Input.GetKeyDown(KeyCode.R)) {
			Restart();
		} else if (Input.GetButtonDown("Launch")) {
			NextLevel();
		}
	}
	
	protected override void OnChildGUI ()
	{
		int stars = StarsEarned;
		bool success = stars > 0;
		
		string completeStatus;

		if (success) {
			completeStatus = Lang.GetText("Level_Complete");
		} else {
			completeStatus = Lang.GetText("Level_Failed");
		}
		
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height/2));
		GUILayout.BeginVertical();
		
		GUILayout.FlexibleSpace();
		
		// Both localized titles are format strings that receive the level index.
		GUILayout.Label(string.Format(completeStatus, Level.Current.Index), skin.FindStyle("H1"));
		
		GUILayout.BeginHorizontal(GUILayout.Height(128));

			GUILayout.FlexibleSpace();

			for (int i = 0; i < 3; i++) {
				Texture animStar = starTexture;
				float progress = 1;
				if (_starAnimationEnabled) {
					// Star i grows from zero to full height between 0.25 + 0.5i and 0.75 + 0.5i
					// seconds after enable, so star 0 grows from 0.25 to 0.75 seconds and star 1
					// from 0.75 to 1.25 seconds. The tiny lower clamp keeps a star's height above
					// zero before it starts, and the sound check below stays false until growth
					// begins.
					progress = Mathf.Clamp((Time.realtimeSinceStartup - _enabledTime)*2 - 0.5f - i, 0.000001f, 1);
				}
				// Stars beyond StarsEarned are drawn gray and play no sound. An earned star plays
				// the sound once, when its growth starts, because fireballCount then moves past
				// its index.
				if (i > StarsEarned - 1) {
					animStar = starGrayTexture;
				} else if (_starAnimationEnabled && progress > 0.000001 && i >= fireballCount) {
					fireballCount++;
					audio.PlayOneShot(fireballSound);
				} 

				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
					GUILayout.Label(animStar, new GUILayoutOption[]{ GUILayout.Width(128), GUILayout.Height(128*progress) });
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();

			}
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20);
		
		int limit = Level.Current.BubbleLimit();
		GUILayout.Label(string.Format("{0}: {1}/{2}", Lang.GetText("Bubbles_Shot"), BubblesShot, limit), skin.FindStyle("H3"));
		
		// The hint appears only for partial wins. Shield damage takes priority over exceeding the
		// limit, and an empty label is drawn when neither applies.
		if (stars > 0 && stars < 3)
		{
			string detailedPrompt = string.Empty;
			if (ShieldTookDamage)
			{
				detailedPrompt = Lang.GetText("Prevent_shield_damage_for_star");
			} else if (BubblesShot > limit)
			{
				detailedPrompt = string.Format(Lang.GetText("Use_fewer_bubbles_for_star"), limit);
			}
			GUILayout.Label(detailedPrompt, skin.FindStyle("H3"));
		}
		
		GUILayout.Space(20);
		
		GUILayout.EndVertical();
		GUILayout.EndArea();

		// Once the sector is unlocked, the panel stays for three seconds and then gives way to the
		// buttons.
		if (!_sectorLocked && Time.time > _hideSectorUnlockedTime) {
			_showUnlockSector = false;
		}
		
		if (_showUnlockSector)
		{
			GUI.BeginGroup(new Rect(0, Screen.height/2, Screen.width, Screen.height/2));

			if (_sectorLocked) {
				GUI.Label(new Rect(0, 0, Screen.width, 30), Lang.GetText("New_Sector_Reached"), skin.FindStyle("H1"));
				GUI.Label(new Rect(0, 30, Screen.width, 30), Lang.GetText("Click to Unlock"), skin.FindStyle("H2"));
			} else {
				GUI.Label(new Rect(0, 0, Screen.width, 30), Lang.GetText("New_Sector_Unlocked"), skin.FindStyle("H1"));
			}

			GUI.BeginGroup(new Rect((Screen.width - 200)/2, 60, 200, 200));
			GUI.Label(new Rect(8, 8, 184, 184), _sectorImage);
			GUIStyle lockStyle;
			if (_sectorLocked) {
				lockStyle = new GUIStyle(skin.FindStyle("Locked"));
			} else {
				lockStyle = new GUIStyle(skin.FindStyle("Ready"));
			}
			lockStyle.fontSize = 28;
			lockStyle.padding = new RectOffset(12, 12, 12, 12);
			// A click has effect only while locked. It starts the three-second timer and plays the
			// attached audio source's clip.
			if (GUI.Button(new Rect(0, 0, 200, 200), _sectorName, lockStyle) && _sectorLocked) {
				_sectorLocked = false;
				_hideSectorUnlockedTime = Time.time + 3;
				audio.Play();
			}
			if (_sectorLocked) {
				GUI.contentColor = Color.white;
			} else { 
				// The lock's alpha is (remaining - 1) / 2. It is fully opaque at the click, when 3
				// seconds remain, and fades to clear when 1 second remains. Lerp clamps the value,
				// so the lock stays invisible for the final second.
				GUI.contentColor = Color.Lerp(Color.clear, Color.white, (_hideSectorUnlockedTime - Time.time - 1)/2.0f);
			}
			GUI.Label(new Rect(0, 78, 200, 50), lockTexture);
			GUI.contentColor = Color.white;

			GUI.Label(new Rect(0, 125, 200, 30), Lang.GetText("New_Color"), skin.FindStyle("H2"));
			// Old colors are spread across 180 pixels, and the row, including the larger 40-pixel
			// new icon, is centred in 200 pixels. With 3 colors: numOldColors is 2, margin is
			// 180/4 = 45, and startCell is (200 - 130)/2 = 35. Old icons land at 35 and 80, and
			// the new icon at 125.
			int numOldColors = Level.Next.NumColors() - 1;
			int cellSize = 24;
			int margin = 180/(numOldColors + 2);
			int startCell = (200 - (numOldColors*margin + 40)) / 2;
			for (int i=0; i<numOldColors; ++i)
			{
				GUI.Label(new Rect(startCell + margin*i, 156, cellSize, cellSize), _bubbleColorIcons[i]);
			}
			GUI.Label(new Rect(startCell + margin*numOldColors, 148, 40, 40), _bubbleColorIcons[numOldColors]);

			GUI.EndGroup();
			
			GUI.EndGroup();
		}
		else
		{
			GUILayout.BeginArea(new Rect(0, Screen.height/2, Screen.width, Screen.height/2));
			GUILayout.BeginVertical();
			
			int buttonWidth = 180;
			int buttonHeight = 60;
			
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
					if (GUILayout.Button(string.Format("{0}\n<r>", Lang.GetText("Restart")), GUILayout.MaxWidth(buttonWidth), GUILayout.MinHeight(buttonHeight))) {
						Restart();
					}
					
					// Because of the short-circuit, the Next button is not drawn at all while the
					// next level is locked.
					if (Level.Unlocked(Level.Next) && GUILayout.Button(string.Format("{0}\n<{1}>", Lang.GetText("Next"), Lang.GetText("space")), GUILayout.MaxWidth(buttonWidth), GUILayout.MinHeight(buttonHeight))) {
						NextLevel();
					}
					
				GUI.contentColor = Color.white;
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
					if (GUILayout.Button(Lang.GetText("Select_Level"), GUILayout.MaxWidth(buttonWidth), GUILayout.MinHeight(buttonHeight))) {
						// Setting this first makes backing out of sector select return to this
						// screen.
						_sectorSelectMenu.backMenuObject = gameObject;
						SwapMenu(_sectorSelectMenu);
					}
					
					string upgradeLabel;
					// A non-zero count of available upgrades is appended in yellow rich text.
					if (_numUpgradesAvailable == 0) {
						upgradeLabel = Lang.GetText("Upgrades");
					} else {
						upgradeLabel = string.Format("{0} <color=#ffff00>{1}</color>", Lang.GetText("Upgrades"), _numUpgradesAvailable);
					}
					if (GUILayout.Button(upgradeLabel, GUILayout.MaxWidth(buttonWidth), GUILayout.MinHeight(buttonHeight))) {
						SwapMenu(_upgradesMenu);
					}
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
					if (GUILayout.Button(Lang.GetText("Main_Menu"), GUILayout.MaxWidth(buttonWidth), GUILayout.MinHeight(buttonHeight))) {
						Application.LoadLevel(menuSceneIndex);
					}
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}
	
	private void Restart()
	{
		PlaySelected();
	}
	
	private void NextLevel()
	{
		// NextLevel advances the current level only when the next one is unlocked. Restart then
		// raises PlaySelected, so its listener starts the level that is now current.
		if (Level.Unlocked(Level.Next))
		{
			Level.AdvanceCurrent();
			Restart();
		}
	}
}
