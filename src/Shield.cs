/*
 * Absorbs bubbles reaching the player's end, one point each, and reports an overflow to GameBoard
 * once empty. Points regenerate when the ShieldRegen upgrade is owned, and MaxShield raises the
 * maximum. The tint eases toward a colour picked by the remaining fraction.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
	public GameObject gameBoardGO;

	GameBoard gameBoard;
	
	float _lastRegen;
	
	int _maxShield;
	int _shieldStrength;

	bool _dead;
	
	Color _targetColor;
	Color _criticalColor = new Color(.8f, .2f, .2f, .2f);
	Color _fullColor = new Color(.5f, .5f, .5f, .2f);
	
	public int ShieldStrength {
		get { return _shieldStrength; }
		private set {
			// Clamped to 0.._maxShield, so _maxShield must be set first; with a maximum of 4, two
			// points tint halfway from critical red to full grey, and zero fades to clear.
			_shieldStrength = Mathf.Clamp(value, 0, _maxShield);
			
			_targetColor = Color.clear;
			if (_shieldStrength > 0) {
				_targetColor = Color.Lerp(_criticalColor, _fullColor, (float)_shieldStrength / _maxShield);
			}
		}
	}

	public bool TookDamage { get; private set; }
	
	// Use this for initialization
	void Start ()
	{
		gameBoard = gameBoardGO.GetComponent<GameBoard>();
		
		Reset();
		
		_lastRegen = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!_dead) {
			var level = PlayerPrefs.GetInt("ShieldRegen", 0);
			if (level > 0) {
				// Each upgrade level cuts five seconds from 60: level 2 regains a point every 50
				// s.
				float timeNeeded = 60 - (5 * level);
				if (Time.time - _lastRegen > timeNeeded) {
					ShieldStrength += 1;
					_lastRegen = Time.time;
				}
			}
		}

		renderer.material.mainTextureOffset += 
			new Vector2(-Time.deltaTime / 50f, 0);

		renderer.material.SetColor("_TintColor", 
		                           Color.Lerp(renderer.material.GetColor("_TintColor"), _targetColor, 5f * Time.deltaTime));

	}
	
	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Bubble") {
			var bubble = other.GetComponent<Bubble>();
			if (!bubble.IsFalling && !bubble.IsDieing()) {
				if (ShieldStrength > 0) {
					audio.Play ();
					ShieldStrength--;
					TookDamage = true;
					bubble.Explode();
					// White flash that the tint easing in Update fades back.
					renderer.material.SetColor("_TintColor", new Color(1f, 1f, 1f, .9f));
				}
				else {
					if (!gameBoard.IsLevelEnded()) {

						// Stops regeneration until Reset.
						_dead = true;
						gameBoard.BubbleOverflow();
					}
				}
			}
		}
	}
	
	public void Reset ()
	{
		_maxShield = 4 + (1 * PlayerPrefs.GetInt("MaxShield", 0));
		ShieldStrength = _maxShield;
		TookDamage = false;

		_dead = false;
	}

}
