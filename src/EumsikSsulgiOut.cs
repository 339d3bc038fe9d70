/*
 * Carries one slice result: old and new food instances, two root foods, the local slice plane and
 * a Detach flag.
 */
using UnityEngine;

public class EumsikSsulgiOut
{
	public int CutCount
	{
		get
		{
			// Counts non-null old and new instances: 0, 1 or 2.
			return (this.oldFoodInstance != null ? 1 : 0) + (this.newFoodInstance != null ? 1 : 0);
		}
		private set
		{
		}
	}

	public EumsikSsulgiOut(EumsikGakChae oldFood)
	{
		this.CutCount = 1;
		this.oldFoodInstance = oldFood;
	}

	public EumsikGakChae rootFoodA;

	public EumsikGakChae rootFoodB;

	public EumsikGakChae oldFoodInstance;

	public EumsikGakChae newFoodInstance;

	public Plane localSlicePlane;

	public bool Detach;
}
