/*
 * Property attribute holding a min–max range; UseFloat records whether the float or int
 * constructor built it.
 */
using UnityEngine;

 
public class MinMaxRangeAttribute : PropertyAttribute
{
    public Vector2 MinMax;
    public bool UseFloat;
 
    public MinMaxRangeAttribute(int min, int max)
    {
        this.UseFloat = false;
        MinMax = new Vector2(min, max);
    }
    public MinMaxRangeAttribute(float min, float max)
    {
        this.UseFloat = true;
        MinMax = new Vector2(min, max);
    }
}
