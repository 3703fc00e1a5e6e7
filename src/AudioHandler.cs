/*
 * Cycles the game's sound through three mute levels (nothing muted, music muted, everything muted)
 * and keeps the choice between sessions. The Mute setter is the one place that stores the level in
 * PlayerPrefs under "Mute" and applies it. It either zeroes AudioListener's global volume or
 * silences only the main camera's AudioSource, which carries the music. Awake restores the stored
 * level, and both the "Mute" input button and the GUI button from Render step it forward through
 * AdvanceMuteState.
 */
using UnityEngine;

public class AudioHandler : MonoBehaviour
{
    public enum MuteState
    {
        None,
        Music,
        All
    }
    private MuteState _muteState;

    public GUISkin skin;
    private float _savedVolume;
    private float _savedMusicVolume;

    public Texture2D[] icons = new Texture2D[3];

    public MuteState Mute
    {
        get { return _muteState; }
        set 
        { 
            _muteState = value;
            PlayerPrefs.SetInt("Mute", (int)_muteState);
            PlayerPrefs.Save();

            if (_muteState == MuteState.All)
            {
                AudioListener.volume = 0;
            }
            else if (_muteState == MuteState.Music)
            {
                AudioListener.volume = _savedVolume;
                Camera.main.audio.volume = 0;
            }
            else
            {
                AudioListener.volume = _savedVolume;
                Camera.main.audio.volume = _savedMusicVolume;
            }
        }
    }

    private void Awake()
    {
        _savedVolume = 1;
        _savedMusicVolume = 1;
        Mute = (MuteState)PlayerPrefs.GetInt("Mute", 0);
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (Input.GetButtonDown("Mute"))
        {
            AdvanceMuteState();
        }
    }

    public void Render(int height)
    {
        // The icon array is indexed by the mute value, so it needs one texture per state, in enum
        // order.
        GUIContent muteContent = new GUIContent(icons[(int)Mute], Lang.GetText("Mute") + " <m>");

        if (GUILayout.Button(muteContent, skin.FindStyle("ButtonThin"), GUILayout.Height(height)))
        {
            AdvanceMuteState();
        }
    }

    private void AdvanceMuteState()
    {
        // Modulo 3 wraps All (2) back to None (0), so this relies on the enum keeping exactly
        // three members in this order.
        Mute = (MuteState)(((int)Mute + 1) % 3);
    }

    public void Play()
    {
        Camera.main.audio.Play();
    }

    public void Stop()
    {
        Camera.main.audio.Stop();
    }
}
