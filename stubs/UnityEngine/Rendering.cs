// Stand-in for the engine's cameras, materials, meshes, textures, sprites, particles, animators and audio: they hold their values and draw or sound nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds rendering, particle, animation and audio state without drawing or sounding anything.
    /// Cameras are found by scanning active objects, and materials keep colors and floats by name.
    /// Particle modules write through to their system, and an audio source works out isPlaying from
    /// unscaled time since Play or UnPause.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;
        public Matrix4x4 projectionMatrix;
        internal int renders;

        /// <summary>
        /// The first active camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return ActiveCameras().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public static Camera[] allCameras
        {
            get { return ActiveCameras(); }
        }

        private static Camera[] ActiveCameras()
        {
            return Engine.allObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled && !c.destroyed).ToArray();
        }

        /// <summary>
        /// Draws nothing; counts the renders.
        /// </summary>
        public void Render()
        {
            renders++;
        }

        private float UnitsPerPixel
        {
            get { return orthographicSize * 2f / Screen.height; }
        }

        /// <summary>
        /// Always maps as an orthographic camera and ignores fieldOfView, where Unity uses a
        /// perspective projection for a perspective camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 offset = new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, 0f) * UnitsPerPixel;
            return transform.position + transform.rotation * offset + transform.rotation * Vector3.forward * position.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            return colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
        }

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            return floats.TryGetValue(propertyName, out float f) ? f : 0f;
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private Material instance;

        /// <summary>
        /// This renderer's own copy of its material, made on first use.
        /// </summary>
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                    sharedMaterial = instance;
                }
                return instance;
            }
            set
            {
                instance = value;
                sharedMaterial = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Empty: no pixels are read or stored, unlike Unity, which copies them from the active
        /// render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            // Returns default colors of the requested size rather than the texture's pixels.
            return new Color[blockWidth * blockHeight];
        }

        public void SetPixels(Color[] colors)
        {
        }
    }

    public enum RenderTextureFormat
    {
        Default = 7
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Nothing is drawn here, so there is nothing to free.
        /// </summary>
        public void Release()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public Rect textureRect
        {
            get { return rect; }
        }

        /// <summary>
        /// The pivot argument is dropped, while Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1
    }

    public class ParticleSystem : Component
    {
        internal float simulationSpeed = 1f;
        internal ParticleSystemSimulationSpace simulationSpace;
        internal List<Burst> bursts = new List<Burst> { new Burst { count = 30 } };
        private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = false;
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public struct Burst
        {
            public float count;
        }

        /// <summary>
        /// Writes through to its system, as the engine's modules do.
        /// </summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float simulationSpeed
            {
                get { return system.simulationSpeed; }
                set { system.simulationSpeed = value; }
            }

            public ParticleSystemSimulationSpace simulationSpace
            {
                get { return system.simulationSpace; }
                set { system.simulationSpace = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Burst GetBurst(int index)
            {
                return system.bursts[index];
            }

            public void SetBurst(int index, Burst burst)
            {
                system.bursts[index] = burst;
            }
        }
    }

    public class Animator : Behaviour
    {
        internal readonly List<string> calls = new List<string>();

        public void SetTrigger(string name)
        {
            calls.Add("SetTrigger " + name);
        }

        /// <summary>
        /// Calls are only recorded: no state plays, and layer and normalizedTime are dropped.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            calls.Add("Play " + stateName);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays for its clip's length in real time; a paused source is not playing.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        private bool playing;
        private bool paused;
        private float played;
        private float resumedAt;

        public bool isPlaying
        {
            get
            {
                if (!playing || paused)
                {
                    return false;
                }
                float elapsed = played + Time.unscaledTime - resumedAt;
                // A looping source counts as playing even with no clip, unlike Unity, where Play
                // with no clip plays nothing.
                return loop || (clip != null && elapsed < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
            }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            played = 0f;
            resumedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (playing && !paused)
            {
                played += Time.unscaledTime - resumedAt;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                resumedAt = Time.unscaledTime;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// Keeps its exposed parameters by name.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Stores any name and always returns true, unlike Unity, which returns false for a
        /// parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
