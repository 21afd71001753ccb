// Stand-in for Unity's engine (not Unity itself): renderers, assets, particles, world text and audio as
// plain holders that keep what is set. Nothing is drawn and no sound reaches a device; played clips are
// listed in Engine.PlayedClips.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Most members here only keep what is set; methods that in Unity upload, compute or draw have
    /// empty bodies or ignore arguments, and each particle module struct stores its values in its
    /// system's shared dictionary, so any copy of a module reads and writes the same settings.
    /// </summary>
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGBA32 = 4 }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAlignment { Left, Center, Right }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum ParticleSystemShapeType { Sphere = 0, Circle = 10 }
    public enum ParticleSystemSimulationSpace { Local, World }
    public enum ParticleSystemNoiseQuality { Low, Medium, High }
    public enum ParticleSystemRenderMode { Billboard, Stretch }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    /// <summary>
    /// Find never returns null here, even for a name that matches no shader, unlike Unity, which
    /// returns null when no shader is found.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
    public class Material : Object
    {
        public Material(Shader shader) { name = shader?.name; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public int anisoLevel { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        /// <summary>
        /// The format, mipChain and linear arguments are ignored in this stub.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height) { }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length; i++) pixels[i] = new Color(colors[i].r / 255f, colors[i].g / 255f, colors[i].b / 255f, colors[i].a / 255f); }
        /// <summary>
        /// Apply does nothing here, whereas Unity uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect, pivot and pixelsPerUnit arguments are ignored in this stub.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { texture = texture, name = texture?.name }; }
    }
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Color[] colors { get; set; }
        public Vector2[] uv { get; set; }
        public void MarkDynamic() { }
        /// <summary>
        /// Empty here: bounds are never computed from the vertices, unlike Unity.
        /// </summary>
        public void RecalculateBounds() { }
    }
    public class Font : Object
    {
        public Material material { get; set; }
        /// <summary>
        /// The size argument is ignored, and only the first name in the array is kept.
        /// </summary>
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) { return new Font { name = fontnames[0], material = new Material(Shader.Find("GUI/Text Shader")) }; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh sharedMesh { get; set; } }
    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();
        public bool loop { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public float widthMultiplier { get; set; } = 1;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public Gradient colorGradient { get; set; }
        public int positionCount { get => points.Count; set { while (points.Count < value) points.Add(Vector3.zero); points.RemoveRange(value, points.Count - value); } }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
    }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5;
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public float minVertexDistance { get; set; } = .1f;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }
    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public float lengthScale { get; set; } = 2;
        public float velocityScale { get; set; }
        public Material trailMaterial { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public float characterSize { get; set; } = 1;
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
    }

    /// <summary>Module values live in the system, as Unity's module structs write through to it.</summary>
    public class ParticleSystem : Component
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal bool isPlaying { get; private set; } = true;
        public void Play() { isPlaying = true; }
        /// <summary>
        /// Both arguments are ignored: stopping only clears isPlaying, and no particles are ever
        /// cleared, whatever stopBehavior asks for.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { isPlaying = false; }
        public MainModule main => new MainModule { s = this };
        public EmissionModule emission => new EmissionModule { s = this };
        public ShapeModule shape => new ShapeModule { s = this };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { s = this };
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule { s = this };
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { s = this };
        public NoiseModule noise => new NoiseModule { s = this };
        public TrailModule trails => new TrailModule { s = this };

        // Keyed by module and the calling property's name.
        internal T Get<T>(string module, [CallerMemberName] string name = null) { return values.TryGetValue(module + "." + name, out var v) ? (T)v : default; }
        internal void Set(string module, object value, [CallerMemberName] string name = null) { values[module + "." + name] = value; }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax, curveMultiplier; public AnimationCurve curve;
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; curveMultiplier = 0; curve = null; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) { constantMin = constantMax = 0; curveMultiplier = multiplier; this.curve = curve; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant, constant); }
        }
        public struct MinMaxGradient
        {
            public Color colorMin, colorMax; public Gradient gradient;
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; gradient = null; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color, color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient { gradient = gradient }; }
        }
        public struct Burst { public float time; public short count; public Burst(float time, short count) { this.time = time; this.count = count; } }

        /// <summary>
        /// A property that was never set reads as its type's default (0, false or an all-zero
        /// curve), not the default values Unity gives a new particle system.
        /// </summary>
        public struct MainModule
        {
            internal ParticleSystem s;
            public bool loop { get => s.Get<bool>("main"); set => s.Set("main", value); }
            public float duration { get => s.Get<float>("main"); set => s.Set("main", value); }
            public int maxParticles { get => s.Get<int>("main"); set => s.Set("main", value); }
            public MinMaxCurve gravityModifier { get => s.Get<MinMaxCurve>("main"); set => s.Set("main", value); }
            public MinMaxCurve startLifetime { get => s.Get<MinMaxCurve>("main"); set => s.Set("main", value); }
            public MinMaxCurve startRotation { get => s.Get<MinMaxCurve>("main"); set => s.Set("main", value); }
            public MinMaxCurve startSize { get => s.Get<MinMaxCurve>("main"); set => s.Set("main", value); }
            public MinMaxCurve startSpeed { get => s.Get<MinMaxCurve>("main"); set => s.Set("main", value); }
            public MinMaxGradient startColor { get => s.Get<MinMaxGradient>("main"); set => s.Set("main", value); }
            public ParticleSystemSimulationSpace simulationSpace { get => s.Get<ParticleSystemSimulationSpace>("main"); set => s.Set("main", value); }
        }
        public struct EmissionModule
        {
            internal ParticleSystem s;
            public MinMaxCurve rateOverTime { get => s.Get<MinMaxCurve>("emission"); set => s.Set("emission", value); }
            public void SetBursts(Burst[] bursts) { s.Set("emission", bursts); }
        }
        public struct ShapeModule
        {
            internal ParticleSystem s;
            public float radius { get => s.Get<float>("shape"); set => s.Set("shape", value); }
            public float radiusThickness { get => s.Get<float>("shape"); set => s.Set("shape", value); }
            public ParticleSystemShapeType shapeType { get => s.Get<ParticleSystemShapeType>("shape"); set => s.Set("shape", value); }
        }
        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.Get<bool>("color"); set => s.Set("color", value); }
            public MinMaxGradient color { get => s.Get<MinMaxGradient>("color"); set => s.Set("color", value); }
        }
        public struct SizeOverLifetimeModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.Get<bool>("size"); set => s.Set("size", value); }
            public MinMaxCurve size { get => s.Get<MinMaxCurve>("size"); set => s.Set("size", value); }
        }
        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.Get<bool>("velocity"); set => s.Set("velocity", value); }
            public MinMaxCurve x { get => s.Get<MinMaxCurve>("velocity"); set => s.Set("velocity", value); }
            public MinMaxCurve y { get => s.Get<MinMaxCurve>("velocity"); set => s.Set("velocity", value); }
            public MinMaxCurve radial { get => s.Get<MinMaxCurve>("velocity"); set => s.Set("velocity", value); }
            public MinMaxCurve orbitalZ { get => s.Get<MinMaxCurve>("velocity"); set => s.Set("velocity", value); }
            public ParticleSystemSimulationSpace space { get => s.Get<ParticleSystemSimulationSpace>("velocity"); set => s.Set("velocity", value); }
        }
        public struct NoiseModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.Get<bool>("noise"); set => s.Set("noise", value); }
            public float frequency { get => s.Get<float>("noise"); set => s.Set("noise", value); }
            public MinMaxCurve strength { get => s.Get<MinMaxCurve>("noise"); set => s.Set("noise", value); }
            public MinMaxCurve scrollSpeed { get => s.Get<MinMaxCurve>("noise"); set => s.Set("noise", value); }
            public ParticleSystemNoiseQuality quality { get => s.Get<ParticleSystemNoiseQuality>("noise"); set => s.Set("noise", value); }
        }
        public struct TrailModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.Get<bool>("trails"); set => s.Set("trails", value); }
            public bool dieWithParticles { get => s.Get<bool>("trails"); set => s.Set("trails", value); }
            public bool inheritParticleColor { get => s.Get<bool>("trails"); set => s.Set("trails", value); }
            public bool sizeAffectsWidth { get => s.Get<bool>("trails"); set => s.Set("trails", value); }
            public float ratio { get => s.Get<float>("trails"); set => s.Set("trails", value); }
            public MinMaxCurve lifetime { get => s.Get<MinMaxCurve>("trails"); set => s.Set("trails", value); }
        }
    }

    public class AudioClip : Object
    {
        float[] data;
        int samples, channels, frequency;
        internal float length => samples / (float)frequency;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }
        public bool SetData(float[] data, int offsetSamples) { System.Array.Copy(data, 0, this.data, offsetSamples * channels, System.Math.Min(data.Length, this.data.Length - offsetSamples * channels)); return true; }
    }
    public class AudioListener : Behaviour { }
    public class AudioSource : Behaviour
    {
        float startedAt = float.NaN;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool spatialize { get; set; }
        public float volume { get; set; } = 1;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1;
        public float spread { get; set; }
        public bool isPlaying => clip && (loop || Time.unscaledTime - startedAt < clip.length);
        public void Play() { startedAt = Time.unscaledTime; Engine.PlayedClips.Add(clip); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { Engine.PlayedClips.Add(clip); }
    }
}
