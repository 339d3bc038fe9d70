/*
 * Animates a cup's liquid. StartFilling shows the renderer and raises a fill level at 0.5 per
 * second, which FillUp maps onto a bone's position and scale; StopFilling halts it and InitFilling
 * resets it. Each frame, the shared mesh's unweighted vertices get a sine and cosine ripple whose
 * height follows how fast the cup object moved, and normals are rebuilt per triangle. The liquid
 * colour eases toward a target set by UpdateColor or RootAddSpiceSplat and is pushed to the
 * material, the cup and a single table liquid instance.
 */
using UnityEngine;

public class CupWater : Singleton<CupWater>
{
	#region Water Ripple
	public Transform KeyTransform;
	#endregion
	public float res;
	public float MaxWaveHeight = 1f;
	public float MaxTimeSpeed = 5f;
	private Vector3[] verticesOrg;
	private Vector3[] verticesBuffer;
	public Transform topBone;
	public float fill;
	private Vector3 orgP;
	private float topLen;
	private bool isFillStart = false;

	float curHeight;
	private Material glassLiquidMat;
	private int waterColor;
	private Color currentColor;
	private Color colorTarget;
	private LiquidStream stream;
	private float t;
	private Mesh mesh;
	private MeshFilter mf;
	private int[] indices;
	private Vector3[] normals;

	public JewsergiCup jsCup;
	private Vector3 jsCupTempPos;

	private float magTemp;
	private float mag;

	void Start()
	{
		// sharedMesh is edited in place every frame, which is why OnDestroy puts the original
		// vertices back.
		mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
		verticesOrg = mesh.vertices;
		verticesBuffer = mesh.vertices;
		normals = mesh.normals;
		indices = mesh.GetIndices(0);
		isFillStart = false;
		orgP = topBone.localPosition;
		topLen = 0.07f;
		curHeight = 0f;
		glassLiquidMat = transform.GetComponent<Renderer>().material;
		waterColor = Shader.PropertyToID("_Color");
		currentColor = glassLiquidMat.color;
		colorTarget = glassLiquidMat.color;
		GetComponent<Renderer>().enabled = false;
		stream = Singleton<LiquidStream>.Instance;
		jsCupTempPos = jsCup.transform.position;
		magTemp = 0;
	}
	private void FillUp(float top)
	{
		if (!isFillingStart)
		{
			isFillingStart = true;
		}
		// A fill fraction of 0 keeps the bone at its original x and scale 1; a fraction of 1 moves
		// it to -topLen and scales it by 1.43.
		float h = MathHelperDonut.Remap(top, 0, 1, orgP.x, -topLen);
		float y = MathHelperDonut.Remap(top, 0, 1, 1f, 1.43f);
		topBone.localPosition = new Vector3(h, topBone.localPosition.y, topBone.localPosition.z);
		topBone.localScale = new Vector3(y, y, y);
	}

	void GenerateInstance(LiquidFoodInstance liquidFoodInstance)
	{
		if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count < 2)
		{
			Singleton<EumsikJojulja>.Instance.addTableLiquid(liquidFoodInstance);
		}
	}

	internal void RootAddSpiceSplat(Color32 color)
	{
		// Moves the target only 5% toward the new colour per call and keeps the current target
		// alpha, so repeated splats blend in gradually.
		var speed = 0.05f;
		Color targetColor = color;
		targetColor.a = colorTarget.a;
		colorTarget = Color.Lerp(colorTarget, targetColor, speed);

	}

	void Update()
	{
		var pos = jsCup.transform.position;
		var vector = pos - jsCupTempPos;
		var magTmp = vector.magnitude;
		if (magTmp > magTemp)
		{
			magTemp = magTmp;
		}
		// magTemp holds the peak per-frame movement and decays by 5% each frame further down. mag
		// eases toward 1 while filling, or toward that peak otherwise, and is clamped to 0.0008,
		// so the ripple factor mag * 2000 tops out at 1.6.
		mag = Mathf.Clamp(Mathf.Lerp(mag, isFillStart ? 1f : magTemp, Time.deltaTime), 0f, 0.0008f);

		if (isFillStart && Time.frameCount % 5 == 0)
		{
			ParticleHub.Instance.FireEffect(ref ParticleHub.Instance.JewsergiCupBubble, topBone.position + new Vector3(0, 0.02f, 0), colorTarget);
		}

		if (isFillStart && curHeight < 1f)
		{
			curHeight += 0.5f * Time.deltaTime;
			FillUp(curHeight);
		}
		currentColor = Color.Lerp(currentColor, colorTarget, 1 * Time.deltaTime);
		glassLiquidMat.SetColor(waterColor, currentColor);
		jsCup.Instance.SetColor(currentColor);
		var scale = 1f;

		t += Time.deltaTime * (MaxTimeSpeed * scale);
		float waveHeight = MaxWaveHeight * scale * (mag * 2000);
		for (int i = 0; i < verticesOrg.Length; i++)
		{
			Vector3 v = verticesOrg[i];
			BoneWeight bw = mesh.boneWeights[i];
			float weight = bw.weight1;
			// Vertices bound to the top bone with a weight over 0.001 stay still; only the rest
			// ripple.
			if (weight > 0.001f)
			{
				weight = 0;
			}
			else
			{
				weight = 1;
			}
			v.y += Mathf.Sin(v.x * res + t) * waveHeight * weight;
			v.y += Mathf.Cos(v.z * res + t) * waveHeight * weight;
			verticesBuffer[i] = v;
		}
		mesh.vertices = verticesBuffer;
		// Recalculate normals
		for (int i = 0; i < indices.Length; i += 3)
		{
			int i0 = indices[i + 0];
			int i1 = indices[i + 1];
			int i2 = indices[i + 2];
			Vector3 p = verticesBuffer[i0];
			Vector3 n = Vector3.Cross(verticesBuffer[i1] - p, verticesBuffer[i2] - p).normalized;
			normals[i0] = n;
			normals[i1] = n;
			normals[i2] = n;
		}
		mesh.normals = normals;


		jsCupTempPos = jsCup.transform.position;
		magTemp *= 0.95f;

		if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count == 1)
		{
			Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].SetColor(currentColor);
		}
	}

	void OnDestroy()
	{
		mesh.vertices = verticesOrg;
	}

	public void UpdateColor(Color currentColor)
	{
		colorTarget = currentColor;
	}

	public Color GetColor()
	{
		return currentColor;
	}
	bool isFillingStart = false;
	bool isFirstFilling = false;

	public void StartFilling()
	{
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FlowLiquid, 0.6f);
		GetComponent<Renderer>().enabled = true;
		// Only the first fill after InitFilling creates the liquid instance and restarts the
		// colour from white.
		if (!isFirstFilling)
		{
			jsCup.GenerateLqdInstance();
			isFirstFilling = true;
			currentColor = Color.white;
			colorTarget = Color.white;
		}
		isFillStart = true;
	}

	public void StopFilling()
	{
		isFillStart = false;
	}

	public void InitFilling()
	{
		Singleton<EumsikJojulja>.Instance.tableLiquidFood.Clear();
		topBone.localPosition = new Vector3(orgP.x, topBone.localPosition.y, topBone.localPosition.z);
		GetComponent<Renderer>().enabled = false;
		isFirstFilling = false;
		curHeight = 0;
	}

	public bool IsFilling()
	{
		return isFillStart;
	}

	public bool IsFilled()
	{
		return (curHeight > 0f);
	}
}
