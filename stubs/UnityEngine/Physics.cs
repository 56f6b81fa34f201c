// Stand-in for Unity's UnityEngine (physics, plain): Rigidbody moved by velocity, Box/Sphere/Mesh colliders with world shapes, enter events, layer-masked queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only some of Unity's flags exist here. FreezeRotationX (16), FreezeRotationZ (64) and
    /// FreezePosition (14) are missing, though FreezeRotation and FreezeAll keep Unity's combined
    /// values.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationY = 32,
        FreezeRotation = 112, FreezeAll = 126
    }

    /// <summary>
    /// Unity also defines Ignore (1), which is absent here, so a query can skip triggers only
    /// through queriesHitTriggers with UseGlobal.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        /// <summary>
        /// The body moves by its velocity alone. There is no gravity, drag, mass or rotation, and
        /// no collider pushes it back, whereas a Unity Rigidbody falls under gravity by default and
        /// is resolved against contacts. Frozen position axes also clear the stored velocity
        /// components.
        /// </summary>
        internal void Step(float dt)
        {
            if (isKinematic) return;
            Vector3 v = velocity;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            velocity = v;
            if (v != Vector3.zero) transform.position += v * dt;
        }
    }

    // A collider's shape in world space for one test.
    internal sealed class WorldShape
    {
        public enum Kind { Box, Sphere, Mesh }
        public Kind kind;
        public Vector3 center, hx, hy, hz; // box: centre and half-axis vectors
        public float radius;               // sphere
        public Vector3[] tris;             // mesh: three world corners per triangle
        public Bounds bounds;
        public Collider collider;
        public Rigidbody body;

        public Vector3[] BoxCorners()
        {
            var c = new Vector3[8];
            for (int i = 0; i < 8; i++)
                c[i] = center + ((i & 1) != 0 ? hx : -hx) + ((i & 2) != 0 ? hy : -hy) + ((i & 4) != 0 ? hz : -hz);
            return c;
        }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        internal int shapeVersion;
        public bool isTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // Empty when the collider is disabled or its object inactive, as in Unity.
        public Bounds bounds
        {
            get
            {
                if (!m_Enabled || !gameObject.activeInHierarchy) return new Bounds();
                var s = Shape();
                return s != null ? s.bounds : new Bounds(transform.position, Vector3.zero);
            }
        }

        internal virtual WorldShape Shape() => null;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override WorldShape Shape()
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            var s = new WorldShape
            {
                kind = WorldShape.Kind.Box, collider = this,
                center = m.MultiplyPoint3x4(center),
                hx = m.MultiplyVector(new Vector3(size.x * 0.5f, 0, 0)),
                hy = m.MultiplyVector(new Vector3(0, size.y * 0.5f, 0)),
                hz = m.MultiplyVector(new Vector3(0, 0, size.z * 0.5f)),
            };
            var e = new Vector3(Math.Abs(s.hx.x) + Math.Abs(s.hy.x) + Math.Abs(s.hz.x), Math.Abs(s.hx.y) + Math.Abs(s.hy.y) + Math.Abs(s.hz.y), Math.Abs(s.hx.z) + Math.Abs(s.hy.z) + Math.Abs(s.hz.z));
            s.bounds = new Bounds(s.center, e * 2f);
            return s;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override WorldShape Shape()
        {
            Vector3 ls = transform.lossyScale;
            float r = Math.Abs(radius) * Math.Max(Math.Abs(ls.x), Math.Max(Math.Abs(ls.y), Math.Abs(ls.z)));
            var s = new WorldShape { kind = WorldShape.Kind.Sphere, collider = this, center = transform.TransformPoint(center), radius = r };
            s.bounds = new Bounds(s.center, new Vector3(r, r, r) * 2f);
            return s;
        }
    }

    public class MeshCollider : Collider
    {
        Mesh m_Mesh;
        // Assigning a mesh rebuilds the shape, as in Unity: contacts with the old shape end and start again.
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; shapeVersion++; } }
        internal override WorldShape Shape()
        {
            if (m_Mesh == null) return null;
            Vector3[] v = m_Mesh.RawVertices;
            if (v.Length == 0) return null;
            Matrix4x4 m = transform.localToWorldMatrix;
            var w = new Vector3[v.Length];
            Vector3 mn = Vector3.positiveInfinity, mx = Vector3.negativeInfinity;
            for (int i = 0; i < v.Length; i++) { w[i] = m.MultiplyPoint3x4(v[i]); mn = Vector3.Min(mn, w[i]); mx = Vector3.Max(mx, w[i]); }
            var tris = new List<Vector3>();
            foreach (var sub in m_Mesh.RawSubMeshes)
                for (int i = 0; i + 2 < sub.Length; i += 3) { tris.Add(w[sub[i]]); tris.Add(w[sub[i + 1]]); tris.Add(w[sub[i + 2]]); }
            var b = new Bounds(); b.SetMinMax(mn, mx);
            return new WorldShape { kind = WorldShape.Kind.Mesh, collider = this, tris = tris.ToArray(), bounds = b };
        }
    }

    /// <summary>
    /// This carries only the other collider and its object; Unity's Collision also offers contacts,
    /// impulse and relativeVelocity, which this stub does not have.
    /// </summary>
    public class Collision
    {
        readonly Collider m_Collider;
        readonly Rigidbody m_Body;
        internal Collision(Collider other, Rigidbody otherBody) { m_Collider = other; m_Body = otherBody; }
        public Collider collider => m_Collider;
        // The object hit: its rigidbody's object when it has one, else the collider's.
        public GameObject gameObject => m_Body != null ? m_Body.gameObject : m_Collider.gameObject;
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];
        static LayerMask()
        {
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
            s_Names[8] = "BodyPart"; s_Names[9] = "Target"; s_Names[10] = "HeadTrigger"; s_Names[11] = "Snake"; s_Names[12] = "ChooseSkin"; s_Names[13] = "Edge";
        }
        int m_Mask;
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        /// <summary>
        /// Names come from the fixed table filled in the static constructor, while Unity reads them
        /// from the project's layer settings. As in Unity, an unknown name gives -1.
        /// </summary>
        public static int NameToLayer(string name)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] != null && s_Names[i] == name) return i;
            return -1;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers = true;

        struct PairKey : IEquatable<PairKey>
        {
            public int a, b, va, vb;
            public PairKey(Collider x, Collider y)
            {
                if (x.GetInstanceID() > y.GetInstanceID()) { var t = x; x = y; y = t; }
                a = x.GetInstanceID(); b = y.GetInstanceID(); va = x.shapeVersion; vb = y.shapeVersion;
            }
            public bool Equals(PairKey o) => a == o.a && b == o.b && va == o.va && vb == o.vb;
            public override bool Equals(object o) => o is PairKey k && Equals(k);
            public override int GetHashCode() => HashCode.Combine(a, b, va, vb);
        }
        static HashSet<PairKey> s_Touching = new HashSet<PairKey>();

        // One fixed step (called by the Host): move bodies, then raise Enter for pairs that start to overlap.
        internal static void Simulate(float dt)
        {
            // Only Enter messages are ever raised. Unity also sends OnCollisionStay,
            // OnCollisionExit, OnTriggerStay and OnTriggerExit, and none of these reach scripts
            // here.
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
                if (rb != null) rb.Step(dt);

            var shapes = new List<WorldShape>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                var s = c.Shape();
                if (s == null) continue;
                s.body = c.attachedRigidbody;
                shapes.Add(s);
            }
            shapes.Sort((p, q) => p.bounds.min.x.CompareTo(q.bounds.min.x));

            var touching = new HashSet<PairKey>();
            var entered = new List<(WorldShape, WorldShape)>();
            for (int i = 0; i < shapes.Count; i++)
            {
                WorldShape a = shapes[i];
                float maxX = a.bounds.max.x;
                for (int j = i + 1; j < shapes.Count && shapes[j].bounds.min.x <= maxX; j++)
                {
                    WorldShape b = shapes[j];
                    // Unity reports contacts only when a rigidbody is involved, and never between colliders of the same body.
                    if (a.body == null && b.body == null) continue;
                    if (a.body != null && a.body == b.body) continue;
                    if (!Overlap(a, b)) continue;
                    var key = new PairKey(a.collider, b.collider);
                    touching.Add(key);
                    if (!s_Touching.Contains(key)) entered.Add((a, b));
                }
            }
            s_Touching = touching;

            foreach (var (a, b) in entered)
            {
                if (a.collider == null || b.collider == null) continue;
                // isKinematic is not checked, so a pair whose only rigidbodies are kinematic still
                // gets OnCollisionEnter here. Unity sends collision messages only when a
                // non-kinematic body is involved.
                bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                Raise(a, b, trigger);
                if (a.collider == null || b.collider == null) continue;
                Raise(b, a, trigger);
            }
        }

        static void Raise(WorldShape self, WorldShape other, bool trigger)
        {
            string method = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
            object arg = trigger ? (object)other.collider : new Collision(other.collider, other.body);
            GameObject go = self.collider.gameObject;
            go.SendToScripts(method, arg);
            Rigidbody rb = self.body;
            if (rb != null && rb.gameObject != go) rb.gameObject.SendToScripts(method, arg);
        }

        static IEnumerable<WorldShape> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !triggers) continue;
                var s = c.Shape();
                if (s != null) yield return s;
            }
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var probe = SphereProbe(position, radius);
            int n = 0;
            foreach (var s in Candidates(layerMask, queryTriggerInteraction))
            {
                if (n >= results.Length) break;
                if (probe.bounds.Intersects(s.bounds) && Overlap3D(probe, s)) results[n++] = s.collider;
            }
            return n;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var probe = SphereProbe(position, radius);
            foreach (var s in Candidates(layerMask, queryTriggerInteraction))
                if (probe.bounds.Intersects(s.bounds) && Overlap3D(probe, s)) return true;
            return false;
        }

        // Sweeps the box along direction; colliders already touching it at the start are reported with distance 0, point zero and normal -direction.
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            if (direction.sqrMagnitude < 1e-12f) return 0;
            Vector3 d = direction.normalized;
            var box = new WorldShape
            {
                kind = WorldShape.Kind.Box, center = center,
                hx = orientation * new Vector3(Math.Abs(halfExtents.x), 0, 0),
                hy = orientation * new Vector3(0, Math.Abs(halfExtents.y), 0),
                hz = orientation * new Vector3(0, 0, Math.Abs(halfExtents.z)),
            };
            var e = new Vector3(Math.Abs(box.hx.x) + Math.Abs(box.hy.x) + Math.Abs(box.hz.x), Math.Abs(box.hx.y) + Math.Abs(box.hy.y) + Math.Abs(box.hz.y), Math.Abs(box.hx.z) + Math.Abs(box.hy.z) + Math.Abs(box.hz.z));
            box.bounds = new Bounds(center, e * 2f);
            var swept = box.bounds;
            swept.Encapsulate(new Bounds(center + d * Math.Min(maxDistance, 1e6f), e * 2f));
            int n = 0;
            foreach (var s in Candidates(layerMask, queryTriggerInteraction))
            {
                if (n >= results.Length) break;
                if (!swept.Intersects(s.bounds)) continue;
                if (SweepBox(box, d, maxDistance, s, out float dist, out Vector3 point, out Vector3 normal))
                    results[n++] = new RaycastHit { m_Collider = s.collider, distance = dist, point = point, normal = normal };
            }
            return n;
        }

        static WorldShape SphereProbe(Vector3 c, float r)
        {
            r = Math.Abs(r);
            return new WorldShape { kind = WorldShape.Kind.Sphere, center = c, radius = r, bounds = new Bounds(c, new Vector3(r, r, r) * 2f) };
        }

        // ---- overlap tests ----

        // Contact test of the step: a mesh collider (the snake's loop lies flat on the ground) meets a collider when the
        // collider's world bounds, seen from above, meet one of its triangles; other shapes are tested in 3D.
        static bool Overlap(WorldShape a, WorldShape b)
        {
            bool am = a.kind == WorldShape.Kind.Mesh, bm = b.kind == WorldShape.Kind.Mesh;
            if (am && bm) return false; // concave against concave is never tested
            Bounds ab = a.bounds, bb = b.bounds;
            if (ab.min.x > bb.max.x || ab.max.x < bb.min.x || ab.min.z > bb.max.z || ab.max.z < bb.min.z) return false;
            if (am) return MeshMeetsRectXZ(a, bb);
            if (bm) return MeshMeetsRectXZ(b, ab);
            return ab.Intersects(bb) && Overlap3D(a, b);
        }

        static bool Overlap3D(WorldShape a, WorldShape b)
        {
            if (a.kind == WorldShape.Kind.Mesh) { var t = a; a = b; b = t; }
            switch (a.kind)
            {
                case WorldShape.Kind.Sphere:
                    switch (b.kind)
                    {
                        case WorldShape.Kind.Sphere: return (a.center - b.center).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
                        case WorldShape.Kind.Box: return (ClosestOnBox(b, a.center) - a.center).sqrMagnitude <= a.radius * a.radius;
                        default: return SphereMeetsMesh(a, b);
                    }
                case WorldShape.Kind.Box:
                    switch (b.kind)
                    {
                        case WorldShape.Kind.Sphere: return (ClosestOnBox(a, b.center) - b.center).sqrMagnitude <= b.radius * b.radius;
                        case WorldShape.Kind.Box: return BoxBox(a, b);
                        default:
                            Vector3[] corners = a.BoxCorners();
                            for (int i = 0; i + 2 < b.tris.Length; i += 3)
                                if (SweepSAT(corners, new[] { b.tris[i], b.tris[i + 1], b.tris[i + 2] }, BoxTriAxes(a, b.tris, i), Vector3.zero, 0f, out _, out _)) return true;
                            return false;
                    }
                default: return false;
            }
        }

        static Vector3 ClosestOnBox(WorldShape box, Vector3 p)
        {
            Vector3 d = p - box.center, q = box.center;
            foreach (var h in new[] { box.hx, box.hy, box.hz })
            {
                float len = h.magnitude;
                if (len < 1e-9f) continue;
                Vector3 u = h / len;
                q += u * Mathf.Clamp(Vector3.Dot(d, u), -len, len);
            }
            return q;
        }

        static float BoxRadius(WorldShape box, Vector3 n) => Math.Abs(Vector3.Dot(box.hx, n)) + Math.Abs(Vector3.Dot(box.hy, n)) + Math.Abs(Vector3.Dot(box.hz, n));

        static List<Vector3> BoxAxes(WorldShape a, WorldShape b)
        {
            var ea = new[] { a.hx, a.hy, a.hz }; var eb = new[] { b.hx, b.hy, b.hz };
            var axes = new List<Vector3>(15);
            foreach (var v in ea) axes.Add(v);
            foreach (var v in eb) axes.Add(v);
            foreach (var u in ea) foreach (var v in eb) axes.Add(Vector3.Cross(u, v));
            return axes;
        }

        static bool BoxBox(WorldShape a, WorldShape b)
        {
            Vector3 d = b.center - a.center;
            foreach (var ax in BoxAxes(a, b))
            {
                float len = ax.magnitude;
                if (len < 1e-9f) continue;
                Vector3 n = ax / len;
                if (Math.Abs(Vector3.Dot(d, n)) > BoxRadius(a, n) + BoxRadius(b, n)) return false;
            }
            return true;
        }

        static List<Vector3> BoxTriAxes(WorldShape a, Vector3[] tris, int i)
        {
            Vector3 p0 = tris[i], p1 = tris[i + 1], p2 = tris[i + 2];
            var edges = new[] { p1 - p0, p2 - p1, p0 - p2 };
            var axes = new List<Vector3>(13) { a.hx, a.hy, a.hz, Vector3.Cross(p1 - p0, p2 - p0) };
            foreach (var u in new[] { a.hx, a.hy, a.hz }) foreach (var e in edges) axes.Add(Vector3.Cross(u, e));
            return axes;
        }

        static bool SphereMeetsMesh(WorldShape s, WorldShape m)
        {
            float r2 = s.radius * s.radius;
            for (int i = 0; i + 2 < m.tris.Length; i += 3)
                if ((ClosestOnTriangle(s.center, m.tris[i], m.tris[i + 1], m.tris[i + 2]) - s.center).sqrMagnitude <= r2) return true;
            return false;
        }

        static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            // Voronoi-region walk (Ericson, Real-Time Collision Detection 5.1.5)
            Vector3 ab = b - a, ac = c - a, ap = p - a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f) return a;
            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3) return b;
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6) return c;
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
            float va = d3 * d6 - d5 * d4;
            if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            float den = va + vb + vc;
            if (Math.Abs(den) < 1e-20f) return a; // degenerate triangle
            float v = vb / den, w = vc / den;
            return a + ab * v + ac * w;
        }

        // Triangles of the mesh projected on the ground plane against the rectangle of the bounds' x/z extent.
        static bool MeshMeetsRectXZ(WorldShape m, Bounds b)
        {
            float rx0 = b.min.x, rx1 = b.max.x, rz0 = b.min.z, rz1 = b.max.z;
            float cx = (rx0 + rx1) * 0.5f, cz = (rz0 + rz1) * 0.5f, ex = (rx1 - rx0) * 0.5f, ez = (rz1 - rz0) * 0.5f;
            var t = m.tris;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 p0 = t[i], p1 = t[i + 1], p2 = t[i + 2];
                if (Math.Max(p0.x, Math.Max(p1.x, p2.x)) < rx0 || Math.Min(p0.x, Math.Min(p1.x, p2.x)) > rx1) continue;
                if (Math.Max(p0.z, Math.Max(p1.z, p2.z)) < rz0 || Math.Min(p0.z, Math.Min(p1.z, p2.z)) > rz1) continue;
                if (EdgeSeparates(p0, p1, p2, cx, cz, ex, ez) || EdgeSeparates(p1, p2, p0, cx, cz, ex, ez) || EdgeSeparates(p2, p0, p1, cx, cz, ex, ez)) continue;
                return true;
            }
            return false;
        }

        static bool EdgeSeparates(Vector3 a, Vector3 b, Vector3 c, float cx, float cz, float ex, float ez)
        {
            float nx = -(b.z - a.z), nz = b.x - a.x;
            if (Math.Abs(nx) < 1e-12f && Math.Abs(nz) < 1e-12f) return false;
            float pa = nx * a.x + nz * a.z, pc = nx * c.x + nz * c.z;
            float tmin = Math.Min(pa, pc), tmax = Math.Max(pa, pc); // a and b project to the same value
            float rc = nx * cx + nz * cz, rr = ex * Math.Abs(nx) + ez * Math.Abs(nz);
            return rc + rr < tmin || rc - rr > tmax;
        }

        // ---- sweeps ----

        // Separating-axis test of convex point sets A (moving by dir * t, t <= maxT) and B; exact for polyhedra when
        // the axes are the face normals and edge cross products. t < 0 means A already overlaps B at the start.
        static bool SweepSAT(Vector3[] A, Vector3[] B, List<Vector3> axes, Vector3 dir, float maxT, out float tHit, out Vector3 hitAxis)
        {
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            hitAxis = -dir;
            tHit = 0f;
            foreach (var ax in axes)
            {
                float len = ax.magnitude;
                if (len < 1e-9f) continue;
                Vector3 n = ax / len;
                Project(A, n, out float amin, out float amax);
                Project(B, n, out float bmin, out float bmax);
                float v = Vector3.Dot(dir, n);
                if (Math.Abs(v) < 1e-9f)
                {
                    if (amax < bmin || amin > bmax) return false;
                    continue;
                }
                float t0 = (bmin - amax) / v, t1 = (bmax - amin) / v;
                if (t0 > t1) { float x = t0; t0 = t1; t1 = x; }
                if (t0 > tEnter) { tEnter = t0; hitAxis = v > 0 ? -n : n; }
                if (t1 < tExit) tExit = t1;
                if (tEnter > tExit || tExit < 0f || tEnter > maxT) return false;
            }
            tHit = tEnter;
            return true;
        }

        static void Project(Vector3[] pts, Vector3 n, out float mn, out float mx)
        {
            mn = float.PositiveInfinity; mx = float.NegativeInfinity;
            foreach (var p in pts) { float d = Vector3.Dot(p, n); if (d < mn) mn = d; if (d > mx) mx = d; }
        }

        static WorldShape Moved(WorldShape box, Vector3 offset) =>
            new WorldShape { kind = WorldShape.Kind.Box, center = box.center + offset, hx = box.hx, hy = box.hy, hz = box.hz };

        static bool SweepBox(WorldShape box, Vector3 d, float maxDist, WorldShape s, out float dist, out Vector3 point, out Vector3 normal)
        {
            dist = 0f; point = Vector3.zero; normal = -d;
            float best = float.PositiveInfinity;
            Vector3 bestNormal = -d; Vector3[] bestPts = null;
            bool started = false;
            if (s.kind == WorldShape.Kind.Sphere)
            {
                // sample the path where the sphere can be reached, then bisect to the first touch
                float along = Vector3.Dot(s.center - box.center, d), reach = s.radius + (box.hx.magnitude + box.hy.magnitude + box.hz.magnitude);
                float t0 = Math.Max(0f, along - reach), t1 = Math.Min(maxDist, along + reach);
                if (t1 < t0) return false;
                if (Overlap3D(box, s)) { started = true; best = 0f; }
                else
                {
                    float minHalf = Math.Max(1e-3f, Math.Min(s.radius, Math.Min(box.hx.magnitude, Math.Min(box.hy.magnitude, box.hz.magnitude))));
                    float step = minHalf * 0.5f, prev = t0;
                    for (float t = t0; ; t = Math.Min(t + step, t1))
                    {
                        if (Overlap3D(Moved(box, d * t), s))
                        {
                            float lo = prev, hi = t;
                            for (int k = 0; k < 24; k++) { float mid = (lo + hi) * 0.5f; if (Overlap3D(Moved(box, d * mid), s)) hi = mid; else lo = mid; }
                            best = hi; break;
                        }
                        prev = t;
                        if (t >= t1) return false;
                    }
                    Vector3 q = ClosestOnBox(Moved(box, d * best), s.center);
                    Vector3 nrm = (q - s.center).sqrMagnitude > 1e-12f ? (q - s.center).normalized : -d;
                    dist = best; normal = nrm; point = s.center + nrm * s.radius;
                    return true;
                }
            }
            else
            {
                Vector3[] A = box.BoxCorners();
                if (s.kind == WorldShape.Kind.Box)
                {
                    if (SweepSAT(A, s.BoxCorners(), BoxAxes(box, s), d, maxDist, out float t, out Vector3 ax)) { best = t; bestNormal = ax; bestPts = s.BoxCorners(); }
                }
                else
                {
                    for (int i = 0; i + 2 < s.tris.Length; i += 3)
                    {
                        var tri = new[] { s.tris[i], s.tris[i + 1], s.tris[i + 2] };
                        if (SweepSAT(A, tri, BoxTriAxes(box, s.tris, i), d, maxDist, out float t, out Vector3 ax) && t < best) { best = t; bestNormal = ax; bestPts = tri; }
                    }
                }
                if (bestPts == null) return false;
                if (best <= 0f) started = true;
            }
            if (started) { dist = 0f; point = Vector3.zero; normal = -d; return true; }
            dist = best; normal = bestNormal;
            // contact point: the hit shape's corners that lead along the normal, kept inside the box at the moment of contact
            WorldShape at = Moved(box, d * best);
            Project(bestPts, normal, out _, out float lead);
            Vector3 sum = Vector3.zero; int cnt = 0;
            foreach (var p in bestPts)
                if (Vector3.Dot(p, normal) >= lead - 1e-4f) { sum += ClosestOnBox(at, p); cnt++; }
            point = cnt > 0 ? sum / cnt : at.center;
            return true;
        }
    }
}
