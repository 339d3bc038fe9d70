/*
 * Controls a sliding shelf unit: a touch on its collider is captured, then Update either slides it
 * along z or scrolls it along y between minY and maxY with a rubber-band overshoot, and eases it
 * back to its open or closed target once released. OnTouch decides open or closed on release from
 * tap length or drag distance. QuickOpen and QuickClose flip IsClosed, the shop, grade and recipe
 * buttons and the sounds, while Update raises OnFrigdeClosed when the slide falls below 10% of
 * SlideOutDist and pans the game camera with the slide in the Sikdang scene.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

public class NangJangJojulja : Singleton<NangJangJojulja>
{
	public delegate void FrigdeDelegate();

	private enum Direction
	{
		Down,
		Up
	}

	[HideInInspector]
	public bool IsClosed = true;

	public float SlideOutDist = 5f;

	public float CameraScroll = 3f;

	public GameObject PlayAdsButton;

	public GameObject FoodSpawnerRoot;

	public GameObject FridgeFoodPrefab;

	public GameObject FridgeBody;

	private Transform trans;

	public Collider FridgeArea;

	public Collider FridgeOpenArea;

	public Collider col;

	private MTouch touch;

	private Vector3 prevTouchPos;

	private Vector3 touchOrgPos;

	private float DepthToCamera;

	private Vector3 orgPos;

	private bool wasOpen;

	private float touchDirectionZ;

	private float closedZ;

	private float maxZ;

	private float tapTimer;

	/// <summary>
	/// -1 means the axis is not yet chosen, 1 a z slide, and 0 or 2 a vertical scroll.
	/// </summary>
	private int dragDir;

	private Vector3 scrollLastPos;

	private float doorRot;

	/// <summary>
	/// Static, so its value is shared by all instances.
	/// </summary>
	private static bool UserHasClosed;

	public AnimationCurve RubberCurve;

	public float MaxScrollY;

	private float fridgeTargetY;

	private float minY;

	private float maxY;

	private float lastProg;

	private float lastScrollTargetY;

	public bool fridgeSelected;

	public float fridgeAdoffsetY;

	private FrigdeDelegate onFrigdeOpen;

	private FrigdeDelegate onFrigdeClosed;

	public event FrigdeDelegate OnFrigdeOpen
	{
		add
		{
			FrigdeDelegate frigdeDelegate = onFrigdeOpen;
			FrigdeDelegate frigdeDelegate2;
			do
			{
				frigdeDelegate2 = frigdeDelegate;
				frigdeDelegate = Interlocked.CompareExchange(ref onFrigdeOpen, (FrigdeDelegate)Delegate.Combine(frigdeDelegate2, value), frigdeDelegate);
			}
			while (frigdeDelegate != frigdeDelegate2);
		}
		remove
		{
			FrigdeDelegate frigdeDelegate = onFrigdeOpen;
			FrigdeDelegate frigdeDelegate2;
			do
			{
				frigdeDelegate2 = frigdeDelegate;
				frigdeDelegate = Interlocked.CompareExchange(ref onFrigdeOpen, (FrigdeDelegate)Delegate.Remove(frigdeDelegate2, value), frigdeDelegate);
			}
			while (frigdeDelegate != frigdeDelegate2);
		}
	}

	public event FrigdeDelegate OnFrigdeClosed
	{
		add
		{
			FrigdeDelegate frigdeDelegate = onFrigdeClosed;
			FrigdeDelegate frigdeDelegate2;
			do
			{
				frigdeDelegate2 = frigdeDelegate;
				frigdeDelegate = Interlocked.CompareExchange(ref onFrigdeClosed, (FrigdeDelegate)Delegate.Combine(frigdeDelegate2, value), frigdeDelegate);
			}
			while (frigdeDelegate != frigdeDelegate2);
		}
		remove
		{
			FrigdeDelegate frigdeDelegate = onFrigdeClosed;
			FrigdeDelegate frigdeDelegate2;
			do
			{
				frigdeDelegate2 = frigdeDelegate;
				frigdeDelegate = Interlocked.CompareExchange(ref onFrigdeClosed, (FrigdeDelegate)Delegate.Remove(frigdeDelegate2, value), frigdeDelegate);
			}
			while (frigdeDelegate != frigdeDelegate2);
		}
	}

	private void Awake()
	{
		FoodSpawnerRoot.SetActive(true);
	}

	private void Start()
	{
		// Screen point 8% of the width in from the right edge, on the top edge, projected onto a
		// plane 0.8 units in front of the main camera; only z of the hit is used.
		Vector2 screenPosition = new Vector2((float)Screen.width - (float)Screen.width * 0.08f, Screen.height);
		Vector3 forward = Singleton<TouchSystem>.Instance.MainCamera.transform.forward;
		Vector3 position = Singleton<TouchSystem>.Instance.MainCamera.transform.position;
		Plane plane = new Plane(forward, position + forward * 0.8f);
		Ray ray = Singleton<TouchSystem>.Instance.MainCamera.ScreenPointToRay(screenPosition);
		float enter;
		plane.Raycast(ray, out enter);
		base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, ray.GetPoint(enter).z);
		trans = base.transform;
		closedZ = trans.position.z;
		// closedZ is the resting depth and maxZ lies SlideOutDist beyond it.
		maxZ = closedZ + SlideOutDist;
		// With ads mode 0, the offset of -0.03 lowers both the start height and the scroll limits.
		if (LocalDataController.Instance.GetAdsMode() == 0)
		{
			fridgeAdoffsetY = -0.03f;
		}
		fridgeTargetY = trans.position.y + fridgeAdoffsetY;
		minY = trans.position.y + fridgeAdoffsetY;
		maxY = minY + MaxScrollY;
		doorRot = 0f;
		// Distance to the game camera, used to project touch positions into world space at the
		// shelf's depth.
		DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.SHELVES);
		StartCoroutine(InitiallyOpen());
	}

	private void QuickClose()
	{
		// Turns the buttons back on, drops the held touch and makes each child spawner release its
		// own touch.
		Singleton<GuiJojulja>.Instance.shopButton.GetComponent<ShopButton>().buttonOn();
		Singleton<GuiJojulja>.Instance.gradeButton.GetComponent<GradeButton>().buttonOn();
		Singleton<GuiJojulja>.Instance.recipeButton.GetComponent<RecipeUI>().buttonOn();
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FridgeClose, 1f, -1f);
		touch = null;
		IsClosed = true;
		NangjangEumsikSpawner[] componentsInChildren = GetComponentsInChildren<NangjangEumsikSpawner>();
		foreach (NangjangEumsikSpawner nangjangEumsikSpawner in componentsInChildren)
		{
			nangjangEumsikSpawner.ReleaseTouch();
		}
	}

	/// <summary>
	/// Moves nothing directly; Update eases the shelf toward maxZ once IsClosed is false.
	/// </summary>
	public void QuickOpen()
	{
		Singleton<GuiJojulja>.Instance.shopButton.GetComponent<ShopButton>().buttonOff();
		Singleton<GuiJojulja>.Instance.gradeButton.GetComponent<GradeButton>().buttonOff();
		Singleton<GuiJojulja>.Instance.recipeButton.GetComponent<RecipeUI>().buttonOff();
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FridgeOpen, 0.8f, -1f);
		IsClosed = false;
	}

	public bool Animating()
	{
		return lastProg < 0.9f;
	}

	public void OnTouch(System.Collections.Generic.List<MTouch> touches)
	{
		// Ignores all touches while the shop is open.
		if (Singleton<GuiJojulja>.Instance.shop.gameObject.activeSelf)
		{
			return;
		}
		// While open, QuickClose runs when FilterTouch finds no touch that matches
		// CloseFridgeFilter.
		if (!IsClosed && TouchSystem.FilterTouch(touches, CloseFridgeFilter, true) == null)
		{
			QuickClose();
		}
		if (touch == null)
		{
			// Every press whose ray hits col is taken, so the last such press in the list wins.
			foreach (MTouch newTouch in touches)
			{
				if (newTouch.State == MTouchState.Press && col.Raycast(newTouch.ToRay(), out RaycastHit _, 1000f))
				{
					this.touch = newTouch;
				}
			}
			// mTouch is a press inside FridgeOpenArea; it only decides whether the open sound
			// plays and the buttons turn off when capturing while closed.
			MTouch mTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchOpenFilter, false);
			if (this.touch != null)
			{
				this.touch.Used = true;
				touchOrgPos = this.touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);
				orgPos = trans.position;
				tapTimer = 0f;
				prevTouchPos = touchOrgPos;
				// A closed shelf slides right away; an open one waits for the first 0.01 of
				// movement to choose an axis in Update.
				dragDir = (IsClosed ? 1 : (-1));
				scrollLastPos = Vector3.zero;
				if (mTouch != null && IsClosed)
				{
					Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FridgeOpen, 0.8f, -1f);
					Singleton<GuiJojulja>.Instance.shopButton.GetComponent<ShopButton>().buttonOff();
					Singleton<GuiJojulja>.Instance.gradeButton.GetComponent<GradeButton>().buttonOff();
					Singleton<GuiJojulja>.Instance.recipeButton.GetComponent<RecipeUI>().buttonOff();
				}
				// Raised on every capture, including one that starts from closed.
				if (onFrigdeOpen != null)
				{
					onFrigdeOpen();
				}
			}
		}
		else
		{
			if (touch != null && touch.State == MTouchState.Release)
			{
				Vector3 vector2 = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);
				this.touch = null;
				// A release under 0.2 s counts as a tap and flips IsClosed; vertical scrolls push
				// tapTimer past this, so they never count as taps.
				if (tapTimer < 0.2f)
				{
					IsClosed = !IsClosed;
					if (IsClosed)
					{
						QuickClose();
						UserHasClosed = true;
					}
				}
				else
				{
					if (dragDir == 1)
					{
						// A slide drag closes the shelf when the touch ended more than 0.03
						// further along +z than it started.
						IsClosed = vector2.z - touchOrgPos.z > 0.03f;
					}
					if (IsClosed)
					{
						UserHasClosed = true;
						QuickClose();
						Singleton<GuiJojulja>.Instance.shopButton.GetComponent<ShopButton>().buttonOn();
						Singleton<GuiJojulja>.Instance.gradeButton.GetComponent<GradeButton>().buttonOn();
						Singleton<GuiJojulja>.Instance.recipeButton.GetComponent<RecipeUI>().buttonOn();
					}
				}
				if (!IsClosed && onFrigdeOpen != null)
				{
					onFrigdeOpen();
				}
			}
			else if (fridgeSelected)
			{
				touch = null;
				return;
			}
		}
	}

	private bool CloseFridgeFilter(MTouch touch)
	{
		// Accepts touches on the collider and any touch that is not a press.
		return col.Raycast(touch.ToRay(), out _, 1000f) || touch.State != MTouchState.Press;
	}

	private bool TouchFilter(MTouch touch)
	{
		return col.Raycast(touch.ToRay(), out _, 1000f);
	}

	private bool TouchOpenFilter(MTouch touch)
	{
		return FridgeOpenArea.Raycast(touch.ToRay(), out _, 1000f);
	}

	public void DropedFood()
	{
		// Sets closed without QuickClose, so buttons and sounds stay as they are; Update then
		// slides the shelf toward closedZ.
		IsClosed = true;
	}

	private void Update()
	{
		Vector3 position = trans.position;
		if (touch != null)
		{
			tapTimer += Time.deltaTime;
			Vector3 vector = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);
			if (dragDir == -1)
			{
				Vector3 vector2 = touchOrgPos - vector;
				if (vector2.magnitude > 0.01f)
				{
					// The dominant axis wins: a move of (0, 0.004, 0.012) has length about 0.0126,
					// over 0.01, and |z| > |y|, so it becomes a slide.
					dragDir = ((Mathf.Abs(vector2.z) > Mathf.Abs(vector2.y)) ? 1 : 2);
				}
			}
			else if (dragDir == 1)
			{
				// Drag offset in z applied to the start position, then clamped with maxZ as the
				// lower bound and closedZ as the upper.
				position.z = Mathf.Clamp(orgPos.z + (vector.z - touchOrgPos.z), maxZ, closedZ);
				touchDirectionZ = position.z - trans.position.z;
				trans.position = Vector3.Lerp(trans.position, position, Time.deltaTime * 10f);
			}
			else
			{
				fridgeTargetY = orgPos.y + (vector.y - touchOrgPos.y);
				if (fridgeTargetY < minY)
				{
					// Rubber band: beyond a limit only half the overshoot is kept; with minY 1 and
					// a target of 0.8 the shelf sits at 0.9.
					fridgeTargetY = minY - (minY - fridgeTargetY) * 0.5f;
				}
				if (fridgeTargetY > maxY)
				{
					fridgeTargetY = maxY + (fridgeTargetY - maxY) * 0.5f;
				}
				position.y = fridgeTargetY;
				lastScrollTargetY = fridgeTargetY;
				trans.position = position;
				// Makes the later release read as a drag, never a tap.
				tapTimer += float.MaxValue;
			}
			prevTouchPos = vector;
		}
		else
		{
			// When fully within the closed half, a positive direction lets a closed shelf head to
			// closedZ.
			if (lastProg == 0f)
			{
				touchDirectionZ = 1f;
			}
			// Target is maxZ when open or when the last drag moved toward smaller z, otherwise
			// closedZ; the scroll target is clamped back inside its limits.
			position.z = ((!IsClosed || (double)touchDirectionZ < 0.0) ? maxZ : closedZ);
			fridgeTargetY = Mathf.Clamp(fridgeTargetY, minY, maxY);
			position.y = fridgeTargetY;
			trans.position = Vector3.Lerp(trans.position, position, Time.deltaTime * 7f);
		}
		Vector3 position2 = trans.position;
		// lastProg is 0 until the shelf is halfway out and 1 at full; 75% out gives 0.5, and
		// Animating is true until about 95% out.
		float x = Mathf.Clamp01(((position2.z - closedZ) / SlideOutDist - 0.5f) * 2f);
		lastProg = x;
		float num = (trans.position.z - closedZ) / SlideOutDist;
		// wasOpen makes OnFrigdeClosed fire once per close, when the slide drops under 10% of
		// SlideOutDist.
		if (num < 0.1f && wasOpen)
		{
			wasOpen = false;
			if (onFrigdeClosed != null)
			{
				onFrigdeClosed();
			}
		}
		else if (num >= 0.1f)
		{
			wasOpen = true;
		}
		Vector3 position3 = FridgeBody.transform.position;
		// Pins the body's height to 0 each frame.
		FridgeBody.transform.position = new Vector3(position3.x, 0f, position3.z);
		// Camera x follows the slide only in Sikdang; fully out with CameraScroll 3 gives
		// MoveX(-3), elsewhere MoveX(0).
		Singleton<GameCamera>.Instance.MoveX(num * (0f - CameraScroll) * ((Singleton<SceneLoader>.Instance.currentScene != SceneLoader.SceneList.Sikdang) ? 0f : 1f));
	}

	public void LateUpdate()
	{
		// Both values are passed by reference through the spawners in child order, so each spawner
		// starts from what the one before it left.
		var eumsikJojulja = EumsikJojulja.RenderBase;
		var maxRenderQueue = EumsikJojulja.MaxRenderQueue;
		foreach (var mSpawner in GetComponentsInChildren<NangjangEumsikSpawner>())
		{
			mSpawner.Render(ref eumsikJojulja, ref maxRenderQueue);
		}
	}

	internal void TakeDrag(MTouch touch)
	{
		// Ignored while a touch is held; dragDir 0 sends Update straight to vertical scrolling.
		if (this.touch != null)
		{
			return;
		}
		this.touch = touch;
		touch.Used = true;
		touchOrgPos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);
		orgPos = trans.position;
		tapTimer = 0f;
		prevTouchPos = touchOrgPos;
		scrollLastPos = Vector3.zero;
		dragDir = 0;
	}

	internal void LoseScrollTouch()
	{
		touch = null;
	}

	private IEnumerator InitiallyOpen()
	{
		// Opens the shelf once, 2 s after start, if still closed in the Sikdang scene.
		yield return new WaitForSeconds(2f);
		if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang && IsClosed)
		{
			QuickOpen();
		}
		yield return null;
	}
}
