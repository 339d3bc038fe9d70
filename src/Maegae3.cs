/*
 * Static Vector3 helpers that build vectors, copy them with one axis replaced, or offset one axis;
 * FromTo and Distance ignore height by zeroing y.
 */
using UnityEngine;

public class Maegae3 
{
		
	public static Vector3 New(Vector2 v, float z=0) { return new Vector3(v.x,v.y,z); }
	
	public static Vector3 NewX(Vector3 v, float x) { return new Vector3(x,v.y,v.z); }
	public static Vector3 NewY(Vector3 v, float y) { return new Vector3(v.x,y,v.z); }
	public static Vector3 New(Vector3 v, float z) { return new Vector3(v.x,v.y,z); }
	public static Vector3 Uniform(float v) { return new Vector3(v,v,v); }
	
	public static Vector3 AddToZ(Vector3 v, float z) { return new Vector3(v.x, v.y, v.z+z); }
	public static Vector3 AddToY(Vector3 v, float y) { return new Vector3(v.x, v.y+y, v.z); }
	
	public static Vector3 FromTo(Vector3 from, Vector3 to) {
		Vector3 v = to - from;
		v.y = 0;
		return v;
	}
	
	public static Vector3 UnitaryMul(Vector3 v, Vector3 w) {
		return new Vector3(v.x*w.x,v.y*w.y,v.z*w.z);
	}
		
	public static Vector2 XZ(Vector3 a) { return new Vector2(a.x,a.z); }
		
	public static float Distance(Vector3 a, Vector3 b ) {
		Vector3 diff = b-a;
		diff.y = 0;
		return diff.magnitude;
	}
	
	public static Vector3 Lerp(Vector3 a, Vector3 b, float val) {
		// Moves from a by val units along b's direction rather than blending toward b: a =
		// (1,0,0), b = (0,2,0), val = 3 gives (1,3,0).
		return a + b.normalized*val;	
	}
		
}
