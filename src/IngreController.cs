using UnityEngine;

/// <summary>
/// Holds the ingredient area of the fridge, the collider a dragged fridge food is tested against.
/// </summary>
public class IngreController : Singleton<IngreController>
{
    public Collider IngreArea;
}
