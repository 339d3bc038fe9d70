/*
 * Singleton that hands out the Camera component on its object, fetched in Start.
 */
using UnityEngine;

public class GUICamera : Singleton<GUICamera> 
{
	public Camera Cam;

	void Start()
	{
		Cam = GetComponent<Camera>();
	}
	
	void Update () 
	{
	}

	public Camera getCam()
	{
		return Cam;
	}
}
