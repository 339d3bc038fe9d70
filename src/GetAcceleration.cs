/*
 * Keeps a low-passed accelerometer reading. curDeltaAcceleration holds the raw reading's deviation
 * from it only in frames where that deviation reaches the shake threshold, and is zero otherwise.
 */
using UnityEngine;

public class GetAcceleration : Singleton<GetAcceleration> 
{
	Vector3 acceleration 		= Vector3.zero;
	Vector3 lowPassValue 		= Vector3.zero;
	Vector3 deltaAcceleration	= Vector3.zero;
	public Vector3 curDeltaAcceleration= Vector3.zero;

	float accelerometerUpdateInterval;
	float lowPassKernelWidthInSeconds;
	float shakeDetectionThreshold;
	float lowPassFilterFactor;

	// Use this for initialization
	void Start () 
	{
		accelerometerUpdateInterval 	= 1.0f / 60.0f;
		lowPassKernelWidthInSeconds 	= 1.0f;
		shakeDetectionThreshold 		= 2.0f;
		
		// With these values the filter moves 1/60 of the way toward each new reading per Update.
		lowPassFilterFactor 			= accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
		
		// The threshold is squared, to 4, so it can be compared with sqrMagnitude; this matches a
		// deviation length of 2.
		shakeDetectionThreshold 		*= shakeDetectionThreshold;
		
		// Seeding the filter with the current reading keeps the first frames from counting as a
		// shake.
		lowPassValue 					= Input.acceleration;
	}
	
	// Update is called once per frame
	void Update () 
	{
		acceleration 			= Input.acceleration;
		lowPassValue 			= Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
		deltaAcceleration 		= acceleration - lowPassValue;
		
		if(deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold) 
		{
			curDeltaAcceleration	= deltaAcceleration;
			Debug.Log(""+deltaAcceleration.x+" "+deltaAcceleration.y);
		}
		else
			curDeltaAcceleration	= Vector3.zero;
	}
}
