/*
 * Runs a physics-driven bubble that links to other bubbles on contact, finds matching groups and
 * explodes. A collision with a "Bubble"-tagged object records a two-way connection plus a hinge
 * joint, then flags group and anchor checks that the next Update runs. A connected group of three
 * or more matching bubbles all start charging, and each charge ends in an explosion. The explosion
 * breaks joints, makes neighbours recheck anchoring, pushes nearby rigidbodies and, for bombs,
 * affects bubbles in a radius. Bubbles cut off from every ConnectedToTop bubble are marked
 * falling.
 */
using UnityEngine;
using System.Collections.Generic;


public class Bubble : MonoBehaviour
{
    /// <summary>
    /// Kept symmetric: ConnectTo adds each bubble to the other's list, and Explode removes this
    /// bubble from every neighbour's list before clearing its own.
    /// </summary>
    private List<Bubble> _connections;

    private Material _baseMaterial;

    enum BubbleState
    {
        Loading, Loaded, Launching, Idle, Charging, Exploding
    }
    private BubbleState _currentState;

    public Material[] materials;

    public Material wildMaterial;
    public Material bombMaterial;
    public Material wildBombMaterial;

    public PhysicMaterial stablePhysicMaterial;
    public PhysicMaterial launchingPhysicMaterial;

    private PowerFlags _currentPowers;

    /// <summary>
    /// Time at which charging or exploding began; Update measures each phase's progress from it.
    /// </summary>
    private float _deathTime;
    private float _chargeDuration;
    /// <summary>
    /// Size of the group this bubble was charged with; it scales the charge sound's pitch and the
    /// explosion force.
    /// </summary>
    private float _groupCount;

    public AudioClip hitSound;
    public AudioClip explodeSound;
    public AudioClip bombExplodeSound;
    public AudioClip wildExplodeSound;

    private AudioSource _chargeAudioSource;

    /// <summary>
    /// Scales light intensity so that pale bubbles glow less; it is set in TurnOnLight.
    /// </summary>
    private float _intensityMod = 1.0f;

    /// <summary>
    /// The pending flags defer checks from the collision callback to the next Update, and the two
    /// stamps mark which walk last visited this bubble.
    /// </summary>
    private bool _checkForGroupPending;
    private bool _anchorCheckPending;
    private int _lastGroupCheck = -1;
    private int _lastAnchorCheck = -1;

    public event System.Action<Bubble> Exploded;

    /// <summary>
    /// Custom gravity, applied in FixedUpdate only while the collider is enabled, so exploded
    /// bubbles stop being pulled down.
    /// </summary>
    Vector3 g = new Vector3(0, -30, 0);

    public Bubble()
    {
        _connections = new List<Bubble>();
        // Each bubble gets its own charge time between 0.4 and 0.6 seconds, so members of one
        // group pop at slightly different moments.
        _chargeDuration = Random.Range(0.4f, 0.6f);

        IsFalling = true;
        _currentState = BubbleState.Loading;
        EffectedByPower = false;
        ConnectedToTop = false;
    }

    #region Properties

    public Color BubbleColor { get; set; }

    public int ColorIndex { get; set; }

    public bool IsFalling { get; set; }

    public bool ConnectedToTop { get; set; }

    /// <summary>
    /// Only a real change acts: a rocket may rotate freely and other bubbles have rotation frozen,
    /// any power marks the bubble as power-affected, and the material is reselected.
    /// </summary>
    public PowerFlags Powers
    {
        get { return _currentPowers; }
        set
        {
            if (_currentPowers != value)
            {
                _currentPowers = value;
                if (Rocket)
                {
                    rigidbody.constraints = RigidbodyConstraints.None;
                }
                else
                {
                    rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                }

                EffectedByPower = (_currentPowers != PowerFlags.None);
                ResetTexture();
            }
        }
    }

    public bool Rocket
    {
        get { return (_currentPowers & PowerFlags.Rocket) != 0; }
        set
        {
            if (Rocket != value)
            {
                if (value)
                {
                    _currentPowers |= PowerFlags.Rocket;
                }
                else
                {
                    _currentPowers &= ~PowerFlags.Rocket;
                }

                // Kept in step as the Powers setter keeps them.
                rigidbody.constraints = value ? RigidbodyConstraints.None : RigidbodyConstraints.FreezeRotation;
                EffectedByPower = (_currentPowers != PowerFlags.None);
                ResetTexture();
            }
        }
    }

    /// <summary>
    /// Unlike Powers and Rocket, this setter leaves EffectedByPower and the rigidbody constraints
    /// as they are and only reselects the material.
    /// </summary>
    private bool Wild
    {
        get { return (_currentPowers & PowerFlags.Wild) != 0; }
        set
        {
            if (Wild != value)
            {
                if (value)
                {
                    _currentPowers |= PowerFlags.Wild;
                }
                else
                {
                    _currentPowers &= ~PowerFlags.Wild;
                }

                ResetTexture();
            }
        }
    }

    private bool Bomb
    {
        get { return (_currentPowers & PowerFlags.Bomb) != 0; }
        set
        {
            if (Bomb != value)
            {
                if (value)
                {
                    _currentPowers |= PowerFlags.Bomb;
                }
                else
                {
                    _currentPowers &= ~PowerFlags.Bomb;
                }

                ResetTexture();
            }
        }
    }

    public bool EffectedByPower { get; protected set; }

    #endregion Properties

    /// <summary>
    /// Picks the material from the Wild and Bomb combination; with neither flag it restores the
    /// material captured in Start.
    /// </summary>
    private void ResetTexture()
    {
        if (Wild)
        {
            if (Bomb)
            {
                renderer.material = wildBombMaterial;
            }
            else
            {
                renderer.material = wildMaterial;
            }
        }
        else
        {
            if (Bomb)
            {
                renderer.material = bombMaterial;
            }
            else
            {
                renderer.material = _baseMaterial;
            }
        }
    }

	// Use this for initialization
	private void Start ()
    {
        // The second AudioSource on the object plays the charge sound, so the object needs at
        // least two AudioSource components.
        _chargeAudioSource = GetComponents<AudioSource>()[1];
        _baseMaterial = renderer.material;
        _checkForGroupPending = false;
        _anchorCheckPending = false;
    }
	
	// Update is called once per frame
	private void Update ()
    {
        // Scrolls the texture upward at one full cycle every 3 seconds for wild bubbles or every
        // 10 seconds otherwise, wrapping past 1; bomb textures stay still.
        Vector2 t = renderer.material.mainTextureOffset;

        if (!Bomb)
        {
            if (Wild)
            {
                t.y += Time.deltaTime / 3;
            }
            else
            {
                t.y += Time.deltaTime / 10;
            }

            if (t.y > 1)
            {
                t.y -= 1;
            }

            renderer.material.mainTextureOffset = t;
        }

        if (!IsDieing())
        {
            Vector3 myPos = rigidbody.position;

            // A bubble that drops below y -20, or crosses z < 0 while its collider is still
            // active, explodes on its own.
            if ((myPos.y < -20.0f) || ((myPos.z < 0) && collider.enabled))
            {
                Explode();
            }
        }

        // Deferred checks run here, one frame after the collision that set them.
        if (_checkForGroupPending)
        {
            _checkForGroupPending = false;
            CheckForGroup();
        }

        if (_anchorCheckPending)
        {
            _anchorCheckPending = false;
            AnchorCheck();
        }


        if (_currentState == BubbleState.Charging)
        {
            light.enabled = true;

            // cT ramps from 0 to 1 over the charge time; for example, 0.25 s into a 0.5 s charge
            // gives cT 0.5, grey emission 0.5, light range 1.5 and intensity 1.0 times the
            // modifier.
            float cT = Mathf.Min((Time.time - _deathTime) / _chargeDuration, 1);
            
            renderer.material.SetColor("_Emission", new Color(cT, cT, cT));

            light.range = 3.0f * cT;
            light.intensity = 2.0f * cT * _intensityMod;

            // Mathf.Min clamps the ratio, so cT reaches exactly 1 and the exact comparison
            // succeeds.
            if (cT == 1)
            {
                Explode();
                gameObject.collider.enabled = false;
            }
        }

        if (_currentState == BubbleState.Exploding)
        {
            light.enabled = true;

            float explodeDuration = 0.2f;
            // Over 0.2 s the light widens from 3 to 13 and fades, the scale shrinks from 1.0001 to
            // 0.0001 and the mass from 1.001 to 0.001, so neither reaches zero.
            float eT = Mathf.Min((Time.time - _deathTime) / explodeDuration, 1);
                        
            light.range = 3.0f + (10.0f * eT);
            light.intensity = 4.0f * (1 - eT) * _intensityMod;

            transform.localScale = Vector3.one * (1.0001f - eT);
            rigidbody.mass = 1.001f - eT;

            if (eT == 1)
            {
                Destroy(gameObject, 5);
            }
        }
	}

    private void FixedUpdate()
    {
        if (collider.enabled)
        {
            rigidbody.AddForce(g);
        }
    }

    /// <summary>
    /// Ignored once the bubble is charging or exploding, so overlapping group checks cannot restart
    /// its timer.
    /// </summary>
    public void ChargeExplosion()
    {
        if (!IsDieing())
        {
            _currentState = BubbleState.Charging;
            _deathTime = Time.time;

            TurnOnLight();

            rigidbody.constraints = RigidbodyConstraints.None;

            float groupFactor = Mathf.Min(_groupCount, 20);

            // Group size is capped at 20, so the pitch ranges from 0.55 to 1.55; a group of 3
            // gives at most 0.7.
            _chargeAudioSource.pitch = 0.55f + ((Random.value * groupFactor) / 20.0f);
            _chargeAudioSource.Play();
        }
    }

    public void Explode()
    {
        // This guard makes Explode run once, even though Update, bomb blasts and charge completion
        // can each call it again.
        if (_currentState != BubbleState.Exploding)
        {
            _currentState = BubbleState.Exploding;
            Exploded(this);
            particleSystem.Play();
            _chargeAudioSource.Stop();
            collider.enabled = false;

            _deathTime = Time.time;

            TurnOnLight();

            renderer.material.SetColor("_Emission", Color.white);

            rigidbody.constraints = RigidbodyConstraints.None;

            if (AudioListener.volume > 0)
            {
                if (Wild || Bomb)
                {
                    if (Wild)
                    {
                        audio.PlayOneShot(wildExplodeSound);
                    }
                    if (Bomb)
                    {
                        audio.PlayOneShot(bombExplodeSound);
                    }
                }
                else
                {
                    audio.PlayOneShot(explodeSound);
                }
            }

            // Removes this bubble's own joints, then each neighbour's joints attached to this
            // rigidbody, and unlinks it so the neighbours recheck their anchoring next frame.
            Joint[] joints = GetComponents<Joint>();

            foreach(Joint j in joints)
            {
                GameObject.Destroy(j);
            }

            foreach (Bubble c in _connections)
            {
                if (c != null)
                {
                    joints = c.GetComponents<Joint>();

                    foreach (Joint j in joints)
                    {
                        if (j.connectedBody == rigidbody)
                        {
                            GameObject.Destroy(j);
                        }
                    }

                    c._connections.Remove(this);
                    c._anchorCheckPending = true;
                }
            }

            _connections.Clear();

            float groupFactor = Mathf.Min(_groupCount, 7);
            // A plain explosion pushes with 4 times the square of the group size capped at 7; a
            // group of 3 gives 36 and a group of 7 or more gives 196.
            float force = 4 * groupFactor * groupFactor;

            if (Bomb)
            {
                force = 1000;
                // The radius grows by 0.175 per stored "BombRadius" level; level 2 gives 2.1.
                float bombRadius = 1.75f + (0.175f * PlayerPrefs.GetInt("BombRadius", 0));
                Collider[] hitColliders = Physics.OverlapSphere(transform.position, bombRadius);

                foreach (Collider c in hitColliders)
                {
                    Bubble otherBubble = c.GetComponent<Bubble>();

                    if (otherBubble != null)
                    {
                        otherBubble.EffectedByPower = true;

                        // A wild bomb turns the bubbles it hits wild and runs their group checks,
                        // while a plain bomb explodes them, which can chain through further bombs.
                        if (Wild)
                        {
                            otherBubble.Wild = true;
                            otherBubble.CheckForGroup();
                        }
                        else
                        {
                            otherBubble.Explode();
                        }
                    }
                }
            }

            Collider[] nearbyColliders = Physics.OverlapSphere(transform.position, 5);

            foreach (Collider c in nearbyColliders)
            {
                if (c.rigidbody)
                {
                    // Every rigidbody within 5 units is pushed, with a 0.5 upward modifier.
                    c.rigidbody.AddExplosionForce(force, transform.position, 5.0f, 0.5f);
                }
            }
        }
    }

    private void TurnOnLight()
    {
        light.enabled = true;

        if (Bomb || Wild)
        {
            light.color = Color.white;
        }
        else
        {
            light.color = BubbleColor;
        }

        // A white bubble (grayscale 1) gets 0.2 and a black one gets 1.0.
        _intensityMod = 0.2f + (0.8f * (1 - BubbleColor.grayscale));
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (audio.enabled && AudioListener.volume > 0)
        {
            // The hit sound plays only when speed exceeds 1, since the check uses the squared
            // magnitude.
            if (rigidbody.velocity.sqrMagnitude > 1)
            {
                audio.PlayOneShot(hitSound);
            }
        }

        if (collision.collider.tag == "Bubble")
        {
            rigidbody.useGravity = true;

            transform.localScale = Vector3.one;

            collider.material = stablePhysicMaterial;

            Bubble otherBubble = collision.gameObject.GetComponent<Bubble>();
            
            if ((otherBubble != null)
                && (otherBubble._connections != null)
                && (_connections != null))
            {
                // A bomb charges on any bubble contact, even when the link already existed; other
                // bubbles run their checks only after a new link.
                bool connected = ConnectTo(otherBubble);
                if (Bomb)
                {
                    ChargeExplosion();
                }
                else if (connected)
                {
                    _anchorCheckPending = true;

                    if (Matches(otherBubble))
                    {
                        _checkForGroupPending = true;
                    }
                }
            }
        }
    }

    private void CheckForGroup()
    {
        List<Bubble> bubbles = new List<Bubble>();

        // The frame count serves as the visit stamp for FindGroup.
        FindGroup(Time.frameCount, ref bubbles);

        bool foundPowerBubble = false;

        if (bubbles.Count >= 3)
        {
            foreach(Bubble b in bubbles)
            {
                if (b != null)
                {
                    b._groupCount = bubbles.Count;
                    b.ChargeExplosion();
                }

                // If any member carried a power, the whole group is marked power-affected.
                foundPowerBubble = foundPowerBubble || b.EffectedByPower;
            }

            if (foundPowerBubble)
            {
                foreach(Bubble b in bubbles)
                {
                    b.EffectedByPower = true;
                }
            }
        }
    }

    public bool ConnectTo(Bubble otherBubble)
    {
        // Reports true only when neither list already held the other, and only then snaps this
        // bubble to one unit from the other's centre; for example, a bubble at (0,0,1.4) beside
        // one at the origin moves to (0,0,1).
        bool created = true;

        if (!_connections.Contains(otherBubble))
        {
            _connections.Add(otherBubble);
        }
        else
        {
            created = false;
        }

        if (!otherBubble._connections.Contains(this))
        {
            otherBubble._connections.Add(this);
            // The hinge is added on this side only, when the other bubble did not yet list this
            // one.
            ConnectTo(otherBubble.rigidbody);
        }
        else
        {
            created = false;
        }

        if (created)
        {
            Vector3 normal = transform.position - otherBubble.transform.position;
            normal.Normalize();

            transform.position = otherBubble.transform.position + normal;
        }

        return created;
    }

    public void ConnectTo(Rigidbody target)
    {
        HingeJoint joint = gameObject.AddComponent<HingeJoint>();

        // The axis is in the joint's local space, so each hinge turns about the bubble's own up
        // direction.
        joint.axis = Vector3.up;
        joint.connectedBody = target;
    }

    private void FindGroup(int t, ref List<Bubble> bubbles)
    {
        // Depth-first walk over links that pass Matches; the stamp stops revisits, and because
        // wild bubbles match any colour, one group can mix colours through them.
        if ((t != _lastGroupCheck) && (_connections != null))
        {
            _lastGroupCheck = t;

            bubbles.Add(this);

            foreach(Bubble b in _connections)
            {
                if ((b._lastGroupCheck != t) && (Matches(b)))
                {
                    b.FindGroup(t, ref bubbles);
                }
            }
        }
    }

    public void AnchorCheck()
    {
        // The search uses stamp 2n and the update uses 2n+1, so the update is not blocked by the
        // search's marks, and different frames never share stamps: frame 5 uses 10 and 11.
        int t = Time.frameCount * 2;

        bool any = AnyAnchored(t);

        SetAnchored(t + 1, any);
    }

    private bool AnyAnchored(int t)
    {
        bool anchored = false;

        // A top bubble returns true without stamping; the search stops at the first anchored
        // neighbour, and exploding or already-visited bubbles count as unanchored.
        if (ConnectedToTop)
        {
            anchored = true;
        }
        else if ((_lastAnchorCheck != t) && (_currentState != BubbleState.Exploding))
        {
            _lastAnchorCheck = t;

            foreach(Bubble b in _connections)
            {
                if (b.AnyAnchored(t))
                {
                    anchored = true;
                    break;
                }
            }
        }
         
        return anchored;
    }

    private void SetAnchored(int t, bool anchored)
    {
        // Pushes one result across the whole linked cluster, skipping exploding bubbles.
        if ((_lastAnchorCheck != t) && (_currentState != BubbleState.Exploding))
        {
            _lastAnchorCheck = t;
            IsFalling = !anchored;

            foreach(Bubble b in _connections)
            {
                b.SetAnchored(t, anchored);
            }

            if (IsFalling)
            {
                Joint[] joints = GetComponents<Joint>();

                foreach(Joint j in joints)
                {
                    // A falling bubble drops joints whose connected body is missing or not tagged
                    // "Bubble", so it keeps hold of its cluster while falling.
                    if ((j.connectedBody == null)
                        || (j.connectedBody.tag != "Bubble"))
                    {
                        Destroy(j);
                    }
                }
            }
        }
    }

    public bool IsDieing()
    {
        return (_currentState == BubbleState.Charging) || (_currentState == BubbleState.Exploding);
    }

    /// <summary>
    /// Bombs and exploding bubbles never match, a wild bubble matches any colour, and otherwise
    /// ColorIndex must be equal.
    /// </summary>
    public bool Matches(Bubble otherBubble)
    {
        return (!Bomb)
            && (!otherBubble.Bomb)
            && (_currentState != BubbleState.Exploding)
            && (otherBubble._currentState != BubbleState.Exploding)
            && ((Wild || otherBubble.Wild)
                || (ColorIndex == otherBubble.ColorIndex));
    }
}
