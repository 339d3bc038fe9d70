/*
 * After the first frame ends, moves the object to the top-left corner of the main camera's view,
 * keeping its own y.
 */
using UnityEngine;
using System.Collections;

public class SikdangLeftWall : MonoBehaviour {

	// Use this for initialization
	private void Start () {
		StartCoroutine (DelayCo ());
	}

	private IEnumerator DelayCo() {
		yield return new WaitForEndOfFrame();
		Vector2 targetPos = new Vector2(0, Screen.height);
		Vector3 forward = Singleton<TouchSystem>.Instance.MainCamera.transform.forward;
		Vector3 position = Singleton<TouchSystem>.Instance.MainCamera.transform.position;
		// This plane lies 0.8 units in front of the camera. The ray through screen point (0,
		// Screen.height) meets it to give x and z.
		Plane plane = new Plane(forward, position+forward*0.8f);
		Ray ray = Singleton<TouchSystem>.Instance.MainCamera.ScreenPointToRay(targetPos);
		float distToPlane;
		plane.Raycast(ray, out distToPlane);
		transform.position = new Vector3 (ray.GetPoint(distToPlane).x, transform.position.y, ray.GetPoint(distToPlane).z);
	}
}
