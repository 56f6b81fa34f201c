/*
 * Splits a simple polygon into triangles by ear clipping and returns vertex indices in groups of
 * three. Triangulate copies the points and orders them counter-clockwise using the sign of Area.
 * It then repeatedly cuts off a convex corner that contains no other remaining vertex, checked
 * through Snip and InsideTriangle, until only two vertices are left.
 */
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
    private List<Vector2> m_points = new List<Vector2>();

    List<int> indices = new List<int>();

    public Triangulator()
    {
    }

    public int[] Triangulate(Vector2[] points)
    {
        m_points.Clear();
        m_points.AddRange(points);

        indices.Clear();
        int n = m_points.Count;
        // Fewer than three points give an empty array.
        if (n < 3)
        {
            return indices.ToArray();
        }

        int[] V = new int[n];
        // A positive shoelace area means counter-clockwise order; otherwise V walks the points
        // backwards.
        if (Area() > 0)
        {
            for (int v = 0; v < n; v++)
            {
                V[v] = v;
            }
        }
        else
        {
            for (int v = 0; v < n; v++)
            {
                V[v] = n - 1 - v;
            }
        }

        int nv = n;

        // Allows 2·nv failed tries before giving up. A self-intersecting or degenerate polygon
        // then returns only the triangles found so far.
        int count = 2 * nv;

        int triangleCount = 0;
        int curr = nv - 1;

        while (nv > 2)
        {
            if ((count--) <= 0)
            {
                return indices.ToArray();
            }

            int prev = curr;
            if (nv <= prev)
                prev = 0;
            curr = prev + 1;

            if (nv <= curr)
                curr = 0;

            int next = curr + 1;
            if (nv <= next)
                next = 0;

            if (Snip(prev, curr, next, nv, V))
            {
                int a, b, c;

                a = V[prev];
                b = V[curr];
                c = V[next];

                indices.Add(a);
                indices.Add(b);
                indices.Add(c);

                triangleCount++;

                // Removes the ear tip from V by shifting the later entries down, then resets the
                // try budget.
                int s = curr;
                for (int v = curr + 1; v < nv; v++)
                {
                    V[s] = V[v];
                    s++;
                }
                nv--;

                count = 2 * nv;
            }
        }

        // Reversing flips the winding. A unit square (0,0),(1,0),(1,1),(0,1) first yields 3,0,1
        // and then 1,2,3, and is returned as 3,2,1,1,0,3.
        indices.Reverse();
        return indices.ToArray();
    }

    private float Area()
    {
        int n = m_points.Count;

        float A = 0.0f;
        for (int p = n - 1, q = 0; q < n; p = q++)
        {
            Vector2 pval = m_points[p];
            Vector2 qval = m_points[q];
            A += pval.x * qval.y - qval.x * pval.y;
        }
        return (A * 0.5f);
    }

    private bool Snip(int u, int v, int w, int n, int[] V)
    {
        int p;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];

        // Corners whose cross product is not above Epsilon, meaning reflex or collinear corners,
        // are never ears.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            return false;

        for (p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w))
                continue;

            Vector2 P = m_points[V[p]];

            if (InsideTriangle(A, B, C, P))
                return false;
        }

        return true;
    }

    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float ax = C.x - B.x;
        float ay = C.y - B.y;
        float bx = A.x - C.x;
        float by = A.y - C.y;
        float cx = B.x - A.x;
        float cy = B.y - A.y;
        float apx = P.x - A.x;
        float apy = P.y - A.y;
        float bpx = P.x - B.x;
        float bpy = P.y - B.y;
        float cpx = P.x - C.x;
        float cpy = P.y - C.y;

        float aCROSSbp;
        float cCROSSap;
        float bCROSScp;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        // A point lying on an edge counts as inside, which also blocks the ear.
        return ((aCROSSbp >= 0f) && (bCROSScp >= 0f) && (cCROSSap >= 0f));
    }
}
