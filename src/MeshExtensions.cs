/*
 * Mesh extensions that scale every vertex in place and make a new mesh from copies of another
 * mesh's vertex, index and skinning arrays.
 */
using UnityEngine;

public static class MeshExtensions
{
	public static void Scale(this Mesh mesh, Vector3 scale)
	{
		// The vertices are read into an array, scaled, then written back, because changing the
		// returned array alone does not change the mesh.
		Vector3[] vertices = mesh.vertices;
		for (int i = 0; i < vertices.Length; i++)
		{
			vertices[i].Scale(scale);
		}
		mesh.vertices = vertices;
	}

	public static Mesh Clone(this Mesh mesh)
	{
		Mesh clone = new Mesh
		{
			vertices = mesh.vertices,
			uv = mesh.uv,
			normals = mesh.normals,
			colors = mesh.colors,
			triangles = mesh.triangles,
			bindposes = mesh.bindposes,
			boneWeights = mesh.boneWeights,
			tangents = mesh.tangents,
			subMeshCount = mesh.subMeshCount
		};
		// The bounds are rebuilt from the copied vertices.
		clone.RecalculateBounds();
		return clone;
	}
}
