/*
 * Makes one food item bob and drift in the boiler: once it sinks below y 0.35 its rigidbody's y is
 * frozen and its height is steered toward a sine wave scaled by NambiJojulja.BoilingPercentage,
 * while Perlin noise pushes it sideways. A touch press on the item unfreezes it until it sinks
 * below 0.35 again.
 */
using UnityEngine;

public class NambiEumsik : GiguBupoom
{
	private Vector2 BoilingGitterSpeed = new Vector2(1f, 6.5f);

	private Vector2 BoilingGitterAmount = new Vector2(0f, 0.1f);

	private EumsikMulchae fgo;

	private Transform trans;

	private Rigidbody rigid;

	private bool isReleased;

	private float offsetY;

	private float t;

	private NambiJojulja boiler;

	private float waveHeight;

	private Vector3 noise;

	private bool isAttached;

	private float random;

	private float spawnTime;

	private float floatY;

	private float cookingTime;

	private float origY;

	private EumsikKkulGi EumsikKkulGi;

	private void Start()
	{
		trans = base.transform;
		fgo = trans.GetComponent<EumsikMulchae>();
		rigid = GetComponent<Rigidbody>();
		offsetY = 0f;
		boiler = Singleton<NambiJojulja>.Instance;
		EumsikKkulGi = trans.GetComponent<EumsikKkulGi>();
		random = Random.Range(-1f, 1f);
		EumsikKkulGi.OnTouchPressed += FinishRigid;
	}

	public void SetRigid()
	{
		rigid.constraints = RigidbodyConstraints.FreezePositionY;
		// origY is the rest height the wave oscillates around.
		origY = trans.position.y;
		isReleased = true;
		spawnTime = 0f;
	}

	public void FinishRigid()
	{
		rigid.constraints = RigidbodyConstraints.None;
		isReleased = false;
	}

	private void Update()
	{
		if (trans.position.y < 0.35f && !isReleased)
		{
			SetRigid();
		}
		if (isReleased)
		{
			spawnTime += Time.deltaTime;
			// cookingTime is the Lerp weight used in FixedUpdate; it reaches 1 after 2 seconds,
			// easing the item toward the wave and then holding it there, since Lerp clamps weights
			// above 1.
			cookingTime = spawnTime / 2f;
		}
		float num = MathHelperDonut.Remap01(Mathf.PerlinNoise(Time.time * 1f, random * 10f), -1f, 1f);
		float num2 = MathHelperDonut.Remap01(Mathf.PerlinNoise(random * 10f, Time.time * 1f), -1f, 1f);
		// Noise is scaled by BoilingPercentage, so at 0 the item gets no push.
		noise = new Vector3(num, 0f, num2) * 0.005f * boiler.BoilingPercentage;
		Vector3 position = trans.position;
		float num3 = Mathf.Lerp(0f, 0.06f, boiler.BoilingPercentage);
		t += Time.deltaTime * boiler.BoilingPercentage + num3;
		float num4 = Mathf.Lerp(0f, 0.03f, boiler.BoilingPercentage);
		// A swing of ±0.005 around origY plus up to 0.03 of lift at full boil; at
		// BoilingPercentage 0 both the lift and num3 are 0, so t stops and the height stays fixed.
		float num5 = Mathf.Lerp(0.005f, -0.005f, (1f + Mathf.Sin(t)) / 2f);
		waveHeight = origY + num4 + num5;
	}

	private void FixedUpdate()
	{
		Vector3 position = trans.position;
		float num = Mathf.Lerp(position.y, waveHeight, cookingTime);
		// Height is written and noise applied only while frozen and not being dragged.
		if (isReleased && !EumsikKkulGi.Dragging())
		{
			trans.position = new Vector3(trans.position.x, num, trans.position.z);
			rigid.AddForce(noise);
		}
	}
}
