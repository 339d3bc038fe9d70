/*
 * Gives a plate a cooling smoke effect. While any food or liquid on the JubangPlate of the same
 * object has Heat above 0.01, a smoke particle fires at the plate on every 20th frame. Every
 * frame, each item with positive Heat cools by 0.3 per second.
 */
using UnityEngine;

public class JubangPlateSmoke : MonoBehaviour {

    public Vector3 targetTransform;

    public bool IsHot()
    {
        if(0 == GetComponent<JubangPlate>().JpFoods.Count && 0 == GetComponent<JubangPlate>().JpLiquidFoods.Count)
        {
            return false;
        }

        int JubangHot = 0;
        foreach (JubangPlateFood jpFood in GetComponent<JubangPlate>().JpFoods)
        {
            // Heat between 0 and 0.01 still cools but no longer produces smoke.
            if(jpFood.Instance.Heat > 0.01f)
            {
                JubangHot++;
            }
        }
        foreach (JubangLiquidFood jplFood in GetComponent<JubangPlate>().JpLiquidFoods)
        {
            if (jplFood.Instance.Heat > 0.01f)
            {
                JubangHot++;
            }
        }
        if (JubangHot > 0)
        {
            return true;
        }
        else { return false; }
    }
    private void Cooling()
    {
        if(0 == GetComponent<JubangPlate>().JpFoods.Count && 0 == GetComponent<JubangPlate>().JpLiquidFoods.Count)
        {
            return;
        }

        foreach (JubangPlateFood jpFood in GetComponent<JubangPlate>().JpFoods)
        {
            if (jpFood.Instance.Heat > 0)
            {
                // Cooling runs at 0.3 per second, so Heat 1 reaches zero in about 3.3 s. The value
                // is not clamped and can end slightly below zero.
                jpFood.Instance.Heat -= 0.3f*Time.deltaTime;
            }
        }
        foreach (JubangLiquidFood jplFood in GetComponent<JubangPlate>().JpLiquidFoods)
        {
            if (jplFood.Instance.Heat > 0)
            {
                jplFood.Instance.Heat -= 0.3f * Time.deltaTime;
            }
        }
    }
    void Update ()
    {
        // Firing on every 20th frame gives about three puffs per second at 60 fps.
        if(IsHot() && Time.frameCount % 20 == 0)
        {
            Singleton<ParticleHub>.Instance.FireEffect(
                ref Singleton<ParticleHub>.Instance.JubangpplateFoodSmoke,
                transform.position,
                1
            );
        }
        Cooling();
    }
}
