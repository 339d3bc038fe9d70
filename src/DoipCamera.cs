/*
 * A camera that picks its field of view from the aspect ratio at start and adds a slow
 * Perlin-noise drift each frame.
 */
using UnityEngine;

public class DoipCamera : MonoBehaviour {
    [HideInInspector]
	public Transform trans;
	[HideInInspector]
	public Vector3 OrgPos;
	private float moveOffsetX;
	private float moveOffsetY;
	private float moveOffsetZ;
	private Vector3 Offset;
	private float multVal;
	private Camera cam;

	// Use this for initialization
	void Start () {
		cam = this.GetComponent<Camera>();

		this.trans = transform;
		this.OrgPos = this.trans.localPosition;
		this.Offset = Vector3.zero;
		this.multVal = 0f;

		// Aspect ratios of 1.5 and above get a field of view of 23, and lower ones get 29. For
		// example, 1920x1080 (1.78) gives 23 and 1024x768 (1.33) gives 29.
		if(cam.aspect >= 1.7) {
			Debug.Log("16:9");
			cam.fieldOfView = 23;
		} else if (cam.aspect >= 1.5) {
			Debug.Log("3:2");
			cam.fieldOfView = 23;
		} else {
			cam.fieldOfView = 29;
			Debug.Log("4:3");
		}
	}
	
	// Update is called once per frame
	void Update () {

		//nature floating trans
		float camRangeX = Time.time * 0.6f - 20f;
		// Both axes sample Perlin noise at 0.6 per second. Shifting X by -20 keeps the two axes
		// out of step, with amplitudes up to 0.06 on X and 0.03 on Y.
		float camRangeY = Time.time * 0.6f * -1;
		float NoiseX = Mathf.PerlinNoise(camRangeX, 0f) * 0.06f;
		float NoiseZ = Mathf.PerlinNoise(camRangeY, 0f) * 0.03f;
		Vector3 vector = new Vector3(NoiseX, NoiseZ, 0);

		this.Offset.x = Mathf.Lerp(this.Offset.x, vector.x, Time.deltaTime * 20f);
		this.Offset.y = Mathf.Lerp(this.Offset.y, vector.y, Time.deltaTime * 10f);
		this.Offset.z = Mathf.Lerp(this.Offset.z, vector.z, Time.deltaTime * 10f);
		// multVal ramps from 0 to 1 over the first 5 seconds of Time.time, so the drift fades in;
		// at 2.5 s it is at half strength.
		this.multVal = Mathf.Clamp01(Time.time / 5f);
		Vector3 a = this.Offset * this.multVal;
		// The offset is turned from camera axes into a direction and added to the stored starting
		// local position.
		this.trans.localPosition = this.OrgPos + this.trans.TransformDirection(a);
	}
}
