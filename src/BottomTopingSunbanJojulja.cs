/*
 * Manages the bottom topping tray, whose shelf slides between an open height and one 0.033 below
 * it and shows ItemA or ItemB by index. Tab buttons call OnItemChange, which broadcasts
 * OnButtonClicked. It then closes the tray when the open set is pressed again, or starts
 * ChangeItems to open it or swap sets through a brief close. Update eases the shelf toward the
 * height matching IsClosed and lowers the game camera by how far it is open. OnTouch lets a press
 * on the tray drag PlateHolder along local z, while CloseP and OpenP set the state directly and
 * toggle the deco buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BottomTopingSunbanJojulja : Singleton<BottomTopingSunbanJojulja>
{
	/// <summary>
	/// Held, used touch carrying an EumsikMulchae in the bottom fifth of the viewport while closed;
	/// cleared on release or when it stops qualifying.
	/// </summary>
	private MTouch openTouch;
	
	private MTouch foodTouch;
	/// <summary>
	/// Touch dragging the plate holder, or null; it starts only in a Press frame and ends on
	/// release or through LoseScrollTouch.
	/// </summary>
	private MTouch scrollTouch;
	
	public Transform TrayItem43Pipping;
	public Transform TrayItemPipping;

	public Transform TrayItem43Can;
	public Transform TrayItemCan;
		
	
	
	public Transform PlateHolder;
    public Transform ScreenLeftSide;
	public Transform TrayShelf;
	public Transform TrayShelfGeo;
    public Transform TrayStuffHolder;
    public Transform TempSpotHolder;
	
	public Collider TrayCollider;
	public Collider TrayButtonCollider;
	public int TrayLayer;
	
	private float trayOrgY;
	private float trayHiddenY;
	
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

    public GameObject ItemA;
    public GameObject ItemB;
	
	
	private int maXimumPlates = 6;
	
	
	public bool IsClosed = true;

    /// <summary>
    /// Index of the shown item set; it stays -1 until SetItems first runs with 0 or 1, so the first
    /// tab press always goes through ChangeItems.
    /// </summary>
    public int currentIdx = -1;

    public delegate void BottomSunbanDelegate();
    public delegate void OnButtonClickedHandler(int idx);

    /// <summary>
    /// Raised by OnItemChange with the pressed idx; each BottomTopingDecoButton subscribes in its
    /// Start.
    /// </summary>
    public event OnButtonClickedHandler OnButtonClicked;
    public event BottomSunbanDelegate OnBottomSunbanOpen;
    public event BottomSunbanDelegate OnBottomSunbanClosed;
	// Use this for initialization
	void Start () 
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate ( OnTouch , TouchWoosun.TRAY );
				
		
		trayOrgY = TrayShelf.localPosition.y;
		// The hidden height is 0.033 below the open height read here, and the shelf is placed
		// there at once to match IsClosed starting true.
		trayHiddenY = trayOrgY - 0.033f;
		
		Vector3 p = TrayShelf.localPosition;
		p.y = trayHiddenY;
		TrayShelf.localPosition = p;
		
		
		trayLength = 20f;
		
		// holderOrgX stores TrayStuffHolder's local z, and holderTargetX adds CondimentWidth to
		// it.
		holderOrgX = TrayStuffHolder.localPosition.z;
        plateHolderOrgX = PlateHolder.transform.localPosition.x;

        holderTargetX = holderOrgX + CondimentWidth;
		
		// Below aspect 1.5 (4:3 is 1.33), the 43 variants of both the pipping and can items
		// replace the defaults, and PlateHolder moves 0.015 back on local z.
		if (  Singleton<SunbanCamera>.Instance.getCam().aspect < 1.5f )
		{
			TrayItemPipping.gameObject.SetActive(false);
			TrayItem43Pipping.gameObject.SetActive(true);

            TrayItemCan.gameObject.SetActive(false);
            TrayItem43Can.gameObject.SetActive(true);
			
            PlateHolder.transform.localPosition += new Vector3(0, 0, -0.015f);
		}
	}




    /// <summary>
    /// Drops the current drag; the holder keeps its last position until a new press starts another.
    /// </summary>
    internal void LoseScrollTouch()
	{
		scrollTouch = null;
	}






    /// <summary>
    /// Raises OnBottomSunbanClosed before setting the flag, then calls ChangeButton on each
    /// trayBottomDecoButton entry, each of which needs a BottomTopingDecoButton component; each
    /// call toggles that button's isTrayOn rather than setting it.
    /// </summary>
    public void CloseP()
    {

        if (OnBottomSunbanClosed != null)
        {
            OnBottomSunbanClosed();
        }

        IsClosed = true;

        for (int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomDecoButton.Count; i++)
        {
            Singleton<GuiJojulja>.Instance.trayBottomDecoButton[i].GetComponent<BottomTopingDecoButton>().ChangeButton();
        }
    }


    /// <summary>
    /// Same sequence as CloseP for opening, so calling it twice toggles each deco button back.
    /// </summary>
    public void OpenP()
    {
        Debug.Log("ssss");
        if (OnBottomSunbanOpen != null)
        {
            OnBottomSunbanOpen();
        }

        IsClosed = false;

        for (int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomDecoButton.Count; i++)
        {
            Singleton<GuiJojulja>.Instance.trayBottomDecoButton[i].GetComponent<BottomTopingDecoButton>().ChangeButton();
        }
    }
	
	internal void ReleaseTouch(MTouch touch)
	{
	}

    void Update() {
        Vector3 trayPos = TrayShelf.localPosition;
        // Moves Time.deltaTime*10 of the remaining gap per frame, with Mathf.Lerp clamping the
        // fraction to 1.
        trayPos.y = Mathf.Lerp( trayPos.y , IsClosed ? trayHiddenY : trayOrgY , Time.deltaTime * 10);
        TrayShelf.localPosition = trayPos;

        // Gives 1 when open and 0 when hidden; halfway, at 0.0165 below trayOrgY, it gives 0.5.
        float trayRatio = 1 - Mathf.Abs(trayPos.y - trayOrgY) / Mathf.Abs(trayOrgY - trayHiddenY);

        if ( Singleton<GameCamera>.Instance != null )
        {
            float scale = Singleton<GiguJojulja>.Instance == null ? 1.0F : Singleton<GiguJojulja>.Instance.trayCamDownOffsetScale;
            // The ratio times camScrollY and the scale, which is 1 without GiguJojulja, is negated
            // and passed to MoveY4.
            Singleton<GameCamera>.Instance.MoveY4( trayRatio * camScrollY * scale * -1.0f);
        }


        // Tray 위치
        Vector3 pos = TrayStuffHolder.localPosition;

        // Tray 시작 위치
        float x = holderOrgX + CondimentWidth;

        // Tray 끝 위치
        float y = screenLeftSideX + holderOrgX - trayLength;

    }

    void OnTouch(List<MTouch> touches)
    {
        // True when no pressed touch hits the tray button through the GUI camera.
        bool isPressButton = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchButtonFilter) == null ? true : false;
        // True when some pressed touch misses TrayCollider as seen from the game camera.
        bool isPressOutside = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchOutsideFilter) == null ? false : true;

        // Skipped during a drag; otherwise every touch is raycast through all colliders, and hits
        // on the four component types are counted.
        if ( isPressOutside == true && scrollTouch == null)
        {
            int isPressFood = 0;
            foreach (MTouch touch in touches)
            {
                RaycastHit[] hits;
                Ray ray = touch.ToRay();

                hits = Physics.RaycastAll(ray);
                foreach( RaycastHit hit in hits )
                {
                    if( hit.transform.GetComponent<EumsikMulchae>() != null || hit.transform.GetComponent<JewsergiCup>() != null || hit.transform.GetComponent<MixerBowlController>() != null || hit.transform.GetComponent<Tul>() != null)
                    {
                        isPressFood++;
                    }
                }
            }
            
			if(isPressFood == 0)
			{
				if(IsClosed == false)
				{
				}
			}
        }
		


		
        if ( IsClosed && openTouch == null )
        {
            // Only looked for while closed and while no open touch is held.
            openTouch = TouchSystem.FilterTouch(MTouchState.Hold, OpenTouchFilter);
        }
        
		if (openTouch != null)
        {
            if (openTouch.State == MTouchState.Release || OpenTouchFilter(openTouch) == false)
            {
                openTouch = null;
            }
        }

        if ( foodTouch == null && !IsClosed )
        {
						
            foreach (MTouch t in touches)
            {
                if (TouchFilter(t) && t.State == MTouchState.Hold && t.Used == true)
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




        // Scrolling
        {
            // Touches are projected 0.03 nearer than the shelf geometry, onto a plane just in
            // front of it.
            float dist = (TrayShelfGeo.position - Singleton<SunbanCamera>.Instance.transform.position).magnitude;

            if (scrollTouch == null)
            {
                // A touch over TrayCollider is kept only in its Press frame, so a held finger that
                // slides onto the tray does not start a drag.
                scrollTouch = TouchSystem.FilterTouch(TouchFilter);
                if (scrollTouch != null && scrollTouch.State == MTouchState.Press)
                {
                    // Marks the touch used and records the start point and holder position that
                    // every later Hold frame measures from.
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

                    // The x-based result goes into z negated, so as on the main tray a drag of 0.1
                    // left moves z to orgHolder.z + 0.1.
                    float t = -orgHolder.z - (orgScrollPos.x - curScrollPos.x);

                    // 능동 이동
					Vector3 pos = new Vector3(orgHolder.x, orgHolder.y, -t);
                    PlateHolder.transform.localPosition = pos;

                }
                else if (scrollTouch.State == MTouchState.Release)
                {
                    // Release ends the drag and leaves PlateHolder where the last Hold frame put
                    // it.
                    scrollTouch = null;
                }
            }
        }
    }



    private bool TouchFilter(MTouch touch)
    {
        RaycastHit hitInfo;
        // Tests only TrayCollider along the SunbanCamera ray, within 1000 units.
        return TrayCollider.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.getCam()), out hitInfo, 1000f);
    }

    private bool TouchOutsideFilter(MTouch touch)
    {
        RaycastHit hitInfo;
        // Uses the game camera rather than the SunbanCamera.
        return TrayCollider.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hitInfo, 1000f) == false;
    }

    protected bool TouchButtonFilter(MTouch touch)
    {
        RaycastHit hitInfo;
        return TrayButtonCollider.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hitInfo, 1000f);
    }
	
    private bool OpenTouchFilter(MTouch touch)
    {
		// Viewport y at most 0.2 means the bottom 20% of the screen.
		return touch.Used == true && touch.UserData is EumsikMulchae && touch.ViewPortPosition().y <= 0.2f;
    }



    /// <summary>
    /// Also records currentIdx; values other than 0 or 1 change neither the items nor currentIdx.
    /// </summary>
    public void SetItems(int idx)
    {
        switch (idx)
        {
            case 0:
                ItemA.gameObject.SetActive(true);
                ItemB.gameObject.SetActive(false);
                currentIdx = 0;
                break;
            case 1:
                ItemA.gameObject.SetActive(false);
                ItemB.gameObject.SetActive(true);
                currentIdx = 1;
                break;
        }

    }

    /// <summary>
    /// OnBottomSunbanOpen fires on every call, even when the press ends up closing the tray. With
    /// set 0 open, pressing 0 closes it and shows the back button. Pressing 1, or any tab while
    /// closed, goes to ChangeItems.
    /// </summary>
    public void OnItemChange(int idx)
    {
        if (OnBottomSunbanOpen != null)
        {
            OnBottomSunbanOpen();
        }

        if (OnButtonClicked != null)
        {
            OnButtonClicked(idx);
        }

        if (currentIdx == idx && IsClosed == false)
        {
            IsClosed = true;
            Singleton<GuiJojulja>.Instance.ShowBackBtn();
        }
        else
        {
            StartCoroutine(ChangeItems(idx));
        }


    }

    /// <summary>
    /// From closed, it swaps the set and opens in the same frame. From open, it first sets IsClosed
    /// so Update lowers the shelf, swaps after 0.3 seconds, reopens and toggles every
    /// trayBottomTopingButton.
    /// </summary>
    private IEnumerator ChangeItems(int idx)
    {
        if (IsClosed == true)
        {
            SetItems(idx);
            IsClosed = false;
            Singleton<GuiJojulja>.Instance.HideBackBtn();
        }
        else
        {
            IsClosed = true;
            // IsClosed stays true during this wait, so a tab press in that window starts another
            // ChangeItems, which opens at once.
            yield return new WaitForSeconds(0.3f);
            SetItems(idx);
            IsClosed = false;

            for (int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomTopingButton.Count; i++)
            {
                Singleton<GuiJojulja>.Instance.trayBottomTopingButton[i].GetComponent<BottomTopingDecoButton>().ChangeButton();
            }

            Singleton<GuiJojulja>.Instance.HideBackBtn();



        }



        yield return null;
    }




}
