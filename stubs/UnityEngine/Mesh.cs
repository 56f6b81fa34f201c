// Stand-in for Unity's UnityEngine (meshes): Mesh (vertices, triangles per submesh, bounds, CombineMeshes) and CombineInstance.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        int[][] m_SubMeshes = { new int[0] };
        Bounds m_Bounds;
        [NonSerialized] internal MeshFilter owner; // the filter whose .mesh read created this copy

        public Mesh() { name = ""; }

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                if (m_Normals.Length != 0 && m_Normals.Length != m_Vertices.Length) m_Normals = new Vector3[0];
                if (m_UV.Length != 0 && m_UV.Length != m_Vertices.Length) m_UV = new Vector2[0];
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Length;
            set
            {
                var n = new int[Math.Max(0, value)][];
                for (int i = 0; i < n.Length; i++) n[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
                m_SubMeshes = n;
            }
        }
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (var s in m_SubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set { m_SubMeshes = new int[1][]; m_SubMeshes[0] = new int[0]; SetTriangles(value, 0); }
        }
        public void SetTriangles(int[] tris, int submesh) => SetTriangles(tris, submesh, true);
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds)
        {
            tris = tris ?? new int[0];
            if (tris.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
            foreach (int i in tris)
                if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
            // A submesh index past the end grows subMeshCount here, unlike Unity, which logs that
            // the submesh index is out of bounds and does not set the triangles.
            if (submesh >= m_SubMeshes.Length) subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = (int[])tris.Clone();
            if (calculateBounds) RecalculateBounds();
        }

        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public void Clear() => Clear(true);
        /// <summary>
        /// keepVertexLayout is ignored in this stub; in Unity it decides whether the vertex
        /// attribute layout is kept through the clear.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0];
            m_SubMeshes = new int[m_SubMeshes.Length == 0 ? 1 : m_SubMeshes.Length][];
            for (int i = 0; i < m_SubMeshes.Length; i++) m_SubMeshes[i] = new int[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Vector3 mn = m_Vertices[0], mx = m_Vertices[0];
            foreach (var v in m_Vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            var b = new Bounds(); b.SetMinMax(mn, mx); m_Bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var s in m_SubMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    Vector3 a = m_Vertices[s[i]], b = m_Vertices[s[i + 1]], c = m_Vertices[s[i + 2]];
                    // Unity winding is clockwise seen from the front; the cross product's length weights by area
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        /// <summary>
        /// hasLightmapData is ignored here, and CombineInstance has no lightmap scale-offset
        /// fields; in Unity that flag makes each instance's lightmap scale and offset apply to the
        /// lightmap UVs.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices, bool hasLightmapData = false)
        {
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var uvs = new List<Vector2>();
            var subs = new List<List<int>>();
            bool allNormals = true, allUV = true;
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                if (ci.mesh.m_Normals.Length != ci.mesh.m_Vertices.Length) allNormals = false;
                if (ci.mesh.m_UV.Length != ci.mesh.m_Vertices.Length) allUV = false;
            }
            foreach (var ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                if (ci.subMeshIndex < 0 || ci.subMeshIndex >= m.m_SubMeshes.Length) { Debug.LogError("Mesh.CombineMeshes: subMeshIndex out of range"); continue; }
                int offset = verts.Count;
                Matrix4x4 t = useMatrices ? ci.transform : Matrix4x4.identity;
                Matrix4x4 nt = t.inverse.transpose;
                foreach (var v in m.m_Vertices) verts.Add(t.MultiplyPoint3x4(v));
                if (allNormals) foreach (var v in m.m_Normals) norms.Add(nt.MultiplyVector(v).normalized);
                if (allUV) uvs.AddRange(m.m_UV);
                if (mergeSubMeshes) { if (subs.Count == 0) subs.Add(new List<int>()); }
                else subs.Add(new List<int>());
                var dst = subs[subs.Count - 1];
                foreach (int i in m.m_SubMeshes[ci.subMeshIndex]) dst.Add(i + offset);
            }
            if (subs.Count == 0) subs.Add(new List<int>());
            m_Vertices = verts.ToArray();
            m_Normals = allNormals ? norms.ToArray() : new Vector3[0];
            m_UV = allUV ? uvs.ToArray() : new Vector2[0];
            m_SubMeshes = new int[subs.Count][];
            for (int i = 0; i < subs.Count; i++) m_SubMeshes[i] = subs[i].ToArray();
            RecalculateBounds();
        }

        internal Mesh Copy()
        {
            var c = new Mesh { name = name + " Instance" };
            c.m_Vertices = (Vector3[])m_Vertices.Clone(); c.m_Normals = (Vector3[])m_Normals.Clone(); c.m_UV = (Vector2[])m_UV.Clone();
            c.m_SubMeshes = new int[m_SubMeshes.Length][];
            for (int i = 0; i < m_SubMeshes.Length; i++) c.m_SubMeshes[i] = (int[])m_SubMeshes[i].Clone();
            c.m_Bounds = m_Bounds;
            return c;
        }

        // Raw (uncopied) access for the physics and rendering stand-ins.
        internal Vector3[] RawVertices => m_Vertices;
        internal int[][] RawSubMeshes => m_SubMeshes;
    }
}
