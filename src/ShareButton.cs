/*
 * Places a GUI button near the top edge of the screen. When a tap hits its collider, it toggles
 * the GlazingController singleton's camera position and plays a button animation, or, if there is
 * no GlazingController, asks ShareJojulja to share a screenshot. Without a GlazingController,
 * Update slides the tray between its original position and a position shifted left, according to
 * isTrayOn; with one, trayOnF and trayOffF swap the on and off tray objects instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShareButton : MonoBehaviour
{
	protected MTouch touch;

	private bool isVisible = false;

	private Animation animation;

	public Collider col;

	public Transform trayOn;
	public Transform trayOff;
	public Transform trayP;

	private Vector3 orgP;
	private Vector3 downP;
	private Vector3 targetP;

	private float moveY = 0.2f;

	private bool isTrayOn = true;

	// Use this for initialization
	private void Start ()
	{
		animation = this.GetComponentInChildren<Animation>();

		isVisible = false;
		isTrayOn = false;
		
		orgP = trayP.localPosition;
		// The position 0.8 units to the left, where Update slides the tray while isTrayOn is true.
		downP = orgP + new Vector3(-0.8f, 0, 0);

		targetP = orgP;
		
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
		
		// Screen x is 12% of the width (0.94 − 0.82) at the top edge, e.g. pixel 129.6 on a screen
		// 1080 wide; the ray through it is cut by a plane 0.3 units in front of the GUI camera,
		// and the button takes that point's x and z but keeps its own y.
		Vector2 screenPos = new Vector2(0f + Screen.width * (0.94f - 0.82f), Screen.height * 1.0f);
		Vector3 camForward = Singleton<GUICamera>.Instance.getCam().transform.forward;
		Vector3 camPos = Singleton<GUICamera>.Instance.getCam().transform.position;
		Plane plane = new Plane(camForward, camPos + camForward * 0.3f);
		Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(screenPos);
		float dist;
		plane.Raycast(ray, out dist);
		transform.position = new Vector3(ray.GetPoint(dist).x, transform.position.y, ray.GetPoint(dist).z);

	}

	/// <summary>
	/// Acts on the press itself: it plays the camera sound, runs OnRelease and clears the touch,
	/// all in the call that caught the touch.
	/// </summary>
	public void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
			if (touch != null)
			{
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.CameraShot, 1.5f, -1);

                if (TouchFilter(this.touch)) {
                    OnRelease();
                }					
				touch = null;
			}
		}
	}

	public void OnRelease()
	{
        if (Singleton<GlazingController>.Instance != null)
        {
            if (Singleton<GlazingController>.Instance.isCamPosA == true) {
                Singleton<GlazingController>.Instance.SetCamPosAOff();
                trayP.transform.GetComponent<Animation>().Play("buttonAnimGlazing");
            } 
            else {
                Singleton<GlazingController>.Instance.SetCamPosAOn();
                trayP.transform.GetComponent<Animation>().Play("buttonAnimGlazing");
            }
              
        }
        else
        {
            Singleton<ShareJojulja>.Instance.ButtonShare();
        }
                
	}
	public void Update()
	{
        if (Singleton<GlazingController>.Instance != null)
        {
            return;
        }

		Vector3 trayPos = trayP.localPosition;
		// Eases toward the target by 10 × deltaTime per frame, about 17% of the remaining gap per
		// frame at 60 fps.
		trayPos.x = Mathf.Lerp(trayPos.x, isTrayOn ? downP.x : orgP.x, Time.deltaTime * 10);
		trayP.localPosition = trayPos;
	}
	
	public void ChangeButton()
	{
		if(isTrayOn)
			trayOffF();
		else
			trayOnF();
	}
	
	public void trayOnF()
	{
        if (Singleton<GlazingController>.Instance != null)
        {
            trayOff.gameObject.SetActive(false);
            trayOn.gameObject.SetActive(true);
        }
        

		isTrayOn = true;
	}

	public void trayOffF()
	{ 
        if (Singleton<GlazingController>.Instance != null)
        {
            trayOff.gameObject.SetActive(true);
            trayOn.gameObject.SetActive(false);
        }
        
		isTrayOn = false;
	}

	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		return
			col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
	}
	
	/// <summary>
	/// Whether or not it returns early, isVisible ends up true.
	/// </summary>
	public void Show()
	{
		if (isVisible && Singleton<SunbanJojulja>.Instance.IsClosed)
			return;
	
		isVisible = true;
	}

	public void Hide()
	{
		if (!isVisible && !Singleton<SunbanJojulja>.Instance.IsClosed)
			return;

		isVisible = false;
	}

	public bool IsVisible()
	{
		return isVisible;
	}
}
