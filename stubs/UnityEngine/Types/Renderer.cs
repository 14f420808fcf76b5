// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter (own code, written from the game's callers): stored materials, nothing drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_materials;

        public bool enabled { get; set; } = true;
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        /// <summary>
        /// Always a zero-size box centred on the transform's position; Unity's Renderer.bounds is
        /// the world-space box around what the renderer draws.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero); } }

        // A renderer without serialized materials gets one placeholder material on first read.
        private Material[] Slots()
        {
            if (m_materials == null) m_materials = new[] { new Material() };
            return m_materials;
        }

        public Material material
        {
            get { Material[] s = Slots(); if (s.Length == 0) return null; if (s[0] == null) s[0] = new Material(); return s[0]; }
            set { Material[] s = Slots(); if (s.Length == 0) m_materials = new[] { value }; else s[0] = value; }
        }

        /// <summary>
        /// Returns the same object as material. In Unity, reading material makes a per-renderer
        /// copy, while sharedMaterial returns the shared asset.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }

        public Material[] materials
        {
            get { return (Material[])Slots().Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_mesh;
        public Mesh mesh { get { if (m_mesh == null) m_mesh = new Mesh(); return m_mesh; } set { m_mesh = value; } }
        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
    }
}
