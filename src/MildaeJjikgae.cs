/*
 * Holds a bread template plus rotation and scale vectors; it has no behaviour.
 */
using UnityEngine;

public class MildaeJjikgae : MonoBehaviour
{

    public EumsikBoksa mildaeBread;
    public Vector3 rotation;
    public Vector3 scale;

}
