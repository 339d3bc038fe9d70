/*
 * One-shot effect asset that adds a start delay and a flag protecting its source while it plays.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Inventory/AudioEffect", order = 1)]
public class SoriHyogwa : SoriGibon
{
	public float Delay;
	public bool DontOverride;

}
