// Stand-in for UnityEngine.Renderer: the materials an object is drawn with (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds shared materials; material/materials give this renderer its own copies on first read,
    /// as in Unity.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];

        // The copies this renderer made for itself; a copy made by Instantiate shares them as its
        // shared materials and makes its own on first read.
        [System.NonSerialized] private List<Material> m_OwnMaterials = new List<Material>();

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own first material, copied from the shared one on first read.</summary>
        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set
            {
                sharedMaterial = value;
                m_OwnMaterials.Add(value);
            }
        }

        /// <summary>This renderer's own materials, copied from the shared ones on first read.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Own(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                m_OwnMaterials.AddRange(value);
            }
        }

        private Material Own(int _Index)
        {
            Material shared = m_Materials[_Index];
            if (shared != null && !m_OwnMaterials.Contains(shared))
            {
                Material copy = new Material(shared);
                copy.name = shared.name + " (Instance)";
                m_Materials[_Index] = copy;
                m_OwnMaterials.Add(copy);
            }
            return m_Materials[_Index];
        }
    }
}
