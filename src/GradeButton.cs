/*
 * Shows the player's current grade as a sprite with a circular progress gauge, and opens the grade
 * panel when pressed while a JuingongViewJojulja instance exists. GradeUI fills its shared band
 * index and progress values and then calls UpdateUI here. Update fades the sprite in or out as
 * buttonOn and buttonOff set the state.
 */
using UnityEngine;
using System.Collections;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
public class GradeButton : MonoBehaviour {
	
	protected MTouch touch;
	Renderer sprite;
	bool isVisible = false;
	
	Animation animation;
	
	Collider col;
	
	private GiguJojulja curTool;
	private bool isInJubang = false;
	
	public Animation anim;

	public delegate void GradeButtonHandler();
	
	public event GradeButtonHandler OnToolLoaded;


	public Sprite gradeA; 
	public Sprite gradeB; 
	public Sprite gradeC;
	public Sprite gradeD;
	public SpriteRenderer spriteRen;
	private float moveY = 0.2f;
	private bool isTrayOn = true;
	public GameObject gaugeImg;
	private float tgScale;
	public void Start () {
		animation = GetComponentInChildren<Animation>();
		isVisible = false;
		col = GetComponentInChildren<Collider>();
		spriteRen.sprite = gradeA;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
		// The button is pinned at 85% of screen width on the top edge, projected onto a plane 0.3
		// units in front of the GUI camera; its own height is kept.
		Vector2 screenPos = new Vector2(Screen.width-Screen.width*0.15f, Screen.height);
		Vector3 forward = Singleton<GUICamera>.Instance.getCam().transform.forward;
		Vector3 camPos = Singleton<GUICamera>.Instance.getCam().transform.position;
		Plane nPlane = new Plane(forward, camPos+forward*0.3f);
		Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(screenPos);
		float dist;
		nPlane.Raycast(ray, out dist);
		this.transform.position = new Vector3(ray.GetPoint(dist).x, this.transform.position.y, ray.GetPoint(dist).z);
		UpdateUI();
	}

	public void OnTouch(List<MTouch> touches) {
		if (touch == null) {
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
			if (touch != null) {
				// Any press that hits col stops all running sound effects, even one that is then
				// ignored because the recipe view is open or the NangJangJojulja instance is not
				// closed.
				Singleton<SoriJojulja>.Instance.StopAllEffects();
				Debug.Log(Singleton<GuiJojulja>.Instance.isReceipeOpen);
				if (Singleton<GuiJojulja>.Instance.isReceipeOpen) {
					touch = null;
					return;
				}
				if (!Singleton<NangJangJojulja>.Instance.IsClosed) {
					touch = null;
					return;
				}
				if (TouchFilter(touch)) {
					OnRelease();
				}
				touch = null;
			}
		}
	}
	public void SetSprite() {

	}
	public void UpdateUI() {
		int UI_grade_num= LocalDataController.Instance.GetGradeNum ();
		// Index 0 to 3 picks sprite A to D; any other value, such as GradeUI's initial -1, leaves
		// the current sprite.
		if (Singleton<GradeUI>.Instance.curGradeIdxVal == 0) {
			spriteRen.sprite = gradeA;
		} else if (Singleton<GradeUI>.Instance.curGradeIdxVal == 1) {
			spriteRen.sprite = gradeB;
		} else if (Singleton<GradeUI>.Instance.curGradeIdxVal == 2) {
			spriteRen.sprite = gradeC;
		}else if (Singleton<GradeUI>.Instance.curGradeIdxVal == 3) {
			spriteRen.sprite = gradeD;
		}
		setCircleGauge();
	}
	public void OnRelease() {
		if (Singleton<JuingongViewJojulja>.Instance != null) {
			StartCoroutine(ClickBtn());
		}
	}
	protected bool TouchFilter( MTouch touch) {
		RaycastHit hit = new RaycastHit();
		return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000);
	}
	public void Update() {
		// tgScale starts at 0, so the sprite fades in after load; each frame closes a deltaTime*10
		// share of the gap to the target alpha.
		tgScale = Mathf.Lerp(tgScale, isTrayOn?1f:0f, Time.deltaTime*10f);
		spriteRen.color = new Color(1,1,1,tgScale);
	}
	public void ChangeButton () {
		if (isTrayOn == true) {
			buttonOff();
		} else {
			buttonOn();
		}
	}
	public void buttonOn() {
		isTrayOn = true;
		gaugeImg.SetActive (true);
	}
	public void buttonOff() {
		isTrayOn = false;
		gaugeImg.SetActive (false);
	}
	public void setCircleGauge () {
		// The fill fraction is progress within the current band, e.g. 2 of 10 gives 0.2; with a
		// zero max, the float division gives NaN or infinity rather than throwing.
		gaugeImg.GetComponent<SpriteRenderer> ().material.SetFloat ("_Amount", (float) ((Singleton<GradeUI>.Instance.curGradeVal) /(float)Singleton<GradeUI>.Instance.maxGradeVal));
	}
	private IEnumerator ClickBtn() {
		Singleton<GuiJojulja>.Instance.gradeUI.transform.GetChild(0).gameObject.SetActive(true);
		yield return null;
	}
}
