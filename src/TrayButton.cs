/*
 * Main tray toggle button. Start places it near the top right of the GUI camera view and registers
 * for GUI touches. A press whose ray hits its collider opens or closes SunbanJojulja, depending on
 * isTrayOn, and plays "buttonAnim". When a GlazingController exists, the glazing tool button's
 * tray visuals follow along. isTrayOn is flipped only through ChangeButton, and Update eases trayP
 * toward a lowered or resting height based on it.
 */
using UnityEngine; 
using System.Collections.Generic;

public class TrayButton : MonoBehaviour 
{
	protected MTouch touch;

	bool isVisible;

	float moveY = 0.2f;

	bool isTrayOn = true;

	Animation animation;

	public Collider col;

	public Transform trayOn;

	public Transform trayOff;

	public Transform trayP;

	Vector3 orgP;
	
	Vector3 downP;

	Vector3 targetP;

	public bool isBottom;

	// Use this for initialization
	void Start () 
	{
		animation = GetComponentInChildren<Animation>();

		isVisible = false;

		isTrayOn = false;

		orgP = trayP.localPosition;

		// Unlike the deco variant, the open position sits 0.4 below the resting one.
		downP = orgP + new Vector3(0f,-0.4f,0f);

		targetP = orgP;

		// Screen point at 90% of the width on the top edge, projected onto a plane 0.3 units in
		// front of the GUI camera.
		Vector2 pos = new Vector2(Screen.width - Screen.width * 0.1f, Screen.height);
		
		Vector3 planeNormal = GUICamera.Instance.getCam().transform.forward;			// 평면의 법선벡터
		Vector3 planeCenter = GUICamera.Instance.getCam().transform.position;			// 면을 구성할 위치
		Plane plane = new Plane(planeNormal, planeCenter + planeNormal * 0.3f);	// 실제 면
		Ray ray = GUICamera.Instance.getCam().ScreenPointToRay(pos);					// 마우스 커서 위치에 대한 ray 생성
		
		float enter;							// 넘겨줘야할 float 값
		plane.Raycast(ray, out enter);			// raycast에 성공하면 true를 리턴한다. enter는  광선의 원점과 평면의 교차 지점까지의 거리			
		
		// Only x and z are taken from the projection; the button keeps its own height.
		transform.position = new Vector3(ray.GetPoint(enter).x, transform.position.y, ray.GetPoint(enter).z);

		TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
	}

	public void OnTouch(List<MTouch> touches) 
	{
		if (touch == null) 
		{
			// Takes the first pressing touch that passes TouchFilter, that is, one whose ray hits
			// col.
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);

			if (touch != null) 
			{	
				SoriJojulja.Instance.PlayEffect(AlvafenSoriJungsim.Instance.ToolBackButton, 1.0f);

				// The collider is tested again before acting, and the touch is dropped either way.
				if (TouchFilter(touch))
				{
					OnRelease();
				}
				
				touch = null;
			}
		}
	}
	
	public void OnRelease() 
	{		
		// The branch follows the flag as it stands; OnRelease never flips it, so a matching
		// ChangeButton call must follow for the next press to do the opposite.
		if (!isTrayOn) 
		{
			SoriJojulja.Instance.PlayEffect(AlvafenSoriJungsim.Instance.TrayOpen, 0.3f);
			
			SunbanJojulja.Instance.Open();

			trayP.transform.GetComponent<Animation> ().Play("buttonAnim");

			// The glazing button is only updated while a glazing controller instance exists.
			if(GlazingController.Instance != null)
			{
				GuiJojulja.Instance.glazingButton.GetComponent<GlazingToolButton>().trayOnF();
			}
		} 
		else 
		{
			SoriJojulja.Instance.PlayEffect(AlvafenSoriJungsim.Instance.TrayClose, 0.3f);
			
			SunbanJojulja.Instance.Close();

			trayP.transform.GetComponent<Animation> ().Play("buttonAnim");

			if(GlazingController.Instance != null)
			{
				GuiJojulja.Instance.glazingButton.GetComponent<GlazingToolButton>().trayOffF();
			}		
		}
	}

	// Update is called once per frame
	public void Update () 
	{
		Vector3 pos = trayP.localPosition;
		// Eases y toward downP when open, otherwise toward orgP; with deltaTime 0.02 the factor is
		// 0.2 of the remaining gap.
		pos.y = Mathf.Lerp(pos.y, isTrayOn ? downP.y : orgP.y, Time.deltaTime * 10f);

		trayP.localPosition = pos;
	}

	public void ChangeButton()
	{
		if (isTrayOn) 
		{
			trayOffF();
		}
		else 
		{
			trayOnF();
		}
	}

	void trayOnF()
	{
		// trayOnF and trayOffF always swap both child objects and set the flag together, so the
		// visuals and isTrayOn stay in step.
		trayOff.gameObject.SetActive(false);
		trayOn.gameObject.SetActive(true);
		isTrayOn = true;
	}

	void trayOffF()
	{
		trayOff.gameObject.SetActive(true);
		trayOn.gameObject.SetActive(false);
		isTrayOn = false;
	}

	protected bool TouchFilter(MTouch touch) 
	{
		RaycastHit hit;
		return col.Raycast(touch.ToRay(GUICamera.Instance.getCam()), out hit, 1000f);
	}

	public void Show() 
	{
		// Stays visible without change only when already visible and SunbanJojulja IsClosed;
		// otherwise it sets visible.
		if (isVisible && Singleton<SunbanJojulja>.Instance.IsClosed) 
		{
			return;
		}

		isVisible = true;
	}
	

	public void Hide() 
	{
		// Skips only when already hidden while the tray is open; otherwise it clears visibility.
		if (!isVisible && !Singleton<SunbanJojulja>.Instance.IsClosed) 
		{
			return;
		}
		
		isVisible = false;
	}
	
	public bool IsVisible() 
	{
		return isVisible;
	}
}
