// Part of the engine stand-in (stubs/UnityEngine): Renderer and its kinds — they keep their materials and settings; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        [NonSerialized] private bool m_MaterialsInstanced;

        public bool enabled { get; set; } = true;

        public int lightmapIndex { get; set; } = -1;

        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

        /// <summary>Nothing is measured: an empty box at the object's position.</summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                // This setter leaves m_MaterialsInstanced as it was, so after the materials have
                // once been instanced, material returns this shared material itself, unlike Unity,
                // which would copy it for the renderer first.
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_MaterialsInstanced = false;
            }
        }

        /// <summary>This renderer's own copy of its first material (made on first use).</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[] { new Material(Shader.Find("Standard")) };
                }
                InstanceMaterials();
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
            }
        }

        /// <summary>This renderer's own copies of its materials (made on first use).</summary>
        public Material[] materials
        {
            get
            {
                InstanceMaterials();
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                m_MaterialsInstanced = true;
            }
        }

        private void InstanceMaterials()
        {
            if (m_MaterialsInstanced)
            {
                return;
            }
            for (int i = 0; i < m_Materials.Length; i++)
            {
                if (m_Materials[i] != null)
                {
                    Material copy = new Material(m_Materials[i]);
                    copy.name = m_Materials[i].name + " (Instance)";
                    m_Materials[i] = copy;
                }
            }
            m_MaterialsInstanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }
}
