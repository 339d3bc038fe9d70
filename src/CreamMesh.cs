/*
 * Holds inspector-set data only: an EumsikBoksa reference and Y and Z offsets.
 */
using UnityEngine;

public class CreamMesh : MonoBehaviour
{
	public EumsikBoksa creamPrint;
	public float offsetY;
	public float offsetZ;

}
