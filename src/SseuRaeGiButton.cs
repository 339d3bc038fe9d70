/*
 * Acts as a trash button in the Jubang scene: dragging a plate onto its collider and releasing
 * clears every food on that plate and on the matching tray plate. Touch handling is registered
 * when the Jubang scene loads or a tool is destroyed, and removed when a tool loads. OnTouch
 * records a touch over the collider and handles its release. Update plays the trash animation and
 * sound while that touch is held over the collider, and returns to idle when it moves off.
 */
using System.Collections.Generic;
using UnityEngine;

public class SseuRaeGiButton : MonoBehaviour {
	private MTouch touch;
	private Collider col;

	public JubangGiguAni jbGiguAni;
	public SoriHyogwa releaseSound;
	private bool isAniPlaying;

	// Use this for initialization
	void Start () {
		col = GetComponent<Collider>();
		Singleton<SceneLoader>.Instance.OnSceneLoaded += OnJubangLoaded;
		Singleton<GiguLoader>.Instance.OnToolDestroyed += OnJubangLoaded;
		Singleton<GiguLoader>.Instance.OnToolLoaded += OnMoveToAnotherScene;
	}
	void OnJubangLoaded()
	{
		if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Jubang)
		{
			Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
		}
	}

	public void OnTouch(List<MTouch> touches)
	{
		// Trash input is ignored while a GiguJojulja instance exists.
		if (Singleton<GiguJojulja>.Instance != null)
			return;
		foreach (var t in touches)
		{
			RaycastHit hit;
			if (col.Raycast(t.ToRay(), out hit, 1000.0f))
			{
				touch = t;

				if(t.State == MTouchState.Release)
				{
					// The dragged plate comes from the touch's UserData; a touch without a
					// JubangPlate clears nothing.
					JubangPlate jbPlate = touch.UserData as JubangPlate;
					if (jbPlate != null)
					{
						// The plate's sibling index selects the tray plate in DestroyFood, so
						// plates in the hierarchy must follow the order of SunbanJojulja's list;
						// for example, a plate at child index 2 clears getPlates()[2].
						int siblindIdx = jbPlate.transform.GetSiblingIndex();
						DestroyFood(jbPlate, siblindIdx);
					}
					if (isAniPlaying)
					{
						jbGiguAni.ani.CrossFadeQueued("trashIdle", 0.12f, QueueMode.PlayNow);
						isAniPlaying = false;
					}
					Singleton<SoriJojulja>.Instance.PlayEffect(releaseSound, 0.6f);
					touch = null;
				}
			}
		}

		if (touch == null)
			return;
	}

	private void DestroyFood(JubangPlate jbPlate, int idx)
	{
		if (jbPlate.JpFoods.Count != 0)
		{
			// Each list is walked from the end, so removing the current item does not shift the
			// items still to visit.
			for (int i = jbPlate.JpFoods.Count - 1; i >= 0; i--)
			{
				Destroy(jbPlate.JpFoods[i].gameObject);
				jbPlate.JpFoods.Remove(jbPlate.JpFoods[i]);
			}
		}
		if (jbPlate.JpLiquidFoods.Count != 0)
		{
			for (int i = jbPlate.JpLiquidFoods.Count - 1; i >= 0; i--)
			{
				Destroy(jbPlate.JpLiquidFoods[i].gameObject);
				jbPlate.JpLiquidFoods.Remove(jbPlate.JpLiquidFoods[i]);
			}
		}

		SunbanJubsi plate = Singleton<SunbanJojulja>.Instance.getPlates()[idx];
		for (int i = plate.GetTrayFoods().Count - 1; i >= 0; i--)
		{
			SunbanEumsik food = plate.GetTrayFoods()[i];
			plate.GetTrayFoods().Remove(food);
			// Each tray food is also removed from EumsikJojulja's table records before its object
			// is destroyed.
			Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(food.Instance);
			Destroy(food.gameObject);
		}
		for (int i = plate.GetTrayLiquids().Count - 1; i >= 0; i--)
		{
			TrayLiquidFood lquFood = plate.GetTrayLiquids()[i];
			plate.GetTrayLiquids().Remove(lquFood);
			Singleton<EumsikJojulja>.Instance.RemoveFromTableLiquid(lquFood.Instance);
			Destroy(lquFood.gameObject);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (touch == null)
			return;

		if(touch.State == MTouchState.Hold)
		{
			RaycastHit hit;
			if (col.Raycast(touch.ToRay(), out hit, 1000.0f))
			{
				// isAniPlaying makes the sound and trash animation start once each time the touch
				// moves onto the collider, not every frame.
				if (!isAniPlaying)
				{
					Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.PlateOnGigu, 0.2f);
					jbGiguAni.ani.CrossFadeQueued("trash", 0.12f, QueueMode.PlayNow);
					isAniPlaying = true;
				}
			}
			else
			{
				if(isAniPlaying)
				{
					jbGiguAni.ani.CrossFadeQueued("trashIdle", 0.12f, QueueMode.PlayNow);
					isAniPlaying = false;
				}
			}
		}
	}

	void OnMoveToAnotherScene()
	{
		Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	public bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		return col.Raycast(touch.ToRay(), out hit, 1000.0f);
	}
}
