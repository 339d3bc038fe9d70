/*
 * Turns a saved running total of graded items into four grade bands, updates each band's icon and
 * count label, and shows a short upgrade banner when the band changes. Each band is as wide as its
 * gradeXNum count, and the bands follow one another. UpdateUI publishes the band index and the
 * progress inside that band for GradeButton to draw. The exit collider closes the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

public class GradeUI : Singleton<GradeUI> {
	public GradeUIIcon gradeA;
	public GradeUIIcon gradeB;
	public GradeUIIcon gradeC;
	public GradeUIIcon gradeD;

	public int gradeANum;
	public int gradeBNum;
	public int gradeCNum;
	public int gradeDNum;

	public Collider exitButton;
	MTouch touch;

	/// <summary>
	/// -1 means no band has been chosen yet, so the first UpdateUI sets a band without playing the
	/// upgrade banner.
	/// </summary>
	public int curGradeIdxVal = -1; 
	public int curGradeVal;
	public int maxGradeVal;

	public GradeButton gradeButton;

	public GameObject upgradeEffect;

	UpgradeUI upUI;
	// Use this for initialization
	public void Start () {
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);

		// upUI is assigned only after this call; this works because the first call finds
		// curGradeIdxVal at -1 and never starts the banner coroutine that reads it.
		UpdateUI(0);
		upUI = upgradeEffect.GetComponent<UpgradeUI>();
	}
	
	public void UpdateUI(int i) {
		// The delta i is added to the saved total and written back before the band is chosen, so a
		// call with 0 only redraws.
		int UI_grade_num = LocalDataController.Instance.GetGradeNum () + i;
		LocalDataController.Instance.SetGradeNum (UI_grade_num);
		Debug.Log (UI_grade_num);

		// Bands are tested in order against running sums; with counts 5, 10, 15 and 20, a total of
		// 7 lands in the second band with progress 2 of 10.
		if (UI_grade_num < gradeANum & UI_grade_num >= 0) {
			Debug.Log ("aaaaaa"+UI_grade_num+" "+gradeANum);
			gradeA.SetOnIcon();
			gradeB.SetOnQuestion();
			gradeC.SetOnQuestion();
			gradeD.SetOnQuestion();
			gradeA.SetTextMesh(UI_grade_num, gradeANum);
			curGradeVal = UI_grade_num;
			maxGradeVal = gradeANum;

			if (curGradeIdxVal == -1) {
				curGradeIdxVal = 0;
			} else { 
				if (curGradeIdxVal != 0) {
					// The index is set before the coroutine starts because upgradeEffectOnCo runs
					// at once up to its first wait and picks the sprite of the new band.
					curGradeIdxVal = 0;
					StartCoroutine(upgradeEffectOnCo());
				}
				curGradeIdxVal = 0;
			}

		} else if (UI_grade_num>=gradeANum & UI_grade_num < gradeBNum+gradeANum) {
			Debug.Log ("bbbbb"+ (UI_grade_num-gradeANum) +" "+gradeBNum);
			gradeA.SetOnIcon();
			gradeB.SetOnIcon();
			gradeC.SetOnQuestion();
			gradeD.SetOnQuestion();
			gradeA.SetTextMesh(gradeANum ,gradeANum);
			gradeB.SetTextMesh(UI_grade_num-gradeANum ,gradeBNum);

			curGradeVal = UI_grade_num-gradeANum;
			maxGradeVal = gradeBNum;
			if (curGradeIdxVal == -1) {
				curGradeIdxVal = 1;
			} else { 
				if (curGradeIdxVal != 1) {
					curGradeIdxVal = 1;
					StartCoroutine(upgradeEffectOnCo());
				}
				curGradeIdxVal = 1;
			}
		} else if (UI_grade_num>=gradeBNum & UI_grade_num < gradeCNum+gradeBNum+gradeANum) {
			Debug.Log ("cccc"+ (UI_grade_num-(gradeANum+gradeBNum)) +" "+gradeCNum);
			gradeA.SetOnIcon();
			gradeB.SetOnIcon();
			gradeC.SetOnIcon();
			gradeD.SetOnQuestion();
			gradeA.SetTextMesh(gradeANum ,gradeANum);
			gradeB.SetTextMesh(gradeBNum ,gradeBNum);
			gradeC.SetTextMesh(UI_grade_num - (gradeANum+gradeBNum) ,gradeCNum);
			
			curGradeVal = UI_grade_num - (gradeANum+gradeBNum);
			maxGradeVal = gradeCNum;
			if (curGradeIdxVal == -1) {
				curGradeIdxVal = 2;
			} else { 
				if (curGradeIdxVal != 2) {
					curGradeIdxVal = 2;
					StartCoroutine(upgradeEffectOnCo());
				}
				curGradeIdxVal = 2;
			}
		} else if (UI_grade_num>=gradeCNum & UI_grade_num < gradeDNum+gradeCNum+gradeBNum+gradeANum) {
			Debug.Log ("dddd"+ (UI_grade_num-(gradeANum+gradeBNum+gradeCNum)) +" "+gradeDNum);
			gradeA.SetOnIcon();
			gradeB.SetOnIcon();
			gradeC.SetOnIcon();
			gradeD.SetOnIcon();
			gradeA.SetTextMesh(gradeANum ,gradeANum);
			gradeB.SetTextMesh(gradeBNum ,gradeBNum);
			gradeC.SetTextMesh(gradeCNum ,gradeCNum);
			gradeD.SetTextMesh(UI_grade_num - (gradeANum+gradeBNum+gradeCNum) ,gradeDNum);
			
			curGradeVal = UI_grade_num - (gradeANum+gradeBNum+gradeCNum);
			maxGradeVal = gradeDNum;
			if (curGradeIdxVal == -1) {
				curGradeIdxVal = 3;
			} else { 
				if (curGradeIdxVal != 3) {
					curGradeIdxVal = 3;
					StartCoroutine(upgradeEffectOnCo());
				}
				curGradeIdxVal = 3;
			}
		} else {
			//grade max
			gradeA.SetTextMesh(gradeANum ,gradeANum);
			// From the sum of all four counts upward (50 or more with the counts above), every
			// label shows full, and curGradeVal and maxGradeVal keep their previous values.
			gradeB.SetTextMesh(gradeBNum ,gradeBNum);
			gradeC.SetTextMesh(gradeCNum ,gradeCNum);
			gradeD.SetTextMesh(gradeDNum ,gradeDNum);
		}
		Debug.Log (LocalDataController.Instance.GetGradeNum ());
		Debug.Log(""+curGradeVal+" "+maxGradeVal);
		// The button is refreshed last, once the band values are final.
		gradeButton.UpdateUI ();
	}
	public void OnTouch(List<MTouch> touches) {
		if (touch == null) {
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
			if (touch != null) {
				Singleton<SoriJojulja>.Instance.StopAllEffects();
				if (TouchFilter(touch)) {
					ClickBtn();
				}
				touch = null;
			}
		}
	}
	protected bool TouchFilter( MTouch touch) {
		RaycastHit hit = new RaycastHit();
		return exitButton.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000);
	}
	private void ClickBtn() {
		Singleton<GuiJojulja>.Instance.gradeUI.transform.GetChild(0).gameObject.SetActive(false);
	}
	public IEnumerator upgradeEffectOnCo () {

		if (curGradeIdxVal == 0) {
			upUI.grade.sprite = upUI.spriteA;
		} else if (curGradeIdxVal == 1) {
			upUI.grade.sprite = upUI.spriteB;
		} else if (curGradeIdxVal == 2) {
			upUI.grade.sprite = upUI.spriteC;
		} else if (curGradeIdxVal == 3) {
			upUI.grade.sprite = upUI.spriteD;
		}
		upgradeEffect.gameObject.SetActive(true);
		// The banner stays visible for 1.5 seconds of scaled time before it is hidden.
		yield return new WaitForSeconds(1.5f);
		upgradeEffect.gameObject.SetActive(false);
		yield return null;
	}
}
