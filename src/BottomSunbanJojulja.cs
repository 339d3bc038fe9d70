/*
 * Drives a tray shelf that slides between an open height and a hidden height 0.033 below it, and
 * lets the player drag a plate holder along it. Start registers OnTouch with the touch system and
 * parks the shelf at the hidden height. Open and Close only flip IsClosed and the back button.
 * Update then eases the shelf toward the matching height each frame and lowers the game camera by
 * how far the shelf is open. OnTouch closes an open tray when a press lands outside it and hits no
 * EumsikMulchae, JewsergiCup, MixerBowlController or Tul object. It also owns a scroll touch that
 * moves PlateHolder along local z.
 */
using UnityEngine;
using System.Collections.Generic;


public class BottomSunbanJojulja :  Singleton<BottomSunbanJojulja>
{
	/// <summary>
	/// Held touch that qualifies under OpenTouchFilter while the tray is closed; it is cleared on
	/// release or once it stops qualifying.
	/// </summary>
	private MTouch openTouch;
	
	private MTouch foodTouch;
	/// <summary>
	/// Touch currently dragging the plate holder, or null when there is no drag; only a touch in
	/// its Press frame can become it.
	/// </summary>
	private MTouch scrollTouch;
	
	public Transform TrayItem43;
	public Transform TrayItem;
	
	public Transform MildaeTrayItem43;
	public Transform MildaeTrayItem;
	
	
	public Transform PlateHolder;
    public Transform ScreenLeftSide;
	public Transform TrayShelf;
	public Transform TrayShelfGeo;
    private Transform TrayStuffHolder;
    public Transform TempSpotHolder;
	
	public Collider TrayCollider;
	public Collider TrayButtonCollider;
	public int TrayLayer;
	
	/// <summary>
	/// Open height, read from the shelf at Start; trayHiddenY sits 0.033 below it and is where the
	/// shelf rests while IsClosed.
	/// </summary>
	private float trayOrgY;
	private float trayHiddenY;
	
	/// <summary>
	/// Camera drop at full open before the optional scale: with 0.05 and scale 1, a fully open tray
	/// lowers the camera by 0.05.
	/// </summary>
	public float camScrollY = 0.05f;

    public float CondimentWidth;
    private float holderTargetX;

    private float screenLeftSideX;

    private Vector3 orgScrollPos;
    private Vector3 curScrollPos;
	
	private float trayLength;
	
	private float plateHolderOrgX;
	private float holderOrgX;
	private Vector3 orgHolder;
	
	
	private float str;
	public float depthLen;
	
	private Vector3 scrollLastPos = Vector3.zero;


    public float trayMin;
    public float trayMax;

    public GameObject pippingPrefabs;
    public GameObject tulItems;

    public GameObject pippingItems;
	
	
	private int maXimumPlates = 6;
	
	
	/// <summary>
	/// Starts true to match Start placing the shelf at the hidden height.
	/// </summary>
	public bool IsClosed = true;

    public delegate void BottomSunbanDelegate();

    public event BottomSunbanDelegate OnBottomSunbanOpen;
    public event BottomSunbanDelegate OnBottomSunbanClosed;
	
	
	
	
	
	
	// Use this for initialization
	void Start () 
	{
		// Registering under TouchWoosun.TRAY routes touch lists to OnTouch, so TouchSystem must
		// already exist when this Start runs.
		Singleton<TouchSystem>.Instance.AddTouchDelegate ( OnTouch , TouchWoosun.TRAY );
				
		
		trayOrgY = TrayShelf.localPosition.y;
		trayHiddenY = trayOrgY - 0.033f;
		
		Vector3 p = TrayShelf.localPosition;
		p.y = trayHiddenY;
		// Snaps the shelf to the hidden height at once, so the first Update does not animate a
		// close.
		TrayShelf.localPosition = p;
		
		
		trayLength = 20f;
		
		plateHolderOrgX = PlateHolder.transform.localPosition.x;
		
		// An aspect below 1.5 catches 4:3 (1.33) but not 16:9 (1.78); there the 43 variants
		// replace the defaults and the plate holder moves 0.015 back on local z.
		if (  Singleton<SunbanCamera>.Instance.getCam().aspect < 1.5f )
		{
			TrayItem.gameObject.SetActive(false);
			TrayItem43.gameObject.SetActive(true);
			
            PlateHolder.transform.localPosition += new Vector3(0, 0, -0.015f);
			
			MildaeTrayItem.gameObject.SetActive(false);
			MildaeTrayItem43.gameObject.SetActive(true);	
		}
	}
	
	
	
	
	
	/// <summary>
	/// Drops the current drag; the plate holder keeps its last position, and the next press on the
	/// tray starts a fresh drag.
	/// </summary>
	internal void LoseScrollTouch()
	{
		scrollTouch = null;
	}







    /// <summary>
    /// Only sets state; the shelf lowers through Update on later frames, and OnBottomSunbanClosed
    /// is not raised here.
    /// </summary>
    public void Close()
    {
        IsClosed = true;
        Singleton<GuiJojulja>.Instance.ShowBackBtn();

        if (Singleton<MoldingJojulja>.Instance != null)
        {
            Singleton<MoldingJojulja>.Instance.SetMainTulReady();
        }
    }

    public void Open()
    {
        // The open event fires only when either stored value equals 1, but the tray opens in every
        // case.
        if (LocalDataController.Instance.GetUnlockItem() == 1 || LocalDataController.Instance.GetFryShape() == 1)
        {
            if (OnBottomSunbanOpen != null)
            {
                OnBottomSunbanOpen();
            }
        }

        if (Singleton<MoldingJojulja>.Instance != null)
        {
            Singleton<MoldingJojulja>.Instance.SetMainTulDefault();
        }

        IsClosed = false;
        Singleton<GuiJojulja>.Instance.HideBackBtn();
    }
	
	internal void ReleaseTouch(MTouch touch)
	{
	}

    void Update() {
        Vector3 trayPos = TrayShelf.localPosition;
        // Moves Time.deltaTime*10 of the remaining gap each frame, about a sixth at 60 fps;
        // Mathf.Lerp clamps that fraction to 1 on long frames.
        trayPos.y = Mathf.Lerp( trayPos.y , IsClosed ? trayHiddenY : trayOrgY , Time.deltaTime * 10);
        TrayShelf.localPosition = trayPos;

        // Gives 1 at the open height and 0 at the hidden one: a shelf 0.0165 below trayOrgY gives
        // 1 - 0.0165/0.033 = 0.5. The divisor is the fixed 0.033 gap, so it is never zero.
        float trayRatio = 1 - Mathf.Abs(trayPos.y - trayOrgY) / Mathf.Abs(trayOrgY - trayHiddenY);

        if ( Singleton<GameCamera>.Instance != null )
        {
            // Scale falls back to 1 when GiguJojulja is absent; with camScrollY 0.05 and a ratio
            // of 0.5, MoveY2 receives -0.025.
            float scale = Singleton<GiguJojulja>.Instance == null ? 1.0F : Singleton<GiguJojulja>.Instance.trayCamDownOffsetScale;
            Singleton<GameCamera>.Instance.MoveY2( trayRatio * camScrollY * scale * -1.0f);
        }

    }

    void OnTouch(List<MTouch> touches)
    {
        // True when no pressed touch hits the tray button, so a press on the button itself never
        // reaches the close below.
        bool isPressButton = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchButtonFilter) == null ? true : false;
        // True when at least one pressed touch misses TrayCollider as seen from the game camera.
        bool isPressOutside = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchOutsideFilter) == null ? false : true;

        // 버튼이 눌리지 않았고 쟁반 바깥이라면 제거
        if ( isPressButton == true )
        {
            // Skipped during a drag, so scrolling the tray cannot close it.
            if (isPressOutside == true && scrollTouch == null)
            {
                int isPressFood = 0;
                // Every touch in the list is raycast through all colliders, not just the pressing
                // one, and any hit on one of the four component types cancels the close.
                foreach (MTouch touch in touches)
                {
                    RaycastHit[] hits;
                    Ray ray = touch.ToRay();

                    hits = Physics.RaycastAll(ray);
                    foreach (RaycastHit hit in hits)
                    {
                        if (hit.transform.GetComponent<EumsikMulchae>() != null || hit.transform.GetComponent<JewsergiCup>() != null || hit.transform.GetComponent<MixerBowlController>() != null || hit.transform.GetComponent<Tul>() != null)
                        {
                            isPressFood++;
                        }
                    }
                }

                if (isPressFood == 0)
                {
                    if (IsClosed == false)
                    {
                        // Plays the bottom button's animation and, when a GlazingController
                        // exists, turns the glazing button's tray off before closing.
                        Singleton<GuiJojulja>.Instance.trayBottomButton.GetComponent<TrayBottomButton>().trayP.transform.GetComponent<Animation>().Play("buttonAnim");
                        if (Singleton<GlazingController>.Instance != null)
                        {
                            Singleton<GuiJojulja>.Instance.glazingButton.GetComponent<GlazingToolButton>().trayOffF();
                        }

                        Close();
                    }
                }
            }
        }


		if (IsClosed && openTouch == null )
        {
            // Captures a held touch that is already used, carries an EumsikMulchae as UserData and
            // sits in the bottom fifth of the viewport.
            openTouch = TouchSystem.FilterTouch(MTouchState.Hold, OpenTouchFilter);
        }
        
		if (openTouch != null)
        {
            // Re-checks the filter on each call, so moving the item above viewport y 0.2 drops the
            // touch.
            if (openTouch.State == MTouchState.Release || OpenTouchFilter(openTouch) == false)
            {
                openTouch = null;
            }
        }
			
			
		if( foodTouch == null && !IsClosed )
		{
						
			foreach (MTouch t in touches)
			{
				if(TouchFilter(t) && t.State == MTouchState.Hold && t.Used == true )
				{
				}
			}
		}
		else if( foodTouch != null )
		{
			if( foodTouch.State == MTouchState.Release )
			{
			}
		}




        // Scrolling
        {
            // Distance from the camera to the shelf geometry; touches are projected 0.03 nearer
            // than that, so the drag plane sits just in front of the shelf.
            float dist = (TrayShelfGeo.position - Singleton<SunbanCamera>.Instance.transform.position).magnitude;
			
			if (scrollTouch == null)
            {
                // Picks a touch over TrayCollider and discards it unless it is in its Press state,
                // so a finger that slides onto the tray while held does not start a drag.
                scrollTouch = TouchSystem.FilterTouch(TouchFilter);
                if (scrollTouch != null && scrollTouch.State == MTouchState.Press)
                {
                    // The start point and holder position recorded here are the reference for the
                    // whole drag.
                    scrollTouch.Used = true;
                    orgScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(dist - 0.03f, Singleton<SunbanCamera>.Instance.Cam);
                    orgHolder = PlateHolder.transform.localPosition;


                    scrollLastPos = Vector3.zero;
                }
                else
                {
                    scrollTouch = null;
                }
            }
            else
            {
                if (scrollTouch.State == MTouchState.Hold)
                {
                    curScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(dist - 0.03f, Singleton<SunbanCamera>.Instance.Cam);

                    float t = 0;
                    // The offset is measured from the drag start, not added up per frame: start x
                    // 0.40 and current x 0.30 put z at orgHolder.z + 0.10.
                    t = orgHolder.z + (orgScrollPos.x - curScrollPos.x) * 1.0f;


                    Vector3 pos = new Vector3(orgHolder.x, orgHolder.y, t);
                    PlateHolder.transform.localPosition = pos;

                }
                else if (scrollTouch.State == MTouchState.Release)
                {
                    scrollTouch = null;
                }
            }
        }
    }

    private bool TouchFilter(MTouch touch)
    {
        RaycastHit hitInfo;
        // Tests only TrayCollider along the SunbanCamera ray, up to 1000 units, so other colliders
        // in front of it do not block the hit.
        return TrayCollider.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.getCam()), out hitInfo, 1000f);
    }

	private bool TouchOutsideFilter(MTouch touch)
    {
        RaycastHit hitInfo;
        // Uses the game camera, not the SunbanCamera used by TouchFilter.
        return TrayCollider.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hitInfo, 1000f) == false ;
    }

    protected bool TouchButtonFilter(MTouch touch)
    {
        RaycastHit hitInfo;
        // Button hits are tested through the GUI camera.
        return TrayButtonCollider.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hitInfo, 1000f);
	}
	
    private bool OpenTouchFilter(MTouch touch)
    {
		return touch.Used == true && touch.UserData is EumsikMulchae && touch.ViewPortPosition().y <= 0.2f;
    }

    /// <summary>
    /// 0 shows tulItems and hides pippingItems, 1 does the reverse, and any other value changes
    /// nothing.
    /// </summary>
    public void SetItems(int idx)
    {
        switch (idx)
        {
            case 0:
                tulItems.gameObject.SetActive(true);
                pippingItems.gameObject.SetActive(false);
                break;
            case 1:
                tulItems.gameObject.SetActive(false);
                pippingItems.gameObject.SetActive(true);
                break;
        }
    }



}
