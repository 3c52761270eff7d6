// Stand-in for Unity's graphics and animation: materials, textures, sprites, renderers, particle systems,
// projectors and the Animator (parameters, and the placeholder art's animation events fired at their times).
// Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Texture : Object { public int width = 1, height = 1; }
    public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// The rect, pivot and pixelsPerUnit arguments are ignored, and the sprite takes the
        /// texture's name.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture, name = texture ? texture.name : "" };
    }

    public class Shader : Object { }

    public class Material : Object, ICloneHook
    {
        private Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material() { }
        public Material(Material source) { name = source.name; shader = source.shader; props = new Dictionary<string, object>(source.props); }
        void ICloneHook.OnCloned() => props = new Dictionary<string, object>(props);
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string n, Color c) => props[n] = c;
        public void SetFloat(string n, float f) => props[n] = f;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Color GetColor(string n) => props.TryGetValue(n, out var v) && v is Color c ? c : Color.white;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? v as Texture : null;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material _material;
        public Material material { get => _material ?? (_material = new Material { name = name }); set => _material = value; }
        /// <summary>
        /// sharedMaterial is the very same object as material here, so editing one edits both;
        /// Unity's material getter instead makes a per-renderer copy of the shared material.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
        /// <summary>
        /// Only one material is kept: the getter returns a one-element array and the setter keeps
        /// just the first entry.
        /// </summary>
        public Material[] materials { get => new[] { material }; set => material = value.FirstOrDefault(); }
        public Rendering.ShadowCastingMode shadowCastingMode;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time = 1f; public bool emitting = true; public float widthMultiplier = 1f; }
    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];
        public bool useWorldSpace = true;
        public float widthMultiplier = 1f;
        public int positionCount { get => positions.Length; set => System.Array.Resize(ref positions, value); }
        public int numPositions { get => positionCount; set => positionCount = value; }
        public void SetPosition(int index, Vector3 p) => positions[index] = p;
        public Vector3 GetPosition(int index) => positions[index];
    }
    public class ParticleSystemRenderer : Renderer { }

    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

    public class ParticleSystem : Component
    {
        internal bool shapeEnabled = true;
        internal ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public ShapeModule shape => new ShapeModule(this);
        public MainModule main => new MainModule(this);
        public struct ShapeModule
        {
            private readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.shapeEnabled; set => ps.shapeEnabled = value; }
        }
        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public ParticleSystemScalingMode scalingMode { get => ps.scalingMode; set => ps.scalingMode = value; }
        }
    }

    public class Projector : Behaviour { public Material material; }

    public class Animator : Behaviour
    {
        /// <summary>Animation events by state name, from the art: (time in seconds, method on the model's components).</summary>
        internal static readonly Dictionary<string, List<(float time, string method)>> events = new Dictionary<string, List<(float, string)>>();
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly Dictionary<int, (string state, float time)> playing = new Dictionary<int, (string, float)>();
        private readonly List<string> layers = new List<string>();
        public float speed = 1f;
        public bool applyRootMotion;

        public float GetFloat(string n) => parameters.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void SetFloat(string n, float v) => parameters[n] = v;
        public bool GetBool(string n) => parameters.TryGetValue(n, out var v) && v is bool b && b;
        public void SetBool(string n, bool v) => parameters[n] = v;
        public void SetTrigger(string n) => parameters[n] = true;

        /// <summary>
        /// An unknown layer name is added and given the next index, where Unity returns -1.
        /// </summary>
        public int GetLayerIndex(string layerName)
        {
            if (!layers.Contains(layerName)) layers.Add(layerName);
            return layers.IndexOf(layerName);
        }
        /// <summary>
        /// normalizedTime is ignored, so every Play restarts the state at time zero.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => playing[layer] = (stateName, 0f);

        public void Update(float deltaTime)
        {
            foreach (var layer in playing.Keys.ToList())
            {
                var (state, t0) = playing[layer];
                float t1 = t0 + deltaTime * speed;
                playing[layer] = (state, t1);
                if (!events.TryGetValue(state, out var list)) continue;
                foreach (var e in list)
                {
                    if (e.time > t0 + 1e-4f && e.time <= t1 + 1e-4f && playing[layer].state == state) Engine.SendMessage(gameObject, e.method);
                }
            }
        }
        private void Update() => Update(Time.deltaTime);
    }
}
