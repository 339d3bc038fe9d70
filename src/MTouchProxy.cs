using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Feeds Unity touches into TouchSystem as MTouch objects drawn from a fixed pool, so no MTouch is
/// allocated per touch after construction.
/// </summary>
public class MTouchProxy : MonoBehaviour, TouchSystem.TouchProxy {

	private Stack<MTouch> touchPool;
	private List<MTouch> touchList;
	private TouchSystem st;
	
	private bool mouseDown;
	private MTouch mouseTouch;
	private Vector3 lastMousePosition = new Vector3();
	
	/// <summary>
	/// Needs TouchSystem.Instance to exist already, because st is captured once here and never
	/// refreshed.
	/// </summary>
	public MTouchProxy() {
		st = TouchSystem.Instance;
		//create a pool of reusable touchinfos
		touchPool = new Stack<MTouch>();
		touchList = new List<MTouch>();
		// The pool holds 100 touches. Once they are all in use, new Began touches are dropped
		// until some are released.
		for(int n=0; n<100; n++) {
			touchPool.Push(new MTouch());
		}
		mouseTouch = null;
	}
	
	/// <summary>
	/// Returns true when any touch was submitted or moved this frame.
	/// </summary>
	public bool Update() {
		bool didUpdate = false;

		int count = 0;
		// Released touches are held back here and returned to the pool only after the loop. A
		// touch that ends can then never be popped again for a Began in the same frame.
		List<MTouch> releasedList = null;
		foreach(Touch touch in Input.touches) {
			count++;

			//find the state of this touch
			MTouch info = null;
			switch(touch.phase){
			case TouchPhase.Began:  //The finger made contact with the screen.
				// Pool exhausted: this finger is ignored for its whole life, since later phases
				// find no match by fingerId.
				if(touchPool.Count == 0) continue;
				info = touchPool.Pop();
				if(info == null) continue;
				touchList.Add(info);
				// Each pooled object is reused, so every per-touch field must be reset here, or
				// values from the previous finger leak through.
				info.Index = touch.fingerId;
				info.State = MTouchState.Press;
				info.UserData = null;
				info.FramesDown = 0;
				info.Used = false;
				info.StartPosition = touch.position;
				st.SubmitTouch(info);
				didUpdate = true;
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:  //Finger is touching the screen but hasn't moved.

				// Moved and Stationary are both reported as Hold, so FramesDown counts every frame
				// after the press, not only frames with motion.
				info = GetTouchById(touch.fingerId);
				if(info != null){
					info.State = MTouchState.Hold;
					info.FramesDown ++;
					st.SubmitTouch(info);
					didUpdate = true;
				}else{
					continue;
				}

				break;
			case TouchPhase.Ended:  //The finger was lifted from the screen. This is the final phase of a touch.
			case TouchPhase.Canceled:  //The system cancelled tracking for the touch, as when (for example) the user puts the device to her face or more than five touches happened simultaneously. This is the final phase of a touch.
				// Release is submitted before the touch leaves touchList, so handlers still see it
				// with Release state.
				info = GetTouchById(touch.fingerId);
				if(info != null){
					info.State = MTouchState.Release;
					st.SubmitTouch(info);
					touchList.Remove(info);
					if(releasedList == null)
						releasedList = new List<MTouch>();
					releasedList.Add(info);
					didUpdate = true;
				}else{
					continue;
				}
				break;
			}
			// Position is written after SubmitTouch, so handlers running in that call still see
			// last frame's position.
			if(info != null) {
				if(info.Position != touch.position )
					didUpdate = true;
				info.DeltaPosition = info.State == MTouchState.Press ? Vector2.zero : touch.position - info.Position;
				info.Position = touch.position;
			}
		}

		if(releasedList != null)
		{
			foreach(MTouch info in releasedList) {
				touchPool.Push(info);
			}
		}
		return didUpdate;
	}
	
	/// <summary>
	/// Returns the first live touch with this fingerId, or null when none matches. Unity reuses
	/// fingerIds, so only live touches may stay in touchList.
	/// </summary>
	private MTouch GetTouchById(int index) {
		foreach (MTouch info in touchList) {
			if (info.Index == index)
				return info;
		}
		return null;
	}
	
	/// <summary>
	/// Marks every live touch Release and returns it to the pool without submitting it to
	/// TouchSystem.
	/// </summary>
	public void ReleaseAllTouches() {
		foreach (MTouch info in touchList) {
			info.State = MTouchState.Release;
			touchPool.Push(info);
		}
		touchList.Clear();
	}

}
