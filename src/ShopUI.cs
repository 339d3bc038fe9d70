/*
 * Turns presses on two shop colliders into purchases through the IAP singleton. A press on
 * noAdsCol buys the no-ads item, and a press on moringSetCol buys the fry shapes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopUI : MonoBehaviour
{
    protected MTouch touch;
	public Collider noAdsCol;
	public Collider moringSetCol;


    public void Start()
    {
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
    }

    public void OnTouch(List<MTouch> touches)
    {
        if (touch == null)
        {
			touch = TouchSystem.FilterTouch(MTouchState.Press, noAdsTouchFilter, false);
			if (touch != null) {
				Debug.Log ("buyNoAds");
				Singleton<IAPJojulja>.Instance.BuyNoAds ();
			}
			// This result replaces the first one, so touch stays set only when the morning-set
			// collider was hit. In that case later presses are ignored until that touch reports
			// Release.
			touch = TouchSystem.FilterTouch(MTouchState.Press, morningSetFilter, false);
			if (touch != null) {
				Debug.Log ("buyMorningSet");
				Singleton<IAPJojulja>.Instance.BuyFryShapes ();
			}

        }
        else
        { if (touch.State == MTouchState.Release)
			touch = null;
        }
    }

    protected bool noAdsTouchFilter(MTouch touch)
    {
        RaycastHit hit;
        return noAdsCol.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000.0f);
    }

	protected bool morningSetFilter(MTouch touch)
	{
		RaycastHit hit;
		return moringSetCol.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000.0f);
	}
}
