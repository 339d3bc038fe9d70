/*
 * Toggles one grade slot between its icon and a question mark and labels its progress; for
 * example, SetTextMesh(3, 10) shows "3/10".
 */
using UnityEngine;
public class GradeUIIcon : MonoBehaviour {

	public GameObject icon;
	public GameObject questionMark;
	public TextMesh tm;

	public void SetOnIcon () {
		icon.SetActive(true);
		questionMark.SetActive(false);
	}

	public void SetOnQuestion () {
		icon.SetActive(false);
		questionMark.SetActive(true);
	}

	public void SetTextMesh (int a, int b) {
		tm.text = a+"/"+b;
	}
}
