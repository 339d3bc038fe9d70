/*
 * Drives one bottom deco tray button, located by idx. A press on its collider notifies
 * BottomDecoSunbanJojulja and plays an open or close sound with the shared "buttonAnimDeco"
 * animation. Clicks on other buttons, relayed through that controller's OnButtonClicked event,
 * give the same feedback. The tray's open flag isTrayOn never changes on a touch; only
 * ChangeButton or ChangePos flip it, and Update eases trayP toward the height that flag selects
 * every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrayBottomDecoButton : MonoBehaviour 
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

	/// <summary>
	/// Resting local position of trayP, captured in Start; Update eases trayP back to its y while
	/// isTrayOn is false.
	/// </summary>
	Vector3 orgP;

	/// <summary>
	/// orgP raised by 0.3 on y; Update eases trayP to this height while isTrayOn is true.
	/// </summary>
	Vector3 downP;

	Vector3 targetP;

	public bool isBottom;
	
	/// <summary>
	/// Reported to BottomDecoSunbanJojulja.OnItemChange on release, and compared with its
	/// currentIdx before trayOnF or trayOffF swap the on and off visuals.
	/// </summary>
	public int idx;


	// Use this for initialization
	void Start () 
	{
		// Every button hears every click through this event, including its own, so the sound and
		// animation in OnOtherButtonClicked also run for the clicked button.
		BottomDecoSunbanJojulja.Instance.OnButtonClicked += OnOtherButtonClicked;

		animation = GetComponentInChildren<Animation>();

		isVisible = false;

		// Starts closed, overriding the field initialiser, so the first release plays the TrayOpen
		// sound.
		isTrayOn = false;

		orgP = trayP.localPosition;

		downP = orgP + new Vector3(0f,0.3f,0f);
		
		targetP = orgP;

		// Screen point at 90% of the width on the top edge; for a 1000-pixel-wide screen that is x
		// = 900.
		Vector2 pos = new Vector2(Screen.width - Screen.width * 0.1f, Screen.height);

		Vector3 planeNormal = GUICamera.Instance.getCam().transform.forward;			// 평면의 법선벡터
		Vector3 planeCenter = GUICamera.Instance.getCam().transform.position;			// 면을 구성할 위치
		// The plane faces the GUI camera 0.3 units in front of it, so the ray below lands at that
		// depth.
		Plane plane = new Plane(planeNormal, planeCenter + planeNormal * 0.3f);	// 실제 면
		Ray ray = GUICamera.Instance.getCam().ScreenPointToRay(pos);					// 마우스 커서 위치에 대한 ray 생성
		
		float enter;							// 넘겨줘야할 float 값
		plane.Raycast(ray, out enter);			// raycast에 성공하면 true를 리턴한다. enter는  광선의 원점과 평면의 교차 지점까지의 거리			
		
		// Only x and z come from the projected point; the button keeps its own height.
		transform.position = new Vector3(ray.GetPoint(enter).x, transform.position.y, ray.GetPoint(enter).z);

		// Registered at the GUI touch priority.
		TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
	}

	public void OnTouch(List<MTouch> touches) 
	{
		// A new press is looked for only while no touch is held; the touch is cleared in the same
		// call, so nothing carries over to the next frame.
		if (touch == null) 
		{
			// Accepts only a pressing touch whose ray hits col, through TouchFilter.
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);
			if (touch != null) 
			{	
				SoriJojulja.Instance.PlayEffect(AlvafenSoriJungsim.Instance.ToolBackButton, 1.0f);
				
				OnRelease();
				touch = null;
			}
		}
	}
	
	public void OnRelease() 
	{		
		SoriJojulja.Instance.PlayEffect(AlvafenSoriJungsim.Instance.ToolBackButton, 1.0f);
		// Passes this button's idx so the controller knows which item was chosen.
		Singleton<BottomDecoSunbanJojulja>.Instance.OnItemChange(idx);
		
		// Picks the sound from the current flag only; both branches replay the same animation, and
		// neither changes isTrayOn.
		if (!isTrayOn) 
		{
			SoriJojulja.Instance.PlayEffect(AlvafenSoriJungsim.Instance.TrayOpen, 0.3f);
			
			trayP.transform.GetComponent<Animation> ().Play("buttonAnimDeco");
		} 
		else 
		{
			SoriJojulja.Instance.PlayEffect(AlvafenSoriJungsim.Instance.TrayClose, 0.3f);
			
			trayP.transform.GetComponent<Animation> ().Play("buttonAnimDeco");
		}
		
		this.touch = null;
	}

	public void OnOtherButtonClicked(int idx) 
	{
		if (!isTrayOn) 
		{
			SoriJojulja.Instance.PlayEffect(AlvafenSoriJungsim.Instance.TrayOpen, 0.3f);
			
			trayP.transform.GetComponent<Animation> ().Play("buttonAnimDeco");
		} 
		else 
		{
			SoriJojulja.Instance.PlayEffect(AlvafenSoriJungsim.Instance.TrayClose, 0.3f);
			
			trayP.transform.GetComponent<Animation> ().Play("buttonAnimDeco");
		}
	}

	// Update is called once per frame
	public void Update () 
	{
		Vector3 pos = trayP.localPosition;
		// Exponential ease: at 60 fps the factor is about 0.167, so trayP covers roughly a sixth
		// of the remaining gap each frame and never overshoots.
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
	
	/// <summary>
	/// Flips the flag that Update uses for height without touching the on or off visuals, unlike
	/// ChangeButton.
	/// </summary>
	public void ChangePos()
	{
		if (isTrayOn) 
		{
			isTrayOn = false;
		}
		else 
		{
			isTrayOn = true;
		}
	}

	void trayOnF()
	{
		// The visuals change only on the currently selected item, but the flag below is set in
		// every case.
		if(Singleton<BottomDecoSunbanJojulja>.Instance.currentIdx == idx)
		{
			trayOff.gameObject.SetActive(false);
			trayOn.gameObject.SetActive(true);
		}
		isTrayOn = true;
	}

	void trayOffF()
	{
		if(Singleton<BottomDecoSunbanJojulja>.Instance.currentIdx == idx)
		{
			trayOff.gameObject.SetActive(true);
			trayOn.gameObject.SetActive(false);
		}
		isTrayOn = false;
	}

	protected bool TouchFilter(MTouch touch) 
	{
		RaycastHit hit;
		return col.Raycast(touch.ToRay(GUICamera.Instance.getCam()), out hit, 1000f);
	}

	public void Show() 
	{
		// Returns early only when already visible and the controller reports IsClosed; in every
		// other case the button becomes visible.
		if (isVisible && Singleton<BottomDecoSunbanJojulja>.Instance.IsClosed) 
		{
			return;
		}
		
		isVisible = true;
	}
	

	public void Hide() 
	{
		// Returns early only when already hidden and the controller is not closed; otherwise the
		// button is hidden.
		if (!isVisible && !Singleton<BottomDecoSunbanJojulja>.Instance.IsClosed) 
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
