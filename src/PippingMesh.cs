/*
 * Data component holding an index and an EumsikBoksa reference.
 */
using UnityEngine;

public class PippingMesh : MonoBehaviour {
	public int idx;
	public EumsikBoksa pippingPrint;
}
