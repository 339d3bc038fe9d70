/*
 * Tracks touches that drag food onto the character's mouth and feeds that food to the
 * JuingongJojulja singleton when the touch is released. OnTouch runs as a touch delegate
 * registered with LAST priority. It first shifts touches that carry a JubangTableCup, then uses
 * TouchFilter to pick a held touch whose ray hits InnerCollider and adds it to foodTouches. Each
 * tracked touch is either fed on release or dropped once its ray leaves OuterCollider. The Got
 * accessors let other code see what the first tracked touch carries.
 */
using UnityEngine;
using System.Collections.Generic;

public class JuingongLip : Singleton<JuingongLip> {

	public Collider InnerCollider;
	public Collider OuterCollider;
	Transform trans;
	JuingongJojulja cc;

	List<MTouch> foodTouches;
	MTouch touch;
	public Transform mouth;

	// Use this for initialization
	void Start () {
		
		touch = null;
		
		trans = transform;
		// Pairs with RemoveTouchDelegate in OnDestroy, so both must register and remove the same
		// OnTouch delegate.
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.LAST);
		foodTouches =new List<MTouch>();
		cc = Singleton<JuingongJojulja>.Instance;
		
	}
	
	void OnDestroy() {
		// The TouchSystem singleton may already be gone at teardown, and in that case there is
		// nothing to unregister.
		if (Singleton<TouchSystem>.Instance == null)
			return;
		Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}
	
    public void OnTouch(List<MTouch> touches)
    {
        foreach (MTouch te in touches)
        {
            JubangTableCup jct = te.UserData as JubangTableCup;
            if (jct != null)
            {
                // Screen.height / 7 is integer division, so a 1080-pixel screen shifts the cup
                // touch up by 154 pixels.
                te.Position += new Vector2(0, Screen.height / 7);
            }
        }

		MTouch t =  TouchSystem.FilterTouch (MTouchState.Hold, TouchFilter, true);
		
		if (t != null) {
			foodTouches.Add(t);
		}
		
		// Removals are gathered here and applied after the loop, because removing from foodTouches
		// inside its own foreach would throw InvalidOperationException.
		List<MTouch> RemoveList = null;
		foreach (MTouch touch in foodTouches) {
			// A release always ends tracking. Its UserData is tested against the three food types,
			// and it is removed even when none of them match.
			if (touch.State == MTouchState.Release){
                NangjangEumsik nfoodGO = touch.UserData as NangjangEumsik;
                if (nfoodGO != null)
                {
                    cc.Eat(nfoodGO.GetFoodInstance());
                }
                EumsikMulchae fgoEumsik = touch.UserData as EumsikMulchae;
                if(fgoEumsik != null)
                {
                    cc.Eat(fgoEumsik.Instance);
                }
				LiquidFoodGameObjectSikdang fglqdEumsik = touch.UserData as LiquidFoodGameObjectSikdang;
                if (fglqdEumsik != null)
                {
                    cc.EatLqd(fglqdEumsik.Instance);
                }
				if (RemoveList == null)
					RemoveList  = new List<MTouch>();
				RemoveList.Add(touch);
				
			}
			else if (touch.State == MTouchState.Hold) {
				RaycastHit hitInfo ;
				// Entering requires a hit on InnerCollider (TouchFilter), but staying tracked only
				// requires the ray to hit OuterCollider within 1000 units.
				if (OuterCollider.Raycast (touch.ToRay (), out hitInfo, 1000)) {
					// pass
				} else {
					if (RemoveList == null)
						RemoveList  = new List<MTouch>();
					RemoveList.Add(touch);
				}
				
			}
			
		}
		
		if(RemoveList != null) {
			foreach (MTouch touchToRemove in RemoveList) {
				foodTouches.Remove(touchToRemove);
			}
		}

	}
	
	private bool TouchFilter(MTouch touch) {
		RaycastHit hitInfo ;
		if (InnerCollider.Raycast (touch.ToRay (), out hitInfo,1000)) {
			return true;
		}
		
		return false;
	}
	
	
	
	/// <summary>
	/// Each Got method returns the first tracked touch's UserData cast to one type. It returns null
	/// when nothing is tracked or when the type differs.
	/// </summary>
	internal JubangPlateFood GotJpFood(){
		
		if(foodTouches.Count ==0)
			return null;
		
		return foodTouches[0].UserData as JubangPlateFood;
	}
	
	internal NangjangEumsik GotFrFood(){
		
		if(foodTouches.Count ==0)
			return null;
		
		return foodTouches[0].UserData as NangjangEumsik;
	}
	
	internal EumsikMulchae GotFgFood() {
		if (foodTouches.Count == 0)
			return null;
		
		return foodTouches[0].UserData as EumsikMulchae;
	}
	 
	internal LiquidFoodGameObjectSikdang GotFglqdFood() {
		if (foodTouches.Count == 0)
			return null;
		
		return foodTouches[0].UserData as LiquidFoodGameObjectSikdang;
	}

internal JubangTableCup GotjpCupFood() {
		if (foodTouches.Count == 0)
			return null;
		
		return foodTouches[0].UserData as JubangTableCup;
	}
	
}
