/*
 * Stretches and turns an object so that it spans from targetA toward targetB while it is switched
 * on. Init records the current Y scale as the base length and the current rotation as the origin.
 * Update places the object at targetA. Over XY gaps from 0 to 0.06 between the targets, it blends
 * the rotation from the origin toward the gap direction and widens the X scale from the base
 * length to three times it.
 */
using UnityEngine;

public class DecoPressure : MonoBehaviour {
    public GameObject targetA;
    public GameObject targetB;

    private float originLen;

    public bool isOn;
    public bool inverse;

    private Quaternion originRot;

    public void Init() {
        originLen = transform.localScale.y;
        isOn = true;

        originRot = transform.rotation;
    }

    public void Off() {
        isOn = false;
    }

    public void Update () {
        if(!isOn) {
            return;
        }

        transform.position = targetA.transform.position;

        var delta = targetA.transform.position - targetB.transform.position;
        var nor = delta.normalized;

        // When inverse is set, the reference axis is -X, so the object's negative X side points
        // along the gap.
        var newRot = Quaternion.FromToRotation(new Vector3(inverse? -1f : 1f, 0f, 0f), new Vector3(nor.x, nor.y, 0f));

        var d = new Vector3(delta.x, delta.y, 0);

        transform.rotation = Quaternion.Lerp(originRot, newRot, MathHelperDonut.Remap(d.magnitude, 0f, 0.06f, 0f, 1f));

        // For example, a gap of 0.03 maps halfway and gives an X scale of 2 times originLen.
        float targetScale = MathHelperDonut.Remap(d.magnitude, 0f, 0.06f, originLen, originLen * 3f);
        transform.localScale = new Vector3(targetScale, transform.localScale.y, transform.localScale.z);
    }
}
