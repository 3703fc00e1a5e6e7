/*
 * Tracks the player's energy as two values: Energy, and PendingEnergy, which follows every change
 * to Energy but can also be set on its own. Both are clamped between zero and a maximum that Reset
 * derives from saved upgrade levels. CommitPendingEnergy copies the pending value into Energy by
 * writing the field directly, so no clamp or EnergyChanged event happens. Update eases two float
 * copies toward the values, applies saved per-second regeneration, and offers editor-only debug
 * keys. Render draws the bar from the eased copies.
 */
using System;
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public Texture2D EnergyTexture;
    public Texture2D EnergyLowTexture;
    public Texture2D EnergyUsedTexture;
    public Texture2D EnergyFrameTexture;
    
    public event Action EnergyChanged;

    private int _maxEnergy;

    private float _lastRegen;
    
    private int MaxEnergy
    {
        set { _maxEnergy = value; }
        get { return _maxEnergy; }
    }
    
    private int _energy;
    
    public int Energy
    {
        get { return _energy; }
        set
        {
            var energy = Mathf.Clamp(value, 0, _maxEnergy);
            
            // The clamped change, not the requested one, is added to pending, so pending keeps its
            // gap below Energy. Example: max 800, Energy 600, pending 400; Energy += 300 gives
            // Energy 800 and pending 600.
            PendingEnergy += energy - _energy;
            
            _energy = energy;

            if (EnergyChanged != null)
            {
                EnergyChanged();
            }
        }
    }

    private int _pendingEnergy;

    public int PendingEnergy
    {
        get { return _pendingEnergy; }
        set { _pendingEnergy = Mathf.Clamp(value, 0, _maxEnergy); }
    }

    private float _animatedEnergy;
    private float _animatedPendingEnergy;

    private void Awake()
    {
        Reset();
    }

    private void Start()
    {
        _lastRegen = Time.time;
    }
    
    public void Render()
    {
        const float width = 180.0f;
        const float height = 20.0f;
        const float padding = 4.0f;

        const float bh = height - 2 * padding;
        const float bw = width - 2 * padding;
        
        // The inner bar is 172 by 12 pixels. With MaxEnergy 2000 and an eased Energy of 1000, the
        // energy width is 86. A zero maximum gives zero widths instead of dividing by zero.
        var energyWidth = MaxEnergy == 0 ? 0 : (bw * _animatedEnergy / MaxEnergy);
        var pendingWidth = MaxEnergy == 0 ? 0 : (bw * _animatedPendingEnergy / MaxEnergy);
        
        GUI.DrawTexture(new Rect(0, 0, width, height), EnergyFrameTexture);
        GUI.BeginGroup(new Rect(padding, padding, bw, bh));
        // The strip between the pending and energy widths shows energy that Energy still counts
        // but PendingEnergy does not.
        GUI.DrawTexture(new Rect(pendingWidth, 0, energyWidth - pendingWidth, bh), EnergyUsedTexture);
        var tex = EnergyTexture;
        // The low texture is chosen by a fixed threshold of 1000 pending energy, not by a fraction
        // of the maximum.
        if (PendingEnergy < 1000) { tex = EnergyLowTexture; }
        GUI.DrawTexture(new Rect(0, 0, pendingWidth, bh), tex);
        GUI.Label(new Rect(0, 0, bw, bh), string.Format("{0}/{1}", PendingEnergy, MaxEnergy)); 
        GUI.EndGroup();
    }

    private void Update()
    {
        AnimateEnergyBar(ref _animatedEnergy, Energy);
        AnimateEnergyBar(ref _animatedPendingEnergy, PendingEnergy);

        var regen = PlayerPrefs.GetInt("EnergyRegen", 0);

        // The regeneration rate is read from prefs every frame but applied at most once per
        // second. It goes through the Energy setter, so it is clamped and also raises
        // PendingEnergy.
        if (regen > 0 && Time.time > _lastRegen + 1.0f)
        {
            Energy += regen;

            _lastRegen = Time.time;
        }

        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.Equals))
            {
                MaxEnergy += 1000;
                Energy = MaxEnergy;
            }

            if (Input.GetKeyDown(KeyCode.Minus))
            {
                MaxEnergy = Mathf.Max(0, MaxEnergy - 500);
            }

            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                Energy = MaxEnergy;
            }
        }
    }

    private void AnimateEnergyBar(ref float displayValue, int targetValue)
    {
        if (displayValue != targetValue)
        {
            // Each frame closes 4 * deltaTime of the remaining gap (about 0.067 at 60 fps). The
            // value snaps to the target once within 0.1, because lerping alone never lands
            // exactly.
            displayValue = Mathf.Lerp(displayValue, targetValue, Time.deltaTime * 4.0f);
            if (Math.Abs(displayValue - targetValue) < 0.1f)
            {
                displayValue = targetValue;
            }
        }
    }

    public void CommitPendingEnergy()
    {
        _energy = _pendingEnergy;
    }

    public void Reset()
    {
        var maxEnergyLevel = PlayerPrefs.GetInt("MaxEnergy", 0);
        
        // Each MaxEnergy upgrade level adds 500 to a base of 1000; level 2 gives 2000.
        MaxEnergy = 500 * maxEnergyLevel + 1000;

        var startingEnergyLevel = PlayerPrefs.GetInt("StartingEnergy", 0);

        // Each StartingEnergy level is worth 10% of the maximum: level 3 with max 2000 gives 600.
        // Levels above 10 are clamped to the maximum by the setter.
        Energy = (int) (MaxEnergy * startingEnergyLevel * 0.1f);
        // The setter above moved pending by the change from the old energy, so pending is reset to
        // match here. The eased copies then jump straight to the new values without animating.
        PendingEnergy = Energy;
        
        _animatedEnergy = Energy;
        _animatedPendingEnergy = PendingEnergy;
    }
}
