/*
 * Each frame, places this object at targetA, aims its local up axis from targetB toward targetA,
 * and stretches its Y scale with the distance between them.
 */
using UnityEngine;

public class PressureHelix : MonoBehaviour {
	public GameObject targetA;
	public GameObject targetB;
	float originLen;
	// Use this for initialization
	public void Start () 
	{
		originLen = transform.localScale.y;
	}
	
	// Update is called once per frame
	public void Update () {
		transform.position = targetA.transform.position;
		Vector3 dir = (targetA.transform.position - targetB.transform.position).normalized;
		transform.rotation = Quaternion.FromToRotation(new Vector3(0,1,0), dir);

		// The range uses squared distance: 0.002 and 0.05 match about 0.045 and 0.224 units of
		// separation.
		float curLen = MathHelperDonut.Remap((targetA.transform.position - targetB.transform.position).sqrMagnitude,0.002f, 0.05f,originLen,originLen * 4);
		transform.localScale = new Vector3(transform.localScale.x, curLen , transform.localScale.z);
	}
}
