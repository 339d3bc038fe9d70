/*
 * Keeps one fridge food item as a child of this transform. Start, and each OnFrigdeClosed event
 * while the slot is empty, call SpawnFood. DeleteCurrentFoodd marks the slot empty so the next
 * close refills it. For an ex-food slot whose ExFoodNum LocalDataController does not report as
 * possible, a PlayAdsButton is placed beside the food unless GetUnlockItem returns 1;
 * NangjangDragable checks playBtn to send presses to it. Render forwards to the current food.
 */
using UnityEngine;

public class NangjangEumsikSpawner : MonoBehaviour {
	public EumsikBoksa EumsikBoksa;
	GameObject activeFood;
	Transform trans;

	NangjangEumsik ff;
	
	public bool isExFood;
	public int ExFoodNum;
	public GameObject playBtn;

	void Start () {
		trans = transform;
		
		if (isExFood && ExFoodNum != 0) {
			if (LocalDataController.Instance.ExFoodPossible(ExFoodNum))
				SpawnFood();
			else {
				if (LocalDataController.Instance.GetUnlockItem () != 1) SpawnPlayBtn();
				SpawnFood();
			}
		} else {
			SpawnFood();	
		}
		
		// Subscribed here and removed in OnDestroy, so the refill check runs on every fridge
		// close.
		Singleton<NangJangJojulja>.Instance.OnFrigdeClosed += OnFrigdeClosed;
		
	}
	
	void OnItemPurchased(){
		if (isExFood && ExFoodNum != 0 && playBtn != null) {
			Destroy(playBtn);
			playBtn = null;
		}
	}
	
	void OnDestroy () {
		if (Singleton<NangJangJojulja>.Instance != null) {
			Singleton<NangJangJojulja>.Instance.OnFrigdeClosed -= OnFrigdeClosed;
		}
	}
	
	public void OnFrigdeClosed() {
		// A food still in the slot means there is nothing to refill.
		if (activeFood != null)
			return;
		if (isExFood && ExFoodNum != 0)
		{
			if(playBtn != null)
			{
				Debug.Log("destroy");
				// The old button is destroyed before the spawn logic below runs again.
				Destroy(playBtn);
			}
			if (LocalDataController.Instance.ExFoodPossible(ExFoodNum))
				SpawnFood();
			else {
				if (LocalDataController.Instance.GetUnlockItem () != 1) SpawnPlayBtn();
				SpawnFood();
			}
		} else {
			SpawnFood();

		}
	}
	
	public void SpawnPlayBtn () {
		if (LocalDataController.Instance.GetUnlockItem () == 1) return;
		playBtn = Instantiate(Singleton<NangJangJojulja>.Instance.PlayAdsButton, trans.parent) as GameObject;
		
		
		Vector3 pos=trans.position;
		// The button's world x is fixed at -0.92, while its y follows the spawner, raised by 0.03.
		pos.x=-0.92f;
		pos.y+=0.03f;
		playBtn.transform.position = pos;
		
		playBtn.transform.localScale = new Vector3 (0.009f,0.009f,0.009f);
		playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180,90,180));
		
		// curObj lets the button refer back to this spawner's object.
		playBtn.GetComponent<PlayAdsButton>().curObj = gameObject;
	}
	
	public void UnlockItem () {
		LocalDataController.Instance.SetExFood(ExFoodNum);
	}
	
	public void Render(ref int queue, ref int topQueue) {
		if(ff == null)
			return;
		
		ff.Render(ref queue, ref topQueue);
	}
	
	public void SpawnFood() {
		// activeFood marks the slot as filled, while ff keeps the component that Render uses;
		// DeleteCurrentFoodd clears only activeFood.
		activeFood = Instantiate(Singleton<NangJangJojulja>.Instance.FridgeFoodPrefab) as GameObject;
		activeFood.transform.position = trans.position;
		activeFood.transform.rotation = trans.rotation;
		activeFood.transform.parent = trans;
		
		ff = activeFood.GetComponent<NangjangEumsik>();
		// Init runs after parenting, because NangjangEumsik.Render reads the parent's scale.
		ff.Init(EumsikBoksa, this);
	}

	internal void DeleteCurrentFoodd() {
		activeFood = null;
	}
	
	internal void ReleaseTouch() {
		if(activeFood == null)
			return;
	}
}
