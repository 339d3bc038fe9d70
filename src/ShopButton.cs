/*
 * Places a GUI button at 23% of the screen width along the top edge. When a press hits its
 * collider and a JuingongViewJojulja singleton exists, it plays a button animation and then opens
 * the shop UI through GuiJojulja. Update fades the sprite's alpha toward 1 or 0 according to
 * isTrayOn, which ChangeButton, buttonOn and buttonOff set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ShopButton : MonoBehaviour
{
	protected MTouch touch;
	private Collider col;

	private float tgScale;
	private float originScale;
	private float tgY;
	private float originY;

	private Animation animation;

	public Transform sprite;
	
	private bool isTrayOn = true;
	
	public void Start()
	{
		animation = GetComponentInChildren<Animation>();

		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);

		originScale = transform.localScale.x;
		// Starts at 1 to match isTrayOn's initial true, so the sprite begins fully opaque.
		tgScale = 1;

		col = GetComponentInChildren<Collider>();
		originY = -0.90f;
		
		Vector2 screenPos = new Vector2(0f + Screen.width * (0.23f), Screen.height * 1.0f);
		Vector3 camForward = Singleton<GUICamera>.Instance.getCam().transform.forward;
		Vector3 camPos = Singleton<GUICamera>.Instance.getCam().transform.position;
		Plane plane = new Plane(camForward, camPos + camForward * 0.3f);
		Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(screenPos);
		float dist;
		plane.Raycast(ray, out dist);
		transform.position = new Vector3(ray.GetPoint(dist).x, transform.position.y, ray.GetPoint(dist).z);

	}
	
	/// <summary>
	/// Acts on the press: OnRelease runs in the same call that catches the touch, and the touch is
	/// cleared right away.
	/// </summary>
	public void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);

			if (touch != null)
			{
				OnRelease();
				touch = null;
			}

		}
	}
	
	public void OnRelease()
	{
        if (Singleton<JuingongViewJojulja>.Instance != null)
        {
            StartCoroutine(ClickBtn());
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ToolBackButton, 1f, -1);
        }
	}

	public void Update()
	{
        // Alpha eases toward its target by 10 × deltaTime per frame; going from 1 toward 0 at 60
        // fps it drops to about 0.83 after one frame.
        tgScale = Mathf.Lerp(tgScale, isTrayOn ? 1 : 0, Time.deltaTime * 10);
        sprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, tgScale);
	}
	
	public void ChangeButton()
	{
		if (isTrayOn)
			buttonOff();
		else
			buttonOn();		
	}
	
	public void buttonOn()
	{
		isTrayOn = true;
	}
	
	public void buttonOff()
	{
		isTrayOn = false;
	}
	
	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		return 
			col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
	}

	/// <summary>
	/// Waits the full clip length so the press animation finishes before the shop UI opens.
	/// </summary>
	IEnumerator ClickBtn()
	{
        animation.Play("buttonAnimNormal");
		yield return new WaitForSeconds(animation.GetClip("buttonAnimNormal").length);
  
		Singleton<GuiJojulja>.Instance.ShowShopUI();

		yield return null;
	}
}
