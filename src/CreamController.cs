/*
 * Builds a piping tube on a target mesh as a touch drags across it. PippingMesh is called once per
 * hit and takes over the hit object's MeshFilter mesh. CreateRing appends a ring of divVal quads
 * when a stroke begins and again after each 0.04 s of accumulated time. Between rings,
 * MoveSVtsList drags the newest ring's far edge to the latest point, so the tube stretches.
 * Cross-section points come from GetPoinsOnTorus, which scales the list given to SetVertexList by
 * radius and orients it along the stroke; OnTouch only claims a touch.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreamController : Singleton<CreamController>
{
	private MTouch touch;

	private Vector3 lastTouchP;

	private float lastCutTime;

	private EumsikJojulja EumsikJojulja;

	private bool validData;

	private float timeAtTouch;

	private bool playedFastCut;

	private float lastFastCutTime;

	private Vector3 testP;

	public GameObject mySp;

	private Vector3 firstTouch;

	private Vector3 secondTouch;

	private Vector3 firstScreenTouch;

	private Vector3 secondScreenTouch;

	private float holdTouchTime;

	public int MinParticlesOnSlice = 1;

	public int MaxParticlesOnSlice = 4;

	private Mesh mesh;

	private int[] fVtsIdx;

	private int[] sVtsIdx;

	public int divVal;

	private Vector3 firstTouchN;

	private Vector3 firstTouchP;

	private Vector3 secondTouchN;

	private Vector3 secondTouchP;

	private float radius;

	private List<Vector3> readMeshVertex;

	/// <summary>
	/// Starts with an empty mesh; SetMesh or the first PippingMesh call replaces it.
	/// </summary>
	private void Awake()
	{
		mesh = new Mesh();
		mesh.name = "Pipe";
	}

	/// <summary>
	/// divVal must be set before Start, because both index arrays get 2 * divVal slots here; with
	/// divVal 8 each holds 16 indices, one pair per segment.
	/// </summary>
	private void Start()
	{
		fVtsIdx = new int[2 * divVal];
		sVtsIdx = new int[2 * divVal];
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.LAST);
		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		radius = 0.003f;
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Claims the first touch in Begin state that no other handler has used, marks it used and
	/// resets the stroke state; while a touch is held, later calls change nothing.
	/// </summary>
	public void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			foreach (MTouch t in touches)
			{
				if (t.State == MTouchState.Begin && !t.Used)
				{
					touch = t;
					break;
				}
			}
			if (touch == null)
			{
				return;
			}
			timeAtTouch = Time.time;
			touch.Used = true;
			lastTouchP = Vector3.zero;
			validData = false;
		}
	}

	private bool isFirst = true;

	private bool foodSound = true;

	private float swishPitchLerp = 1f;

	public void SetRadius(float r)
	{
		radius = r;
	}

	public void SetVertexList(List<Vector3> vertexList)
	{
		readMeshVertex = vertexList;
	}

	public void SetMesh(Mesh mesh)
	{
		this.mesh = mesh;
	}

	private void Update()
	{
		if (touch == null || (touch.State != MTouchState.Begin && touch.State != MTouchState.Release && touch.State != MTouchState.Hold))
		{
			return;
		}
	}

	public Mesh PippingMesh(RaycastHit hit, GameObject obj, bool isFirst)
	{
		mesh = obj.transform.GetComponent<MeshFilter>().mesh;
		float offsetSize = 0.003f;
		firstTouchP = hit.point + new Vector3(0f, offsetSize, 0f);
		firstTouchN = hit.normal;
		Vector3 dir = (firstTouchP - secondTouchP).normalized;
		if (isFirst)
		{
			secondTouchP = hit.point + new Vector3(0f, offsetSize, 0f);
			secondTouchN = hit.normal;
			CreateRing();
		}
		// Between rings, the trailing edge of the newest ring follows firstTouchP, which was just
		// moved to this hit.
		MoveSVtsList(hit.point);
		// A new ring starts once more than 0.04 s has built up across calls; secondTouchP moves
		// only after CreateRing, so the new ring is laid out along the direction of the last
		// segment.
		if (holdTouchTime > 0.04f)
		{
			holdTouchTime = 0f;
			CreateRing();
			secondTouchP = hit.point + new Vector3(0f, offsetSize, 0f);
			secondTouchN = hit.normal;
		}
		secondTouch = hit.point;
		holdTouchTime += Time.deltaTime;
		return mesh;
	}

	/// <summary>
	/// Returns a copy grown by ns slots, leaving the new tail zeroed for the caller to fill;
	/// resizeTraingles does the same for index arrays.
	/// </summary>
	private Vector3[] resizeVertices(Vector3[] ovs, int ns)
	{
		Vector3[] result = new Vector3[ovs.Length + ns];
		for (int i = 0; i < ovs.Length; i++)
		{
			result[i] = ovs[i];
		}
		return result;
	}

	private int[] resizeTraingles(int[] ovs, int ns)
	{
		int[] result = new int[ovs.Length + ns];
		for (int i = 0; i < ovs.Length; i++)
		{
			result[i] = ovs[i];
		}
		return result;
	}

	/// <summary>
	/// Loops divVal times; for segment k it writes profile points k and k+1 into sVtsIdx[2k] and
	/// sVtsIdx[2k+1], the layout CreateRing recorded, so the i == 0 branch matches the general
	/// case.
	/// </summary>
	private void MoveSVtsList(Vector3 pos)
	{
		int angle = 1;
		Vector3[] vertices = mesh.vertices;
		for (int i = 0; (float)i < (float)sVtsIdx.Length / 2f; i++)
		{
			if (i == 0)
			{
				vertices[sVtsIdx[0]] = GetPoinsOnTorus(0);
				vertices[sVtsIdx[0 + 1]] = GetPoinsOnTorus(angle);
			}
			else
			{
				vertices[sVtsIdx[2 * i - 1 + 1]] = GetPoinsOnTorus(i * angle);
				vertices[sVtsIdx[2 * i + 1]] = GetPoinsOnTorus((i + 1) * angle);
			}
		}
		mesh.vertices = vertices;
	}

	/// <summary>
	/// u = 0 and u = 1 both read readMeshVertex[0], and u = divVal reads index divVal - 1, so the
	/// list needs at least divVal points. The profile is scaled by radius, rotated so local -Z
	/// points from secondTouchP toward firstTouchP, and placed at firstTouchP.
	/// </summary>
	private Vector3 GetPoinsOnTorus(int u)
	{
		Vector3 pos = radius * readMeshVertex[((u != 0) ? (u - 1) : 0)];
		Vector3 dir = (firstTouchP - secondTouchP).normalized;
		return Matrix4x4.TRS(firstTouchP, Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), dir), Vector3.one).MultiplyPoint(pos);
	}

	/// <summary>
	/// Appends 4 * divVal vertices and 6 * divVal triangle indices, for example 32 and 48 with
	/// divVal 8. Both sides of each quad start at the same profile points, so the ring stays flat
	/// until MoveSVtsList moves its second side.
	/// </summary>
	private void CreateRing()
	{
		sVtsIdx = new int[2 * divVal];
		int angle = 1;
		Vector3[] vertices = mesh.vertices;
		int vertexCount = mesh.vertices.Length;
		vertices = resizeVertices(vertices, 4 * divVal);
		Vector3 pos1 = GetPoinsOnTorus(0);
		Vector3 pos2 = GetPoinsOnTorus(0);
		int i = 1;
		int vIdx = vertexCount;
		for (; i <= divVal; i++)
		{
			vertices[vIdx] = pos1;
			vertices[vIdx + 1] = pos1 = GetPoinsOnTorus(i * angle);
			vertices[vIdx + 2] = pos2;
			vertices[vIdx + 3] = pos2 = GetPoinsOnTorus(i * angle);
			// Records this quad's two second-side vertices; sVtsIdx is rebuilt on every call, so
			// only the newest ring follows the touch.
			sVtsIdx[i * 2 - 1 - 1] = vIdx + 2;
			sVtsIdx[i * 2 - 1] = vIdx + 3;
			vIdx += 4;
		}
		//add triangles
		int[] triangles = mesh.triangles;
		int triangleCount = mesh.triangles.Length;
		triangles = resizeTraingles(triangles, 6 * divVal);
		int tIdx = triangleCount;
		int vBase = vertexCount;
		int j = 0;
		while (j < divVal)
		{
			// Two triangles per quad, (v, v+1, v+2) and (v+2, v+1, v+3), where v and v+1 are the
			// fixed side and v+2 and v+3 the moving side.
			triangles[tIdx] = vBase;
			triangles[tIdx + 1] = vBase + 1;
			triangles[tIdx + 2] = vBase + 2;
			triangles[tIdx + 3] = vBase + 2;
			triangles[tIdx + 4] = vBase + 1;
			triangles[tIdx + 5] = vBase + 3;
			j++;
			tIdx += 6;
			vBase += 4;
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
	}
}
