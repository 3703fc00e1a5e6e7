/*
 * Runs one level of the bubble game. InitLevel destroys leftover bubbles and resets the energy
 * bar, shield, launcher and menus. It then builds a staggered grid of linked bubbles and registers
 * the edge bubbles with the walls. MakeBubble creates bubbles for both the grid and the Launcher,
 * drawing colors only from _currentColors and counting them in _colorCounts; BubbleExploded undoes
 * that bookkeeping and drops a color once its count reaches zero. Update runs the
 * Loading-to-Active timer, the cursor lock toggle and a periodic distance check, and calls
 * LevelComplete when no bubbles remain; LevelComplete or BubbleOverflow then hand off to EndLevel.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameBoard : MonoBehaviour
{

    public const bool IS_BETA = false;
    public const bool IS_DEMO = true;

    public enum GameState
    {
        Playing,
        Won,
        Lost
    };

    public enum GameSubstate
    {
        Loading,        // placing bubbles, disabling player input
        Active,         // sitting around, accepting player input
        Unloading,      // row has expired, load the bottom row and destroy the top row
    };

    public GameState CurrentState { get; private set; }
    public GameSubstate CurrentSubstate { get; private set; }
    /// <summary>
    /// Time.time when the current Loading phase began; Update switches the substate to Active two
    /// seconds after it.
    /// </summary>
    float _stateStartTime;

    public Rigidbody bubblePrefab;
    /// <summary>
    /// Every bubble made by MakeBubble that has not yet gone through BubbleExploded, launcher
    /// bubbles included; an empty list while Playing means the level is won.
    /// </summary>
    LinkedList<Bubble> _bubbles = new LinkedList<Bubble>();
    public GameObject bubblesParent;

    /// <summary>
    /// Texture indices in the order levels draw their colors; InitLevel takes the first NumColors
    /// entries, so a 3-color level uses indices 0, 1 and 2.
    /// </summary>
    List<int> _gameColorOrder = new List<int>();
    List<int> _currentColors;
    /// <summary>
    /// Live bubble count per color index; keys exist only for the level's colors, so MakeBubble and
    /// BubbleExploded must stay paired to keep counts right.
    /// </summary>
    Dictionary<int, int> _colorCounts = new Dictionary<int, int>();
    public Color[] bubbleColors = { Color.red, Color.yellow, Color.green, Color.cyan, Color.blue, Color.magenta, new Color(1, 0.5f, 0) };
    public Texture2D[] bubbleTextures;

    GameObject _floor;
    Walls _walls;
    Launcher _launcher;
    Shield _shield;
    EnergyBar _energyBar;
    PauseMenu _pauseMenu;
    LevelEndMenu _levelEndMenu;
    AudioHandler _audioHandler;
    HudMenu _hudMenu;
    DemoEndMenu _demoEndMenu;

    bool _lockCursorAllowed;
    bool _lockCursorEnabled;
    /// <summary>
    /// Cursor lock needs both flags: Allowed is the game's permission (off in menus and while
    /// paused), and Enabled is the player's right-click toggle. Either setter reapplies
    /// Screen.lockCursor, so the two can change in any order.
    /// </summary>
    bool LockCursorAllowed
    {
        get { return _lockCursorAllowed; }
        set
        {
            _lockCursorAllowed = value;
            Screen.lockCursor = _lockCursorAllowed && _lockCursorEnabled;
        }
    }
    bool LockCursorEnabled
    {
        get { return _lockCursorEnabled; }
        set
        {
            _lockCursorEnabled = value;
            Screen.lockCursor = _lockCursorAllowed && _lockCursorEnabled;
        }
    }
    public bool Paused { get { return _pauseMenu.Paused; } private set { _pauseMenu.Paused = value; } }

    /// <summary>
    /// Time.time at which Update next scans bubble depths; it is pushed further out while bubbles
    /// are far away.
    /// </summary>
    float _nextDistanceCheck;

    /// <summary>
    /// Caches scene objects by name and wires menu events. The named objects must exist, or Find
    /// returns null and the chained GetComponent call throws.
    /// </summary>
    void Awake()
    {
        _launcher = gameObject.GetComponentInChildren<Launcher>();
        _shield = gameObject.GetComponentInChildren<Shield>();
        _floor = transform.Find("Floor").gameObject;
        _walls = gameObject.GetComponentInChildren<Walls>();
        _energyBar = GameObject.Find("EnergyBar").GetComponent<EnergyBar>();
        _pauseMenu = GameObject.Find("PauseMenu").GetComponent<PauseMenu>();
        _pauseMenu.RestartSelected += OnPlaySelected;
        _pauseMenu.PauseChanged += OnPauseChanged;
        _levelEndMenu = GameObject.Find("LevelEndMenu").GetComponent<LevelEndMenu>();
        _levelEndMenu.PlaySelected += OnPlaySelected;
        _demoEndMenu = GameObject.Find("DemoEndMenu").GetComponent<DemoEndMenu>();
        _demoEndMenu.PlaySelected += OnPlaySelected;
        _audioHandler = _pauseMenu.GetComponent<AudioHandler>();
        _hudMenu = GameObject.Find("HudMenu").GetComponent<HudMenu>();
        _hudMenu.PullBubblesChanged += _walls.PullBubblesOnChanged;
        _launcher.BubblesShotChanged += _hudMenu.UpdateBubblesShot;

        // Enabled is set after Allowed is turned off, so the cursor stays free until InitLevel
        // allows locking.
        Paused = false;
        LockCursorAllowed = false;
        LockCursorEnabled = true;
    }

    void Start()
    {
        // Init level
        OnPlaySelected();
    }

    /// <summary>
    /// Shared handler for the first start, the pause menu restart and the replay buttons of both
    /// end menus. After InitLevel, the demo end menu replaces the HUD whenever the current level
    /// index is above 10.
    /// </summary>
    void OnPlaySelected()
    {
        _levelEndMenu.SwapMenu(_hudMenu);
        _demoEndMenu.Disable(false);
        InitLevel();
        if (Level.Current.Index > 10)
        {
            _hudMenu.SwapMenu(_demoEndMenu);
        }
        _audioHandler.Play();
    }

    void OnPauseChanged(bool paused)
    {
        // Pausing withdraws permission to lock, freeing the cursor for the menu. Enabled is
        // untouched, so unpausing restores the player's last toggle choice.
        LockCursorAllowed = !paused;
    }

    // Update is called once per frame
    void Update()
    {
        // Two seconds after Loading begins, the substate becomes Active, whether the level is
        // still playing or has ended; EndLevel restarts the same timer.
        if (CurrentState == GameState.Playing && CurrentSubstate == GameSubstate.Loading &&
            Time.time > _stateStartTime + 2)
        {
            CurrentSubstate = GameSubstate.Active;
        }
        if (CurrentState != GameState.Playing && CurrentSubstate == GameSubstate.Loading &&
            Time.time > _stateStartTime + 2)
        {
            CurrentSubstate = GameSubstate.Active;
        }

        if (LockCursorAllowed && Input.GetMouseButtonDown(1))
        {
            LockCursorEnabled = !LockCursorEnabled;
        }

        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.Alpha0))   // clear board
            {
                // Editor-only clear: each bubble goes through BubbleExploded first so counts and
                // walls stay consistent. The emptied list then triggers LevelComplete below in the
                // same frame.
                var victims = GameObject.FindGameObjectsWithTag("Bubble");
                foreach (var victim in victims)
                {
                    BubbleExploded(victim.GetComponent<Bubble>());
                    Destroy(victim.gameObject);
                }
            }
        }
        if (CurrentState == GameState.Playing && _bubbles.Count == 0)
        {
            LevelComplete();
        }
        // Once per second, finds the smallest z among bubbles whose colliders are enabled. If even
        // that is beyond 16 while playing, the walls are told bubbles are far away and the next
        // check waits 0.1 s plus the excess; a smallest z of 20 delays it by 4.1 s. Starting at
        // 100 makes an empty set count as far away.
        if (Time.time > _nextDistanceCheck)
        {
            _nextDistanceCheck = Time.time + 1;
            float farthestBubble = 100;
            foreach (var bubble in _bubbles)
            {
                if (bubble.collider.enabled && bubble.transform.position.z < farthestBubble)
                {
                    farthestBubble = bubble.transform.position.z;
                }
            }
            if (farthestBubble > 16 && CurrentState == GameState.Playing)
            {
                _nextDistanceCheck = Time.time + 0.1f + (farthestBubble - 16);
                _walls.BubblesFarAway = true;
            }
            else
            {
                _walls.BubblesFarAway = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds the board from scratch using Level.Current, so it serves both the first start and
    /// restarts.
    /// </summary>
    void InitLevel()
    {
        // Clear the old stuff
        {
            // Destroy only takes effect at the end of the frame, so colliders are disabled first
            // to keep the old bubbles out of collisions in the meantime.
            foreach (var o in GameObject.FindGameObjectsWithTag("Bubble"))
            {
                var col = o.collider;
                if (col != null)
                {
                    col.enabled = false;
                }
                Destroy(o.gameObject);
            }
            _bubbles.Clear();
        }

        _energyBar.Reset();
        _shield.Reset();
        _launcher.Reset();
        _hudMenu.Enable(false);
        LockCursorAllowed = true;

        _levelEndMenu.StarsEarned = 0;

        // Begin
        _pauseMenu.DemoComplete = false;
        Paused = false;
        CurrentState = GameState.Playing;
        CurrentSubstate = GameSubstate.Loading;

        _stateStartTime = Time.time;
        int numColors = Level.Current.NumColors();
        int numRows = Level.Current.NumRows();
        int numColumns = 10;
        _colorCounts.Clear();
        // The order is filled with 0 to textures-1 only when it is shorter than the texture list,
        // so an existing full order is reused. NumColors must not exceed the texture count, or the
        // loop below reads past the list.
        if (_gameColorOrder.Count < bubbleTextures.Length)
        {
            _gameColorOrder.Clear();
            for (int i = 0; i < bubbleTextures.Length; i++)
            {
                _gameColorOrder.Add(i);
            }
        }
        _currentColors = new List<int>(numColors);
        for (int i = 0; i < numColors; i++)
        {
            _currentColors.Add(_gameColorOrder[i]);
            _colorCounts.Add(_gameColorOrder[i], 0);
        }

        const float ZOff = -100;
        const float BubblesOffWall = 0.25f;
        // The two negatives cancel: zAdj = (numRows + 15) * DISTANCE_BETWEEN_ROWS is the floor
        // length, and the floor is centered at half that.
        float zAdj = -(numRows + 15) * -Level.DISTANCE_BETWEEN_ROWS;
        _floor.transform.localScale = new Vector3(11.5f, 1, zAdj);
        _floor.transform.localPosition = new Vector3(0, -1.001f, zAdj / 2);

        _walls.SetHeight(zAdj);
        _walls.Speed = Level.Current.Speed();
        _walls.ResetSpeed();

        Vector3 origBubblePos = new Vector3(0, 0, ZOff);
        List<Bubble> prevRow = null;
        List<Bubble> currRow;
        // Odd rows are shifted half a bubble to the right. Relative to the walls, even rows span x
        // = -4.75 to 4.25 and odd rows span -4.25 to 4.75, and row r sits at z = -(r + 1) *
        // DISTANCE_BETWEEN_ROWS.
        for (int row = 0; row < numRows; row++)
        {
            currRow = new List<Bubble>();
            int oddRow = row % 2;
            for (int col = 0; col < numColumns; col++)
            {
                origBubblePos.x = col - 5 + BubblesOffWall + oddRow / 2.0f + _walls.transform.position.x;
                origBubblePos.z = row * -Level.DISTANCE_BETWEEN_ROWS + -Level.DISTANCE_BETWEEN_ROWS + _walls.transform.position.z;
                Bubble bubble = MakeBubble();
                bubble.transform.position = origBubblePos;
                currRow.Add(bubble);
                // Links each bubble to the two touching bubbles of the previous row. An even row
                // uses prevRow[col - 1] (skipped at col 0) and prevRow[col]; an odd row uses
                // prevRow[col] and prevRow[col + 1] (skipped at col 9). For example, row 1 col 3
                // links to row 0 cols 3 and 4.
                if (row > 0)
                {
                    if (col > -oddRow)
                    {
                        bubble.ConnectTo(prevRow[col + oddRow - 1]);
                    }
                    if (col < numColumns - oddRow)
                    {
                        bubble.ConnectTo(prevRow[col + oddRow]);
                    }
                }
                else
                {
                    // Row 0 bubbles hang from the top wall.
                    _walls.AddBubbleToTopWall(bubble);
                }
                if (col > 0)
                {
                    bubble.ConnectTo(currRow[col - 1]);
                }
                // Only the edge bubble that touches a side wall registers with it: even rows at
                // the left, odd rows at the right, matching the half-bubble shift.
                if (col == 0 && oddRow == 0)
                {
                    _walls.AddBubbleToLeftWall(bubble);
                }
                else if (col == numColumns - 1 && oddRow == 1)
                {
                    _walls.AddBubbleToRightWall(bubble);
                }
            }
            prevRow = currRow;
        }
        // AnchorCheck runs only after all grid and wall links exist.
        _walls.AnchorCheck();
        _pauseMenu.PauseEnabled = true;
    }

    /// <summary>
    /// Handles a bubble leaving play. The Contains test turns repeated calls for the same bubble
    /// into no-ops, and unsubscribing stops its event from calling back here. Bubbles not affected
    /// by a power add 15 energy plus the EnergyPerBubble preference. When a color's count hits zero
    /// it leaves _currentColors, so MakeBubble never makes that color again this level.
    /// </summary>
    public void BubbleExploded(Bubble bubble)
    {
        if (_bubbles.Contains(bubble))
        {
            bubble.Exploded -= BubbleExploded;

            if (!bubble.EffectedByPower)
            {
                _energyBar.Energy += 15 + PlayerPrefs.GetInt("EnergyPerBubble", 0);
            }

            _colorCounts[bubble.ColorIndex]--;
            if (_colorCounts[bubble.ColorIndex] == 0)
            {
                _currentColors.Remove(bubble.ColorIndex);
            }
            _walls.BubbleExploded(bubble);
            if (CurrentState == GameState.Playing)
            {
                _walls.ResetSpeed();
            }
            _bubbles.Remove(bubble);
        }
    }

    /// <summary>
    /// Returns null when no colors remain, and callers must handle that. Otherwise it picks a
    /// uniformly random remaining color, subscribes to the bubble's Exploded event and counts it;
    /// the caller sets the position.
    /// </summary>
    public Bubble MakeBubble()
    {
        Bubble bubble = null;
        if (_currentColors != null && _currentColors.Count > 0)
        {
            bubble = (Instantiate(bubblePrefab, Vector3.zero,
                Random.rotationUniform) as Rigidbody).GetComponent<Bubble>();
            int colorIndex = _currentColors[Random.Range(0, _currentColors.Count)];
            bubble.renderer.material.mainTexture = bubbleTextures[colorIndex];
            bubble.ColorIndex = colorIndex;
            bubble.BubbleColor = bubbleColors[colorIndex];
            bubble.Exploded += BubbleExploded;
            _bubbles.AddFirst(bubble);
            bubble.transform.parent = bubblesParent.transform;
            _colorCounts[colorIndex]++;
        }
        return bubble;
    }

    /// <summary>
    /// Live bubbles of a color, including those in the launcher; an index that is not in play logs
    /// a message and returns 0.
    /// </summary>
    public int ColorCount(int colorIndex)
    {
        int count = 0;
        if (_colorCounts.ContainsKey(colorIndex))
        {
            count = _colorCounts[colorIndex];
        }
        else
        {
            Debug.Log("Color index not in colorCounts");
        }
        return count;
    }

    /// <summary>
    /// Shared tail of winning and losing. CurrentState must already be Won or Lost so that the
    /// Loading timer restarts. Pause is disabled, the arrow is hidden, and the level-end menu gets
    /// the shot count and shield damage before it replaces the HUD.
    /// </summary>
    void EndLevel()
    {
        if (IsLevelEnded())
        {
            _stateStartTime = Time.time;
        }
        CurrentSubstate = GameSubstate.Loading;
        _pauseMenu.PauseEnabled = false;
        _audioHandler.Stop();
        _launcher.HideArrow();
        _levelEndMenu.BubblesShot = _launcher.BubblesShot;
        _levelEndMenu.ShieldTookDamage = _shield.TookDamage;
        _levelEndMenu.FirstEnable = true;
        _hudMenu.SwapMenu(_levelEndMenu);
        LockCursorAllowed = false;
    }

    public void BubbleOverflow()
    {
        CurrentState = GameState.Lost;
        _walls.Overflow();
        _levelEndMenu.StarsEarned = 0;
        EndLevel();
    }

    /// <summary>
    /// Stars start at 1 for finishing, +1 if the shield took no damage, +1 if shots are within the
    /// level's bubble limit, giving 1 to 3. The result is saved only when it beats the stored one.
    /// NextLevelNewlyUnlocked is read before Unlock, so it is true only the first time.
    /// </summary>
    public void LevelComplete()
    {
        CurrentState = GameState.Won;
        _walls.Retreat();
        int stars = 1;
        if (!_shield.TookDamage)
        {
            stars++;
        }
        if (_launcher.BubblesShot <= Level.Current.BubbleLimit())
        {
            stars++;
        }
        if (stars > Level.Stars(Level.Current))
        {
            Level.SetStars(Level.Current, stars);
        }
        _levelEndMenu.NextLevelNewlyUnlocked = !Level.Unlocked(Level.Next);
        Level.Unlock(Level.Next);
        _levelEndMenu.StarsEarned = stars;
        EndLevel();
    }

    public bool IsLevelEnded()
    {
        return CurrentState == GameState.Lost || CurrentState == GameState.Won;
    }
}
