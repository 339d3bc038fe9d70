/*
 * On Start, creates one food from decoEumsik at this object's local position, with no rotation and
 * on layer 10, and releases its drag at once. It also registers a touch handler that does nothing,
 * and OnDestroy removes that handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecoTableEumsikSpawner : MonoBehaviour {
	protected MTouch touch;
	private Collider col;
    public EumsikBoksa decoEumsik;


    void Start () {
		col = GetComponent<Collider>();
        Singleton<TouchSystem>.Instance.AddTouchDelegate( OnTouch, TouchWoosun.GUI );
		spawnFood ();
    }

    void OnTouch(List<MTouch> touches) {
    }

    public void OnDestroy() {
		if(Singleton<TouchSystem>.Instance  != null) {
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate( OnTouch );
		}
	}

    protected bool TouchFilter(MTouch touch) {
		RaycastHit hit;
        return col.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hit, 1000f);
	}

	private void spawnFood () {
        EumsikGakChae fci = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(decoEumsik);
        // A new MTouch is handed to CreateFood, and the drag is released right after with false.
        MTouch touch = new MTouch();
		Singleton<EumsikJojulja>.Instance.CreateFood(fci, touch, transform.localPosition, Quaternion.Euler(0f, 0f, 0f), quickInit: false, fromKnownPosition: false, layer: 10);
		fci.Object.drag.ReleaseTouch(false);
    }
}
