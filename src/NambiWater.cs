/*
 * Holds the state of a liquid mesh in a pan: Start caches the skinned mesh's vertices, normals and
 * indices, the parent's LiquidFoodGameObject, a material, the _Color property id and the pan
 * transform. The public methods only set flags and colors: StartFilling shows the renderer and
 * sets the fill flag, StopFilling clears it, and UpdateColor sets both the current and the target
 * color. IsFilled reports whether curHeight is above zero.
 */
using UnityEngine;

public class NambiWater : MonoBehaviour
{
	public float WarmupTime = 1f;

	public float MaxWaveHeight = 1f;

	public float MaxTimeSpeed = 5f;

	public float res;

	private Vector3[] verticesOrg;

	private Vector3[] verticesBuffer;

	public Transform topBone;

	public float fill;

	private Vector3 orgP;

	private float topLen;

	private bool isFillStart;

	private float curHeight;

	private Material glassLiquidMat;

	private int waterColor;

	private Color currentColor;

	private Color colorTarget;

	private float t;

	private Mesh mesh;

	private MeshFilter mf;

	private int[] indices;

	private Vector3[] normals;

	private float magTemp;

	private float mag;

	private bool isFading;

	private LiquidFoodGameObject lqdFgo;

	private Transform panTransfrom;

	private Vector3 panTempPos;

	private void Start()
	{
		lqdFgo = base.transform.parent.GetComponent<LiquidFoodGameObject>();
		mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
		// Two separate reads of vertices: one kept as the original shape, one as a working buffer.
		verticesOrg = mesh.vertices;
		verticesBuffer = mesh.vertices;
		normals = mesh.normals;
		indices = mesh.GetIndices(0);
		isFillStart = false;
		topLen = 0.07f;
		curHeight = 0f;
		isFillStart = false;
		// Renderer.material gives this renderer its own material instance, so color changes do not
		// reach other users of the shared material.
		glassLiquidMat = base.transform.GetComponent<Renderer>().material;
		waterColor = Shader.PropertyToID("_Color");
		panTransfrom = Singleton<GiguJojulja>.Instance.toolGigu;
		panTempPos = panTransfrom.position;
		magTemp = 0f;
	}

	private void Update()
	{
	}

	public void SetFade()
	{
		isFading = true;
	}

	public void UpdateColor(Color currentColor)
	{
		colorTarget = currentColor;
		this.currentColor = currentColor;
	}

	public Color GetColor()
	{
		return currentColor;
	}

	public void StartFilling()
	{
		GetComponent<Renderer>().enabled = true;
		isFillStart = true;
	}

	public void StopFilling()
	{
		isFillStart = false;
	}

	public void InitFilling()
	{
	}

	public bool IsFilled()
	{
		return curHeight > 0f;
	}
}
