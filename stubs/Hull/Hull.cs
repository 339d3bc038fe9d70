// Stand-in for the Hull mesh-slicing library: cuts a mesh's triangles by a plane (Split) or a sphere (Piece).
using System.Collections.Generic;
using UnityEngine;

public class Hull
{
    struct V
    {
        public Vector3 p, n;
        public Vector2 uv;

        public static V Lerp(V a, V b, float t)
        {
            V v;
            v.p = a.p + (b.p - a.p) * t;
            v.n = a.n + (b.n - a.n) * t;
            v.uv = a.uv + (b.uv - a.uv) * t;
            return v;
        }
    }

    // A triangle soup: every three vertices make one triangle.
    readonly List<V> verts = new List<V>();
    readonly bool hasNormals, hasUv;

    Hull(bool hasNormals, bool hasUv)
    {
        this.hasNormals = hasNormals;
        this.hasUv = hasUv;
    }

    public Hull(Mesh mesh)
    {
        Vector3[] p = mesh.vertices;
        Vector3[] n = mesh.normals;
        Vector2[] uv = mesh.uv;
        int[] tris = mesh.triangles;
        hasNormals = n != null && n.Length == p.Length;
        hasUv = uv != null && uv.Length == p.Length;
        foreach (int i in tris)
        {
            V v;
            v.p = p[i];
            v.n = hasNormals ? n[i] : Vector3.zero;
            v.uv = hasUv ? uv[i] : Vector2.zero;
            verts.Add(v);
        }
    }

    public bool IsEmpty { get { return verts.Count == 0; } }

    public Mesh GetMesh()
    {
        int count = verts.Count;
        Vector3[] p = new Vector3[count];
        Vector3[] n = new Vector3[count];
        Vector2[] uv = new Vector2[count];
        int[] tris = new int[count];
        for (int i = 0; i < count; i++)
        {
            p[i] = verts[i].p;
            n[i] = verts[i].n;
            uv[i] = verts[i].uv;
            tris[i] = i;
        }
        Mesh mesh = new Mesh();
        mesh.vertices = p;
        if (hasNormals) mesh.normals = n;
        if (hasUv) mesh.uv = uv;
        mesh.triangles = tris;
        if (!hasNormals) mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    // a: the side the normal points to, b: the other. Crossing triangles are clipped; fillCut caps each side with a fan
    // from the centre of the cut points to each cut segment (exact for cuts whose section is star-shaped about that centre).
    public void Split(Vector3 pointOnPlane, Vector3 planeNormal, bool fillCut, out Hull a, out Hull b)
    {
        a = new Hull(hasNormals, hasUv);
        b = new Hull(hasNormals, hasUv);
        List<V> cut = new List<V>();
        List<V> poly = new List<V>();
        for (int t = 0; t + 2 < verts.Count; t += 3)
        {
            for (int side = 0; side < 2; side++)
            {
                poly.Clear();
                float sign = side == 0 ? 1f : -1f;
                for (int e = 0; e < 3; e++)
                {
                    V v0 = verts[t + e], v1 = verts[t + (e + 1) % 3];
                    float d0 = Vector3.Dot(v0.p - pointOnPlane, planeNormal) * sign;
                    float d1 = Vector3.Dot(v1.p - pointOnPlane, planeNormal) * sign;
                    bool in0 = side == 0 ? d0 >= 0f : d0 > 0f;
                    bool in1 = side == 0 ? d1 >= 0f : d1 > 0f;
                    if (in0) poly.Add(v0);
                    if (in0 != in1)
                    {
                        V x = V.Lerp(v0, v1, d0 / (d0 - d1));
                        poly.Add(x);
                        if (side == 0) cut.Add(x);
                    }
                }
                (side == 0 ? a : b).AddFan(poly);
            }
        }
        if (fillCut && cut.Count >= 2)
        {
            V c = default(V);
            foreach (V v in cut) { c.p += v.p; c.uv += v.uv; }
            c.p = c.p / cut.Count;
            c.uv = c.uv / cut.Count;
            for (int i = 0; i + 1 < cut.Count; i += 2)
            {
                a.AddCap(c, cut[i], cut[i + 1], planeNormal * -1f);
                b.AddCap(c, cut[i], cut[i + 1], planeNormal);
            }
        }
    }

    // a: the triangles whose centre lies outside the sphere, b: those inside it; triangles are not cut.
    public void Piece(Vector3 centre, float radius, out Hull a, out Hull b)
    {
        a = new Hull(hasNormals, hasUv);
        b = new Hull(hasNormals, hasUv);
        for (int t = 0; t + 2 < verts.Count; t += 3)
        {
            Vector3 mid = (verts[t].p + verts[t + 1].p + verts[t + 2].p) / 3f;
            Hull to = (mid - centre).sqrMagnitude <= radius * radius ? b : a;
            to.verts.Add(verts[t]);
            to.verts.Add(verts[t + 1]);
            to.verts.Add(verts[t + 2]);
        }
    }

    void AddFan(List<V> poly)
    {
        for (int i = 1; i + 1 < poly.Count; i++) AddTriangle(poly[0], poly[i], poly[i + 1]);
    }

    void AddCap(V c, V p, V q, Vector3 facing)
    {
        c.n = p.n = q.n = facing.normalized;
        if (Vector3.Dot(Vector3.Cross(p.p - c.p, q.p - c.p), facing) < 0f) { V s = p; p = q; q = s; }
        AddTriangle(c, p, q);
    }

    void AddTriangle(V a, V b, V c)
    {
        if (Vector3.Cross(b.p - a.p, c.p - a.p).sqrMagnitude < 1e-20f) return;
        verts.Add(a);
        verts.Add(b);
        verts.Add(c);
    }
}
