/*
 * Runs the in-game heads-up display: power buttons, an optional energy bar, a pull-bubbles button,
 * a pause button and a shot counter. Awake subscribes to each child PowerButton's click and to the
 * energy bar's change event. Clicking a power toggles it, moves its cost into or out of the bar's
 * pending energy, and recomputes which buttons are unlocked and affordable. CurrentPowers is a
 * flag set shared by the buttons and the Rocket, Wild and Bomb properties, and any change to it
 * raises PowersChanged. The pull-bubbles state is captured during OnGUI and published in Update.
 */
using UnityEngine;

public class HudMenu : MenuBase
{
	public Texture2D mouseLockedTexture;
	public Texture2D mouseUnlockedTexture;
	public Texture2D pauseIcon;
	public Texture2D pullBubblesIcon;

	public event System.Action<bool> PullBubblesChanged;
	public event System.Action<PowerFlags> PowersChanged;

	private PowerButton[] _powerButtons;

	private bool _showHud = true;
	private bool _pullBubblesOn;
	private bool _pullBubblesOnThisFrame;

	private PowerFlags _currentPowers;

	private PauseMenu _pauseMenu;
	
	private EnergyBar _energyBar;

	private int _bubblesShot;

	/// <summary>
	/// The event is raised only when the value actually changes. Listeners therefore see
	/// transitions, not the assignment made every frame in Update.
	/// </summary>
	public bool PullBubblesOn {
		get {
			return _pullBubblesOn;
		}
		set {
			if (_pullBubblesOn != value) {
				_pullBubblesOn = value;
				PullBubblesChanged(_pullBubblesOn);
			}
		}
	}

	public bool Paused {
		get {
			return _pauseMenu.Paused;
		}
		private set {
			_pauseMenu.Paused = value;
		}
	}

	public PowerFlags CurrentPowers
	{
		get {
			return _currentPowers;
		}
		set {
			if (_currentPowers != value) {
				_currentPowers = value;
				PowersChanged(_currentPowers);
			}
		}
	}

	public bool Rocket
	{
		get {
			return (CurrentPowers & PowerFlags.Rocket) != 0;
		}
		set {
			if (value)
			{
				CurrentPowers |= PowerFlags.Rocket;
			}
			else
			{
				CurrentPowers &= ~PowerFlags.Rocket;
			}
		}
	}

	private bool Wild
	{
		get {
			return (CurrentPowers & PowerFlags.Wild) != 0;
		}
		set {
			if (value)
			{
				CurrentPowers |= PowerFlags.Wild;
			}
			else
			{
				CurrentPowers &= ~PowerFlags.Wild;
			}
		}
	}

	private bool Bomb
	{
		get {
			return (CurrentPowers & PowerFlags.Bomb) != 0;
		}
		set {
			if (value)
			{
				CurrentPowers |= PowerFlags.Bomb;
			}
			else
			{
				CurrentPowers &= ~PowerFlags.Bomb;
			}
		}
	}

	public void UpdateBubblesShot(int value)
	{
		_bubblesShot = value;
	}

	protected override void Awake ()
	{
		base.Awake ();
		
		_powerButtons = GetComponentsInChildren<PowerButton>();
		foreach (var pb in _powerButtons) {
			pb.Clicked += this.PowerButtonClicked;
		}

		_energyBar = GameObject.Find("EnergyBar").GetComponent<EnergyBar>();
		_energyBar.EnergyChanged += RefreshPowers;
		
		_pauseMenu = GameObject.Find("PauseMenu").GetComponent<PauseMenu>();
	}

	private void Update()
	{
		// Pausing with the key needs only PauseEnabled. Unpausing with the key also requires the
		// pause menu component to be enabled.
		if (_pauseMenu.PauseEnabled && Input.GetButtonDown("Pause") ) {
			if (!Paused) {
				Paused = true;
			} else if(_pauseMenu.enabled) {
				Paused = false;
			}
		}

		// RepeatButton returns true only while held, so this publishes the hold state captured in
		// the last OnGUI pass. OnGUI forces it false while paused.
		PullBubblesOn = _pullBubblesOnThisFrame;
	}

	protected override void OnChildGUI ()
	{
		// Power buttons are drawn in a 180x80 group at the bottom left. Only buttons whose flag
		// the upgrades menu reports as unlocked are rendered.
		GUI.BeginGroup(new Rect(0, Screen.height - 60 - 20, 180, 80));
		foreach (var pb in _powerButtons) {
			if (UpgradesMenu.IsUnlocked(pb.powerFlag)) {
				pb.Render();
			}
		}
		GUI.EndGroup();

		// The energy bar is drawn only when the stored "EnergyBar" preference is non-zero.
		if (PlayerPrefs.GetInt("EnergyBar", 0) != 0)
		{
			GUI.BeginGroup(new Rect(0, Screen.height - 20, 180, 20));
			_energyBar.Render();
			GUI.EndGroup();
		}

		if (!_pauseMenu.Paused)
		{
			GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
			GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal();
					GUILayout.FlexibleSpace();
						Texture2D texture;
						if (Screen.lockCursor) {
							texture = mouseLockedTexture;
						} else {
							texture = mouseUnlockedTexture;
						}
						GUILayout.Label(texture, GUILayout.Height(40));
						_pullBubblesOnThisFrame = GUILayout.RepeatButton(new GUIContent(pullBubblesIcon, string.Format("{0} <c>", Lang.GetText("Pull_Bubbles_Down"))), skin.FindStyle("ButtonThin"), GUILayout.Height(40));
					if (GUILayout.Button(new GUIContent(pauseIcon, string.Format("{0} <p>", Lang.GetText("Pause"))), skin.FindStyle("ButtonThin"), GUILayout.Height(40)) && _pauseMenu.PauseEnabled) {

						Paused = !Paused;
					}
				GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		} else {
			_pullBubblesOnThisFrame = false;
		}

		// Shows shots fired against the level's bubble limit, for example "12/30".
		GUI.Label(new Rect(0, Screen.height - 20, Screen.width, 20), string.Format("{0}/{1}", _bubblesShot, Level.Current.BubbleLimit()));
	}

	private void PowerButtonClicked(PowerButton powerButton) {

		// an active power is always clickable to give the energy back
		if (powerButton.Active || (powerButton.Unlocked && powerButton.EnoughEnergy)) {
			
			_energyBar.PendingEnergy -= PowerCost(powerButton.Active, powerButton.powerFlag);

			powerButton.Active = !powerButton.Active;

		}
		
		// The flag is synced to the button's state whether or not the toggle happened.
		if (powerButton.Active) {
			CurrentPowers |= powerButton.powerFlag;
		} else {
			CurrentPowers &= ~powerButton.powerFlag;
		}

		RefreshPowers();
	}

	public void RefreshPowers() {
		foreach(var pb in _powerButtons)
		{
			// XOR flips only this button's flag. For an inactive Bomb with Rocket active, this
			// gives Rocket|Bomb, the set that would result from turning Bomb on. For an active
			// button, it gives the set without that button.
			var otherPowersActive = CurrentPowers ^ pb.powerFlag;
			pb.Unlocked = UpgradesMenu.IsUnlocked(otherPowersActive);
			// An active button compares against its negative refund, so it remains affordable
			// while pending energy is at least minus that amount.
			pb.EnoughEnergy = _energyBar.PendingEnergy >= PowerCost(pb.Active, pb.powerFlag);
		}
	}

	public void ResetPowers() {
		CurrentPowers = PowerFlags.None;
		foreach(var pb in _powerButtons)
		{
			pb.Active = false;
		}
		RefreshPowers();
	}

	private int NumPowersActive () {
		var result = 0;
		if (Rocket) result++;
		if (Wild) result++;
		if (Bomb) result++;
		return result;
	}

	/// <summary>
	/// Each power already active lowers the next one's cost by 50 per "ComboMaster" level. At level
	/// 2 with one power active, the cost is 1000 - 1*2*50 = 900.
	/// </summary>
	private int StackedPowerCost (int n)
	{
		var stackFactor = PlayerPrefs.GetInt("ComboMaster", 0);
		return 1000 - n*stackFactor*50;
	}
	
	private int PowerCost(bool active, PowerFlags power)
	{
		var numPowersActive = NumPowersActive();
		
		// no stacking cost - 1000
		// stacking cost for sets 1, 2, and 3
		// stacking cost upgrade - (level 0-3) stack cost 1 - 0 50 100 150
		
		// example
		// if 1 active, and adding another new, then value = stackedPowerCost(1)
		
		var result = 0;
		// For an active power, the count already includes that power. Using n - 1 prices it as if
		// the other active powers were the only ones: with two active, a removal uses
		// StackedPowerCost(1).
		if (active) {
			result = StackedPowerCost(numPowersActive - 1);
		} else {
			result = StackedPowerCost(numPowersActive);
		}
		
		// wild cost upgrade
		if (power == PowerFlags.Wild) {
			// Wild is 50 cheaper per "WildCost" level. The discount is applied before the sign
			// flip, so a refund shrinks by the same amount.
			result -= 50*PlayerPrefs.GetInt("WildCost", 0);
		}

		// refund if active
		if (active)
			result = -result;
		
		return result;
	}
}
