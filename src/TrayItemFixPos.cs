/*
 * Aligns an object's depth with a screen position after startup. After three end-of-frame waits,
 * it casts a camera ray through a point on the top edge of the screen onto a plane 0.37 units in
 * front of SunbanCamera. The object's z is then set to where that ray meets the plane, with x and
 * y left unchanged.
 */
using UnityEngine;
using System.Collections;

public class TrayItemFixPos : MonoBehaviour 
{
	/// <summary>
	/// Horizontal fraction of the screen width; 0.5 on a 1000-pixel screen gives x = 500.
	/// </summary>
	public float len;

	// Use this for initialization
	void Start () 
	{
		StartCoroutine(DelayCo());
	}
	
	IEnumerator DelayCo() 
	{
		// Three frames pass before measuring, so camera positions set during startup are already
		// in place.
		yield return new WaitForEndOfFrame ();
		
		yield return new WaitForEndOfFrame ();
		
		yield return new WaitForEndOfFrame ();
		
		Vector2 targetPos = new Vector2(len * Screen.width, Screen.height);
		Vector3 planeNormal = SunbanCamera.Instance.transform.forward;
		Vector3 planeCenter = SunbanCamera.Instance.transform.position;
		Plane plane = new Plane(planeNormal, planeCenter + planeNormal * 0.37f);
		// The ray comes from the TouchSystem main camera, while the plane is built from
		// SunbanCamera.
		Ray ray = TouchSystem.Instance.MainCamera.ScreenPointToRay(targetPos);
		
		float enter;
		plane.Raycast(ray, out enter);
		
		transform.position = new Vector3(transform.position.x, transform.position.y, ray.GetPoint(enter).z);
	}
}
