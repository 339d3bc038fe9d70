/*
 * Pulses the object's scale: each frame it sets the scale to the original × (sin t + offset) ×
 * scale, with t growing by speed per second. With offset 1 and scale 1, the scale swings between 0
 * and twice the original. SetTimeZero restarts the cycle.
 */
using UnityEngine;

public class JubangViewSelected : MonoBehaviour
{
    public float speed;
    public float offset;
    public float scale;

    private float t = 0;
	
    private Vector3 origScale;
	
    // Use this for initialization
    void Start ()
    {
	    origScale = transform.localScale;
    }
	
    // Update is called once per frame
    void Update ()
    {
	    t += Time.deltaTime * speed;
	    float sinT = Mathf.Sin(t) + offset;
	    transform.localScale = origScale * sinT * scale;
    }

    public void SetTimeZero()
    {
	    t = 0f;
    }
}
