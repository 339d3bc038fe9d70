/*
 * Button whose release records curObj as the GUI's selected item and then requests a rewarded ad
 * from UnityAdsJojulja, through a one-step coroutine. Its OnTouch is empty, and Start only caches
 * the child animation and the collider.
 */
using System.Collections;
using UnityEngine;

public class PlayAdsButton : MonoBehaviour {
	protected MTouch touch;
	private Renderer sprite;
	private bool isVisible = false;
	private Animation animation;
	private Collider col;
	private GiguJojulja curTool;
	private bool isInJubang = false;
	public Animation anim;
	private float moveY = 0.2f;

	public GameObject curObj;

	// Use this for initialization
	public void Start () 
	{
		animation = GetComponentInChildren<Animation>();
		isVisible = false;
		col = GetComponent<Collider>();
	}

	/// <summary>
	/// True when the touch's ray hits this object's collider within 1000 units; needs Start to have
	/// run first.
	/// </summary>
	protected bool TouchFilter (MTouch touch) 
	{
		RaycastHit hit;
		return col.Raycast(touch.ToRay(), out hit, 1000);
	}

	public event BackButton.BackButtonHandler OnToolLoaded;

	public void OnTouch (System.Collections.Generic.List< MTouch> touches) 
	{
	
	}

	public void OnRelease ()
	{
		StartCoroutine(ClickBtn());
	}

	private IEnumerator ClickBtn()
	{
	 	
	 	Debug.Log("dddd");
	 	Singleton<GuiJojulja>.Instance.curSelectedItem = curObj;
		Singleton<UnityAdsJojulja> .Instance . ShowRewardAd ();
		yield return null;
	}

	public delegate void BackButtonHandler();
}
