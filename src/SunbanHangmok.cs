/*
 * A spice shaker on the tray that is lifted by a touch and shaken over food to add taste. A press
 * on its box collider claims the touch in LIMITED state and starts LongTouch, which switches to
 * FULL if the touch is still held after 0.1 s. In FULL state Update follows the touch. When the
 * touch ray leaves the tray collider, Update closes the tray, tilts and shrinks the item, and
 * treats each reversal of its movement as a shake. A shake plays a sound and sphere-casts down
 * from the emitter to season any food, liquid food, cup water or boiling water hit, or emits plain
 * particles if nothing is hit. Without a touch the item eases back to its cached local pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spice item on the tray that can be lifted and shaken over food.
/// </summary>
public class SunbanHangmok : MonoBehaviour
{
    // Enumerators
    enum DragState
    {
        LIMITED = 0,
        FULL = 1
    }

    // Public Attributes
    public SpiceTaste taste;
    public ParticleSystem particleSystem;
    public ParticleSystem burstParticleSystem;
    public bool UseSplat;
    public Color SplatColor;
    public int ShakeEmitRate = 10;
    public float ShakeIntervalSpeed = 0.1f;
    public float UpsideDownAngle = 120f;
    public bool UseLiquidColor = true;
    public Color LiquidColor = Color.white;
    public SoriHyogwa pepper;

    // Private Attributes
    private bool started;
    private Transform trans;
    private BoxCollider boxCol;
    private MTouch touch;
    private Vector3 orgPos;
    private Quaternion orgRot;
    private Quaternion upsideDownRot;
    private Quaternion orgParticleRot;
    private Vector3 orgScale;
    private Vector3 lastP;
    private float lastDiff;
    private float lastShake;
    private bool waitingForSound;
    private bool outsideTray;
    private float lastDrip;
    public float SoundEffectDelay;
    private DragState dragState;
    private Vector2 firstTouchPos;
    private bool longPressing;
    private Vector3 targetAttachScale;
    private Vector3 attachScale;

    /// <summary>
    /// The original local position, rotation and scale cached here are the targets the item returns
    /// to. OnTouch is registered at once here, with no frame delay.
    /// </summary>
    private void Start()
    {
        this.started = true;
        this.boxCol = base.GetComponent<BoxCollider>();
        this.trans = base.transform;
        this.orgPos = this.trans.localPosition;
        this.orgRot = this.trans.localRotation;
        this.orgScale = this.trans.localScale;
        this.orgParticleRot = this.particleSystem.transform.localRotation;
        Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch), TouchWoosun.TRAY_ITEMS);
    }

    private void OnTrayClose()
    {
    }

    /// <summary>
    /// Tests the touch ray from the tray camera against this item's own box collider, up to 1000
    /// units.
    /// </summary>
    private bool CheckTouch(MTouch touch)
    {
        RaycastHit raycastHit;
        return this.boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out raycastHit, 1000f);
    }

    /// <summary>
    /// Returns early while GiguJojulja is absent. With no touch held, it looks for a new press that
    /// hits this item. A held touch that reaches Release is dropped, lastP is reset, and the
    /// long-press coroutine is stopped.
    /// </summary>
    public void OnTouch(List<MTouch> touches)
    {
        if (Singleton<GiguJojulja>.Instance == null)
        {
            return;
        }
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(CheckTouch), false);
            if (touch == null || longPressing)
            {
                return;
            }
            dragState = DragState.LIMITED;
            touch.Used = true;
            touch.UserData = this;
            waitingForSound = true;
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
            // The coroutine is started by name so that StopLongPress can stop it by the same name.
            StartCoroutine("LongTouch");
        }
        else if (touch.State == MTouchState.Release)
        {
            touch = null;
            lastP = Vector3.zero;
            StopLongPress();
        }
    }

    private void StopLongPress()
    {
        StopCoroutine("LongTouch");
        longPressing = false;
    }

    private void OnParticleHit(ParticleDelegate dl, ref ParticleCollisionEvent collisionEvent)
    {
        // Particle collisions season food with an amount of 1 at the contact point, without
        // projection.
        SpiceFgoFromCollider(collisionEvent.collider, 1f, collisionEvent.intersection, false);
    }

    private void SpiceFgoFromCollider(Collider collider, float amount, Vector3 intersection, bool projectIntersection)
    {
        // Taste is added with a fixed weight of 2, and a splat is added at the intersection only
        // when UseSplat is set.
        EumsikMulchae eumsikMulchae = collider.GetComponent<EumsikMulchae>();
        eumsikMulchae.Instance.RootAddSpiceTaste(this.taste, 2f);
        if (UseSplat)
        {
            eumsikMulchae.Instance.RootAddSpiceSplat(this.SplatColor, intersection, projectIntersection);
        }
    }

    private void SpiceLqdFromCollider(Collider collider, float amount, Vector3 intersection, bool projectIntersection)
    {
        LiquidFoodGameObject LquidFoodGameObject = collider.GetComponent<LiquidFoodGameObject>();
        // Returns when the liquid food object has no Instance bound.
        if (LquidFoodGameObject.Instance == null)
        {
            return;
        }
        LquidFoodGameObject.Instance.RootAddSpiceTaste(this.taste, 2f);
        if (UseSplat)
        {
            LquidFoodGameObject.Instance.RootAddSpiceSplat(this.SplatColor, intersection, projectIntersection);
        }
    }

    private void SpiceCwFromCollider(Collider collider, float amount, Vector3 intersection, bool projectIntersection)
    {
        CupWater CupWater = collider.GetComponent<CupWater>();
        // Taste goes to the first entry of tableLiquidFood instead of the cup, and nothing happens
        // when that list is empty. The splat colour is applied to the cup.
        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count == 0)
        {
            return;
        }

        Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].RootAddSpiceTaste(this.taste, 2f);
        if (UseSplat)
        {
            CupWater.RootAddSpiceSplat(this.SplatColor);
        }
    }

    private void SpiceBwFromCollider(Collider collider, float amount, Vector3 intersection, bool projectIntersection)
    {
        BoilWater BilWater = collider.GetComponent<BoilWater>();

        // color shift for BoilWater
        NambiJojulja nj = Singleton<NambiJojulja>.Instance;
        // Each hit moves NambiJojulja's tgcolor 5% of the way toward SplatColor. For example, a
        // red channel of 0 with a target of 1 becomes 0.05, then 0.0975 on the next hit.
        float colorLerp = 0.05f;
        Color targetColor = this.SplatColor;
        targetColor.a = nj.tgcolor.a; // maintain transparency
        nj.tgcolor = Color.Lerp(nj.tgcolor, targetColor, colorLerp);
    }
    
    private void Update()
    {
        if (Singleton<GiguJojulja>.Instance == null)
        {
            return;
        }
        float num1 = Singleton<GiguJojulja>.Instance.TrayItemDownScale;
        // The attached scale is the original scale times TrayItemDownScale; for example 1 * 0.6
        // gives 0.6.
        this.targetAttachScale = new Vector3(this.orgScale.x * num1, this.orgScale.y * num1, this.orgScale.z * num1);
        Quaternion localRotation = this.trans.localRotation;
        this.attachScale = this.trans.localScale;
        // The easing factor is deltaTime * 30: 0.5 at 60 fps, so half the gap closes each frame.
        // At 30 fps or lower, Lerp clamps it to 1 and the item snaps to its target.
        float t = Time.deltaTime * 30f;
        if (this.touch != null)
        {
            Vector3 position = this.trans.position;
            if (this.dragState == DragState.FULL)
            {
                RaycastHit raycastHit;
                // Whether the touch ray still hits the tray decides between the attached, shaking
                // pose and the idle follow pose.
                bool flag = Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(this.touch.ToRay(), out raycastHit, 1000f);
                
                if (!flag)
                {
                    // The button animation plays only while the tray is still open, so only on the
                    // first frame outside it, even though Close is called every frame.
                    if (!Singleton<SunbanJojulja>.Instance.IsClosed)
                    {
                        Singleton<GuiJojulja>.Instance.trayRootButton
                            .GetComponent<TrayButton>()
                            .trayP.transform.GetComponent<Animation>().Play("buttonAnim");
                        if (Singleton<GlazingController>.Instance != null)
                        {
                            Singleton<GuiJojulja>.Instance.glazingButton
                                .GetComponent<GlazingToolButton>().trayOnF();
                        }
                    }

                    Singleton<SunbanJojulja>.Instance.Close();
                    // The upside-down pose is the original rotation turned by the configured x and
                    // z offsets.
                    this.upsideDownRot = this.orgRot * Quaternion.Euler(Singleton<GiguJojulja>.Instance.TrayItemAngleOffsetX, 0f, Singleton<GiguJojulja>.Instance.TrayItemAngleOffsetZ);
                    
                    Vector3 atDepth;
                    // In parallel mode the target lies on a horizontal plane at the tool's height
                    // plus an offset. Otherwise it lies at a fixed depth from the camera.
                    if (Singleton<GiguJojulja>.Instance.TrayParallel)
                    {
                        atDepth = this.touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0f, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0f));
                    }
                    else
                    {
                        atDepth = this.touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.5f + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset, Singleton<SunbanCamera>.Instance.getCam());
                    }
                    
                    Quaternion localRotation2 = this.orgParticleRot;
                    Vector3 eulerAngles = localRotation2.eulerAngles;
                    // The tilt offset is added to the particle emitter's original x angle, so the
                    // emitter keeps a fixed tilt as long as the drag lasts.
                    Quaternion rotation  = Quaternion.Euler(eulerAngles.x + Singleton<GiguJojulja>.Instance.TrayItemParticleOffsetX, eulerAngles.y, eulerAngles.z);
                    this.particleSystem.transform.localRotation = rotation;
                    
                    // shift hangmok to attach status
                    position = Vector3.Lerp(position, atDepth, t);
                    localRotation = Quaternion.Slerp(localRotation, this.upsideDownRot, t);
                    this.attachScale = Vector3.Lerp(this.attachScale, this.targetAttachScale, t);
                    
                    // shake detection
                    float num2;
                    bool shakeNow = false;
                    // The shake axis is z in parallel mode and x otherwise. For example, with
                    // lastP.x at 0.2 and position.x at 0.25, num2 is -0.05, and with lastDiff at
                    // 0.03 the sign flip counts as one shake.
                    if (Singleton<GiguJojulja>.Instance.TrayParallel)
                    {
                        num2 = this.lastP.z - position.z;
                        shakeNow = (num2 > 0f && this.lastDiff < 0f);
                    }
                    else
                    {
                        num2 = this.lastP.x - position.x;
                        shakeNow = (num2 < 0f && this.lastDiff > 0f); 
                    }
                    if (shakeNow)
                    {
                        Singleton<SoriJojulja>.Instance.PlayEffect(
                            this.pepper, 0.6f, -1f);
                        
                        // check for hit
                        int glazedHit = 0;

                        // The sphere of radius 0.03 starts 1 unit above the emitter and sweeps 100
                        // units down, collecting every collider along the way.
                        RaycastHit[] hits = Physics.SphereCastAll(
                            this.particleSystem.transform.position + Vector3.up, 
                            0.03f, 
                            Vector3.down,
                            100f
                            );
                        for (int i = 0; i < hits.Length; i++)
                        {
                            // A collider that carries several of these components is seasoned once
                            // for each component and emits 10 burst particles each time.
                            var eumsikMulchae = hits[i].collider.GetComponent<EumsikMulchae>();
                            var liquidFoodGameObject = hits[i].collider.GetComponent<LiquidFoodGameObject>();
                            var cupWater = hits[i].collider.GetComponent<CupWater>();
                            var boilWater = hits[i].collider.GetComponent<BoilWater>();
                            if (eumsikMulchae != null)
                            {
                                burstParticleSystem.Emit(10);
                                
                                SpiceFgoFromCollider(hits[i].collider, 5f, 
                                    burstParticleSystem.transform.position, true);
                                glazedHit += 1;
                            }

                            if (liquidFoodGameObject != null)
                            {
                                burstParticleSystem.Emit(10);
                                SpiceLqdFromCollider(hits[i].collider, 5f, 
                                    burstParticleSystem.transform.position, true);
                                glazedHit += 1;
                            }

                            if (cupWater != null)
                            {
                                burstParticleSystem.Emit(10);
                                SpiceCwFromCollider(hits[i].collider, 5f, 
                                    burstParticleSystem.transform.position, true);
                                glazedHit += 1;
                            }

                            if (boilWater != null)
                            {
                                burstParticleSystem.Emit(10);
                                SpiceBwFromCollider(hits[i].collider, 5f, 
                                    burstParticleSystem.transform.position, true);
                                glazedHit += 1;
                            }
                        }
                        // Plain particles are emitted only when the sweep seasons nothing.
                        if (glazedHit == 0){
                            particleSystem.Emit(ShakeEmitRate);}
                    }
                    // Stores this frame's movement and position for the next frame's reversal
                    // test. Because lastP is zeroed whenever the item is idle, the first
                    // comparison after that is measured from the origin.
                    this.lastDiff = num2;
                    this.lastP = position;
                }
                else
                {
                    Vector3 atDepth;
                    // While over the tray the item follows the touch 0.3 units past depthLen and
                    // eases back to its original rotation and scale.
                    atDepth = this.touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());
                    
                    // shift hangmok to idle status
                    position = Vector3.Lerp(position, atDepth, t);
                    localRotation = Quaternion.Slerp(localRotation, this.orgRot, t);
                    this.attachScale = Vector3.Lerp(this.attachScale, this.orgScale, t);
                   
                    
                    this.lastP = Vector3.zero;
                }
                
            }
            
            // In LIMITED state position is still the current one, so the item stays put until
            // LongTouch switches to FULL.
            this.trans.position = position;
        }
        else
        {
            // Without a touch, position and rotation ease at 12.5 per second, while scale still
            // uses the faster factor t.
            Vector3 vector = Vector3.Lerp(this.trans.localPosition, this.orgPos, Time.deltaTime * 12.5f);
            localRotation = Quaternion.Slerp(localRotation, this.orgRot, Time.deltaTime * 12.5f);
            this.attachScale = Vector3.Lerp(this.attachScale, this.orgScale, t);
            this.trans.localPosition = vector;
            this.lastP = Vector3.zero;
        }
        // Rotation and scale are written back every frame, whichever branch ran.
        this.trans.localRotation = localRotation;
        this.trans.localScale = this.attachScale;
    }

    /// <summary>
    /// If the touch has been released or is no longer in Hold after 0.1 s, the state stays LIMITED
    /// and the item never lifts for that touch.
    /// </summary>
    private IEnumerator LongTouch()
    {
        yield return new WaitForSeconds(0.1f);
        if (this.touch != null && this.touch.State == MTouchState.Hold)
        {
            this.dragState = DragState.FULL;
        }
        yield return null;
    }
}
