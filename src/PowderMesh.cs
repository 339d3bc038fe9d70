/*
 * Data component holding an EumsikBoksa reference and Y and Z offsets.
 */
using UnityEngine;

public class PowderMesh : MonoBehaviour {
    public EumsikBoksa creamPrint;
    public float offsetY, offsetZ;
}
