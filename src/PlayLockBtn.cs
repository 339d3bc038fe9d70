/*
 * Button whose release opens the shop UI through GuiJojulja, via a one-step coroutine. Its OnTouch
 * is empty; Start caches the child animation and the collider.
 */
using System.Collections;
using UnityEngine;

public class PlayLockBtn : MonoBehaviour {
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
	/// Tests hits against the collider cached in Start, within 1000 units along the touch's ray.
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
	 	
		Singleton<GuiJojulja>.Instance.ShowShopUI();
		yield return null;
	}

	public delegate void BackButtonHandler();
}
