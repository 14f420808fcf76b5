// Stand-in for UnityEngine.Material and Shader (own code, written from the game's callers): properties kept in dictionaries.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        public int renderQueue { get; internal set; } = 3000;

        // No shader files exist: every name finds a (cached) placeholder shader of that name.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_shaders)
            {
                Shader s;
                if (!s_shaders.TryGetValue(name, out s) || s == null)
                {
                    s = new Shader { name = name };
                    // The queue is guessed from the name ("Transparent" anywhere or an "Unlit/"
                    // prefix gives 3000, anything else 2000), where Unity takes it from the
                    // shader's own Queue tag.
                    if (name.Contains("Transparent") || name.StartsWith("Unlit/")) s.renderQueue = 3000;
                    else s.renderQueue = 2000;
                    s_shaders[name] = s;
                }
                return s;
            }
        }

        /// <summary>
        /// The id is the string's hash code, so two names can share an id, which Unity's ids never
        /// do.
        /// </summary>
        public static int PropertyToID(string name) { return name == null ? 0 : name.GetHashCode(); }
    }

    public class Material : Object
    {
        private Shader m_shader;
        private int m_renderQueue = -1;
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

        // The placeholder that Renderer and Resources create: a plain textured, coloured material.
        internal Material() : this(Shader.Find("Diffuse")) { }

        public Material(Shader shader)
        {
            m_shader = shader;
            name = shader != null ? shader.name : "";
            m_colors["_Color"] = Color.white;
            m_textures["_MainTex"] = null;
        }

        public Material(Material source)
        {
            if (source == null) { m_colors["_Color"] = Color.white; m_textures["_MainTex"] = null; return; }
            m_shader = source.m_shader;
            m_renderQueue = source.m_renderQueue;
            name = source.name;
            foreach (var kv in source.m_colors) m_colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_floats) m_floats[kv.Key] = kv.Value;
            foreach (var kv in source.m_textures) m_textures[kv.Key] = kv.Value;
            foreach (var kv in source.m_offsets) m_offsets[kv.Key] = kv.Value;
            foreach (var kv in source.m_scales) m_scales[kv.Key] = kv.Value;
        }

        public Shader shader { get { return m_shader; } set { m_shader = value; } }

        public int renderQueue
        {
            get { return m_renderQueue >= 0 ? m_renderQueue : (m_shader != null ? m_shader.renderQueue : 2000); }
            set { m_renderQueue = value; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        /// <summary>
        /// Answers from the values set so far, not from the shader. Every material made here starts
        /// with _Color and _MainTex, so those two are always found, and a name set only through
        /// texture offset or scale is not found. Unity asks the shader instead.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            return propertyName != null && (m_colors.ContainsKey(propertyName) || m_floats.ContainsKey(propertyName) || m_textures.ContainsKey(propertyName));
        }

        public Color GetColor(string propertyName) { Color c; return propertyName != null && m_colors.TryGetValue(propertyName, out c) ? c : Color.clear; }
        public void SetColor(string propertyName, Color color) { if (propertyName != null) m_colors[propertyName] = color; }
        public float GetFloat(string propertyName) { float f; return propertyName != null && m_floats.TryGetValue(propertyName, out f) ? f : 0f; }
        public void SetFloat(string propertyName, float value) { if (propertyName != null) m_floats[propertyName] = value; }
        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
        public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
        public Texture GetTexture(string propertyName) { Texture t; return propertyName != null && m_textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetTexture(string propertyName, Texture texture) { if (propertyName != null) m_textures[propertyName] = texture; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return propertyName != null && m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { if (propertyName != null) m_offsets[propertyName] = offset; }
        public Vector2 GetTextureScale(string propertyName) { Vector2 v; return propertyName != null && m_scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
        public void SetTextureScale(string propertyName, Vector2 scale) { if (propertyName != null) m_scales[propertyName] = scale; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            foreach (var kv in mat.m_colors) m_colors[kv.Key] = kv.Value;
            foreach (var kv in mat.m_floats) m_floats[kv.Key] = kv.Value;
            foreach (var kv in mat.m_textures) m_textures[kv.Key] = kv.Value;
            foreach (var kv in mat.m_offsets) m_offsets[kv.Key] = kv.Value;
            foreach (var kv in mat.m_scales) m_scales[kv.Key] = kv.Value;
        }
    }
}
