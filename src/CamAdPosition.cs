/*
 * Holds two camera positions set in the Inspector and has no behaviour of its own.
 */
using UnityEngine;

public class CamAdPosition : MonoBehaviour {

    public Vector3 AdPosition;
    public Vector3 DefPosition;
	
}
