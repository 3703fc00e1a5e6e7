/*
 * Draws one power button with IMGUI and raises Clicked when its key is pressed in Update or when
 * the button is clicked in Render, which must run during an OnGUI pass. Other code sets Unlocked,
 * Active and EnoughEnergy, and those pick the style.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class PowerButton : MonoBehaviour
{
    public PowerFlags powerFlag;

    public Texture2D icon;
    
    public Rect position;

    public KeyCode keyCode;

    public int Index;

    public bool Unlocked { get; set; }
    public bool EnoughEnergy { get; set; }
    public bool Active { get; set; }

    public GUISkin skin;

    public event Action<PowerButton> Clicked;

    private void Update()
    {
        if (Clicked != null && Input.GetKeyDown(keyCode))
        {
            Clicked(this);
        }
    }

    public void Render()
    {
        GUIStyle activeStyle = skin.FindStyle("Ready");
        GUIContent content = new GUIContent(icon);

        // The checks run in order, so Locked beats Active and Active beats NeedEnergy. Ready is
        // kept only when none apply.
        if (!Unlocked)
        {
            activeStyle = skin.FindStyle("Locked");
        }
        else if (Active)
        {
            activeStyle = skin.FindStyle("Active");
        }
        else if (!EnoughEnergy)
        {
            activeStyle = skin.FindStyle("NeedEnergy");
        }

        if (GUI.Button(position, content, activeStyle))
        {
            if (Clicked != null)
            {
                Clicked(this);
            }
        }

        // The index label sits at a fixed 7,36 offset inside the button rect.
        GUI.Label(new Rect(position.x + 7, position.y + 36, 14, 15), Index.ToString());
    }
}
