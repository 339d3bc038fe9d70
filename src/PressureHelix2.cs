using UnityEngine;

public class PressureHelix2 : MonoBehaviour {
	public GameObject targetA;
	float originLen;
	// Use this for initialization
	public void Start () 
	{
		originLen = transform.localScale.y;
	}
	
	// Update is called once per frame
	public void Update () 
	{
		// Shrinks to half length as targetA moves 0 to 0.004 along local x.
		float curLen = MathHelperDonut.Remap(targetA.transform.localPosition.x,0f, 0.004f,originLen,originLen * 0.5f);
		transform.localScale = new Vector3(transform.localScale.x, curLen , transform.localScale.z);
	}
}
