using UnityEngine;

/// <summary>
/// Glaze stream under the glazer. GlazingController sets MaxWaveHeight to OriginMaxWaveHeight
/// while pouring and to 0 otherwise; the stream's vertices wobble by it.
/// </summary>
public class GlazerLqd : MonoBehaviour
{
	public float MaxWaveHeight = 1f;
	[HideInInspector]
	public float OriginMaxWaveHeight;

	private Mesh mesh;
	private Vector3[] verticesOrg;
	private Vector3[] verticesBuffer;
	private float t;

	void Awake()
	{
		// The height set in the scene is the one restored while pouring.
		OriginMaxWaveHeight = MaxWaveHeight;
	}

	void Start()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null || mf.mesh == null)
			return;
		mesh = mf.mesh;
		verticesOrg = mesh.vertices;
		verticesBuffer = mesh.vertices;
	}

	void Update()
	{
		if (mesh == null)
			return;
		t += Time.deltaTime * 5f;
		// Each vertex sways sideways with a phase that runs down the stream.
		for (int i = 0; i < verticesOrg.Length; i++)
		{
			Vector3 v = verticesOrg[i];
			v.x += Mathf.Sin(v.y * 10f + t) * MaxWaveHeight * 0.01f;
			v.z += Mathf.Cos(v.y * 10f + t) * MaxWaveHeight * 0.01f;
			verticesBuffer[i] = v;
		}
		mesh.vertices = verticesBuffer;
	}
}
