/*
 * Caches the camera's position, forward vector and frustum planes each frame, so other code can
 * test bounds, spheres, circles and facing without recomputing them. Every test uses the planes
 * from the most recent Update and cannot run before the first one.
 */
using UnityEngine;

public class CullableCamera : MonoBehaviour
{
	Camera cam;
	Plane[] frustumPlanes;
	Transform trans;
	Vector3 forward;
	[HideInInspector]
	public Vector3 Position;

	public bool CullRayEnable = false;
	public Ray CullRay;
	public float CullRayLength;


	// Use this for initialization
	void Start()
	{
		cam = GetComponent<Camera>();
		trans = transform;
	}
	
	// Update is called once per frame
	void Update()
	{
		Position = trans.position;
		frustumPlanes = GeometryUtility.CalculateFrustumPlanes(cam);
		forward = trans.forward;
	}

	public bool CullTestBounds(ref Bounds bounds)
	{
		return GeometryUtility.TestPlanesAABB(frustumPlanes, bounds);
	}

	public bool CullTestBounds(Bounds bounds)
	{
		return GeometryUtility.TestPlanesAABB(frustumPlanes, bounds);
	}

	/// <summary>
	/// Returns true when the normal points against the camera's forward vector, meaning the surface
	/// faces the camera.
	/// </summary>
	public bool CullTestPlane(ref Vector3 normal)
	{
		return Vector3.Dot(forward, normal) < 0;
	}

	void OnDrawGizmos()
	{

		Gizmos.color = Color.yellow;
		//显示视椎体gizmos
		Gizmos.matrix = this.transform.localToWorldMatrix;
		Gizmos.DrawFrustum(Vector3.zero, this.GetComponent<Camera>().fieldOfView,
		                   this.GetComponent<Camera>().farClipPlane, this.GetComponent<Camera>().nearClipPlane, this.GetComponent<Camera>().aspect);
	}
	

	/// <summary>
	/// d is the signed distance to each plane, positive on the inner side. The sphere is rejected
	/// only when its centre lies outside some plane by more than Radius; for example, d = -0.5 with
	/// Radius 0.3 is rejected.
	/// </summary>
	public bool CullSphere(Vector3 pos, float Radius)
	{
		foreach(var frustumPlane in frustumPlanes)
		{
			float d = Vector3.Dot(frustumPlane.normal,pos) + frustumPlane.distance;
			if(d <= 0 && Mathf.Abs(d) > Radius)
			{
				return false;
			}
		}
		return true;
	}



	/// <summary>
	/// Lifts the 2D point onto the XZ plane at the camera's height, then applies the same rule as
	/// CullSphere: reject only when outside a plane by more than the radius.
	/// </summary>
	public bool CullCircle(Vector2 Position, float Radius)
	{
		Vector3 circlePos = new Vector3(Position.x,trans.position.y,Position.y);
		foreach(var frustumPlane in frustumPlanes)
		{
			float dist = frustumPlane.GetDistanceToPoint(circlePos);
			if(Mathf.Abs(dist) > Radius && frustumPlane.GetSide(circlePos) == false)
			{
				return false;
			}
		}
		return true;
	}
}
