/*
 * Controls the rolling pin that spreads the dough. A press on its box collider grabs the pin and
 * sets the dough's spreading flag. While the pin is held, Update slides it across the dough, runs
 * the dough animator only on frames when the pin moves in z, and spins the pin to match. When the
 * animator reaches spreadIdle, dragging stops and MilDaeController takes over. SetStickReady and
 * SetStickOut move the pin between its two poses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MildaeStickController : MonoBehaviour {

	Transform trans;
	MTouch touch;
    protected BoxCollider Col;
    public bool enableDrag;
    private Vector3 floatPos, floatPosTarget, floatOffset;

    [HideInInspector]
    public LiquidFoodInstance Instance;
    public GameObject mixtureHolder;
    Vector3 prePos;
    bool spreadFinished = false;
    private bool isAnimationRunning = false;
    public Transform stickInit;
    public Transform stickOut;
    private bool soundOn = false;
	void Start () {
		Col = GetComponent<BoxCollider>();
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        enableDrag = true;
		trans = this.transform;
		Instance = new LiquidFoodInstance(Color.black);
	}


    public void OnTouch(List<MTouch> touches)
    {
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, true);
            if (touch != null)
            {
                // UserData points back at this pin; the spreading flag is set on grab, even if the
                // pin is never moved.
                touch.UserData = this;
                touch.Used = true;
                if (Singleton<MilDaeController>.Instance.liquid != null)
                {
                    Singleton<MilDaeController>.Instance.liquid.GetComponent<Animator>().SetBool("spreading", true);
                }
            }
        }
        else if (touch.State == MTouchState.Release)
        {
            touch = null;
        }
    }

	// Update is called once per frame
	void Update () {

        if (!enableDrag) {
            return;
        }

		if(touch != null) {
			Vector3 startPos = trans.position;
            // The touch is projected onto the horizontal plane at the tool's height, lifted 0.03,
            // and x is then clamped to 7.23–7.6.
            Vector3 pos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0, 0.03f, 0);
            if(pos.x > 7.6f)
            {
                pos.x = 7.6f;
            }
            else if(pos.x < 7.23f)
            {
                pos.x = 7.23f;
            }
            // A Lerp factor of deltaTime*10 is about 0.17 at 60 fps, so the pin trails the finger.
            trans.position = Vector3.Lerp(startPos, pos, Time.deltaTime * 10);
			if(Singleton<MilDaeController>.Instance.liquid != null)
			{
				Animator CurAnim = Singleton<MilDaeController>.Instance.liquid.GetComponent<Animator>();
                // The animator only advances while the pin moves more than 0.001 in z, so
                // spreading progress follows the rolling. The dough sound starts on the first such
                // move and plays once.
                if (Mathf.Abs(trans.position.z - prePos.z) > 0.001f)
                {
                    CurAnim.enabled = true;
                    
                    if (!soundOn)
                    {
                        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.dough,1f,-1f);
                        soundOn = true;
                    }
                }
                else
                {
                    CurAnim.enabled = false;
                }
                // Fires once when the state reaches spreadIdle while the pin is held.
                if (!spreadFinished && CurAnim.GetCurrentAnimatorStateInfo(0).IsName("spreadIdle")) {
                    spreadFinished = true;
                    enableDrag = false;
                    // The animator is turned back on so it keeps running after the pin stops being
                    // moved.
                    CurAnim.enabled = true;
                    Singleton<MilDaeController>.Instance.OnMixtureSpreadComplete();
                }

                // Spins 1000 degrees per unit of z travel, signed by direction; moving 0.01
                // forward turns the pin 10 degrees about z.
                if (trans.position.z - prePos.z > 0) {
					trans.Rotate(0, 0, 1000 * Mathf.Abs(trans.position.z - prePos.z));
				} else {
                    trans.Rotate(0, 0, -1000 * Mathf.Abs(trans.position.z - prePos.z));
                }
			}
		}
		// Recorded every frame while drag is on, so a new grab compares against the current
		// position.
		prePos = trans.position;
	}

    void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }
    }
		

    bool TouchFilter(MTouch filterTouch)
    {
        RaycastHit hitInfo;

        return Col.Raycast(filterTouch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hitInfo, 1000.0f);
    }
    
	public void SetStickOut() {
        StartCoroutine(MoveAnimationCo(1f,stickOut.position,stickOut.rotation));
	}

    public void SetStickReady() {
        StartCoroutine(MoveAnimationCo(1f,stickInit.position, stickInit.rotation));
	}

	IEnumerator MoveAnimationCo(float time,Vector3 tgVec,Quaternion tgRot) {

		// A request made while another move runs does nothing, so the first of two overlapping
		// moves wins.
		if (!isAnimationRunning) {
			isAnimationRunning = true;
			float i = 0.0f;
			// i grows by deltaTime/time. Each frame lerps from the current position by i, so the
			// move eases out and lands exactly on tgVec once i reaches 1.
			float rate = 1.0f/time;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				Vector3 target = Vector3.Lerp(transform.position, tgVec,i);
				transform.position = target;
				yield return 0;
			} 

			isAnimationRunning = false;
			
		}
		yield return 0;
	}

}
