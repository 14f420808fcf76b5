// Stand-in for Unity's small asset types Sprite, Font, AudioClip, Mesh and AssetBundle (own code): blank placeholders, no art.
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Rect textureRect { get { return rect; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }

        public Material material { get; set; }
        public bool dynamic { get { return true; } }
        public int fontSize { get { return 16; } }
        public string[] fontNames { get; set; } = new string[0];

        /// <summary>
        /// Always reports the character as present, and the RequestCharactersInTexture overloads
        /// below do nothing, whereas Unity checks the font's glyphs and fills its texture.
        /// </summary>
        public bool HasCharacter(char c) { return true; }
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class Mesh : Object
    {
        public Mesh() { }

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return vertices == null ? 0 : vertices.Length; } }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0];
            colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (vertices == null || vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// Leaves normals untouched here, unlike Unity, which computes them from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
    }

    public sealed class AssetBundle : Object
    {
        internal AssetBundle() { }

        // Set by whoever builds the bundle (WWW); blank otherwise.
        public Object mainAsset { get; internal set; }

        /// <summary>
        /// Nothing can be found in a bundle here: Contains is always false and every Load returns
        /// null, where Unity looks the name up among the bundle's assets.
        /// </summary>
        public bool Contains(string name) { return false; }
        public Object Load(string name) { return null; }
        public Object Load(string name, Type type) { return null; }
        public Object LoadAsset(string name) { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public Object[] LoadAll() { return new Object[0]; }
        public Object[] LoadAll(Type type) { return (Object[])Array.CreateInstance(type, 0); }
        public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects) mainAsset = null; }

        /// <summary>
        /// The bytes are ignored and an empty bundle comes back, unlike Unity, which builds the
        /// bundle from the data.
        /// </summary>
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return new AssetBundle(); }
        public static AssetBundle CreateFromFile(string path) { return new AssetBundle { name = System.IO.Path.GetFileNameWithoutExtension(path ?? "") }; }
    }
}
