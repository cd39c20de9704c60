// Stand-in for the Unity engine API (not the engine itself): rendering parts that draw nothing (GL, Shader, Material, Renderer, Light, ParticleSystem, Gizmos).
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public static class GL
    {
        public const int LINES = 1;
        static readonly List<Vector3> drawn = new List<Vector3>();
        static readonly Stack<Matrix4x4> matrices = new Stack<Matrix4x4>();
        static Matrix4x4 projection = Matrix4x4.identity;
        static int mode = -1, drawnFrame = -1;

        public static IReadOnlyList<Vector3> LineVertices { get { return drawnFrame == Time.frameCount ? drawn : new List<Vector3>(); } }

        public static void PushMatrix() { matrices.Push(projection); }
        public static void PopMatrix() { projection = matrices.Pop(); }
        public static void LoadProjectionMatrix(Matrix4x4 mat) { projection = mat; }

        public static void Begin(int begin)
        {
            mode = begin;
            if (drawnFrame != Time.frameCount) drawn.Clear();
            drawnFrame = Time.frameCount;
        }

        public static void End() { mode = -1; }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { if (mode == LINES) drawn.Add(new Vector3(x, y, z)); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader here, created on the first request and reused afterwards;
        /// Unity's Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader)) shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public HideFlags hideFlags;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, int> ints = new Dictionary<string, int>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            ints = new Dictionary<string, int>(source.ints);
        }

        public Color color
        {
            get { Color c; return colors.TryGetValue("_Color", out c) ? c : Color.white; }
            set { colors["_Color"] = value; }
        }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetInt(string name, int value) { ints[name] = value; }
        public bool SetPass(int pass) { return shader != null && pass == 0; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool ownMaterial;

        public Material material
        {
            get
            {
                // The copy keeps the shared material's name unchanged; Unity appends " (Instance)"
                // to the name of the copy it makes at this point.
                if (!ownMaterial) sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                ownMaterial = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = false;
            }
        }

        internal override void OnCloned(Component original) { ownMaterial = false; }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
