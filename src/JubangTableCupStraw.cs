/*
 * A singleton straw that follows the character's mouth and drives drinking from the cup. Start
 * caches the character controllers and the offset between the joints, then blocks Update for two
 * seconds through StartLimit. Each frame after that, if the mouth is close to the mid joint and
 * the liquid is not finished, it waits DrinkDelay seconds. It then opens the mouth once and, every
 * frame, moves the top joint to the mouth, calls Drink and tells the cup's water to drain. Leaving
 * that range puts the joint back and ends drinking once.
 */
using UnityEngine;
using System.Collections;

public class JubangTableCupStraw : Singleton<JubangTableCupStraw>
{
	private const float DrinkingRange = 2.5f;
	public float DrinkDelay = 0.25f;
    public float DrinkForRealDelay = 0.25f;
	
	private Transform trans;
	private JuingongJojulja cc;

	public JubangTableCup jtCup;
	public JubangTableCupWater jtCupWater;

	private float drinkTime = 0;
	private float drinkTime2 = 0;
	public Transform topJoint;
	public Transform midJoint;
	private Vector3 jntSubVec;
	private Transform midJointOrig;
	private Vector3 targetPos;
	private Vector3 targetPosTarget;
	private Vector3 origPos;
	
	private bool isDrinkingForReal = false;

	private float StrawLength = 2.0f;
	private float StrawLengthTarget;
	private JuingongLip cm;
	private bool needsToGetOut = false;
	private float getOutTimer = 0;
	private Vector3 storedCP;
	private Transform mouth;
	
	private bool isAnimLimitOn = true;
	private bool isLimitOn;
	
	private void Start()
	{
		cc = Singleton<JuingongJojulja>.Instance;
		cm = Singleton<JuingongLip>.Instance;
		trans = transform;
		mouth = Singleton<JuingongLip>.Instance.mouth;
		
		// This offset from the top joint to the mid joint is subtracted when aiming the top joint,
		// and origPos is its rest position.
		jntSubVec = midJoint.localPosition - topJoint.localPosition;
		origPos = topJoint.localPosition;
		StartCoroutine(StartLimit());
	}
    
    public void Update()
	{
		Vector2 strawMouthPos = new Vector2(mouth.position.y, mouth.position.z);
		Vector2 jointPos = new Vector2(midJoint.position.y, midJoint.position.z);
		// These are signed differences on y and z only, so any mouth position below or behind the
		// joint also passes the range test.
		float yDist = mouth.position.y - midJoint.position.y;
		float zDist = mouth.position.z - midJoint.position.z;

		if (isLimitOn)
			return;

		// For example, yDist 0.02 and zDist 0.05 pass, but yDist 0.04 fails, which resets the
		// timer and the joint.
		if (yDist < 0.035f && zDist < 0.095f && !jtCupWater.IsDrinkFinished())
		{
			drinkTime += Time.deltaTime;
			// drinkTime goes back to 0 whenever the mouth leaves range, so with DrinkDelay at 0.25
			// the mouth must stay in range for over a quarter second without a break.
			if (drinkTime > DrinkDelay)
			{
				// This flag makes MouthOpenDrink run once when drinking begins and MouthCloseDrink
				// run once when it ends.
				if (!isDrinkingForReal)
				{
					cc.MouthOpenDrink();
					isDrinkingForReal = true;
				}

				drinkTime2 += Time.deltaTime;
				// The target is the mouth raised by 0.02, turned into the mid joint's local space,
				// minus the joint offset.
				targetPos = midJoint.InverseTransformPoint(mouth.position + new Vector3(0, 0.02f, 0)) - jntSubVec;
				cc.Drink();
				jtCup.cw.StartDrinking();
			}
		}
		else
		{
			targetPos = origPos;
			drinkTime = 0;
			if (isDrinkingForReal)
			{
				jtCup.cw.StopDrinking();
				cc.MouthCloseDrink(jtCup);
				isDrinkingForReal = false;
			}
		}
		
		// The top joint jumps to its target each frame with no easing.
		topJoint.localPosition = targetPos;
	}

	IEnumerator StartLimit()
	{
		isLimitOn = true;
		yield return new WaitForSeconds(2);
		isLimitOn = false;
		yield return null;
	}
}
