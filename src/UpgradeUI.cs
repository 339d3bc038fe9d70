/*
 * Spins backImg about its local z axis while keeping its x and y angles. The angle grows by 3
 * degrees per second of frame time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeUI : MonoBehaviour {
	public GameObject backImg;
	public SpriteRenderer grade;

	public Sprite spriteA;
	public Sprite spriteB;
	public Sprite spriteC;
	public Sprite spriteD;
	float stackVal;

	void Update () {
		    stackVal += Time.deltaTime * 3f;
			backImg.transform.localRotation = Quaternion.Euler(backImg.transform.localRotation.eulerAngles.x, backImg.transform.localRotation.eulerAngles.y, stackVal);
	}

	public IEnumerator upgradeEffectOnCo(){
		// Yields one frame and ends.
		yield return null;
    }
}
