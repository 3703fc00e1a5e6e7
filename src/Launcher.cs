/*
 * Aims and fires bubbles. Update reads mouse and keyboard to turn the launcher's yaw (and, with
 * the Rocket power, the tilt hinge's pitch), animates the current and next bubbles into place, and
 * discards launcher bubbles whose color has no board bubble left. It also turns a launch press
 * into a pending shot, which FixedUpdate applies as a physics impulse; ReloadLauncher then
 * promotes the next bubble and asks GameBoard.MakeBubble for a new one. Power flags live in the
 * HUD menu, and the CurrentPowers setter pushes them to the current bubble and restyles the aim
 * arrow.
 */
using UnityEngine;

public class Launcher : MonoBehaviour
{
    GameBoard _gameBoard;
    EnergyBar _energyBar;

    GameObject _arrow;
    GameObject _tiltHinge;

    /// <summary>
    /// _currentBubble is the one that fires, and _nextBubble waits behind it. Either is null when
    /// MakeBubble had no colors left or a bubble was just fired or discarded.
    /// </summary>
    Bubble _currentBubble;
    Bubble _nextBubble;
    /// <summary>
    /// Set in Update, where button presses are read, and consumed in FixedUpdate, where the impulse
    /// is applied.
    /// </summary>
    bool _firePending;

    public Texture2D basicArrowTex;
    public Texture2D wildArrowTex;
    public Texture2D bombArrowTex;
    public Texture2D wildBombArrowTex;
    public AudioClip rocketLaunchSound;

    /// <summary>
    /// In rocket mode the arrow is turned to serve as a landing marker, and a level hinge gets its
    /// saved tilt back. Otherwise the arrow lies flat ahead and the hinge is leveled after its
    /// angle is saved; a saved 0 becomes 315, so rocket mode never restarts level.
    /// </summary>
    PowerFlags CurrentPowers
    {
        get { return _hudMenu.CurrentPowers; }
        set
        {
            _hudMenu.CurrentPowers = value;
            if (_currentBubble != null)
            {
                _currentBubble.Powers = value;
            }
            if (Rocket)
            {
                _arrow.transform.localRotation = Quaternion.Euler(90, 180, 0);
                if (_tiltHinge.transform.localRotation == Quaternion.identity)
                {
                    _tiltHinge.transform.localRotation = Quaternion.Euler(_savedTiltAngle, 0, 0);
                }
            }
            else
            {
                _arrow.transform.localPosition = new Vector3(0, -0.49f, 3);
                _arrow.transform.localRotation = Quaternion.identity;
                if (_tiltHinge.transform.localRotation != Quaternion.identity)
                {
                    _savedTiltAngle = _tiltHinge.transform.localRotation.eulerAngles.x;
                    if (_savedTiltAngle == 0)
                    {
                        _savedTiltAngle = 315;
                    }
                    _tiltHinge.transform.localRotation = Quaternion.identity;
                }
            }

            // Only the plain arrow takes the current bubble's color; wild and bomb arrows stay
            // white with their own textures, and every case uses alpha 0.9.
            Color color = Color.white;
            if (Wild)
            {
                if (Bomb)
                {
                    _arrow.renderer.material.mainTexture = wildBombArrowTex;
                }
                else
                {
                    _arrow.renderer.material.mainTexture = wildArrowTex;
                }
            }
            else
            {
                if (Bomb)
                {
                    _arrow.renderer.material.mainTexture = bombArrowTex;
                }
                else
                {
                    _arrow.renderer.material.mainTexture = basicArrowTex;
                    if (_currentBubble != null)
                    {
                        color = _currentBubble.BubbleColor;
                    }
                }
            }
            color.a = 0.9f;
            _arrow.renderer.material.color = color;
        }
    }

    /// <summary>
    /// Reload slide length in seconds. Starting times at -ReloadDelay makes the first animations
    /// count as already finished at Time.time 0.
    /// </summary>
    const float ReloadDelay = 0.5f;
    bool _reloadingCurrent = true;
    bool _reloadingNext = true;
    float _reloadTimeCurrent = -ReloadDelay;
    float _reloadTimeNext = -ReloadDelay;
    float _rocketLaunchPower;
    float _currentMoveSpeed;
    bool _moving;

    float _savedTiltAngle;
    float _mouseX;
    float _mouseY;

    HudMenu _hudMenu;
    int _bubblesShot;
    /// <summary>
    /// BubblesShotChanged fires only on an actual change, which covers each shot and a Reset back
    /// to 0.
    /// </summary>
    public int BubblesShot { get { return _bubblesShot; } protected set { if (_bubblesShot != value) { _bubblesShot = value; BubblesShotChanged(_bubblesShot); } } }
    public event System.Action<int> BubblesShotChanged;

    /// <summary>
    /// Subscribes to HUD power changes, so a power toggled in the HUD flows back through the
    /// CurrentPowers setter.
    /// </summary>
    void Awake()
    {
        _arrow = transform.Find("Arrow").gameObject;
        _tiltHinge = transform.Find("TiltHinge").gameObject;
        _energyBar = GameObject.Find("EnergyBar").GetComponent<EnergyBar>();
        _gameBoard = GameObject.Find("GameBoard").GetComponent<GameBoard>();
        _hudMenu = GameObject.Find("HudMenu").GetComponent<HudMenu>();
        _hudMenu.PowersChanged += OnPowersChanged;
    }

    void OnPowersChanged(PowerFlags powers)
    {
        CurrentPowers = powers;
    }

    void Start()
    {
        _hudMenu.Enable(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Aiming freezes once the level is lost; animation, reloading and firing below still run.
        if (_gameBoard.CurrentState != GameBoard.GameState.Lost)
        {
            float dx = 0;
            float dy = 0;

            // Adjust launcher angle by mouse
            float turnX = Input.GetAxis("TurnLauncher");
            float tiltY = Input.GetAxis("TiltLauncher");
            // Mouse aiming works only while the cursor is locked. Mouse tilt applies only with
            // Rocket and is halved, like keyboard tilt.
            if (Screen.lockCursor)
            {
                if (turnX != 0)
                {
                    dx = turnX * 0.4f;
                }
                if (Rocket && tiltY != 0)
                {
                    dy = 0.5f * tiltY * 0.4f;
                }
            }

            // Adjust launcher angle by keyboard
            bool turnLeft = Input.GetButton("TurnLeft");
            bool turnRight = Input.GetButton("TurnRight");
            bool tiltUp = Input.GetButton("TiltUp");
            bool tiltDown = Input.GetButton("TiltDown");

            // Held keys accelerate: the first frame uses 15 degrees per second, then speed grows
            // by 50 per second up to 90, for example 65 after one second. Releasing all four keys
            // resets it.
            if (turnLeft || turnRight || tiltUp || tiltDown)
            {
                if (_moving)
                {
                    _currentMoveSpeed = Mathf.Min(_currentMoveSpeed + 50 * Time.deltaTime, 90);
                }
                else
                {
                    _currentMoveSpeed = 15;
                }
                _moving = true;
            }
            else
            {
                _moving = false;
            }

            if (turnLeft || turnRight)
            {
                // Holding both opposite keys cancels the turn.
                if (!turnLeft || !turnRight)
                {
                    float speed = _currentMoveSpeed;
                    if (turnLeft)
                    {
                        speed = -speed;
                    }
                    dx = speed * Time.deltaTime;
                }
            }
            if (Rocket)
            {
                if (tiltUp || tiltDown)
                {
                    if (!tiltUp || !tiltDown)
                    {
                        float speed = _currentMoveSpeed;
                        if (tiltDown)
                        {
                            speed = -speed;
                        }
                        dy = 0.5f * speed * Time.deltaTime;
                    }
                }
            }

            if (dx != 0)
            {
                transform.Rotate(0, dx, 0);
            }
            if (dy != 0)
            {
                _tiltHinge.transform.Rotate(Vector3.right, dy);
            }

            // Yaw is limited to plus or minus 80 degrees. The rotation counts as past the limit
            // when its dot product with a yaw 180 degrees beyond the limit (260 or -260) is
            // positive; it is then snapped to the limit on the side being turned toward.
            if (turnX != 0 || turnRight || turnLeft)
            {
                float maxAngle = 80;
                float pastLimitAngle = maxAngle + 180;
                if (turnLeft || turnX < 0)
                {
                    maxAngle = -maxAngle;
                    pastLimitAngle = -pastLimitAngle;
                }

                float dot = Quaternion.Dot(transform.rotation, Quaternion.Euler(0, pastLimitAngle, 0));
                if (dot > 0)
                {
                    transform.localRotation = Quaternion.Euler(0, maxAngle, 0);
                }
            }
            if (Rocket)
            {
                if (tiltY != 0 || tiltUp || tiltDown)
                {
                    // Pitch is held between 315 and 273 degrees by the same dot-product test
                    // against the angle opposite each limit.
                    float minAngle = 315;
                    float dot = Quaternion.Dot(_tiltHinge.transform.localRotation, Quaternion.Euler(minAngle - 180, 0, 0));
                    if (dot < 0)
                    {
                        _tiltHinge.transform.localRotation = Quaternion.Euler(minAngle, 0, 0);
                    }
                    float maxAngle = 273;
                    dot = Quaternion.Dot(_tiltHinge.transform.localRotation, Quaternion.Euler(maxAngle + 180, 0, 0));
                    if (dot < 0)
                    {
                        _tiltHinge.transform.localRotation = Quaternion.Euler(maxAngle, 0, 0);
                    }
                }
            }
        }

        // Bubble animations
        if (_reloadingCurrent)
        {
            if (_currentBubble)
            {
                float progress = Mathf.Min((Time.time - _reloadTimeCurrent) / ReloadDelay, 1);
                _currentBubble.transform.position = Vector3.Lerp(transform.position + Vector3.back / 2, transform.position, progress);
            }
            if (Time.time > _reloadTimeCurrent + ReloadDelay)
            {
                _reloadingCurrent = false;
                if (_currentBubble != null)
                {
                    Color color = _currentBubble.BubbleColor;
                    if (Wild || Bomb)
                    {
                        color = Color.white;
                    }
                    color.a = 0.9f;
                    _arrow.renderer.material.color = color;
                }
            }
            else
            {
                _arrow.renderer.material.color = Color.clear;
            }
        }
        if (_reloadingNext)
        {
            if (_nextBubble)
            {
                float progress = Mathf.Min((Time.time - _reloadTimeNext) / ReloadDelay, 1);
                // The next bubble slides from 10 units behind to half a unit behind, the point
                // where the current bubble's slide begins.
                _nextBubble.transform.position = Vector3.Lerp(transform.position + Vector3.back * 10, transform.position + Vector3.back / 2, progress);
            }
            if (Time.time > _reloadTimeNext + ReloadDelay)
            {
                _reloadingNext = false;
            }
        }
        // ColorCount includes the launcher bubbles themselves, so they are subtracted. With 2 red
        // board bubbles and both launcher bubbles red, the count is 4 and each gets 4 - 1 - 1 = 2.
        // A result of 0 means no board bubble shares the color, so that bubble is exploded,
        // dropped under gravity and replaced by ReloadLauncher.
        bool sameNextAndCurrent = false;
        int currentColorCount = 0;
        if (_currentBubble)
        {
            currentColorCount = _gameBoard.ColorCount(_currentBubble.ColorIndex) - 1;
            if (_nextBubble && _nextBubble.ColorIndex == _currentBubble.ColorIndex)
            {
                sameNextAndCurrent = true;
            }
            if (sameNextAndCurrent)
            {
                currentColorCount--;
            }
        }
        int nextColorCount = 0;
        if (_nextBubble)
        {
            if (!sameNextAndCurrent)
            {
                nextColorCount = _gameBoard.ColorCount(_nextBubble.ColorIndex) - 1;
            }
            else
            {
                nextColorCount = currentColorCount;
            }
        }
        if (_currentBubble && currentColorCount == 0)
        {
            _currentBubble.Explode();
            _currentBubble.rigidbody.isKinematic = false;
            _currentBubble.rigidbody.useGravity = true;
            _currentBubble = null;
        }
        if (_nextBubble && nextColorCount == 0)
        {
            _nextBubble.Explode();
            _nextBubble.rigidbody.isKinematic = false;
            _nextBubble.rigidbody.useGravity = true;
            _nextBubble = null;
        }
        // Runs every frame and fills whichever slot is empty, so after a shot or a discard the
        // next bubble moves up and a new one is made.
        ReloadLauncher();

        // A shot needs a loaded, settled bubble and an unpaused game; a left click counts only
        // while the cursor is locked.
        if (_currentBubble && !_reloadingCurrent && !_gameBoard.Paused)
        {
            if (Input.GetButtonDown("Launch") || (Screen.lockCursor && Input.GetMouseButtonDown(0)))
            {

                _energyBar.CommitPendingEnergy();
                _firePending = true;

                if (Rocket)
                {
                    audio.PlayOneShot(rocketLaunchSound);
                }
                audio.Play();
            }
        }
        // The arrow is placed at height 1.5, since at t = vy / 30 the y formula cancels to exactly
        // 1.5. Its horizontal distance is t × 2 × power × cos(pitch) along the launcher's yaw.
        // With power 20 and pitch 315 on a level launcher, vy ≈ 14.1, t ≈ 0.47 and horizontal
        // power ≈ 28.3, so the marker sits about 13.3 units out.
        if (Rocket)
        {
            float yAccel = -30;
            _rocketLaunchPower = 20 + 1 * PlayerPrefs.GetInt("RocketPower", 0);
            float yVelocity = _rocketLaunchPower * _tiltHinge.transform.forward.y;
            float time = -yVelocity / yAccel;
            float horizontalPower = 2 * _rocketLaunchPower * Mathf.Cos(_tiltHinge.transform.rotation.eulerAngles.x * Mathf.Deg2Rad);
            Vector3 arrowPos = Vector3.zero;
            arrowPos.x = time * horizontalPower * Mathf.Sin(transform.rotation.eulerAngles.y * Mathf.Deg2Rad);
            arrowPos.y = yAccel * time * time + yVelocity * time + 1.5f;
            arrowPos.z = time * horizontalPower * Mathf.Cos(transform.rotation.eulerAngles.y * Mathf.Deg2Rad);
            _arrow.transform.position = arrowPos;
        }
    }

    /// <summary>
    /// Fires a pending shot: counts it, makes the bubble non-kinematic with its collider on, and
    /// applies an impulse along the tilt hinge's forward of 20, or the rocket power. Powers are
    /// reset after each shot.
    /// </summary>
    void FixedUpdate()
    {
        // Bubble fire!
        if (_currentBubble && _firePending)
        {
            _firePending = false;
            float power = 20;
            BubblesShot++;

            if (Rocket)
            {
                power = _rocketLaunchPower;
            }

            Vector3 velocity = _tiltHinge.transform.forward * power;
            _currentBubble.rigidbody.isKinematic = false;
            _currentBubble.collider.enabled = true;
            _currentBubble.rigidbody.AddForce(velocity, ForceMode.Impulse);
            _currentBubble = null;
            _hudMenu.ResetPowers();
        }
    }

    /// <summary>
    /// Returns null when the board has no colors left. A new bubble starts 10 units behind the
    /// launcher at half size, using the launching physic material, with gravity and collider off
    /// until it is fired.
    /// </summary>
    Bubble LoadBubble()
    {
        Bubble bubble = _gameBoard.MakeBubble();
        if (bubble != null)
        {
            bubble.transform.position = transform.position + Vector3.back * 10;
            bubble.rigidbody.useGravity = false;
            bubble.collider.enabled = false;
            bubble.transform.localScale = Vector3.one * 0.5f;
            bubble.collider.material = bubble.launchingPhysicMaterial;
        }
        return bubble;
    }

    /// <summary>
    /// Promotes the next bubble to current, applies the active powers and restarts its slide. If no
    /// next bubble exists, current stays null and both slots are retried on the next frame.
    /// </summary>
    void ReloadLauncher()
    {
        if (_currentBubble == null)
        {
            _currentBubble = _nextBubble;
            if (_currentBubble != null)
            {
                _currentBubble.Powers = CurrentPowers;
            }
            _nextBubble = null;
            _reloadingCurrent = true;
            _reloadTimeCurrent = Time.time;
        }

        if (_nextBubble == null)
        {
            _nextBubble = LoadBubble();
            _reloadingNext = true;
            _reloadTimeNext = Time.time;
        }
    }

    /// <summary>
    /// Each power property reads and edits CurrentPowers, so every change also passes through the
    /// arrow restyling in its setter.
    /// </summary>
    public bool Rocket
    {
        get { return (CurrentPowers & PowerFlags.Rocket) != 0; }
        set
        {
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

    public bool Wild
    {
        get { return (CurrentPowers & PowerFlags.Wild) != 0; }
        set
        {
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

    public bool Bomb
    {
        get { return (CurrentPowers & PowerFlags.Bomb) != 0; }
        set
        {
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

    /// <summary>
    /// Called by GameBoard.InitLevel. It faces the launcher straight ahead, restores 315 as the
    /// tilt for the next rocket toggle, zeroes the shot count and powers, and shows the arrow again
    /// after HideArrow.
    /// </summary>
    public void Reset()
    {
        transform.localRotation = Quaternion.identity;
        _savedTiltAngle = 315;
        BubblesShot = 0;
        _hudMenu.ResetPowers();
        _arrow.SetActive(true);
    }

    public void HideArrow()
    {
        _arrow.SetActive(false);
    }
}
