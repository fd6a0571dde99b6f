// A plain stand-in for the engine, written for this game: renderers, meshes, materials, lights,
// cameras, particles and sound sources. Nothing is drawn; each holds its values, and a sound that
// starts records its clip's name for the host to show.
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture
    {
        Texture2D() { }
        public static Texture2D whiteTexture { get; } = new() { name = "white" };
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// Rect and pivot are ignored here, so the sprite only keeps the texture and its name.
        /// Unity's Sprite.Create uses them to cut and place the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, name = texture ? texture.name : "" };
    }
    public class Font : Object { Font() { } }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        Material() { }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
        internal static Material Default() => new() { name = "Default" };
    }

    public class Mesh : Object
    {
        public Vector3[] vertices, normals;
        public Vector2[] uv;
        public int[] triangles;
        public Bounds bounds;
        public void RecalculateBounds()
        {
            Vector3 lo = vertices[0], hi = vertices[0];
            foreach (var v in vertices)
                for (int i = 0; i < 3; i++) { lo[i] = Mathf.Min(lo[i], v[i]); hi[i] = Mathf.Max(hi[i], v[i]); }
            bounds = new Bounds((lo + hi) / 2, hi - lo);
        }
    }
    public class MeshFilter : Component { public Mesh sharedMesh; }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material mat;
        bool own;
        public Material sharedMaterial { get => mat; set { mat = value; own = false; } }
        /// The renderer's own copy, made on first use.
        public Material material
        {
            get { if (!own) { mat = mat ? new Material(mat) : Material.Default(); own = true; } return mat; }
        }
        /// <summary>
        /// Unity takes a renderer's bounds from its mesh or sprite. This stub instead gives a box
        /// at the transform's position, sized by its lossy scale.
        /// </summary>
        public Bounds bounds => new(transform.position, transform.lossyScale);
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float range = 10, intensity = 1;
    }

    public class Camera : Behaviour
    {
        /// The first enabled camera on an active object.
        public static Camera main => Host.all.OfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy);
    }

    public enum AudioRolloffMode { Logarithmic, Linear }
    public class AudioClip : Object
    {
        public float length { get; private set; }
        /// A blank clip of lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, length = (float)lengthSamples / frequency };
    }
    public static class AudioListener { public static bool pause; }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend, minDistance = 1, maxDistance = 500;
        public bool loop, playOnAwake = true, ignoreListenerPause;
        public AudioRolloffMode rolloffMode;
        float until = -1;
        /// A loop plays until Stop, a clip for its length.
        public bool isPlaying => Time.unscaledTime < until;
        public void Play()
        {
            if (!clip) return;
            until = loop ? float.PositiveInfinity : Time.unscaledTime + clip.length;
            Host.Sounds.Add(clip.name);
        }
        public void Stop() => until = -1;
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (!c) return;
            until = Mathf.Max(until, Time.unscaledTime + c.length);
            Host.Sounds.Add(c.name);
        }
    }

    public enum ParticleSystemSimulationSpace { Local, World }
    public enum ParticleSystemShapeType { Sphere, Box }
    public enum ParticleSystemCollisionType { Planes, World }
    public enum ParticleSystemCollisionMode { Collision3D, Collision2D }
    public enum ParticleSystemCollisionQuality { High, Medium, Low }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemRenderMode { Billboard, Stretch }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public float velocityScale, lengthScale, cameraVelocityScale;
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float v) { constantMin = constantMax = v; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constant => constantMax;
            public static implicit operator MinMaxCurve(float v) => new(v);
        }
        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            public Gradient gradient;
            public MinMaxGradient(Color a, Color b) { colorMin = a; colorMax = b; gradient = null; }
            public static implicit operator MinMaxGradient(Gradient g) => new() { gradient = g };
        }
        public struct EmitParams { public Vector3 position, velocity; }

        public class MainModule
        {
            public ParticleSystemSimulationSpace simulationSpace;
            public bool loop = true, playOnAwake = true;
            public MinMaxCurve startLifetime = 5, startSpeed = 5, startSize = 1;
            public MinMaxGradient startColor;
            public int maxParticles = 1000;
        }
        public class EmissionModule { public MinMaxCurve rateOverTime = 10; }
        public class ShapeModule { public ParticleSystemShapeType shapeType; public Vector3 scale = Vector3.one; }
        public class NoiseModule { public bool enabled, damping, separateAxes; public float strength, frequency, scrollSpeed; }
        public class CollisionModule
        {
            public bool enabled;
            public ParticleSystemCollisionType type;
            public ParticleSystemCollisionMode mode;
            public ParticleSystemCollisionQuality quality;
            public float dampen, bounce, lifetimeLoss, radiusScale = 1;
            public int maxCollisionShapes = 256;
        }
        public class ColorOverLifetimeModule { public bool enabled; public MinMaxGradient color; }
        public class ForceOverLifetimeModule { public bool enabled; public MinMaxCurve x; }

        public MainModule main { get; } = new();
        public EmissionModule emission { get; } = new();
        public ShapeModule shape { get; } = new();
        public NoiseModule noise { get; } = new();
        public CollisionModule collision { get; } = new();
        public ColorOverLifetimeModule colorOverLifetime { get; } = new();
        public ForceOverLifetimeModule forceOverLifetime { get; } = new();

        public int particleCount { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        /// <summary>
        /// The params are ignored, and count is added without the maxParticles cap Unity applies.
        /// Particles here never expire, so the count only drops on a clearing Stop or a restarting
        /// Simulate.
        /// </summary>
        public void Emit(EmitParams p, int count) => particleCount += count;
        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { isPaused = true; }
        /// <summary>
        /// withChildren is ignored, whereas Unity also stops child systems when it is true.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior behavior)
        {
            isPlaying = false;
            if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) particleCount = 0;
        }
        /// Steps the emission rate for t seconds, from empty when restarting.
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            if (restart) particleCount = 0;
            particleCount = (int)Mathf.Min(main.maxParticles, particleCount + emission.rateOverTime.constant * t);
        }
    }
}
