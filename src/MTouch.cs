/*
 * Holds one tracked finger's index, positions, state and frame count, and turns its screen
 * Position into world points. Conversions either ask a camera directly through ScreenToWorldPoint
 * or ScreenPointToRay, or cast the screen ray onto a plane through PointOnPlane; overloads without
 * a camera use TouchSystem.Instance.MainCamera, so that must be set first.
 */
using UnityEngine;

public class MTouch {

	public int Index;
	public Vector2 Position;
	public Vector2 StartPosition;
	public Vector2 DeltaPosition;
	public MTouchState State;
	public int FramesDown;
	public bool Used;
	public int HolderLayer;
	public object UserData;

	public MTouch() {
		Index = 0;
		Position = Vector2.zero;
		State = MTouchState.Release;
		Used = false;
	}

	private static Camera MainCamera {
		get { return TouchSystem.Instance.MainCamera; }
	}

	//intersect the ray with the plane and return the hit point
	private static Vector3 PointOnPlane(Plane plane, Ray ray) {
		float distance;
		plane.Raycast(ray, out distance);
		// Raycast writes the distance along the ray into distance, and GetPoint turns it into the
		// world point.
		return ray.GetPoint(distance);
	}

	public Vector3 ScreenPositionAtDepth(Camera camera, float depth) {
		// depth is the distance in front of the camera, not a world z.
		return camera.ScreenToWorldPoint(new Vector3(Position.x, Position.y, depth));
	}

	public Vector3 ScreenPositionAtDepth(float depth) {
		return MainCamera.ScreenToWorldPoint(new Vector3(Position.x, Position.y, depth));
	}

	public Ray ToRay() {
		return MainCamera.ScreenPointToRay(Position);
	}

	public Ray ToRay(Camera cam) {
		return cam.ScreenPointToRay(Position);
	}

	public Vector3 ScreenPositionAtDepthOnPlane(float depth) {
		// Plane z = depth in world space, unlike ScreenPositionAtDepth; e.g. depth 5 gives where
		// the main camera's ray crosses z = 5.
		return PointOnPlane(new Plane(Vector3.forward, new Vector3(0f, 0f, depth)), ToRay());
	}

	public Vector3 ScreenPositionAtCPosOnPlaneY(Vector3 cPos) {
		return PointOnPlane(new Plane(Vector3.up, cPos), ToRay());
	}

	public Vector3 ScreenPositionAtDepthOnPlaneX(float depth) {
		return PointOnPlane(new Plane(new Vector3(1f, 0f, 0f), new Vector3(depth, 0f, 0f)), ToRay());
	}

	public Vector3 ScreenPositionAtDepthOnPlaneZ(float depth) {
		return PointOnPlane(new Plane(new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, depth)), ToRay());
	}

	public Vector3 ScreenPositionAtDepthOnCameraPlane(float depth) {
		return ScreenPositionAtDepthOnCameraPlane(depth, MainCamera);
	}

	public Vector3 ScreenPositionAtDepthOnCameraPlane(float depth, Camera cam) {
		Vector3 forward = cam.transform.forward;
		Vector3 origin = cam.transform.position;
		Plane plane = new Plane(forward, origin + forward * depth);
		return PointOnPlane(plane, cam.ScreenPointToRay(Position));
	}

	public Vector3 ScreenPositionAtDepthOnPlane(float depth, Camera cam) {
		// The plane faces along the camera's forward but passes through world point (0,0,depth),
		// not a point that far from the camera.
		Plane plane = new Plane(cam.transform.forward, new Vector3(0f, 0f, depth));
		return PointOnPlane(plane, cam.ScreenPointToRay(Position));
	}

	public Vector3 ScreenPositionAtDepthOnPlaneX(float depth, Camera cam) {
		Plane plane = new Plane(cam.transform.forward, new Vector3(depth, 0f, 0f));
		return PointOnPlane(plane, cam.ScreenPointToRay(Position));
	}

	public Vector3 ScreenPositionOnPlane(Plane plane) {
		return PointOnPlane(plane, ToRay());
	}

	internal Vector2 ViewPortPosition() {
		// Viewport coordinates run 0 to 1 across the main camera's rect.
		return MainCamera.ScreenToViewportPoint(Position);
	}
}
