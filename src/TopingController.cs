/*
 * Runs the glazing station. Dragging the slider lowers glazingSlideGeo, and each time it nears the
 * bottom the rotating geometry is turned by 60 degrees; the slider eases back up when released.
 * Update also eases the game camera sideways and in depth between position A and tray offsets
 * taken from GiguJojulja. On start, food whose index was passed through GiguLoader is put on the
 * tray and the table food's drags are released at the end of that frame. RootAddSpiceSplat
 * recolors mesh vertices near a raycast hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TopingController : Singleton<TopingController>
{
    EumsikJojulja EumsikJojulja;
    MTouch touch = null;

    public bool isCamPosA = true;

    public GameObject glazingSlideGeo;
    public Collider glazingSlideCol;

    float slideTouchDeltaDist;
    MTouch slideTouch = null;
    Vector2 firstSlidePrePos;
    Vector2 slidePrePos;

    /// <summary>
    /// The slider's current local Y and its rest height; the rest height is also the top of the
    /// drag range.
    /// </summary>
    float slideCurYPos;
    float slideOriginYPos;
    bool glazingLqdOn;

    /// <summary>
    /// Latch that allows one rotation per downward slide. It resets once the slider rises above
    /// 0.00827.
    /// </summary>
    bool isSliderGeoMoved = false;
    float touchDeltaDist;

    float cameraTargetOffset;
    float cameraOffset;

    float cameraTargetOffsetZ;
    float cameraOffsetZ;

    public GameObject glazingRotGeo;

    /// <summary>
    /// Yaw of the rotating geometry. The current value eases toward the target, which steps up by
    /// 60 on each full slide.
    /// </summary>
    float glCurRotY;
    float glTargetRotY;
    float glOriginRotY;

    bool isRotGeoMoved = false;

    public Transform rayPointA;
    public Transform rayPointB;

    Transform curDonut;
    public Collider patternCol;
    public Collider topingCol;
    public GlazingPressure glPressure;
	public TopingPressure tpPressure;
    public Color curColor;
    public SoriJeryo glazingLoop;

    public Transform SlotA;
    public Transform SlotB;
    public Transform SlotC;
    public Transform SlotD;
    public Transform SlotE;
    public Transform SlotF;
    public Transform candyHolder;

    void Start()
    {
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);

		#region 추천 올려지기 기능

		// A value other than -1 means a plate's food was passed in and is spawned on the tray.
		if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
		{
			Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
			StartCoroutine(SpawnFoodCo());
		}

		#endregion

		// localEulerAngles.y is an angle in degrees, matching its later use as an Euler angle.
		glOriginRotY = glCurRotY = glTargetRotY = glazingRotGeo.transform.localEulerAngles.y;
        slideCurYPos = slideOriginYPos = glazingSlideGeo.transform.localPosition.y;
    }

	private IEnumerator SpawnFoodCo()
	{
		// Runs at the end of the frame, after Start's spawn, and then releases every table food's
		// drag.
		yield return new WaitForEndOfFrame();

		if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
		{
			foreach (EumsikGakChae curInst in Singleton<EumsikJojulja>.Instance.tableFood)
			{
				curInst.Object.drag.ReleaseTouch();
			}
		}
	}

    void OnTouch(List<MTouch> touches)
    {
        // Only one slide touch is tracked. A press on glazingSlideCol starts pouring with its
        // sound, its release stops it, and other events are ignored while it is held.
        if (slideTouch == null)
        {
            slideTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, SlideTouchFilter);

			if (slideTouch != null)
			{
				firstSlidePrePos = slideTouch.Position;
				glazingLqdOn = true;
				Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerFulling, 1f);
			}
        }
        else
        {
            if (slideTouch.State == MTouchState.Release)
            {
                glazingLqdOn = false;
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerGlazing, 2f);
                slideTouch = null;
            }
            else
            {
                return;
            }
        }
    }

    bool SlideTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return glazingSlideCol.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    public void SetCamPosAOn()
    {
        isCamPosA = true;
    }

    public void SetCamPosAOff()
    {
        isCamPosA = false;
    }

    void RotateCenterRotGeo()
    {
        glTargetRotY = glCurRotY + 60;
    }

    void Update()
    {
        if (slideTouch == null)
        {
            slideCurYPos = Mathf.Lerp(slideCurYPos, slideOriginYPos, Time.deltaTime * 5f);
        }
        else
        {
            if (slideTouch.State == MTouchState.Hold)
            {
                // The absolute drag in pixels maps from 0..Screen.height/3 onto
                // slideOriginYPos..0.00421. With a 1080-pixel screen, a 180-pixel drag either way
                // lands halfway. Results past either end are pulled back just inside the range.
                touchDeltaDist = slideTouch.Position.y - firstSlidePrePos.y;
                slideCurYPos = MathHelperDonut.Remap(Mathf.Abs(touchDeltaDist), 0, Screen.height / 3f, slideOriginYPos, 0.00421f);

                if (slideCurYPos > slideOriginYPos)
                {
                    slideCurYPos = slideOriginYPos - 0.00002f;
                }

                if (slideCurYPos < 0.00421f)
                {
                    slideCurYPos = 0.00425f;
                }

                // Dropping below 0.005 rotates once. The latch resets only above 0.00827, so small
                // moves near the bottom do not rotate again.
                if (slideCurYPos < 0.005f && isSliderGeoMoved == false)
                {
                    RotateCenterRotGeo();
                    isSliderGeoMoved = true;
                }

                if (slideCurYPos > 0.00827f)
                {
                    isSliderGeoMoved = false;
                }

                slidePrePos = slideTouch.Position;
            }
        }

        glazingSlideGeo.transform.localPosition = new Vector3(glazingSlideGeo.transform.localPosition.x, slideCurYPos, glazingSlideGeo.transform.localPosition.z);
        
        // Eases at deltaTime*5. A target 60 degrees ahead advances about 5 degrees in the first
        // frame at 60 fps.
        glCurRotY = Mathf.Lerp(glCurRotY, glTargetRotY, Time.deltaTime * 5f);
        glazingRotGeo.transform.localRotation = Quaternion.Euler(glazingRotGeo.transform.localRotation.x, glCurRotY, glazingRotGeo.transform.localRotation.z);

        // Away from position A, the targets are GiguJojulja's tray offset scales, or 0 without a
        // GiguJojulja. Position A targets 0.
        if (isCamPosA == false)
        {
            if (Singleton<GameCamera>.Instance != null)
            {
                cameraTargetOffset = Singleton<GiguJojulja>.Instance == null ? 0 : (Singleton<GiguJojulja>.Instance.trayCamLeftOffsetScale);
                cameraTargetOffsetZ = Singleton<GiguJojulja>.Instance == null ? 0 : (Singleton<GiguJojulja>.Instance.trayCamZOffsetScale);
            }
        }
        else
        {
            if (Singleton<GameCamera>.Instance != null)
            {
                cameraTargetOffset = 0;
                cameraTargetOffsetZ = 0;
            }
        }

        // Offsets ease at deltaTime*7 and are sent to the camera every frame.
        cameraOffset = Mathf.Lerp(cameraOffset, cameraTargetOffset, Time.deltaTime * 7f);
        Singleton<GameCamera>.Instance.MoveX(cameraOffset);

        cameraOffsetZ = Mathf.Lerp(cameraOffsetZ, cameraTargetOffsetZ, Time.deltaTime * 7f);
        Singleton<GameCamera>.Instance.MoveZ(cameraOffsetZ);
    }

    /// <summary>
    /// Moves the hit point into the collider's local space. It then recolors each shared-mesh
    /// vertex, scaled by the X scale and shifted -0.02 in Z, whose squared distance from that point
    /// is under 0.001 (about 0.03 units). Alpha is set to 255 and the array is written to the mesh
    /// instance.
    /// </summary>
    internal void RootAddSpiceSplat(RaycastHit hit, Color32 color)
    {
        Matrix4x4 MInverse = hit.collider.transform.localToWorldMatrix.inverse;
        Vector3 LPos = MInverse.MultiplyPoint(hit.point);
        Vector3[] VertsP = hit.collider.GetComponent<MeshFilter>().sharedMesh.vertices;
        Color32[] colors32 = hit.collider.GetComponent<MeshFilter>().sharedMesh.colors32;
        for (int i = 0; i < VertsP.Length; i++)
        {
            float dist = (LPos - (VertsP[i] * hit.collider.transform.localScale.x + new Vector3(0f, 0, -0.02f))).sqrMagnitude;
            if (dist < 0.001f)
            {
                colors32[i].r = (byte)color.r;
                colors32[i].g = (byte)color.g;
                colors32[i].b = (byte)color.b;
                colors32[i].a = 255;
            }
        }
        hit.collider.GetComponent<MeshFilter>().mesh.colors32 = colors32;
    }

    /// <summary>
    /// Unregisters from touch and spawn events and sets both camera offsets back to zero, so the
    /// camera does not keep the tray offset.
    /// </summary>
    void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }

        if (EumsikJojulja != null)
        {
            EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
        }

        Singleton<GameCamera>.Instance.MoveX(0f);
        Singleton<GameCamera>.Instance.MoveZ(0f);
    }

    void OnFoodGameObjectSpawned(EumsikMulchae fgo)
    {

    }
}
