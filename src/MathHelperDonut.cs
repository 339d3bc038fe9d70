/*
 * Extension helpers for float remapping, splitting a Matrix4x4 into position, rotation and scale,
 * and setting a layer down a transform hierarchy.
 */
using UnityEngine;

public static class MathHelperDonut
{
	public static float Remap(this float value, float from1, float to1, float from2, float to2)
	{
		// Linear map between ranges. For example, 5 from 0..10 mapped to 0..100 gives 50.
		return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}
	public static float Remap01(this float value, float from2, float to2)
	{
		// Same as Remap with a source range of 0..1.
		return value / 1 * (to2 - from2) + from2;
	}
    public static void FromMatrix4x4(this Transform transform, Matrix4x4 matrix)
    {
        // Scale is set as local, while rotation and position are set in world space.
        var scale = matrix.GetScale();
        transform.localScale = scale;
        // Multiplying by the inverse scale makes the columns unit length before the rotation is
        // read out.
        transform.rotation = (matrix * Matrix4x4.Scale(new Vector3(1f / scale.x, 1f / scale.y, 1f / scale.z))).GetRotation();
        transform.position = matrix.GetPosition();
    }
    public static Quaternion GetRotation(this Matrix4x4 matrix)
    {
        // Quaternion from the trace of the rotation part: w comes from the trace, and x, y, z come
        // from differences of the off-diagonal elements divided by 4w.
        var qw = Mathf.Sqrt(1f + matrix.m00 + matrix.m11 + matrix.m22) / 2;
        var w = 4 * qw;
        var qx = (matrix.m21 - matrix.m12) / w;
        var qy = (matrix.m02 - matrix.m20) / w;
        var qz = (matrix.m10 - matrix.m01) / w;
        return new Quaternion(qx, qy, qz, qw);
    }
    public static Vector3 GetPosition(this Matrix4x4 matrix)
    {
        var x = matrix.m03;
        var y = matrix.m13;
        var z = matrix.m23;
        return new Vector3(x, y, z);
    }
    /// <summary>
    /// Scale is the length of each matrix column.
    /// </summary>
    public static Vector3 GetScale(this Matrix4x4 m)
    {
        var x = Mathf.Sqrt(m.m00 * m.m00 + m.m10 * m.m10 + m.m20 * m.m20);
        var y = Mathf.Sqrt(m.m01 * m.m01 + m.m11 * m.m11 + m.m21 * m.m21);
        var z = Mathf.Sqrt(m.m02 * m.m02 + m.m12 * m.m12 + m.m22 * m.m22);
        return new Vector3(x, y, z);
    }
    public static void ChangeLayersRecursively(this Transform trans, string name)
    {
        // Sets this object's layer from the name, then the layer of every descendant.
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach (Transform child in trans)
        {
            child.ChangeLayersRecursively(name);
        }
    }
}
