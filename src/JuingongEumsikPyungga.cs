/*
 * A ScriptableObject asset, made from the Inventory/FoodEvaluation create menu, that holds only
 * tuning numbers for judging food. It has per-ingredient values, seasoning values, seasoning
 * thresholds that default to 0.5, taste weights and cooking-method multipliers that default to 1.
 * There is no logic here; other code reads the fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Inventory/FoodEvaluation", order = 1)]
public class JuingongEumsikPyungga : ScriptableObject
{
	//gameObject Parameter (명칭, 평가는 임의)
	public float Egg = 0;
	public float Flour = 0;
	public float Milk = 0;
	public float CanSweetCorn = 0;
	public float CanPineapple = 0;
	public float CanStrawBerry = 0;
	public float CanKiwi = 0;
	public float CanOrange = 0;
	public float CanCherry = 0;
	public float CanBrocoli = 0;
	public float CanBlueBerry = 0;
	public float CandyItem = 0;

	public float OriginChocolate = 0;
	public float ChocoCan = 0;
	public float OriginAlmond = 0;
	public float AlmondCan = 0;
	public float Chocolate = 0;
	
	public float Neutral = 0;
	
	//materialParameter / SeasoningColor
	public float SaltValue = 0;
	public float PepperValue = 0;
	public float HotValue = 0;
	public float SourValue = 0;
	public float SoyValue = 0;
	public float KetchupValue = 0;
	public float DressingValue = 0;
	
	/// <summary>
	/// Each seasoning value has its own threshold, and all start at 0.5.
	/// </summary>
	public float SaltThreshold = 0.5f;
	public float PepperThreshold = 0.5f;
	public float HotThreshold = 0.5f;
	public float SourThreshold = 0.5f;
	public float SoyThreshold = 0.5f;
	public float KetchupThreshold = 0.5f;
	public float DressingThreshold = 0.5f;
	
	//materialParameter / IndividualTaste
	public float Love = 4;
	public float Like = 2;
	public float Dislike = -2;
	public float Hate = -4;
	
	//materialParameter / CookingValue
	public float Fryed = 1;
	public float Boiled = 1;
	public float Baked = 1;
	public float DeepFryed = 1;
	
	public float Sliced = 1;
}
