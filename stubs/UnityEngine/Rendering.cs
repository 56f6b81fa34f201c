// Stand-in for Unity's UnityEngine (rendering components): Renderer (materials, world bounds, isVisible from the main camera), MeshRenderer, SpriteRenderer, MeshFilter.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Arrays are replaced, never changed in place, so a field-by-field copy of this component stays independent.
        Material[] m_Materials = new Material[0];
        bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                var a = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                a[0] = value;
                m_Materials = a;
            }
        }
        // As in Unity: the first read gives this renderer its own copy of the shared material and keeps using it.
        public Material material
        {
            get => m_Materials.Length > 0 ? Instanced(0) : null;
            set => sharedMaterial = value;
        }
        Material Instanced(int i)
        {
            Material m = m_Materials[i];
            if (m == null || m.instanceOwner == this) return m;
            var copy = new Material(m) { instanceOwner = this };
            if (!copy.name.EndsWith(" (Instance)")) copy.name += " (Instance)";
            var a = (Material[])m_Materials.Clone();
            a[i] = copy;
            m_Materials = a;
            return copy;
        }

        internal virtual Bounds LocalBounds(out bool hasShape) { hasShape = false; return new Bounds(); }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds(out bool hasShape);
                if (!hasShape) return new Bounds(transform.position, Vector3.zero);
                return Bounds.Transformed(local, transform.localToWorldMatrix);
            }
        }

        public bool isVisible
        {
            get
            {
                if (!m_Enabled || !gameObject.activeInHierarchy) return false;
                Camera cam = Camera.main;
                if (cam == null || (cam.cullingMask & (1 << gameObject.layer)) == 0) return false;
                return GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(cam), bounds);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds(out bool hasShape)
        {
            var f = GetComponent<MeshFilter>();
            Mesh m = f != null ? f.sharedMesh : null;
            hasShape = m != null;
            return hasShape ? m.bounds : new Bounds();
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        // As in Unity: the first read duplicates the assigned mesh (or creates one) and later reads return that copy.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh { owner = this };
                else if (m_Mesh.owner != this) { m_Mesh = m_Mesh.Copy(); m_Mesh.owner = this; }
                return m_Mesh;
            }
            set => m_Mesh = value;
        }
    }
}
