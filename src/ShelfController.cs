/*
 * Exposes a single integer, ShelfLayer, set from the Inspector.
 */
using UnityEngine;

public class ShelfController : Singleton<EumsikJojulja>
{
	public int ShelfLayer;
}
