/*
 * Sets the front bar's x scale to current/max and keeps the ratio in heartVal; for example, 30 of
 * 120 gives 0.25.
 */
using UnityEngine;

public class GaugeBar : MonoBehaviour 
{
	public GameObject gaugeFront;
	
	public float heartVal;
	
	public void Set(float max, float current)
	{
        gaugeFront.transform.localScale = new Vector3(current/max, gaugeFront.transform.localScale.y, 
                                                      gaugeFront.transform.localScale.z);
        heartVal = current/max;
	}
}
