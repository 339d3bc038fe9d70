/*
 * Records the object's height in Y at start for other code to read, and draws a 2000-unit red
 * editor line at it.
 */
using UnityEngine;

public class GroundMarker : Singleton<GroundMarker> {

	[HideInInspector]
	public float Y;

	// Use this for initialization
	void Start () {
		Y = transform.position.y;
	}

	void OnDrawGizmos() {
		Vector3 p1 = transform.position; p1.x -= 1000;
		Vector3 p2 = transform.position; p2.x += 1000;
		Gizmos.color = Color.red;
		Gizmos.DrawLine(p1, p2);
	}
}
