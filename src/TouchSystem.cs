/*
 * Polls input proxies each frame and hands the resulting touch list to registered callbacks in
 * descending priority. Awake creates the lists, and the Start coroutine marks the system started
 * and running and adds one proxy chosen by ForceTouchMode or the device type. Each Update replaces
 * activeTouch with an empty list, which SubmitTouch appends to. The first proxy whose Update
 * returns true triggers one dispatch to every delegate. The static FilterTouch overloads let
 * callbacks pick the first matching touch, and Deactivate, ReleaseAll and OnApplicationPause clear
 * touches by sending delegates an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

using Microsoft.Xna.Framework;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Common;

public partial class TouchSystem : Singleton<TouchSystem>
{

	public delegate void OnTouchDelegate(List<MTouch> touches);
	/// <summary>
	/// A true return from Update makes TouchSystem.Update dispatch activeTouch, and ReleaseAll
	/// calls ReleaseAllTouches.
	/// </summary>
	public interface TouchProxy
	{
		bool Update();
		void ReleaseAllTouches();
	}

	public Camera MainCamera;
	public bool ForceTouchMode = false;
	
	List<TouchProxy> proxies;
	List<MTouch> activeTouch;

	List<TouchDelegate> touchDelegates;

    private bool started = false;
    private bool running = false;

    #region TouchDelegate

    /// <summary>
    /// Pairs a callback with the priority used to order touchDelegates.
    /// </summary>
    private struct TouchDelegate
	{
		public OnTouchDelegate Delegate;
		public int Priority;
		public TouchDelegate( OnTouchDelegate dg, int priority)
		{
			Delegate = dg;
			Priority = priority;
		}
	}

    #endregion TouchDelegate

    #region MonoBehaviour interface

	/// <summary>
	/// １回ため,Startの前に実行プロセスです。
	/// </summary>
	protected void Awake()
	{
		this.proxies = new List<TouchProxy>();
		this.activeTouch = new List<MTouch>();
		this.touchDelegates = new List<TouchDelegate>();
	}

	/// <summary>
	/// Awakeの後ろに実行プロセスです。
	/// </summary>
	protected void Start() 
	{
		StartCoroutine( CStartLater() );
	}
    public List<MTouch> GetLastActiveTouch()
    {
        // Returns the live list, not a copy; Update and ReleaseAll replace it with a new list.
        return activeTouch;
    }

    protected void Update()
    {
        if (!started || !running) return;

        bool used = false;
        // A fresh list each frame keeps last frame's touches from being sent again and leaves
        // lists handed out earlier unchanged.
        activeTouch = new List<MTouch>();
        foreach (var proxy in proxies)
        {
            // Every proxy is updated every frame, but only the first one returning true triggers
            // dispatch, so two proxies both returning true still run delegates once.
            if (proxy.Update() && !used)
            {
                used = true;
                foreach (var dg in touchDelegates)
                {
                    // running is checked again for each delegate, so a callback that calls
                    // Deactivate or DelayedDeactivate stops the rest of this frame's dispatch.
                    if (running)
                    {
                        dg.Delegate(activeTouch);
                    }
                }
            }
        }
    }
    #endregion MonoBehaviour interface

    #region register delegate method
    /// <summary>Delegate method register</summary>
    public void AddTouchDelegate( OnTouchDelegate dg, int priority)
	{
		// A callback that is already registered is ignored, so a second call cannot change its
		// priority.
		if (GetIndexOfTouchDelegate(dg) != -1)
		{
			return;
		}
		touchDelegates.Add( new TouchDelegate(dg, priority) );
		// Sorted by descending priority, so GUI (10) runs before TOOL (7) and FOOD (1). List.Sort
		// is not stable, so equal priorities have no guaranteed order.
		touchDelegates.Sort( (a, b) =>
		{
			if (a.Priority == b.Priority) return 0;
			return (a.Priority > b.Priority) ? -1 : 1;
		} );
	}

	/// <summary>Delegate method remove</summary>
	public bool RemoveTouchDelegate( OnTouchDelegate dg)
	{
		int index = GetIndexOfTouchDelegate(dg);
		// Returns false when the callback was not registered.
		if (index == -1) return false;
		touchDelegates.RemoveAt(index);
		return true;
	}
    #endregion

    #region logic
    public void SubmitTouch(MTouch touch)
    {
        activeTouch.Add(touch);
    }

    #region filter
    public delegate bool TouchCondition(MTouch touch);
    /// <summary>
    /// Every FilterTouch overload returns the first passing touch in list order and skips touches
    /// marked Used unless useUsedTouches is true. It returns null when nothing matches or the list
    /// is empty.
    /// </summary>
    public static MTouch FilterTouch(List<MTouch> touches, MTouchState state, TouchCondition condition, bool useUsedTouches = false)
    {
        foreach (var touch in touches)
        {
            if (useUsedTouches || !touch.Used)
            {
                if (touch.State == state && condition(touch))
                {
                    return touch;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Overloads without a list argument search the singleton's activeTouch for the current frame.
    /// </summary>
    public static MTouch FilterTouch(MTouchState state, TouchCondition condition, bool useUsedTouches = false)
    {
        foreach (var touch in Singleton<TouchSystem>.Instance.activeTouch)
        {
            if (useUsedTouches || !touch.Used)
            {
                if (touch.State == state && condition(touch))
                {
                    return touch;
                }
            }
        }
        return null;
    }

    public static MTouch FilterTouch(TouchCondition condition, bool useUsedTouches = false)
    {
        foreach (var touch in Singleton<TouchSystem>.Instance.activeTouch)
        {
            if (useUsedTouches || !touch.Used)
            {
                if (condition(touch))
                {
                    return touch;
                }
            }
        }
        return null;
    }

    public static MTouch FilterTouch(List<MTouch> touches, TouchCondition condition, bool useUsedTouches = false)
    {
        foreach (var touch in touches)
        {
            if (useUsedTouches || !touch.Used)
            {
                if (condition(touch))
                {
                    return touch;
                }
            }
        }
        return null;
    }

    public static MTouch FilterTouch(List<MTouch> touches, MTouchState state, bool useUsedTouches = false)
    {
        foreach (var touch in touches)
        {
            if (useUsedTouches || !touch.Used)
            {
                if (touch.State == state)
                {
                    return touch;
                }
            }
        }
        return null;
    }

    public static MTouch FilterTouch(MTouchState state, bool useUsedTouches = false)
    {
        foreach (var touch in Singleton<TouchSystem>.Instance.activeTouch)
        {
            if (useUsedTouches || !touch.Used)
            {
                if (touch.State == state)
                {
                    return touch;
                }
            }
        }
        return null;
    }
    #endregion filter
    #endregion


    private void OnApplicationPause(bool pause)
    {
        // Called on both pausing and resuming, so held touches end on either change.
        ReleaseAll();
    }

    public void DelayedDeactivate()
    {
        // Unlike Deactivate, this only stops dispatch and does not release touches.
        running = false;
    }

    private IEnumerator CStartLater()
    {
        started = true;
        running = true;
        // determine whether to use mouse simulation or native device multitouch
        if (ForceTouchMode)
        {
            proxies.Add(new MTouchProxy());
        }
        else
        {

            // Device types other than Desktop and Handheld get no proxy, so Update never
            // dispatches.
            switch (SystemInfo.deviceType)
            {

                case DeviceType.Desktop:
                    proxies.Add(new MmouseTouch());
                    break;


                case DeviceType.Handheld:
                    proxies.Add(new MTouchProxy());
                    break;
            }
        }
        yield return null;
    }

    public void Deactivate()
    {
        running = false;
        ReleaseAll();
    }

    public void Reactivate()
    {
        running = true;
    }

    public bool IsRunning()
    {
        return running;
    }

	public void ReleaseAll()
	{
		foreach (var proxy in this.proxies)
		{
            if (proxy != null)
            {
                proxy.ReleaseAllTouches();
                // Delegates get an empty list once per non-null proxy, even when running is false;
                // with two proxies they are called twice.
                activeTouch = new List<MTouch>();
                    foreach (var dg in touchDelegates)
                    {
                        dg.Delegate(activeTouch);
                    }
            }
        }
    }
}
