/*
 * Swings a box lid by easing curRotVal toward targetRotVal each frame and applying it as the lid's
 * local z angle. The box opens on Start when a DecoDishJojulja instance exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TogoBox : MonoBehaviour {
	public bool isOpen = false;
	public GameObject boxTop;



	private float originRotVal;
	private float curRotVal;
	private float targetRotVal;

	void Start() {
		originRotVal = curRotVal = boxTop.transform.localRotation.x;
		if (DecoDishJojulja.Instance != null) {
			SetOpen ();
		}
	}
	public void Update() {
		curRotVal = Mathf.Lerp (curRotVal, targetRotVal, Time.deltaTime * 1.5f);

		boxTop.transform.localRotation = Quaternion.Euler (
			boxTop.transform.localRotation.x,
			boxTop.transform.localRotation.y, curRotVal
		);
		
	}

	public void SetOpen () {
		targetRotVal = -100.0f;
		isOpen = true;
	}

	public void SetClose () {
		curRotVal = 0.0f;
		targetRotVal = 0.0f;
		isOpen = false;
	}

	public void SetOpenFully () {
		StartCoroutine (OpenFullyCo ());
	}

	/// <summary>
	/// Snaps shut, waits one second, then aims for -230 degrees, past the -100 of SetOpen.
	/// </summary>
	public IEnumerator OpenFullyCo () {
		SetClose ();
		yield return new WaitForSeconds (1.0f);
		targetRotVal = -230.0f;
		yield return null;
	}

	/// <summary>
	/// Hides the box half a second after being started as a coroutine.
	/// </summary>
	public IEnumerator DelayDelete () {
		yield return new WaitForSeconds (0.5f);
		gameObject.SetActive (false);
	}
}
