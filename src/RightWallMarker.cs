/*
 * Marks a vertical boundary at the transform's world x plus offset, exposed as X and drawn in the
 * editor as a red line.
 */
using UnityEngine;

public class RightWallMarker : Singleton<RightWallMarker> {
	[HideInInspector]
	public float X {
		get { return transform.position.x + offset;}
	}

	public float offset;

	void OnDrawGizmos() {
		Vector3 bottom = transform.position;
		bottom.y -= 1000;
		bottom.x += offset;

		Vector3 top = transform.position;
		top.y += 1000;
		top.x += offset;

		Gizmos.color = Color.red;
		Gizmos.DrawLine(bottom, top);
	}
}
