/*
 * Singleton tray button for the Jubang scene. A touch holding a JubangPlate over its collider
 * plays the hover animation, and releasing it there moves the plate into slotA or slotB. A tool
 * animation then plays, and the Sikdang scene loads. In the Jubang scene, Update blinks a hint
 * material while the table has food and both slots are empty. Touch handling is registered on
 * scene load or tool destruction and removed when a tool loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrayToolButton : Singleton<TrayToolButton>
{
	private MTouch touch;

	private Collider col;
	public  string   ToolScene;

	private Vector3 originalScale;

	private float   time;

	public Animation IconAnimation;

	private ShelfController shelfController;

	private bool animationActive;
	public float XLerpOffset;
	public float YLerpOffset;

	float d;
	/// <summary>
	/// Lerp state fields are set here but never read by this class's methods.
	/// </summary>
	private float currentLerpValue = 2f;
	private float startTime;
	private Vector3 newPos;
	private Camera gameCamera;
	private Camera shelfCamera;

	private Vector3 originalPosition;

	public JubangGiguAni jbGiguAni;
	
	public FadingJojulja FadingJojulja;
	
	public bool isReleaseTouchOpen;

	private bool isAniPlaying;

	public Transform trayHint;

	private Material trayHintMtl;

	public float trayTime;

	public Transform slotA;
	public Transform slotB;

	public List<JubangPlate> jplate;
	
	/// <summary>
	/// Limit flags are public and not read by this class.
	/// </summary>
	public bool limitPack;
	public bool limitCan;
	public bool limitTulFood;
	public bool limitMildaeFood;
	public bool limitDecoFood;
	public bool limitZupFood;
	public bool limitMixedFood;

	// Use this for initialization
	void Start () 
	{
		trayHintMtl = trayHint.GetComponent<Renderer>().material;

		col = GetComponent<Collider>();

		
		// Loading a scene and destroying a tool both re-register the touch handler, but only in
		// the Jubang scene.
		Singleton<SceneLoader>.Instance.OnSceneLoaded += OnJubangLoaded;
		Singleton<GiguLoader>.Instance.OnToolDestroyed += OnJubangLoaded;
		// Loading a tool removes the touch handler.
		Singleton<GiguLoader>.Instance.OnToolLoaded += OnMoveToAnotherScene;
		
		jplate = new List<JubangPlate> ();
	}

	void OnJubangLoaded()
	{
		if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Jubang)
		{
			TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY);
		}
 	}
	
	void CalculateFood()
	{
		

	}
	
	public void OnTouch(List<MTouch> touches)
	{
		// All touch input is ignored while a GiguJojulja instance exists.
		if (Singleton<GiguJojulja> .Instance != null) return;
		foreach (MTouch t in touches) 
		{
			RaycastHit hit;
			// Only touches whose ray hits this collider are considered; the last such touch is
			// remembered for the hover check in Update.
			if (col.Raycast(t.ToRay(), out hit, 1000f)) 
			{
				touch = t;
				
				if (touch.State == MTouchState.Release) 
				{
					JubangPlate tempjubangPlate = t.UserData as JubangPlate;
					// A release that is not carrying a JubangPlate ends the whole handler,
					// including any touches not yet looked at.
					if ( tempjubangPlate == null) return;
					
					if (isAniPlaying)
					{
						jbGiguAni.PlayIdleAnimation();
					
						isAniPlaying = false;
					}
					
					
					
					// Empty plates, with no solid and no liquid food, are not taken.
					if (tempjubangPlate.JpFoods.Count == 0 &&
					    tempjubangPlate.JpLiquidFoods.Count == 0)
					{
						touch = null;
						return;
					}
					// No plate is accepted while slotA is occupied, so a plate accepted here
					// always reaches ReleaseJplate with slotA empty.
					if ( slotA.childCount != 0 )
					{
						touch =null;
						return;
					}
					
					StartCoroutine(ReleaseJplate(tempjubangPlate));
					
					touch = null;
				}
				
				// A press holding a plate forgets the touch, so hover handling starts only once it
				// is in the Hold state.
				if (t.State == MTouchState.Press) 
				{
					JubangPlate jplate = t.UserData as JubangPlate;
					if ( jplate == null) return;
					
					touch = null;
				}					
			}
		}
		
		if (touch == null)
			return;
	}
	
	void Update () 
	{
		if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Jubang) 
		{
			trayTime += Time.deltaTime;

			if(!Singleton<JubangTableController>.Instance.IsJpTableEmpty () 
			   && slotA.childCount == 0 && slotB.childCount == 0 )
			{
				// Alpha follows sin(trayTime × 10), swinging between −1 and 1 about every 0.63
				// seconds.
				float s = Mathf.Sin(trayTime * 10f);
				
				Color color = trayHintMtl.color;
				
				color.a = s;
				
				trayHintMtl.color = color;
				
				GuiJojulja.Instance.plateDeCoButton.GetComponent<plateDeCoButton>().SetHintColorOff();
			}            
			else
			{
				Color color = trayHintMtl.color;
				
				color.a = 1;
				
				trayHintMtl.color = color;
				
				// With a slot filled, the plate deco hint takes over the blinking as long as the
				// table still has food.
				if(!Singleton<JubangTableController>.Instance.IsJpTableEmpty ())
				{
					GuiJojulja.Instance.plateDeCoButton.GetComponent<plateDeCoButton>().SetHintColor (trayTime);
				}
				else
				{
					GuiJojulja.Instance.plateDeCoButton.GetComponent<plateDeCoButton>().SetHintColorOff();
				}
			}
		}

		if(touch == null)
			return;
		
		if (touch.State == MTouchState.Hold) 
		{
			JubangPlate jbPlate = touch.UserData as JubangPlate;
			// A plate that is already in the tray does not trigger the hover animation.
			if ( jbPlate == null|| jbPlate.GetComponent<JubangPlateDrag>().isInTray == true) return;
			
			RaycastHit hit;
			if (col.Raycast(touch.ToRay(), out hit, 1000f) )
			{
				// isAniPlaying keeps the animation from restarting every frame while the touch
				// stays over the collider.
				if (!isAniPlaying)
				{
					jbGiguAni.PlayAnimation();
					
					isAniPlaying = true;
				}
				
			}
			else
			{
				if (isAniPlaying)
				{ 
					jbGiguAni.PlayIdleAnimation();
					
					isAniPlaying = false;
				}
			}

		}
	}
	
	void OnMoveToAnotherScene()
	{
		TouchSystem.Instance.RemoveTouchDelegate(OnTouch);
	}

	public bool TouchFilter(MTouch touch) 
	{
		RaycastHit hit;
		return col.Raycast(touch.ToRay(), out hit, 1000f);
	}
	
	IEnumerator ReleaseJplate (JubangPlate jplate)
	{
		// Once two plates are stored, a new one is not added; the coroutine waits a frame and then
		// still takes the two-plate branch below.
		if(this.jplate.Count != 2)
		{
			this.jplate.Add (jplate);
		}
		else
		{
			yield return null;
		}
		
		if(this.jplate.Count == 1)
		{
			if(jplate.JpFoods.Count == 1)
			{				
				// A single solid food whose blueprint is isChocoTul is left where it is, but the
				// tool animation and scene load below still run.
				if(!jplate.JpFoods[0].Instance.OriginBlueprint.isChocoTul)
				{
					jplate.transform.parent = slotA;
					jplate.GetComponent <JubangPlateDrag>().OrgPos = slotA.position;
					jplate.GetComponent <JubangPlateDrag>().isInTray = true;
				}
			}
			else if (jplate.JpLiquidFoods.Count == 1)
			{
				jplate.transform.parent = slotA;
				jplate.GetComponent <JubangPlateDrag>().OrgPos = slotA.position;
				jplate.GetComponent <JubangPlateDrag>().isInTray=true;
			}
			else
			{
				jplate.transform.parent = slotA;
				jplate.GetComponent <JubangPlateDrag>().OrgPos = slotA.position;
				jplate.GetComponent <JubangPlateDrag>().isInTray=true;
			}

		}
		else if(this.jplate.Count == 2)
		{
			// The second plate goes to slotB unless that slot is already taken.
			if(slotB.childCount != 0)
			{	
				jplate.transform.parent = slotA;
			}
			else
			{
				jplate.transform.parent = slotB;
			}
			// OrgPos is set to slotA's position even when the plate is parented to slotB.
			jplate.GetComponent <JubangPlateDrag>().OrgPos = slotA.position;
			jplate.GetComponent <JubangPlateDrag>().isInTray=true;
		}
		
		StartCoroutine(LoadToolAnimation());
		yield return null;
	}
	
	IEnumerator LoadToolAnimation(int autoFoodInit = -1) 
	{
		jbGiguAni.PlayAnimation();

		// Waits for the clip length so the idle pose and scene change come after the full
		// animation.
		yield return new WaitForSeconds(jbGiguAni.GetAniLen());	

		jbGiguAni.PlayIdleAnimation();

		GuiJojulja.Instance.plateDeCoButton.SetActive (false);
		
		Singleton<JuingongViewJojulja>.Instance.setDishFinised();
		
		// Leaving for Sikdang happens after setDishFinised has been called.
		Singleton<SceneLoader>.Instance.LoadScene(SceneLoader.SceneList.Sikdang);
	}
	
	public IEnumerator OnceAnimation()
	{
		// Plays the tool animation once and then returns to idle, without the scene change.
		jbGiguAni.PlayAnimation();
		
		yield return new WaitForSeconds(jbGiguAni.GetAniLen());
		
		jbGiguAni.PlayIdleAnimation();
	}
}
