/*
 * Drives a glazing station from touch input: a slide handle that dispenses and paints glaze, and
 * two levers that each turn a turntable by 90 degrees. OnTouch, registered with TouchSystem in
 * Start, claims and releases touches for the three controls and keeps each in its own field.
 * Update reads those fields every frame to move the lever, slide and dispenser geometry, scale the
 * liquid, drive the looping sound, ease the turntable and shift the camera. SlideOn picks the
 * donut above rayPointB when the slide is pressed, and while the slide is held, Glazing casts rays
 * downward and RootAddSpiceSplat recolors mesh vertices near each hit. OnDestroy undoes the touch
 * registration and the camera offsets.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GlazingController : Singleton<GlazingController>
{
    /// <summary>
    /// Cached in Start and used in OnDestroy to detach OnFoodGameObjectSpawned.
    /// </summary>
    EumsikJojulja EumsikJojulja;
    MTouch touch;

    float joyStickLen = 25f;
    public GameObject joyStick;
    public GameObject joyStickHeader;
    /// <summary>
    /// Current lever A angle in degrees about local X; Update keeps it between -64 and -19 and
    /// writes it to joyStick each frame.
    /// </summary>
    float JoyStickRot;
    float JoyStickTargetRot;
    Quaternion JoyStickOriginRot;
    public Collider JoyStickCollider;

    /// <summary>
    /// Scratch value that Update assigns just before each read, for lever A, lever B and the slide
    /// in turn, so it carries nothing between uses.
    /// </summary>
    float touchDeltaDist;
    /// <summary>
    /// Touch currently holding lever A, or null; it is set and cleared in OnTouch.
    /// </summary>
    MTouch joystickTouch;
    /// <summary>
    /// Screen position where the lever A press began; drag length is measured from here, not from
    /// the previous frame.
    /// </summary>
    Vector2 firstPrePos;
    Vector2 prePos;

    /// <summary>
    /// Written while lever A is held: true on frames where the touch moved down the screen, false
    /// otherwise, including frames with no movement.
    /// </summary>
    public bool isRotaing = false;
    
    float joyStickBLen = 25f;
    public GameObject joyStickB;
    public GameObject joyStickBHeader;
    float JoyStickBRot;
    float JoyStickBTargetRot;
    Quaternion JoyStickBOriginRot;
    public Collider JoyStickBCollider;

    float touchBDeltaDist;
    MTouch joystickBTouch;
    Vector2 firstPrePosB;
    Vector2 prePosB;

    public Collider ButtonCollider;

    public bool isCamPosA = true;

    /// <summary>
    /// Camera offsets: the targets are chosen from isCamPosA, and the current values ease toward
    /// them in Update.
    /// </summary>
    float cameraTargetOffset = 0;
    float cameraOffset = 0;

    float cameraTargetOffsetZ = 0;
    float cameraOffsetZ = 0;

    public GameObject glazingRotGeo;
    /// <summary>
    /// Turntable Y angles in degrees: RotateCenterRotGeo raises the target by 90, and Update eases
    /// the current value toward it.
    /// </summary>
    float glCurRotY = 0;
    float glTargetRotY = 0;
    float glOriginRotY = 0;
    /// <summary>
    /// Latches that let each lever trigger one turntable turn per pull; each is re-armed only when
    /// its lever comes back near rest.
    /// </summary>
    bool isRotGeoMoved = false;
    bool isRotGeoMovedB = false;

    public GameObject glazingSlideGeo;
    public GameObject glazerGeo;
    public GameObject glazingLqdObj;

    /// <summary>
    /// Scale captured in Start; while glazing, the liquid's Y scale grows toward five times this
    /// value.
    /// </summary>
    public Vector3 glazingLqdOriginScale;
    public float glazingLqdCurY;

    public Collider glazingSlideCol;

    float slideTouchDeltaDist;
    MTouch slideTouch;
    Vector2 firstSlidePrePos;
    Vector2 slidePrePos;
    /// <summary>
    /// Slide handle local Y; slideOriginYPos is its rest height and also the top of its travel.
    /// </summary>
    float slideCurYPos;
    float slideOriginYPos;
    /// <summary>
    /// True from the slide press until its release; drives liquid scale, wave height and loop
    /// volume in Update.
    /// </summary>
    bool glazingLqdOn = false;

    // glazed transform
    public GameObject slotA, slotB, slotC, slotD;
    public Transform rayPointA, rayPointB;
    public List<Transform> glazingRayPointList;
    /// <summary>
    /// Donut chosen by SlideOn when the slide is pressed.
    /// </summary>
    Transform curDonut;

    public GlazingLiquid glLiquid, prLiquid;
    public Collider glazingCol, pressureCol;
    public GlazingPressure glPressure;
    /// <summary>
    /// Glaze color used for painting and for the dispenser material in Start; GlazingLiquid also
    /// reads it when it refills.
    /// </summary>
    public Color curColor;

    public SoriJeryo glazingLoop;

    void Start()
    {
        Singleton<BottomSunbanJojulja>.Instance.SetItems(0);
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;

        // OnTouch receives touch lists at TOOL priority from here until OnDestroy removes it.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);

        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            // Runs one frame later and releases the drag of every entry in tableFood with false.
            StartCoroutine(SpawnFoodCo());
        }

        JoyStickOriginRot = joyStick.transform.localRotation;
        JoyStickBOriginRot = joyStickB.transform.localRotation;

        // localEulerAngles.y is an angle in degrees, matching its later use as the Euler Y of the
        // turntable target.
        glOriginRotY = glCurRotY = glTargetRotY = glazingRotGeo.transform.localEulerAngles.y;

        // Rest height of the slide; Update eases back to it whenever the slide is not touched.
        slideCurYPos = slideOriginYPos = glazingSlideGeo.transform.localPosition.y;

        glazingLqdOriginScale = glazingLqdObj.transform.localScale;
        glazingLqdObj.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_Color", curColor);
    }

    IEnumerator SpawnFoodCo()
    {
        yield return new WaitForEndOfFrame();
        if(Singleton<EumsikJojulja>.Instance.tableFood.Count>0)
        {
            foreach (var curInst in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                curInst.Object.drag.ReleaseTouch(false);
            }
        }
    }

    /// <summary>
    /// Handles the slide, lever A and lever B, in that order. Each free slot takes a touch that
    /// FilterTouch returns for state Press and that slot's filter, and an occupied slot is cleared
    /// on release. An occupied slot that is not yet released returns at once. So while the slide is
    /// held, neither lever can be grabbed, and while lever A is held, lever B cannot.
    /// </summary>
    void OnTouch(List<MTouch> touches)
    {
        if (slideTouch == null)
        {
            slideTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, SlideTouchFilter);
            if (slideTouch != null)
            {
                firstSlidePrePos = slideTouch.Position;
                // SlideOn runs once per press, so the donut to paint is chosen when the slide is
                // first touched.
                SlideOn();
                glazingLqdOn = true;
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerFulling,1f);
            }
        }
        else
        {
            if (slideTouch.State != MTouchState.Release)
            {
                return;
            }
            glazingLqdOn = false;
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerGlazing, 2f);
            slideTouch = null;
        }

        // edit glazing main
        if (joystickTouch == null)
        {
            joystickTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, JoyStickTouchFilter);
            if (joystickTouch != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerLever, 1f);
                firstPrePos = joystickTouch.Position;
            }
        }
        else
        {
            if (joystickTouch.State != MTouchState.Release)
            {
                return;
            }
            joystickTouch = null;
        }

        // edit glazing sub
        if (joystickBTouch == null)
        {
            joystickBTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, JoyStickBTouchFilter);
            if (joystickBTouch != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerLever, 1f);
                firstPrePosB = joystickBTouch.Position;
            }
        }
        else
        {
            if (joystickBTouch.State == MTouchState.Release)
            {
                joystickBTouch = null;
            }
        }
    }

    /// <summary>
    /// Touch filters: each returns whether the touch's ray hits the given collider within 1000
    /// units, so touches that miss are ignored for that control.
    /// </summary>
    bool ButtonTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return ButtonCollider.Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    bool JoyStickTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return JoyStickCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    bool JoyStickBTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return JoyStickBCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    bool SlideTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return glazingSlideCol.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    /// <summary>
    /// A false isCamPosA moves the camera toward the GiguJojulja tray offsets, and true moves it
    /// back to zero; Update does the easing.
    /// </summary>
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
        // Adds 90 to the current angle, not to the target, so a trigger during a turn counts from
        // the current angle. With current 45 and target 90, the new target is 135.
        glTargetRotY = glCurRotY + 90f;
    }
    
    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        if (joystickTouch == null)
        {
            // When lever A is free, its angle eases toward JoyStickTargetRot, and the clamp below
            // still bounds the result.
            JoyStickRot = Mathf.Lerp(JoyStickRot, JoyStickTargetRot, Time.deltaTime * 5);
        }
        else
        {
            if (joystickTouch.State == MTouchState.Hold)
            {
                Vector2 basePoint = (Vector2)Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStickHeader.transform.position);

                // The vertical drag length is scaled by 1.5, so the result depends only on how far
                // the press has moved. Example: start 300, now 100 gives (100 - 300) * 1.5 = -300.
                touchDeltaDist = (joystickTouch.Position.y - firstPrePos.y) * 1.5f;
                Vector2 move = joystickTouch.Position - prePos;
                Vector2 moveDir = move.normalized;
                // Remap pairs the drag range -200 to -650 with the angle range -20 to -65.
                float rotate = MathHelperDonut.Remap(touchDeltaDist, -200f, -650f, -20f, -65f);
                JoyStickRot = rotate;

                if (moveDir.y < 0)
                {
                    isRotaing = true;
                }
                else
                {
                    isRotaing = false;
                }

                prePos = joystickTouch.Position;
            }
        }

        // Clamp to -64..-19: a value past a bound is set one degree inside it, so -10 becomes -19
        // and -70 becomes -64.
        if (JoyStickRot > -20)
        {
            JoyStickRot = -19f;
        }

        if (JoyStickRot < -65)
        {
            JoyStickRot = -64f;
        }

        // Passing below -48 turns the turntable once, and isRotGeoMoved blocks more turns until
        // the lever rises above -23. Holding at -50 for many frames gives one 90 degree turn, not
        // one per frame.
        if(JoyStickRot < -48 && !isRotGeoMoved)
        {
            RotateCenterRotGeo();
            isRotGeoMoved = true;
        }

        if(JoyStickRot > -23)
        {
            isRotGeoMoved = false;
        }

        // Only X comes from the lever; Y and Z keep the rest rotation read in Start.
        joyStick.transform.localRotation = Quaternion.Euler(JoyStickRot, JoyStickOriginRot.eulerAngles.y, JoyStickOriginRot.eulerAngles.z);

        // Lever B mirrors lever A with positive angles: the same 1.5 drag scale and drag range, an
        // angle range of 20 to 65 clamped to 19..64, a turn above 48 and a re-arm below 23. It has
        // its own latch, so each lever can add a turn.
        if (joystickBTouch == null)
        {
            JoyStickBRot = Mathf.Lerp(JoyStickBRot, JoyStickBTargetRot, Time.deltaTime * 5);
        }
        else
        {
            if (joystickBTouch.State == MTouchState.Hold)
            {
                Vector2 basePoint = (Vector2)Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStickBHeader.transform.position);

                touchDeltaDist = (joystickBTouch.Position.y - firstPrePosB.y) * 1.5f;
                Vector2 move = joystickBTouch.Position - prePosB;
                Vector2 moveDir = move.normalized;
                float rotate = MathHelperDonut.Remap(touchDeltaDist, -200f, -650f, 20f, 65f);
                JoyStickBRot = rotate;

                prePosB = joystickBTouch.Position;
            }
        }

        if (JoyStickBRot < 20)
        {
            JoyStickBRot = 19f;
        }

        if (JoyStickBRot > 65)
        {
            JoyStickBRot = 64f;
        }

        if (JoyStickBRot > 48 && !isRotGeoMovedB)
        {
            RotateCenterRotGeo();
            isRotGeoMovedB = true;
        }

        if (JoyStickBRot < 23)
        {
            isRotGeoMovedB = false;
        }

        joyStickB.transform.localRotation = Quaternion.Euler(JoyStickBRot, JoyStickBOriginRot.eulerAngles.y, JoyStickBOriginRot.eulerAngles.z);

        // When the slide is free, it eases back to rest. While held, the raw vertical drag, with
        // no 1.5 scale, is paired with the range 23 to -300 and the height range from rest down to
        // -0.00247.
        if(slideTouch == null)
        {
            slideCurYPos = Mathf.Lerp(slideCurYPos, slideOriginYPos, Time.deltaTime * 5);
        }
        else
        {
            if(slideTouch.State == MTouchState.Hold)
            {
                Vector2 basePoint = (Vector2)Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStickHeader.transform.position);

                touchDeltaDist = slideTouch.Position.y - firstSlidePrePos.y;
                slideCurYPos = MathHelperDonut.Remap(touchDeltaDist, 23, -300, slideOriginYPos, -0.00247f);

                // A result above rest is set just below it, so the handle never rises past where
                // it started.
                if (slideCurYPos > slideOriginYPos)
                {
                    slideCurYPos = slideOriginYPos - 0.00002f;
                }

                slidePrePos = slideTouch.Position;
                // Glazing runs on every held frame, even when the finger has not moved, so color
                // keeps being applied while the slide stays pressed.
                Glazing();
            }
        }

        glazingSlideGeo.transform.localPosition = new Vector3(glazingSlideGeo.transform.localPosition.x, slideCurYPos, glazingSlideGeo.transform.localPosition.z);
        // The dispenser's X follows the slide: Remap pairs the slide range rest..-0.00247 with
        // 0..0.00366.
        float glazerPos = MathHelperDonut.Remap(slideCurYPos, slideOriginYPos, -0.00247f, 0f, 0.00366f);
        glazerGeo.transform.localPosition = new Vector3(glazerPos, glazerGeo.transform.localPosition.y, glazerGeo.transform.localPosition.z);
        // The liquid's Y scale eases at rate 15 toward five times its start scale while
        // glazingLqdOn is true, and back to the start scale otherwise; wave height is zero when it
        // is off.
        glazingLqdCurY = Mathf.Lerp(glazingLqdCurY, glazingLqdOn == false ? glazingLqdOriginScale.y : glazingLqdOriginScale.y * 5, Time.deltaTime * 15);
        glazingLqdObj.transform.GetChild(0).GetComponent<GlazerLqd>().MaxWaveHeight = glazingLqdOn == false ? 0f : glazingLqdObj.transform.GetChild(0).GetComponent<GlazerLqd>().OriginMaxWaveHeight;
        glazingLqdObj.transform.localScale = new Vector3(glazingLqdOriginScale.x, glazingLqdCurY, glazingLqdOriginScale.z);

        // The loop is requested every frame with 0 when off and 0.5 when on, and the returned
        // SoriJeryo is kept and passed back in the next frame.
        glazingLoop = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<AlvafenSoriJungsim>.Instance.glazerGlazingLoop, glazingLoop,
            glazingLqdOn == false ? 0f : 0.5f, 1f);

        // rotate center y
        glCurRotY = Mathf.Lerp(glCurRotY, glTargetRotY, Time.deltaTime * 5);
        // At rate 5 per second, the turntable covers roughly 90% of a 90 degree step in about half
        // a second.
        glazingRotGeo.transform.localRotation = Quaternion.Euler(glazingRotGeo.transform.localRotation.x, glCurRotY, glazingRotGeo.transform.localRotation.z);

            if (!isCamPosA)
            {
            if (Singleton<GameCamera>.Instance != null)
            {
                cameraTargetOffset = Singleton<GiguJojulja>.Instance == null ? 0 : Singleton<GiguJojulja>.Instance.trayCamLeftOffsetScale;
                cameraTargetOffsetZ = Singleton<GiguJojulja>.Instance == null ? 0 : Singleton<GiguJojulja>.Instance.trayCamZOffsetScale;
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

            // Both offsets ease at rate 7 and are sent to GameCamera every frame, including when
            // they are zero.
            cameraOffset = Mathf.Lerp(cameraOffset, cameraTargetOffset, Time.deltaTime * 7);
            Singleton<GameCamera>.Instance.MoveX(cameraOffset);

            cameraOffsetZ = Mathf.Lerp(cameraOffsetZ, cameraTargetOffsetZ, Time.deltaTime * 7);
            Singleton<GameCamera>.Instance.MoveZ(cameraOffsetZ);
    }

    /// <summary>
    /// Casts upward from rayPointB for 0.054 units; if several hits carry GlazingHolder, the last
    /// in the array wins. If the holder's first child has children, its first grandchild becomes
    /// curDonut, and that object's first child is moved to layer 16.
    /// </summary>
    void SlideOn()
    {
        RaycastHit[] hits = Physics.RaycastAll(rayPointB.transform.position, Vector3.up, 0.054f);
        Transform body = null;

        foreach(RaycastHit hit in hits)
        {
            if(hit.collider.transform.GetComponent<GlazingHolder>() != null)
            {
                body = hit.collider.transform;
            }
        }

        if(body != null)
        {
            if (body.transform.GetChild(0).childCount != 0)
            {
                curDonut = body.transform.GetChild(0).GetChild(0);
                curDonut.GetChild(0).gameObject.layer = 16;
            }
        }
    }

    /// <summary>
    /// From each point in glazingRayPointList, casts an unlimited downward ray against the layer
    /// named decoCream only and paints curColor at each hit.
    /// </summary>
    void Glazing()
    {
        for(int i=0; i<glazingRayPointList.Count; i++)
        {
            RaycastHit hit;
            Ray ray = new Ray(glazingRayPointList[i].position, Vector3.down);

            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("decoCream")))
            {
                EumsikMulchae donut = hit.collider.GetComponent<EumsikMulchae>();
                RootAddSpiceSplat(hit, curColor);
            }
        }
    }

    /// <summary>
    /// The hit point is converted to collider-local space and compared with each vertex after that
    /// vertex is scaled by the collider's X scale and shifted -0.02 on Z. A squared distance under
    /// 0.001, a distance under about 0.032, gives the vertex this color with alpha 255; other
    /// vertices keep their color.
    /// </summary>
    internal void RootAddSpiceSplat(RaycastHit hit, Color32 color)
    {
        Matrix4x4 worldToLocal = hit.collider.transform.localToWorldMatrix.inverse;
        Vector3 point = worldToLocal.MultiplyPoint(hit.point);
        // Get our vertices and colors and modify them
        Vector3[] vertices = hit.collider.GetComponent<MeshFilter>().sharedMesh.vertices;
        Color32[] colors = hit.collider.GetComponent<MeshFilter>().sharedMesh.colors32;
        for (int i = 0; i < vertices.Length; i++)
        {
            var dif = (point - (vertices[i] * hit.collider.transform.localScale.x + new Vector3(0, 0, -0.02f))).sqrMagnitude;

            if (dif < 0.001f)
            {
                colors[i].r = color.r;
                colors[i].g = color.g;
                colors[i].b = color.b;
                colors[i].a = (byte)255;
            }
        }

        // Writing through mesh gives the MeshFilter its own copy on first use, and sharedMesh then
        // refers to that copy, so later calls read back earlier paint and it builds up.
        hit.collider.GetComponent<MeshFilter>().mesh.colors32 = colors;
    }

    /// <summary>
    /// OnDestroy is called when the MonoBehaviour will be destroyed.
    /// </summary>
    void OnDestroy()
    {
        // TouchSystem is null-checked before the delegate is removed, and MoveX and MoveZ with 0
        // return the camera offsets to zero.
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }

        if (EumsikJojulja != null)
        {
            EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
        }

        Singleton<GameCamera>.Instance.MoveX(0);
        Singleton<GameCamera>.Instance.MoveZ(0);
    }

    void OnFoodGameObjectSpawned(EumsikMulchae fgo)
    {
    }
}
