// Plain stand-in for Unity's engine: what renders or plays sound keeps its state only; nothing is
// drawn and nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        internal Texture2D()
        {
        }

        /// <summary>
        /// Width and height are ignored, where Unity allocates a texture of that size.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        internal Renderer _owner;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
        }

        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) { _colors[propertyName] = value; }

        public Color GetColor(string propertyName)
        {
            return _colors.TryGetValue(propertyName, out var value) ? value : Color.clear;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private Material _material;

        /// <summary>This renderer's own material: a shared one is copied on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (_material == null || _material._owner != this)
                {
                    _material = _material == null ? new Material() : new Material(_material);
                    _material._owner = this;
                }
                return _material;
            }
            set { _material = value; }
        }

        /// <summary>The material as it is, shared or not, without copying it.</summary>
        public Material sharedMaterial { get { return _material; } }
    }

    public class Light : Behaviour
    {
        public float range = 10;
        public float intensity = 1;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, where in Unity it also ends when a non-looping clip
        /// finishes.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public static class AudioListener
    {
        /// <summary>
        /// Starts at 0 here, while Unity's listener volume starts at 1.
        /// </summary>
        public static float volume { get; set; }
        public static bool pause { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>The camera on the object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                // Whether the camera is enabled is not checked, unlike Unity, which returns the
                // first enabled camera tagged MainCamera.
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
