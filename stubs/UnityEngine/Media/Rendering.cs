// Stand-in for Unity's rendering side (engine not available here): nothing is drawn; renderers, materials,
// lights, cameras, screen and quality settings only keep the state scripts set and read back.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // An unknown name still gives a new shader in this stub, unlike Unity's Shader.Find,
            // which returns null when no shader of that name exists.
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var o) ? o : default;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;

        // Colours and floats both materials have are interpolated.
        public void Lerp(Material start, Material end, float t)
        {
            t = Mathf.Clamp01(t);
            foreach (var kv in start.colors)
                if (end.colors.TryGetValue(kv.Key, out var c)) colors[kv.Key] = Color.Lerp(kv.Value, c, t);
            foreach (var kv in start.floats)
                if (end.floats.TryGetValue(kv.Key, out var f)) floats[kv.Key] = kv.Value + (f - kv.Value) * t;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_Materials = new Material[0];
        [System.NonSerialized] List<Material> owned; // copies this renderer made (Unity's per-renderer instances)

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        // First access copies the shared material, so changes stay on this renderer.
        public Material material { get => m_Materials.Length > 0 ? Own(0) : null; set => sharedMaterial = value; }

        Material Own(int i)
        {
            owned ??= new List<Material>();
            var m = m_Materials[i];
            if (m != null && !owned.Contains(m))
            {
                m = m_Materials[i] = new Material(m) { name = m.name + " (Instance)" };
                owned.Add(m);
            }
            return m;
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, value);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) Debug.LogError("LineRenderer.SetPosition index out of bounds!");
            else m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
    }

    public class ParticleSystem : Component
    {
        bool m_EmissionEnabled = true;

        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.m_EmissionEnabled; set => system.m_EmissionEnabled = value; }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // The first enabled camera in the scene tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public class ReflectionProbe : Behaviour
    {
        public int renderCount { get; private set; } // host/test: how often RenderProbe ran

        /// <summary>
        /// Nothing is rendered here; the call only counts up and returns the count, while Unity
        /// starts a probe render and returns its render ID.
        /// </summary>
        public int RenderProbe() => ++renderCount;
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor = DefaultSky;
        internal static Color DefaultSky => new Color(0.212f, 0.227f, 0.259f, 1f);
    }

    public static class QualitySettings
    {
        static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static readonly int[] levelAntiAliasing = { 0, 0, 0, 2, 4, 8 };
        static int level;

        public static string[] names => (string[])levelNames.Clone();
        public static int antiAliasing { get; set; }

        public static int GetQualityLevel() => level;

        // Switching level applies that level's own settings, anti-aliasing included.
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Mathf.Clamp(index, 0, levelNames.Length - 1);
            // Anti-aliasing is switched even when applyExpensiveChanges is false; Unity leaves
            // such expensive changes, anti-aliasing among them, unapplied then.
            antiAliasing = levelAntiAliasing[level];
        }

        internal static void Reset() => SetQualityLevel(levelNames.Length - 1);
        static QualitySettings() => Reset();
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static Resolution[] resolutions { get; set; } // host may replace the list of modes

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Width and height change at once in this stub, whereas in Unity a resolution switch
            // takes effect only once the current frame has finished.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(1920, 1080, true);
            resolutions = new[] { R(1280, 720), R(1600, 900), R(1920, 1080), R(2560, 1440) };
        }

        static Resolution R(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };
        static Screen() => Reset();
    }

    public static class GUI
    {
        static int frame = -1;
        static readonly List<(Rect position, Texture image)> drawn = new List<(Rect, Texture)>();

        // Host/test: the textures drawn during the current frame's OnGUI.
        public static List<(Rect position, Texture image)> Drawn
        {
            get { if (frame != Time.frameCount) drawn.Clear(); return drawn; }
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            // This stub only records the draw and accepts calls outside OnGUI, while Unity draws
            // the texture and throws when GUI functions are called outside OnGUI.
            Drawn.Add((position, image));
            frame = Time.frameCount;
        }
    }

    public static class ScreenCapture
    {
        // Writes a black PNG of the screen size times superSize (relative paths from the working folder).
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int s = superSize < 1 ? 1 : superSize, w = Screen.width * s, h = Screen.height * s;
            // The file is written at once and is all black here, whereas Unity saves the rendered
            // frame after rendering finishes.
            using var file = File.Create(Path.GetFullPath(filename));
            file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var head = new byte[13];
            BigEndian(head, 0, w);
            BigEndian(head, 4, h);
            head[8] = 8; head[9] = 2; // 8-bit RGB
            Chunk(file, "IHDR", head);
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * 3]; // filter byte 0 + black pixels
                for (int y = 0; y < h; y++) z.Write(row);
            }
            Chunk(file, "IDAT", zipped.ToArray());
            Chunk(file, "IEND", new byte[0]);
        }

        static void Chunk(Stream o, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint c = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                c ^= b[i];
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            BigEndian(b, 8 + data.Length, (int)~c);
            o.Write(b);
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }

    // Host/test: puts the media statics (screen, quality, ambient colour, GUI draws) back to their defaults.
    public static class MediaHost
    {
        public static void Reset()
        {
            Screen.Reset();
            QualitySettings.Reset();
            RenderSettings.ambientSkyColor = RenderSettings.DefaultSky;
            GUI.Drawn.Clear();
        }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, SubpixelMorphologicalAntialiasing }

        public Antialiasing antialiasingMode = Antialiasing.None;
        public SubpixelMorphologicalAntialiasing subpixelMorphologicalAntialiasing = new SubpixelMorphologicalAntialiasing();
    }

    [System.Serializable]
    public class SubpixelMorphologicalAntialiasing
    {
        public enum Quality { Low, Medium, High }
        public Quality quality = Quality.High;
    }
}
