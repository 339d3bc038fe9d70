using UnityEngine;

/// <summary>
/// The customer in the dining room. What is eaten or drunk is scored with FoodEvaluation and
/// answered by the score: liked from its Like threshold up (a heart too from Love up), disliked
/// from its Dislike threshold down, else only chewed. The reaction shows in state and in the
/// model's clip; while that clip plays, or while drinking, the customer takes no other food,
/// but a drink let go on the mouth is drunk all the same.
/// </summary>
public class JuingongJojulja : Singleton<JuingongJojulja>
{
	public enum State { ToWait, Eat, Like, Dislike, Drinking }

	[HideInInspector]
	public State state = State.ToWait;
	public JuingongEumsikPyungga FoodEvaluation;

	private string reactClip;

	void Update()
	{
		if (state == State.ToWait || state == State.Drinking)
			return;
		Animation anim = ModelAnimation();
		if (anim == null || !anim.IsPlaying(reactClip))
			SetIdle();
	}

	public void SetIdle()
	{
		state = State.ToWait;
		PlayAnim("idle");
	}

	public bool WillIngoreFood(EumsikGakChae food)
	{
		return state != State.ToWait;
	}

	public void ReactToSpawnFood(EumsikMulchae fgo)
	{
		// The eyes follow the food just taken out.
		JuingongNoonJojulja noon = Singleton<JuingongNoonJojulja>.Instance;
		if (noon != null)
			noon.LookAtFood(fgo);
	}

	public void ReactToSpawnDish(bool hot)
	{
		PlayAnim(hot ? "react_hot" : "react_dish");
	}

	/// <summary>
	/// Refused while busy. The drag that brought the food may already have destroyed its object;
	/// the food is scored either way.
	/// </summary>
	public void Eat(EumsikGakChae food)
	{
		if (food == null || WillIngoreFood(food))
			return;
		React(food.RootEvaluateFood(FoodEvaluation, false));
		if (food.Object != null)
			Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(food.Object);
	}

	/// <summary>
	/// Taken in any state: the drag that brought the drink has already used it up.
	/// </summary>
	public void EatLqd(LiquidFoodInstance lqd)
	{
		if (lqd == null)
			return;
		React(lqd.RootEvaluateFood(FoodEvaluation, false));
		if (lqd.Object != null)
			Singleton<EumsikJojulja>.Instance.DestroyLiquidFoodGameObject(lqd.Object);
	}

	public void MouthOpenDrink()
	{
		state = State.Drinking;
		PlayAnim("drink");
	}

	/// <summary>
	/// Called every frame of a sip; the customer stays drinking until the mouth closes.
	/// </summary>
	public void Drink()
	{
		state = State.Drinking;
	}

	/// <summary>
	/// The sip is judged when the straw leaves the mouth.
	/// </summary>
	public void MouthCloseDrink(JubangTableCup cup)
	{
		if (cup != null && cup.Instance != null)
			React(cup.Instance.RootEvaluateFood(FoodEvaluation, false));
		else
			SetIdle();
	}

	private void React(float score)
	{
		if (score >= FoodEvaluation.Like)
		{
			state = State.Like;
			reactClip = "eat_like";
		}
		else if (score <= FoodEvaluation.Dislike)
		{
			state = State.Dislike;
			reactClip = "eat_dislike";
		}
		else
		{
			state = State.Eat;
			reactClip = "eat";
		}
		PlayAnim(reactClip);
		ParticleHub hub = Singleton<ParticleHub>.Instance;
		JuingongLip lip = Singleton<JuingongLip>.Instance;
		if (hub != null && lip != null && lip.mouth != null)
		{
			hub.FireEffect(ref hub.ChewParticle, lip.mouth.position);
			if (score >= FoodEvaluation.Love)
				hub.FireEffect(ref hub.judyHeart, lip.mouth.position);
		}
	}

	/// <summary>
	/// The model JuingongBurugi loaded, or one under this object.
	/// </summary>
	private Animation ModelAnimation()
	{
		Animation anim = GetComponentInChildren<Animation>();
		if (anim == null && Singleton<JuingongBurugi>.Instance != null)
			anim = Singleton<JuingongBurugi>.Instance.GetComponentInChildren<Animation>();
		return anim;
	}

	private void PlayAnim(string clip)
	{
		Animation anim = ModelAnimation();
		if (anim != null)
			anim.Play(clip);
	}
}
