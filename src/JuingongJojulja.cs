using UnityEngine;

/// <summary>
/// The customer in the dining room. What is eaten or drunk is scored with FoodEvaluation and
/// answered with a liked or a disliked reaction (state, the model's animation, a sound); while it
/// reacts or drinks, the customer takes no other food.
/// </summary>
public class JuingongJojulja : Singleton<JuingongJojulja>
{
	public enum State { ToWait, Like, Dislike, Drinking }

	[HideInInspector]
	public State state = State.ToWait;
	public JuingongEumsikPyungga FoodEvaluation;
	// Seconds a reaction keeps the customer busy.
	public float ReactDuration = 1.5f;
	public SoriHyogwa LikeSound;
	public SoriHyogwa DislikeSound;

	private float busyTime;

	void Update()
	{
		if (state != State.Like && state != State.Dislike)
			return;
		busyTime -= Time.deltaTime;
		if (busyTime <= 0f)
			SetIdle();
	}

	public void SetIdle()
	{
		state = State.ToWait;
		busyTime = 0f;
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

	public void EatLqd(LiquidFoodInstance lqd)
	{
		if (lqd == null || state != State.ToWait)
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

	/// <summary>
	/// A score of 0 or more is liked, below 0 disliked.
	/// </summary>
	private void React(float score)
	{
		bool liked = score >= 0f;
		state = liked ? State.Like : State.Dislike;
		busyTime = ReactDuration;
		PlayAnim(liked ? "eat_like" : "eat_dislike");
		if (Singleton<SoriJojulja>.Instance != null)
			Singleton<SoriJojulja>.Instance.PlayEffect(liked ? LikeSound : DislikeSound);
		ParticleHub hub = Singleton<ParticleHub>.Instance;
		JuingongLip lip = Singleton<JuingongLip>.Instance;
		if (hub != null && lip != null && lip.mouth != null)
		{
			hub.FireEffect(ref hub.ChewParticle, lip.mouth.position);
			if (liked)
				hub.FireEffect(ref hub.judyHeart, lip.mouth.position);
		}
	}

	/// <summary>
	/// The clip plays on the model JuingongBurugi loaded, or on a model under this object.
	/// </summary>
	private void PlayAnim(string clip)
	{
		Animation anim = GetComponentInChildren<Animation>();
		if (anim == null && Singleton<JuingongBurugi>.Instance != null)
			anim = Singleton<JuingongBurugi>.Instance.GetComponentInChildren<Animation>();
		if (anim != null)
			anim.Play(clip);
	}
}
