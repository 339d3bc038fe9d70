using UnityEngine;

public static class Tools2
{
    /// <summary>
    /// Builds the normal from the winding order 0→1→2 and hands over to the overload below.
    /// </summary>
    public static bool IsPointInsideTriangle(ref Vector3 point, ref Vector3 triangle0, ref Vector3 triangle1, ref Vector3 triangle2)
    {
        Vector3 triangleNormal = Vector3.Cross(triangle1 - triangle0, triangle2 - triangle0);
        return IsPointInsideTriangle(ref point, ref triangle0, ref triangle1, ref triangle2, ref triangleNormal);
    }

    /// <summary>
    /// Points on an edge count as inside because only strictly negative dot products reject. A
    /// supplied normal flipped against the winding rejects every inner point.
    /// </summary>
    public static bool IsPointInsideTriangle(ref Vector3 point, ref Vector3 triangle0, ref Vector3 triangle1, ref Vector3 triangle2, ref Vector3 triangleNormal)
    {
        // Bail if we get called with colinear points (will also pass for 'coplanar' points)
        if (Vector3.Cross(triangle1 - triangle0, triangle2 - triangle0) == Vector3.zero) return false;

        // Compute point->triangleVertex vectors
        Vector3 p0 = triangle0 - point;
        Vector3 p1 = triangle1 - point;
        Vector3 p2 = triangle2 - point;

        // If any of the cross products result in a vector opposing the triangle normal, the point is outside the triangle
        if (Vector3.Dot(Vector3.Cross(p0, p1), triangleNormal) < 0) return false;
        if (Vector3.Dot(Vector3.Cross(p1, p2), triangleNormal) < 0) return false;
        if (Vector3.Dot(Vector3.Cross(p2, p0), triangleNormal) < 0) return false;

        // otherwise we're inside the triangle
        return true;
    }
}
