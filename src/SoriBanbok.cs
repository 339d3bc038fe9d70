/*
 * Audio asset for looping sounds. LoopFallOff is the number of seconds a loop survives without
 * renewal.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Inventory/AudioLoop", order = 1)]
public class SoriBanbok : SoriGibon
{
	[Range(0.001f, 10f)]
	public float LoopFallOff = 0.2f;
	[Range(0.001f, 10f)]
	public float LoopFallIn = 0.2f;
}
