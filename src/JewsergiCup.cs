using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cup of the juicer and the water purifier. It holds the drink (Instance), which CupWater fills;
/// it can be dragged out and, over the open tray, floats there until SunbanJojulja drops its drink
/// on a plate. It counts as in the juicer while it rests in its holder in the juicer scene.
/// </summary>
public class JewsergiCup : MonoBehaviour
{
	public CupWater cw;
	[HideInInspector]
	public LiquidFoodInstance Instance;
	[HideInInspector]
	public bool isInJewSergi;

	private Transform trans;
	private Collider col;
	private MTouch touch;
	private bool floating;
	private Vector3 floatPosTarget;
	private float targetAttachScale = 1f;
	private Vector3 orgScale;
	private int orgLayer;

	void Start()
	{
		trans = transform;
		col = GetComponent<Collider>();
		orgScale = trans.localScale;
		orgLayer = gameObject.layer;
		Instance = new LiquidFoodInstance(Color.white);
		isInJewSergi = Singleton<JewsergiJojulja>.Instance != null;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
	}

	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	/// <summary>
	/// Each fill starts a fresh drink, so one juice's values never carry into the next.
	/// </summary>
	public void GenerateLqdInstance()
	{
		Instance = new LiquidFoodInstance(Color.white);
	}

	void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			// A cup being filled stays where it is.
			if (cw.IsFilling())
				return;
			touch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, true);
			if (touch == null)
				return;
			touch.UserData = this;
			touch.Used = true;
			targetAttachScale = 0.5f;
			isInJewSergi = false;
			// Taking the cup opens the tray, as for the mixer's bowl.
			if (Singleton<SunbanJojulja>.Instance.IsClosed)
			{
				Singleton<SunbanJojulja>.Instance.Open();
				Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().ChangeButton();
				Singleton<GuiJojulja>.Instance.backButton.GetComponent<BackButton>().ChangeButton();
			}
		}
		else if (touch.State == MTouchState.Release)
		{
			touch = null;
			targetAttachScale = 1f;
			isInJewSergi = Singleton<JewsergiJojulja>.Instance != null;
		}
	}

	void Update()
	{
		if (touch != null)
		{
			if (floating)
				trans.position = floatPosTarget;
			else
				trans.position = Vector3.Lerp(trans.position, touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0, 0.03f, 0), Time.deltaTime * 10);
		}
		else
		{
			// Released, the cup goes back to its holder.
			trans.localPosition = Vector3.Lerp(trans.localPosition, Vector3.zero, Time.deltaTime * 20);
		}
		trans.localScale = Vector3.Lerp(trans.localScale, orgScale * targetAttachScale, Time.deltaTime * 10);
	}

	bool TouchFilter(MTouch filterTouch)
	{
		RaycastHit hitInfo;
		return col.Raycast(filterTouch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hitInfo, 1000f);
	}

	public void StartFloat(int layer)
	{
		gameObject.layer = layer;
		cw.gameObject.layer = layer;
		floating = true;
		targetAttachScale = 0.25f;
	}

	public void FloatTo(Vector3 pos)
	{
		floatPosTarget = pos;
	}

	public void StopFloat()
	{
		floating = false;
		gameObject.layer = orgLayer;
		cw.gameObject.layer = orgLayer;
		targetAttachScale = 1f;
	}
}
