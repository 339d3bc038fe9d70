/*
 * Drops one axis of a Vector3: New keeps x and y, NewY keeps x and z.
 */
using UnityEngine;

public class Maegae2 
{
	public static Vector2 New(Vector3 v) { return new Vector2(v.x,v.y); }
	public static Vector2 NewY(Vector3 v) { return new Vector2(v.x,v.z); }
}
