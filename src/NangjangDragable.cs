/*
 * Lets the player press a food item sitting under a NangjangEumsikSpawner and drag it out. OnTouch
 * claims a press that hits this collider, follows it while held, and on release may do one of two
 * things. It may spawn a table copy through NangjangEumsik.SpawnFood, or it may remove the item
 * when it is dropped on the JuingongLip inner collider; otherwise the item springs back. A press
 * starts the LongPress coroutine in LIMITED state, which becomes FULL after 0.2 s of holding or
 * after enough sideways finger travel. Update moves the object toward the finger only in FULL
 * state and eases its local position back to zero when no touch is held.
 */
using UnityEngine;
using System.Collections;

public class NangjangDragable : MonoBehaviour {
	Collider col;
	[HideInInspector]
	public MTouch touch;
	Vector3 prevPos;
	[HideInInspector]
	public Vector3 OrgPos;
	
	Transform trans;

	float tapTime;
	
	NangJangJojulja NangJangJojulja;

	int normalRenderQueue = 0;
	
	Transform originalParentTransform;
	
	enum DragState {
		LIMITED,
		FULL
	}
	/// <summary>
	/// Touch position on the depth-0 plane at the press; the Hold branch and the LIMITED test in
	/// Update measure finger travel from it.
	/// </summary>
	Vector3 orgTouchPos;
	DragState dragState;
	/// <summary>
	/// Set while LongPress is pending; the Hold branch only checks finger travel while this is
	/// true.
	/// </summary>
	bool longPressing;
	float prevDistanceToOrigin;
	/// <summary>
	/// Base camera distance of the drag plane; Update adds a fridge-dependent offset and the
	/// blueprint's FridgeFoodDragOffset.
	/// </summary>
	float DepthToCamera;
	
	void Start(){
		col = GetComponent<Collider>();
		trans = transform;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.SHELVES_FOOD);
		this.NangJangJojulja = Singleton<NangJangJojulja>.Instance;
		
		DepthToCamera = 1f;
		originalParentTransform = trans.parent;
	}
	
	void OnDestroy () {
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}
	
	void OnTouch(System.Collections.Generic.List<MTouch> touches) {
		if(touch == null) {
			
			// No new press is taken while NangJangJojulja reports it is animating.
			if (this.NangJangJojulja.Animating())
				return;
			
			touch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, false);
			if (touch == null || longPressing)
				return;
			
			// When the spawner shows a play button, a press on the food fires that button instead
			// and the touch is dropped, so no drag starts.
			if(trans.parent.GetComponent<NangjangEumsikSpawner>().playBtn != null)
			{
				trans.parent.GetComponent<NangjangEumsikSpawner>().playBtn.GetComponent<PlayAdsButton>().OnRelease();
				touch=null;
			}
			else
			{
				touch.Used = true;
				// UserData lets other touch handlers find which food this touch holds.
				touch.UserData = GetComponent<NangjangEumsik>();

				tapTime = Time.time;
				orgTouchPos = prevPos = touch.ScreenPositionAtDepthOnPlane(0);

				dragState = DragState.LIMITED;
				StartCoroutine("LongPress");
				
			}
			
		} else if (touch.State == MTouchState.Release) {
			
			// Items are only added or removed while the table holds fewer than 10 foods; otherwise
			// the release just ends the drag and the item eases back.
			if(Singleton<EumsikJojulja>.Instance.tableFood.Count<10)
			{
				if(trans.parent.GetComponent<NangjangEumsikSpawner>().playBtn != null) return;
				// Released outside both the eat bound and the fridge area: a table copy is
				// launched with a random velocity of length 10 whose x and y are both positive,
				// and then this fridge copy is removed.
				if(TouchOutsideEatBoundFilter(this.touch) && TouchOutsideFridgeFilter(this.touch)) {
					var fridgeFood = GetComponent<NangjangEumsik>();
					Vector2 rv=new Vector2(Random.Range(0.2f,1f),Random.Range(0.5f,1f));
					fridgeFood.SpawnFood(null, rv.normalized*10);
					
					
					// Clears the spawner's slot so its OnFrigdeClosed handler can refill it.
					GetComponent<NangjangEumsik>().spawner.DeleteCurrentFoodd();
					Destroy(gameObject);
				} else if(!TouchOutsideEatBoundFilter(this.touch) && !Singleton<JuingongJojulja>.Instance.WillIngoreFood(GetComponent<NangjangEumsik>().GetFoodInstance())) {
					GetComponent<NangjangEumsik>().spawner.DeleteCurrentFoodd();
					Destroy(gameObject);
				}
			}

			Release();
		} else if(this.touch.State == MTouchState.Hold) {
			
			if(!this.longPressing)
				return;
			
			var curTouchPos = touch.ScreenPositionAtDepthOnPlane(0);
			// Vertical travel over 0.5 cancels the long press without making the drag full, so
			// Update keeps testing for a vertical hand-off.
			if(Mathf.Abs( curTouchPos.y - orgTouchPos.y) > 0.5) {
				StopLongPress();
			}
			
			// Horizontal travel over 1 unit switches to a full drag at once.
			if(Mathf.Abs( curTouchPos.x - orgTouchPos.x) > 1 && this.touch != null) {
				SetFullDrag();
				StopLongPress();
			}
		}
	}
	
	bool TouchInsideIngreFilter(MTouch touch) {
		
		RaycastHit hit;
		return Singleton<IngreController>.Instance.IngreArea.Raycast(touch.ToRay(), out hit, 1000f);
	}
	
	bool TouchOutsideEatBoundFilter(MTouch touch) {
		RaycastHit hit;
		return !Singleton<JuingongLip>.Instance.InnerCollider.Raycast(touch.ToRay(), out hit, 1000f);
	}
	bool TouchOutsideFridgeFilter(MTouch touch) {
		RaycastHit hit;
		return !Singleton<NangJangJojulja>.Instance.FridgeArea.Raycast(touch.ToRay(), out hit, 1000f);
	}
	
	
	void Update() {
		if(this.touch != null) {
			var origTrans = this.trans.transform.position;
			
			// The drag plane sits 0.2 closer to the camera over the fridge area and 0.05 further
			// away outside it.
			float offsetValue = -0.2f;
			if(TouchOutsideFridgeFilter(this.touch))
				offsetValue = 0.05f;
				
			var newTrans = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera + offsetValue + GetComponent<NangjangEumsik>().GetFoodInstance().OriginBlueprint.FridgeFoodDragOffset);

			// Keeps the item from being dragged below y = 0.28.
			if(newTrans.y<0.28f) newTrans.y=0.28f;

			if (dragState == DragState.LIMITED) {

				var diffP = orgTouchPos - newTrans;
				// In LIMITED state, movement counts as vertical when |dx|*200 < |dy|*100, that is
				// when dy is more than twice dx. For example, dx 0.1 and dy 0.3 give 20 < 30, so
				// the touch goes to NangJangJojulja.TakeDrag and this item does not move.
				if (Mathf.Abs(diffP.x * 200) < Mathf.Abs(diffP.y * 100)) {
					Singleton<NangJangJojulja>.Instance.TakeDrag(touch);

					return;
				}
			}
			
			if(dragState == DragState.FULL)
			{
				// Follows the finger smoothly; a factor of deltaTime*30 is about 0.5 per frame at
				// 60 fps.
				Vector3 lp=Vector3.Lerp(origTrans, newTrans, Time.deltaTime*30);
					
				this.trans.transform.position = lp;
			}

		} else {
			// reset position lerping
			var newTrans = Vector3.Lerp(this.trans.transform.localPosition, Vector3.zero, Time.deltaTime*20);
			this.trans.transform.localPosition = newTrans; 
		}
	}
	void SetUpDraging(MTouch touch) {
		
	}
	
	void SetFullDrag() {
		SetUpDraging(this.touch);
		dragState = DragState.FULL;
	}
	
	/// <summary>
	/// Does nothing when no touch is held; it clears the shared fridgeSelected flag and stops the
	/// long press.
	/// </summary>
	public void Release() {
		if (touch == null) return;

		StopLongPress();
		
		Singleton<NangJangJojulja>.Instance.fridgeSelected = false;
		
		touch = null;
	}
	
	void StopLongPress() {
		this.StopCoroutine("LongPress");
		longPressing = false;
	}

	bool TouchFilter(MTouch touch) {
		RaycastHit hit;
		return col.Raycast(touch.ToRay(), out hit, 1000);
	}
	
	internal bool IsDraging() {
		// NangjangEumsik.Render uses this to draw the item into the top queue.
		return touch != null && dragState == DragState.FULL;
	}
	

	/// <summary>
	/// After 0.2 s, a touch that is still held switches to FULL and marks the fridge as selected;
	/// longPressing stays true until StopLongPress runs.
	/// </summary>
	IEnumerator LongPress() {
		longPressing = true;
		
		yield return new WaitForSeconds(0.2f);
		if(this.touch != null && this.touch.State == MTouchState.Hold) {
			Singleton<NangJangJojulja>.Instance.fridgeSelected = true;
			dragState = DragState.FULL;
		}
		
		yield return null;
	}
}
