// Stand-in for the engine's rendering, particle, text-mesh, font and audio parts (they hold their values and draw or play nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        // The renderer this material was copied for, if any.
        [NonSerialized] internal Renderer owner;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        public int sortingLayerID;
        public int sortingOrder;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                Material[] m = shared.Length > 0 ? (Material[])shared.Clone() : new Material[1];
                m[0] = value;
                shared = m;
            }
        }

        /// <summary>
        /// The engine's instancing rule: reading gives this renderer its own copy of each shared
        /// material (once); assigning puts a shared material back.
        /// </summary>
        public Material[] materials
        {
            get
            {
                // A new array each time: a copied renderer may still share the array with its template.
                Material[] m = (Material[])shared.Clone();
                for (int i = 0; i < m.Length; i++)
                    if (m[i] != null && m[i].owner != this)
                        m[i] = new Material(m[i]) { name = m[i].name + " (Instance)", owner = this };
                shared = m;
                return (Material[])m.Clone();
            }
        }

        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public int positionCount { get { return points.Length; } set { Array.Resize(ref points, value); } }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) { return points[index]; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }

    public partial class Camera : Behaviour
    {
        public Color backgroundColor = new Color32(49, 77, 121, 5);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public float fieldOfView = 60f;

        /// <summary>Draws no objects; only clears the target texture as clearFlags asks.</summary>
        public void Render()
        {
            if (targetTexture != null && (clearFlags == CameraClearFlags.Skybox || clearFlags == CameraClearFlags.SolidColor))
                Array.Fill(targetTexture.pixels, (Color32)backgroundColor);
        }
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        internal bool looping = true;
        public float startRotation; // radians, as the engine measures it
        [NonSerialized] bool playing;

        public bool isPlaying => playing;

        public void Play() { playing = true; }

        public MainModule main => new MainModule(this);

        /// <summary>A view on the system: setting a value here changes the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public bool loop { get { return system.looping; } set { system.looping = value; } }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public enum FontStyle { Normal }

    public struct CharacterInfo
    {
        public int advance;
    }

    /// <summary>A font whose every glyph advances half the font size.</summary>
    public class Font : Object
    {
        [NonSerialized] readonly HashSet<(char, int, FontStyle)> requested = new HashSet<(char, int, FontStyle)>();

        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
            foreach (char c in characters) requested.Add((c, size, style));
        }

        /// <summary>False (and an empty info) for a glyph not requested at this size in the normal style.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            bool found = requested.Contains((ch, size, FontStyle.Normal));
            info = new CharacterInfo { advance = found ? size / 2 : 0 };
            return found;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;

        public bool isPlaying => playing;

        public void Play() { playing = true; }
    }
}
