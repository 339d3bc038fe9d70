/*
 * Controls the bottom decoration tray: it slides the shelf up and down, switches which of three
 * item groups is shown, and lets the plate holder be dragged. Start hides the shelf 0.033 below
 * its resting y and picks the 4:3 variants on narrow screens. Update eases the shelf toward shown
 * or hidden according to IsClosed. OnTouch, registered at TRAY priority, tracks an open touch and
 * a scroll touch. OpenP, CloseP and OnItemChange switch IsClosed, raise the open, closed and click
 * events, and call ChangeButton on every tray button that GuiJojulja lists. ChangeItems waits for
 * the shelf to lower before swapping items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BottomDecoSunbanJojulja : Singleton<BottomDecoSunbanJojulja> {
	private MTouch openTouch;
	private MTouch foodTouch;
	private MTouch scrollTouch;

    public Transform TrayItem43Pipping;
    public Transform TrayItemPipping;

    public Transform TrayItem43Can;
    public Transform TrayItemCan;

    public Transform TrayItem43Item;
    public Transform TrayItemItem;

    public Transform PlateHolder;

	public Transform ScreenLeftSide;

	public Transform TrayShelf;
	public Transform TrayShelfGeo;
	public Transform TrayStuffHolder;

	public Transform TempSpotHolder;
	public Collider TrayCollider;
	public Collider TrayButtonCollider;
	public int TrayLayer;

	float trayOrgY;
	float trayHiddenY;
    public float CondimentWidth;

	float holderTargetX;
	
	float screenLeftSideX;
	public float camScrollY = 0.05f;
	Vector3 orgScrollPos;
	Vector3 curScrollPos;
	float trayLength;

    float plateHolderOrgX;
	float holderOrgX;
	Vector3 orgHolder;
	float str;
	public float depthLen;
	Vector3 scrollLastPos;

    public float trayMin;
    public float trayMax;
    public GameObject ItemA;
    public GameObject ItemB;
    public GameObject ItemC;

    public EumsikBoksa bottonDecoBluePrint;
    public GameObject pippingPrefabs;
    public GameObject butPrefabs;

    public int currentIdx = -1;

	public bool IsClosed = true;

    /// <summary>
    /// Upper limit on plates.
    /// </summary>
    int maXimumPlates = 6;
	void Start()
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY);
        trayOrgY = TrayShelf.localPosition.y;
		// Hidden shelf height; Update eases between this value and trayOrgY.
		trayHiddenY = trayOrgY - 0.033f;

        Vector3 trayPos = TrayShelf.localPosition;
        trayPos.y = trayHiddenY;
        TrayShelf.localPosition = trayPos;

        trayLength = 20.0f;

        holderOrgX = TrayStuffHolder.localPosition.z;
        plateHolderOrgX = PlateHolder.transform.localPosition.x;
		holderTargetX = holderOrgX + CondimentWidth;
        // Aspect below 1.5 (4:3 is about 1.33) swaps each tray group for its 4:3 variant and moves
        // the plate holder 0.015 back along z.
        if (Singleton<SunbanCamera>.Instance.getCam().aspect < 1.5f)
        {
            TrayItemPipping.gameObject.SetActive(false);
            TrayItem43Pipping.gameObject.SetActive(true);

            TrayItemCan.gameObject.SetActive(false);
            TrayItem43Can.gameObject.SetActive(true);

            TrayItemItem.gameObject.SetActive(false);
            TrayItem43Item.gameObject.SetActive(true);
            PlateHolder.transform.localPosition += new Vector3(0.0f, 0.0f, -0.015f);
           
        }
	}

    public void CloseP()
    {
        // Listeners are notified before IsClosed changes.
        if(OnBottomSunbanClosed!=null)
        {
            OnBottomSunbanClosed();
        }
        IsClosed = true;

        for (int i=0;i < Singleton<GuiJojulja>.Instance.trayBottomDecoButton.Count; i++)
        {
            Singleton<GuiJojulja>.Instance.trayBottomDecoButton[i].GetComponent<TrayBottomDecoButton>().ChangeButton();
        }
    }

    public void OpenP()
    {
        Debug.Log("ssss");
        if(OnBottomSunbanOpen!=null)
        {
            OnBottomSunbanOpen();
        }
        IsClosed = false;

        for (int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomDecoButton.Count; i++)
        {
            Singleton<GuiJojulja>.Instance.trayBottomDecoButton[i].GetComponent<TrayBottomDecoButton>().ChangeButton();
        }

    }

	internal void LoseScrollTouch()
	{
		// Lets other code drop the scroll drag; a new one can then only start with a fresh press
		// on the tray.
		scrollTouch = null;
	}
	
	internal void ReleaseTouch(MTouch touch)
	{
	}

	void Update()
	{
		Vector3 targetPos = TrayShelf.localPosition;
		// Same easing as the other trays: each frame covers deltaTime*10 of the remaining distance
		// to the hidden or shown height.
		targetPos.y = Mathf.Lerp(targetPos.y, IsClosed ? trayHiddenY : trayOrgY, Time.deltaTime * 10f);
		TrayShelf.localPosition = targetPos;
        // Shown fraction of the shelf: 1 at trayOrgY and 0 at trayHiddenY. For example, with orgY
        // 0.1, hidden 0.067 and y 0.0835, ct = 1 - 0.0165/0.033 = 0.5.
        float ct = 1f - Mathf.Abs(targetPos.y - trayOrgY) / Mathf.Abs(trayOrgY - trayHiddenY);

        Vector3 holderPos = TrayStuffHolder.localPosition;
        float targetPosX = holderOrgX + CondimentWidth;
        float lefttargetPosX = screenLeftSideX + holderOrgX - trayLength;
    }

	private void OnTouch(List<MTouch> touches)
	{
		// True when no press hits the tray button collider.
		bool _outsideFlag = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchButtonFilter, true) == null;
		// True when some press misses the tray collider, cast through the game camera.
		bool _insideFlag = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchOutsideFilter, true) != null;
        if (_insideFlag && scrollTouch == null)
		{
            foreach (MTouch nTouch in touches)
            {
                int nFlag = 0;
                foreach (RaycastHit hitResult in Physics.RaycastAll(nTouch.ToRay()))
                {
                    // Counts the hits that land on food, cup, mixer bowl or mold objects.
                    if ((hitResult.transform.GetComponent<EumsikMulchae>() != null) || (hitResult.transform.GetComponent<JewsergiCup>() != null) || (hitResult.transform.GetComponent<MixerBowlController>() != null) || (hitResult.transform.GetComponent<Tul>() != null))
                    {
                        nFlag++;
                    }
                }
                if(nFlag==0)
                { 
                if (!IsClosed)
                {
                }
                }
            }
        }
        
		#region 트레이 여는 버튼
        if (IsClosed && openTouch == null)
		{ // Look! 누를때 열리는 거라면 여기서 설정할 수 있다. 

			// While the tray is closed, it picks a held touch that is dragging food near the
			// bottom of the screen.
			openTouch = TouchSystem.FilterTouch(MTouchState.Hold, OpenTouchFilter, true);
		}
		if (openTouch != null)
		{
			// Dropped when the finger lifts or the touch no longer passes the filter, for example
			// when it moves above the bottom fifth of the screen.
			if (openTouch.State == MTouchState.Release || OpenTouchFilter(openTouch) == false)
			{
				openTouch = null;
			}
		}
		#endregion

		if (foodTouch == null && !IsClosed)
		{
			foreach (MTouch _touch in touches)
			{
				if (TouchFilter(_touch) && _touch.State == MTouchState.Hold && _touch.Used == true)
				{
				}
			}
		}
		else if (foodTouch != null)
		{
			if (foodTouch.State == MTouchState.Release)
			{
			}
		}

		{
			// Distance from the tray camera to the shelf mesh; touches are projected 0.03 nearer
			// than this, so drag positions lie on a fixed plane.
			float depth = (Singleton<SunbanCamera>.Instance.transform.position - TrayShelfGeo.position).magnitude;
			
			// A new scroll touch is taken only while none is active, and only on its Press, where
			// the origin is recorded.
			if (scrollTouch == null)
			{
				scrollTouch = TouchSystem.FilterTouch(TouchFilter, false);

				if (scrollTouch != null)
				{
					if (scrollTouch.State == MTouchState.Press)
					{
						// Marked used so other handlers ignore this press.
						scrollTouch.Used = true;
						orgScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, Singleton<SunbanCamera>.Instance.Cam);
               
                        orgHolder = PlateHolder.transform.localPosition;
						scrollLastPos = Vector3.zero;
                    }
					else
					{
						scrollTouch = null;
					}
                }
			}
            
            else
            {
                if (scrollTouch.State == MTouchState.Hold)
                {
                    curScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, Singleton<SunbanCamera>.Instance.Cam);
                    // Holder z moves twice the finger's z movement: orgHolder.z 0.1, press z 0.05,
                    // current z 0.04 gives 0.1 - 0.01*2 = 0.08.
                    float temPos = orgHolder.z - (orgScrollPos.z - curScrollPos.z) * 2f;

                    PlateHolder.transform.localPosition = new Vector3(orgHolder.x, orgHolder.y, temPos);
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
		RaycastHit hit;
		// Tray hits are tested with the tray camera.
		if (TrayCollider.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.getCam()), out hit, 1000f))
		{
			return true;
		}
		return false;
	}
	private bool TouchOutsideFilter(MTouch touch)
	{
		RaycastHit hit;
		// True when the ray misses the tray.
		if (!TrayCollider.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hit, 1000f))
		{
			return true;

		}
		return false;
	}

    public void OnItemChange(int idx)
    {
        // The open event and the click event fire on every call, even when the call closes the
        // tray.
        if(OnBottomSunbanOpen!=null)
        {
            OnBottomSunbanOpen();
        }
        if(OnButtonClicked!=null)
        {
            OnButtonClicked(idx);
        }
        // Tapping the group that is already shown closes the tray and shows the back button again.
        if (currentIdx == idx && !IsClosed)
        {
            IsClosed = true;
            Singleton<GuiJojulja>.Instance.ShowBackBtn();
        }
        else
        {
            StartCoroutine(ChangeItems(idx));
        }
    }

    private IEnumerator ChangeItems(int idx)
    {

        // When closed, the new group is set and the tray rises at once.
        if (IsClosed)
        {
            
            SetItems(idx);
            IsClosed = false;
            Singleton<GuiJojulja>.Instance.HideBackBtn();
        }
        else
        {
            // When another group is open, the shelf lowers first. After 0.3 s at rate 10 the
            // remaining distance is about e^-3, roughly 5%, so the swap happens while the shelf is
            // almost hidden.
            IsClosed = true;
            yield return new WaitForSeconds(0.3f);
            SetItems(idx);
            IsClosed = false;

            for (int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomDecoButton.Count; i++)
            {
                Singleton<GuiJojulja>.Instance.trayBottomDecoButton[i].GetComponent<TrayBottomDecoButton>().ChangeButton();
            }
            Singleton<GuiJojulja>.Instance.HideBackBtn();
        }

        yield return null;
    }




    public delegate void BottomSunbanDelegate();

    public delegate void OnButtonClickedHandler(int idx);

    public event OnButtonClickedHandler OnButtonClicked;

    public event BottomSunbanDelegate OnBottomSunbanOpen;
    public event BottomSunbanDelegate OnBottomSunbanClosed;
    public void SetItems(int idx)
    {
        // Indices 0 to 2 show one group and hide the other two; any other index changes nothing,
        // including currentIdx.
        switch(idx)
        {
            case 0:
                ItemA.gameObject.SetActive(true);
                ItemB.gameObject.SetActive(false);
                ItemC.gameObject.SetActive(false);
                currentIdx = 0;
                break;

            case 1:
                ItemA.gameObject.SetActive(false);
                ItemB.gameObject.SetActive(true);
                ItemC.gameObject.SetActive(false);
                currentIdx = 1;
                break;

            case 2:
                ItemA.gameObject.SetActive(false);
                ItemB.gameObject.SetActive(false);
                ItemC.gameObject.SetActive(true);
                currentIdx = 2;
                break;

        }
    }


    protected bool TouchButtonFilter(MTouch touch)
    {
        RaycastHit hit;
        // The tray button sits in the GUI layer, so this ray is cast from the GUI camera.
        if (TrayButtonCollider.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f))
        {
            return true;
        }
        return false;
    }

	private bool OpenTouchFilter(MTouch touch)
	{
	// Accepts a used touch carrying a food object in its user data, with a viewport y at or below
	// 0.2, which is the bottom fifth of the screen.
	return touch.Used && touch.UserData is EumsikMulchae && touch.ViewPortPosition().y <= 0.2f;
	}
}
