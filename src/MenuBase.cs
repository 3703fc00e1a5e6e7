/*
 * Base for the sliding menus: each menu is a MonoBehaviour whose transform position is used as a
 * pixel offset for its GUI. SwapMenu slides the current menu off one side and the target in from
 * the other. Enable and Disable record a start position and time, and LateUpdate interpolates
 * toward the centre or the off-screen point. While enabled, OnGUI draws the subclass content, an
 * optional Back button and any tooltip. In edit mode the debug flag decides whether the menu sits
 * visible or hidden.
 */
using UnityEngine;


[ExecuteInEditMode]
public abstract class MenuBase : MonoBehaviour
{
    /// <summary>
    /// Side of the screen the menu rests on while hidden, and so the side it slides in from.
    /// </summary>
    public enum Direction
    {
        Left = 0,
        Right = 1,
        Up = 2,
        Down = 3,
    }

    public GUISkin skin;

    public Direction slideDirection = Direction.Right;

    private Vector3 _offScreenPosition;

    /// <summary>
    /// True when no slide is in progress. Escape-to-back is accepted only while this is true.
    /// </summary>
    protected bool _done = true;

    public float moveTime = 0.5f;
    private Vector3 _moveStartPos;
    private float _moveStartTime;
    private bool _entering = true;

    public bool debug = false;

    public GameObject backMenuObject;
    /// <summary>
    /// Resolved from backMenuObject each time the menu is enabled; when it is non-null, a Back
    /// button appears and Escape works.
    /// </summary>
    protected MenuBase backMenu = null;

    private AudioClip _transitionSound;

    private Vector2 scrollPosition = Vector2.zero;

    private LanguagePicker _languagePicker = null;

    protected abstract void OnChildGUI();

    protected virtual void Awake()
    {
        // In play mode every menu starts disabled and parked off-screen until something calls
        // Enable.
        enabled = !UnityEngine.Application.isPlaying;
        RefreshOffscreenPosition();
        transform.localPosition = _offScreenPosition;
        _transitionSound = Resources.Load<AudioClip>("MenuTransition");
        _languagePicker = new LanguagePicker();
    }

    private void Start()
    {
        if (!Application.isPlaying)
        {
            if (debug)
            {
                Enable(true);
            }
            else
            {
                Disable(true);
            }
        }
    }

    public void OnGUI()
    {
        GUI.skin = skin;
        var p = transform.position;
        // The group is offset by the transform's position, so moving the transform during a slide
        // moves all the drawn controls with it.
        GUI.BeginGroup(new Rect(p.x, p.y, Screen.width, Screen.height));
        OnChildGUI();
        GUI.EndGroup();

        GUI.skin = skin;
        if (backMenu != null)
        {
            var p2 = transform.position;
            GUILayout.BeginArea(new Rect(p2.x, p2.y, Screen.width, Screen.height));
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // Flexible space above and to the left places the Back button at the bottom-right
            // corner.
            if (GUILayout.Button(Lang.GetText("Back"), skin.FindStyle("ButtonThin"), GUILayout.Height(40)))
            {
                SwapMenu(backMenu);
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }

        if (GUI.tooltip != string.Empty)
        {
            Vector2 mousePos = Event.current.mousePosition;
            float width = 200f;
            float height = Mathf.Min(GUI.skin.box.CalcHeight(new GUIContent(GUI.tooltip), width), 600f);
            float spacing = 30f;
            // Places the tooltip 30 pixels right of the cursor, centred on it vertically. With the
            // cursor at x 700 on an 800-wide screen, x is 730, which overflows, so x becomes 730 -
            // 260 = 470 and the box ends 30 pixels left of the cursor.
            Rect r = new Rect(mousePos.x + spacing, Mathf.Max(mousePos.y - height / 2f, 0f), width, height);
            if (r.x + r.width > Screen.width)
            {
                r.x -= (r.width + (spacing * 2f));
            }
            r.y = Mathf.Min(r.y, (Screen.height - r.height));
            GUI.Box(r, GUI.tooltip);
        }

        if (Application.isEditor)
        {
            if (_languagePicker == null)
            {
                _languagePicker = new LanguagePicker();
            }

            _languagePicker.RenderButton(40);
            _languagePicker.RenderPicker();
        }
    }

    public void SwapMenu(GameObject go)
    {
        SwapMenu(go.GetComponent<MenuBase>());
    }

    public void SwapMenu(MenuBase menu)
    {
        if (menu)
        {
            // The current menu leaves toward the side opposite the one the target enters from. If
            // the target slides in from the right, this menu exits to the left.
            switch (menu.slideDirection)
            {
                case Direction.Left:
                    slideDirection = Direction.Right;
                    break;
                case Direction.Up:
                    slideDirection = Direction.Down;
                    break;
                case Direction.Right:
                    slideDirection = Direction.Left;
                    break;
                case Direction.Down:
                    slideDirection = Direction.Up;
                    break;
            }

            // Disable recomputes the off-screen point from the slideDirection just set; the target
            // then starts its slide from wherever its transform currently sits.
            Disable();
            menu.Enable();
        }
        else
        {
            Debug.Log("Connot swap to null menu.");
        }
    }

    public void Enable(bool instant = false)
    {
        enabled = true;
        if (instant)
        {
            transform.localPosition = Vector3.zero;
        }
        else
        {
            _done = false;
            _entering = true;
            _moveStartTime = Time.realtimeSinceStartup;
            _moveStartPos = transform.localPosition;
        }

        if (backMenuObject)
        {
            // Looked up again on every enable, so a backMenuObject assigned just before a swap
            // takes effect (PauseMenu relies on this).
            backMenu = backMenuObject.GetComponent<MenuBase>();
        }
        OnEnabled();

        if (UnityEngine.Application.isPlaying)
        {
            // Plays the second AudioSource on the main camera; only in play mode.
            Camera.main.GetComponents<AudioSource>()[1].Play();
        }
    }

    protected virtual void OnEnabled()

    {
    }

    public void Disable(bool instant = false)
    {
        RefreshOffscreenPosition();

        if (instant)
        {
            transform.localPosition = _offScreenPosition;
            enabled = false;
        }
        else
        {
            _done = false;
            _entering = false;
            _moveStartTime = Time.realtimeSinceStartup;
            _moveStartPos = transform.localPosition;
        }
    }

    private void LateUpdate()
    {
        // With the component running in edit mode, this pins the menu each frame to centred or
        // off-screen according to debug.
        if (!Application.isPlaying)
        {
            if (debug)
            {
                Enable(true);
            }
            else
            {
                Disable(true);
            }
        }

        if (_done && backMenu != null && Input.GetKeyDown(KeyCode.Escape))
        {
            SwapMenu(backMenu);
        }

        if (!_done)
        {
            // Slide progress from 0 to 1, using real time so slides still run while timeScale is
            // 0. With moveTime 0.5, 0.25 seconds in gives 0.5, halfway.
            float moveDiff = (Time.realtimeSinceStartup - _moveStartTime) / moveTime;

            if (moveDiff >= 1f)
            {
                moveDiff = 1f;
                _done = true;
                // A menu that is leaving disables itself only when its slide ends, so it keeps
                // drawing while it moves out.
                if (!_entering)
                {
                    enabled = false;
                }
            }

            if (_entering)
            {
                transform.localPosition = Vector3.Lerp(_moveStartPos, Vector3.zero, moveDiff);
            }
            else
            {
                transform.localPosition = Vector3.Lerp(_moveStartPos, _offScreenPosition, moveDiff);
            }
        }
    }

    private void RefreshOffscreenPosition()
    {
        // Uses the current screen size, so the point is recomputed before each exit rather than
        // only once.
        switch (slideDirection)
        {
            case Direction.Down:
                _offScreenPosition = new Vector3(0, Screen.height, 0);
                break;
            case Direction.Up:
                _offScreenPosition = new Vector3(0, -Screen.height, 0);
                break;
            case Direction.Right:
                _offScreenPosition = new Vector3(Screen.width, 0, 0);
                break;
            case Direction.Left:
                _offScreenPosition = new Vector3(-Screen.width, 0, 0);
                break;
        }
    }
}
