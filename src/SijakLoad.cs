/*
 * Checks each frame whether five seconds have passed since level load while startedVideo is false.
 */
using UnityEngine;

public class SijakLoad : MonoBehaviour {
	private bool startedVideo;

	private void Update()
	{
		if (Time.timeSinceLevelLoad > 5f && !startedVideo) 
		{
		}
	}
}
