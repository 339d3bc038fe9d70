/*
 * Exposes a vertical line at the object's world x plus offset through X, and draws that line in
 * red as an editor gizmo reaching 1000 units above and below the object.
 */
using UnityEngine;

public class LeftWallMarker : Singleton<LeftWallMarker> {

	public float offset;

	[HideInInspector]
	public float X {
		get {
			return transform.position.x + this.offset;
		}
	}
	// Use this for initialization
	void Start () {
	
	}

	void OnDrawGizmos(){
		Vector3 down = transform.position;
		down.y -= 1000;
		down.x += offset;
		Vector3 top = transform.position;
		top.y += 1000;
		top.x += offset;

		Gizmos.color = Color.red;
		Gizmos.DrawLine (down, top);
	}
}
