/*
 * A concrete plate spot that adds foods and liquids through the base tray helpers. AddFood and
 * AddChocolateFood both copy the food onto the tray and then destroy the source food object.
 */
using UnityEngine;

public class JubangPlate : JubangPlateSpot
{
    public override JubangPlateFood AddFood(EumsikMulchae fgo, float extraRotation = 0)
    {
        JubangPlateFood newJPFood = AddTrayFood(fgo, extraRotation);

        // The source object is destroyed only after AddTrayFood has built its tray copy from it.
        Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(fgo);

        return newJPFood;
    }

    public override JubangPlateFood AddChocolateFood(EumsikMulchae fgo, float extraRotation = 0, int donutIdx = 0, int donutFCount = 0)
    {
        JubangPlateFood newJPFood = AddTrayFood(fgo, extraRotation);

        Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(fgo);

        return newJPFood;
    }

    public override JubangPlateFood AddTulFood()
    {
        JubangPlateFood newJPFood = AddTrayTulFood(transform);
        return newJPFood;
    }

    public override JubangLiquidFood AddLiquidFood(bool isCup, LiquidFoodInstance lqd, float extraRotation = 0f)
    {
        JubangLiquidFood newJPLiquid = AddTrayLiquid(lqd);
        return newJPLiquid;
    }

    internal override void DetachFood(JubangPlateFood Foods)
    {
        JpFoods.Remove(Foods);
    }

    internal bool GotFood()
    {
        // Only solid foods count here; a plate that holds nothing but liquids reports false.
        return 0 < JpFoods.Count;
    }
}
