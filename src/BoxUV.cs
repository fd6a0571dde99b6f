/*
 * Builds a unit cube centred on zero with 24 vertices, four per face, so each face gets its own
 * normal and UVs. size and origin do not move any vertex. They only feed the UVs, which take the
 * corner's position scaled by size plus origin, projected onto the two axes lying in that face.
 */
using UnityEngine;

/// <summary>A cube whose faces take their UVs from world-space coordinates, so textures tile across it like anywhere else.</summary>
public static class BoxUV
{
    public static Mesh Make(Vector3 size, Vector3 origin)
    {
        var v = new Vector3[24]; var n = new Vector3[24]; var u = new Vector2[24]; var t = new int[36];
        int vi = 0, ti = 0;
        for (int axis = 0; axis < 3; axis++)
            for (int po = -1; po <= 1; po += 2)
            {
                var nn = Vector3.zero; nn[axis] = po;
                // a1 and a2 are the two axes that span the face lying on this axis.
                int a1 = (axis + 1) % 3, a2 = (axis + 2) % 3;
                for (int k = 0; k < 4; k++)
                {
                    var q = Vector3.zero;
                    q[axis] = 0.5f * po;
                    // The two low bits of k choose the corner: bit 0 along a1, bit 1 along a2, so
                    // corners 0 and 3 are opposite.
                    q[a1] = (k & 1) == 0 ? -0.5f : 0.5f;
                    q[a2] = (k & 2) == 0 ? -0.5f : 0.5f;
                    var p = origin + Vector3.Scale(q, size);
                    v[vi + k] = q; n[vi + k] = nn;
                    u[vi + k] = axis == 2 ? new Vector2(p.x, p.y) : (axis == 1 ? new Vector2(p.x, p.z) : new Vector2(p.z, p.y));
                }
                // CCW outward: (b-a)×(c-a) must agree with the normal
                bool cw = Vector3.Dot(Vector3.Cross(v[vi + 1] - v[vi], v[vi + 2] - v[vi]), nn) < 0;
                // Both orders split the quad along its 1–2 diagonal; swapping 1 and 2 reverses the
                // winding.
                int[] q2 = cw ? new[] { 0, 2, 1, 1, 2, 3 } : new[] { 0, 1, 2, 2, 1, 3 };
                foreach (int k in q2) t[ti++] = vi + k;
                vi += 4;
            }
        var mesh = new Mesh
        {
            name = $"Box {size.x:0.##}x{size.y:0.##}x{size.z:0.##}",
            vertices = v, normals = n, uv = u, triangles = t
        };
        mesh.RecalculateBounds();
        return mesh;
    }
}
