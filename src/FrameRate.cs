/*
 * Asks Unity for a 60 fps target when this object awakes.
 */
using UnityEngine;

public class FrameRate : MonoBehaviour {

	void Awake () 
	{
		Application.targetFrameRate = 60;	
	}
}
