/*
 * Holds a container's liquid mesh and keeps its colour in step with the parent's
 * LiquidFoodGameObjectSikdang. Start caches the shared mesh's vertices, normals and indices, and
 * takes the starting colour from the food. Update writes the current colour back to the food each
 * frame. OnDestroy restores the shared mesh's vertices from the array saved at Start.
 */
using UnityEngine;

public class SikdangWater : MonoBehaviour {
	public float WarmupTime = 1f;
	public float MaxWaveHeight = 1f;
	public float MaxTimeSpeed = 5f;

	public float res;

	private Vector3[] verticesOrg;
	private Vector3[] verticesBuffer; //calc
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

	private LiquidFoodGameObjectSikdang lqdFgo;
	private Transform panTransfrom;
	private Vector3 panTempPos;

	private void Start()
	{
		// The parent must carry a LiquidFoodGameObjectSikdang, since its Instance supplies the
		// starting colour.
		lqdFgo = transform.parent.GetComponent<LiquidFoodGameObjectSikdang> ();
		mesh = GetComponent<SkinnedMeshRenderer> ().sharedMesh;
		verticesOrg = mesh.vertices;
		verticesBuffer = mesh.vertices;
		normals = mesh.normals;
		indices = mesh.GetIndices(0);
		isFillStart = false;
		topLen = 0.07f;
		curHeight = 0;
		isFillStart = false;
		glassLiquidMat = transform.GetComponent<Renderer> ().material;
		waterColor = Shader.PropertyToID ("_Color");
		currentColor = lqdFgo.Instance.GetColor ();
		colorTarget = lqdFgo.Instance.GetColor ();
		glassLiquidMat.SetColor (waterColor, currentColor);
		isFading = false;
	}

	private void Update()
	{
		// Pushes this liquid's colour back to the food every frame; UpdateColor sets it at once.
		lqdFgo.Instance.SetColor (currentColor);
	}

	private void OnDestroy()
	{
		mesh.vertices = verticesOrg;
	}

	public void SetFade() {
		isFading = true;
	}

	public void UpdateColor(Color currentColor) {
		colorTarget = currentColor;
		this.currentColor = currentColor;
	}

	public Color GetColor() {
		return currentColor;
	}

	/// <summary>
	/// True once curHeight is above zero; Start sets it to zero.
	/// </summary>
	public bool IsFilled() {
		return curHeight > 0;
	}
}
