/*
 * Plate on the tray that turns dragged objects into tray food or tray liquid through its base
 * class helpers. For foods and liquid game objects, it destroys the source through EumsikJojulja
 * once the tray copy exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class SunbanJubsi : SunbanJijum
{
 
	public override SunbanEumsik AddFood(EumsikMulchae fgo, float extraRotation = 0, float extraPosition = 0, bool isJubangTableFood = false, bool fastMove = false)
	{
		// Chocolate index and count are both 0 for ordinary food. With fastMove, the copy snaps to
		// the plate's origin at once.
		SunbanEumsik tfo = AddTrayFood (fgo, extraRotation, extraPosition, 0, 0);
		if (fastMove)
			tfo.transform.localPosition = Vector3.zero;

		EumsikJojulja.Instance.DestroyFoodGameObject(fgo);
		return tfo;
	}

	public override SunbanEumsik AddChocolateFood(EumsikMulchae fgo, float extraRotation = 0, float extraPosition = 0, bool isJubangTableFood = false, bool fastMove = false, int chocolateIdx = 0, int chocolateFCount = 0)
	{
		SunbanEumsik tfo = AddTrayFood(fgo, extraRotation, extraPosition, chocolateIdx, chocolateFCount);
		if (fastMove)
			tfo.transform.localPosition = Vector3.zero;

		EumsikJojulja.Instance.DestroyFoodGameObject(fgo);
		return tfo;
	}

	public override SunbanEumsik AddTulFood()
	{
		SunbanEumsik tfo = AddTrayTulFood(transform);
		return tfo;
	}

	public override TrayLiquidFood AddLiquidFood(LiquidFoodInstance lqdInst, float extraRotation = 0)
	{
		// Each liquid overload adds at rotation 0, whatever extraRotation is passed.
		TrayLiquidFood tfo = AddTrayLiquid(lqdInst, 0f);
		return tfo;
	}

	public override TrayLiquidFood AddLiquidFood(Color color, CupWater cw, float extraRotation = 0)
	{
		TrayLiquidFood tfo = AddTrayLiquid(color, 0f);
		return tfo;
	}

	public override TrayLiquidFood AddLiquidFood(LiquidFoodInstance lqdInst, LiquidFoodGameObject cw, float extraRotation = 0)
	{
		TrayLiquidFood tfo = AddTrayLiquid(lqdInst, 0f);
		EumsikJojulja.Instance.DestroyLiquidFoodGameObject(cw);
		return tfo;
	}

	/// <summary>
	/// Detaching only removes the entry from the list; the object stays alive for the caller to
	/// respawn and destroy.
	/// </summary>
	internal override void DetachFood(SunbanEumsik TrayToPos)
	{
		TrayFoods.Remove(TrayToPos);
	}

	internal override void DetachLiquid(TrayLiquidFood TrayToPos)
	{
		TrayLiquidFoods.Remove(TrayToPos);
	}

	internal bool GotFood()
	{
		return TrayFoods.Count != 0;
	}
}
