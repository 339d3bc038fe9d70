/*
 * Runs a hand-held shaker that the player tilts or drags to drop up to six chocolate pieces. Start
 * builds a Farseer body and a fixed mouse joint anchored at the object's starting position. It
 * also registers OnTouch and counts the filled tray slots. Each frame, Update pushes the body with
 * device acceleration and eases the hand models. While the object keeps moving, Update adds to
 * shakingTime and calls FallChocolate. That method releases each filled slot once its threshold is
 * passed, until every filled slot is out. When no tilt is read and a touch that hit the collider
 * is held, Update moves the joint anchor to the clamped touch point; on release OnTouch puts the
 * anchor back at the start.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using UnityEngine;
using FarseerPhysics.Dynamics.Joints;
public class MainTulShaker : MonoBehaviour
{

    /// <summary>
    /// The touch that pressed the shaker's collider; it stays set until OnTouch sees it released.
    /// </summary>
    private MTouch touch;
    /// <summary>
    /// Pulls the body toward WorldAnchorB: the touch point while dragging, originTarget otherwise.
    /// </summary>
    protected FixedMouseJoint mouseJoint;
    private Collider pressureCollider;
    private FarseerPhysics.Dynamics.Body pressureBody;
    /// <summary>
    /// Starting position in physics space; the joint anchor goes back here whenever the touch is
    /// released.
    /// </summary>
    private Microsoft.Xna.Framework.FVector2 originTarget;
    protected Microsoft.Xna.Framework.FVector2 mousePVec = new Microsoft.Xna.Framework.FVector2();

    private bool isPressed;
    private static Color32 OrgColor = new Color32(255, 255, 255, 0);
    public Color32 curColor;
    private Vector3 prePos;
    /// <summary>
    /// Seconds of movement, counted only while the object moves more than 0.02 units per frame and
    /// stops growing once it reaches 1. FallChocolate compares it against randomValLst.
    /// </summary>
    public float shakingTime = 0;

    // lst for choco emit.
    private List<float> randomValLst;
    /// <summary>
    /// One flag per tray slot, set once that slot has been handled by FallChocolate so no slot
    /// emits twice.
    /// </summary>
    private List<bool> isEmitted;
    private bool isTulEmitFinished;
    /// <summary>
    /// Number of filled slots among the six, counted once in Start; emitting is finished when
    /// curChocoEmitCnt reaches it.
    /// </summary>
    private int fullChocoCnt; // max 6.
    private int curChocoEmitCnt;

    // hand.
    public GameObject leftHand;
    public GameObject rightHand;
    private float originLeftHandPosVal;
    private float originRightHandPosVal;
    private float leftHandPosVal;
    private float rightHandPosVal;

    // for tutorial
    private GameObject shakerUI;
    public SoriJeryo shakingAudio;

    /// <summary>
    /// Clamped touch position shared through static fields, written by UpdateMouseWorld and read by
    /// MouseDrag.
    /// </summary>
    public static float MouseXWorldPhys = 0f;
    public static float MouseYWorldPhys = 0f;

    public void Start()
    {
        // Shaking-time threshold per slot. For example, after 0.1 s of movement no slot has
        // emitted yet. Once shakingTime passes 0.1, slots 0 and 4 become due.
        this.randomValLst = new List<float>()
        {
            0.1f,
            0.2f,
            0.15f,
            0.2f,
            0.1f,
            0.15f
        };

        this.isEmitted = new List<bool>()
        {
            false,
            false,
            false,
            false,
            false,
            false
        };

        prePos = transform.position;
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
        // The body component is added here, so GetComponent on the next line finds it and the
        // joint can be built on its PhysicsBody.
        gameObject.AddComponent<FSBodyComponent>();
        pressureBody = GetComponent<FSBodyComponent>().PhysicsBody;
        pressureCollider = transform.GetComponent<MeshCollider>();
        originTarget = new FVector2(transform.position.x, transform.position.y);
        mouseJoint = FarseerPhysics.Factories.JointFactory.CreateFixedMouseJoint(FSWorldComponent.PhysicsWorld, pressureBody, originTarget);
        mouseJoint.CollideConnected = true;
        mouseJoint.DampingRatio = .1f;
        // Scaling the force limit by mass keeps the pull strength the same whatever the body's
        // mass is.
        mouseJoint.MaxForce = 20f * pressureBody.Mass;
        mouseJoint.WorldAnchorB = originTarget;
        pressureBody.Awake = true;

        // check full choco.
        for (int i = 0; i < 6; i++)
        {
            // Counts only slots that tulFilled marks as filled; empty slots are never emitted, so
            // they must not count toward finishing.
            if (Singleton<EumsikJojulja>.Instance.tulFilled[i]) fullChocoCnt++;
        }

        // hand init.
        if (leftHand != null && rightHand)
        {
            // Both hands are shown, and their current local z is stored as the start of the easing
            // done in Update.
            leftHand.transform.GetComponent<MeshRenderer>().enabled = true;
            this.leftHandPosVal = this.originLeftHandPosVal = leftHand.transform.localPosition.z;
            rightHand.transform.GetComponent<MeshRenderer>().enabled = true;
            this.rightHandPosVal = this.originRightHandPosVal = rightHand.transform.localPosition.z;

        }

        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.shakingAlert, 1f, -1f);
        // Shows the shaker hint; a first press on the shaker or any reading from the accelerometer
        // destroys it.
        this.shakerUI = Instantiate<GameObject>(Singleton<GuiJojulja>.Instance.shakerPrefab, Singleton<GuiJojulja>.Instance.transform) as GameObject;
    }
    private void OnTouch(List<MTouch> touches)
    {
        if (this.touch == null)
        {
            // Takes the first new press whose ray hits the shaker's collider, as tested by
            // PressureTouchFilter.
            this.touch = TouchSystem.FilterTouch(touches, MTouchState.Press, new TouchSystem.TouchCondition(this.PressureTouchFilter), false);
            if (this.touch != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerFulling, 1f, -1f);
                Destroy(this.shakerUI);
            }

        }
        else if (this.touch.State == MTouchState.Release)
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerGlazing, 2f, -1f);
            // On release the anchor returns to the start position, so the joint pulls the shaker
            // back.
            mouseJoint.WorldAnchorB = originTarget;
            this.touch = null;
        }
    }

    private void OnDestroy()
    {
        Debug.Log("destroy");
        if (Singleton<TouchSystem>.Instance != null)
        {
            TouchSystem instance = Singleton<TouchSystem>.Instance;
            // Removal uses a new delegate for the same method, which matches the one added in
            // Start because delegates on the same target and method compare equal.
            TouchSystem.OnTouchDelegate callback = new TouchSystem.OnTouchDelegate(this.OnTouch);
            instance.RemoveTouchDelegate(callback);
        }
        if (this.shakerUI != null)
        {
            Destroy(this.shakerUI.gameObject);
        }
        if (this.shakingAudio != null)
        {
            // Mutes the looping shake sound.
            this.shakingAudio.Source.volume = 0;
        }
    }
    private bool PressureTouchFilter(MTouch MTouch)
    {
        RaycastHit raycasthit;
        // A touch counts only if its ray hits the shaker's own collider within 1000 units.
        return this.pressureCollider.Raycast(MTouch.ToRay(), out raycasthit, 1000f);
    }

    private void FallChocolate()
    {
        for (int i = 0; i < 6; i++)
        {
            // A slot is handled once its threshold is below shakingTime and it has not been
            // handled before.
            if (randomValLst[i] < shakingTime && !this.isEmitted[i])
            {
                isEmitted[i] = true;
                int idx = Singleton<EumsikJojulja>.Instance.tulIdx[i];
                if (!Singleton<EumsikJojulja>.Instance.tulFilled[i])
                {
                    // An unfilled slot is marked handled and ends this pass, so any later slots
                    // are checked on the next call.
                    return;
                }

                EumsikBoksa chocoBlueprint = Singleton<EumsikJojulja>.Instance.tultray[idx].GetComponent<Tul>().chocoInstance;
                EumsikGakChae chocoInstance = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(chocoBlueprint);

                // Each piece spawns at the matching child under the first child of this object, so
                // that child needs at least six children.
                Vector3 pos = this.transform.GetChild(0).GetChild(i).transform.position;
                MTouch t = null;
                Quaternion q = Quaternion.Euler(0, 0, 0);
                Singleton<EumsikJojulja>.Instance.CreateFood(chocoInstance, t, pos, q, true, false, 10);

                // fake trigger on. it participates collisionicon event
                chocoInstance.Object.gameObject.layer = 13;
                // Layer 13 with collision detection on lets the piece take part in collision
                // events, as the comment above says.
                chocoInstance.Object.GetComponent<Rigidbody>().detectCollisions = true;

                chocoInstance.Object.transform.localScale = Vector3.one * 12f;
                chocoInstance.Object.transform.localRotation = Quaternion.Euler(chocoInstance.OriginBlueprint.localReleaseRot);

                //CHOCOLATE LIQUID SET
                chocoInstance.isChocolateFood = true;
                // Pieces are numbered from 1 in the order they fall. For example, the third piece
                // to fall gets chocoIdx 3.
                chocoInstance.chocoIdx = curChocoEmitCnt + 1;
                curChocoEmitCnt++;
                chocoInstance.frontMaterial = Singleton<EumsikJojulja>.Instance.tulMat[idx];

            }
        }

    }
    public virtual void Update()
    {
        // 누르고 초콜렛을 흔드는 단계에서 진동이 온다면 누르는 UI가 삭제돼요.
        Vector3 accel = Singleton<GetAcceleration>.Instance.curDeltaAcceleration;
        // Any accelerometer reading, however small, removes the hint.
        if (accel.magnitude > 0 && shakerUI != null)
        {
            Destroy(this.shakerUI);
        }

        // 핸드폰 기울이기
        pressureBody.ApplyForce(new Microsoft.Xna.Framework.FVector2(accel.x * 20, accel.y * 20));

        // Each hand eases toward a fixed local z, covering about 5 × deltaTime of the remaining
        // gap each frame.
        if (this.leftHand != null && this.rightHand != null)
        {
            this.leftHandPosVal = Mathf.Lerp(this.leftHandPosVal, -0.01199f, Time.deltaTime * 5);
            this.rightHandPosVal = Mathf.Lerp(this.rightHandPosVal, 0.01403f, Time.deltaTime * 5);
            this.leftHand.transform.localPosition = new Vector3(this.leftHand.transform.localPosition.x, this.leftHand.transform.localPosition.y, this.leftHandPosVal);
            this.rightHand.transform.localPosition = new Vector3(this.rightHand.transform.localPosition.x, this.rightHand.transform.localPosition.y, this.rightHandPosVal);
        }
        float movingMag = (prePos - transform.position).magnitude;
        // Movement under 0.02 units per frame does not count as shaking. Once shakingTime reaches
        // 1, no more time is added and FallChocolate is not called.
        if (movingMag > 0.02f && this.shakingTime < 1f)
        {
            this.shakingTime += Time.deltaTime * 1f;

            FallChocolate();

            // set tul emit finished.
            if (this.fullChocoCnt == this.curChocoEmitCnt && !this.isTulEmitFinished)
            {
                // Reported once only. If no slot was filled, both counts are 0 and this fires on
                // the first shaking frame.
                Singleton<RefrigerController>.Instance.SetTulEmitFinished();
                this.isTulEmitFinished = true;
            }
        }
        prePos = transform.position;

        // audio
        bool isMoving = this.shakingTime > 0;
        // The volume is 0.02 before any shaking and 0.8 (0.02 × 40) once shakingTime is above
        // zero.
        this.shakingAudio = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<AlvafenSoriJungsim>.Instance.refriShaking, this.shakingAudio, 0.02f * (isMoving ? 40.0f : 1.0f), 1.0f);

        // Dragging only happens while a touch is held and no tilt is read, so tilting overrides
        // dragging.
        if (this.touch == null || accel.magnitude > 0)
        {
            return;
        }
        this.UpdateMouseWorld();
        this.MouseDrag();
    }
    public virtual void UpdateMouseWorld()
    {
        // The touch is projected onto a plane at the fixed depth, then held inside a small box.
        // For example, x = 7.5 becomes 7.29 and y = 0.3 becomes 0.365. Values already inside the
        // box are kept.
        Vector3 v = this.touch.ScreenPositionAtDepthOnPlane(-5.028f);
        if (v.x > 7.3f)
        {
            v.x = 7.29f;
        }
        if (v.x < 7.17f)
        {
            v.x = 7.18f;
        }
        if (v.y > 0.43f)
        {
            v.y = 0.425f;
        }
        if (v.y < 0.36f)
        {
            v.y = 0.365f;
        }
        MainTulShaker.MouseXWorldPhys = v.x;
        MainTulShaker.MouseYWorldPhys = v.y;
    }
    public virtual FarseerPhysics.Dynamics.Body GetBodyAtMouse()
    {
        // Always returns this object's own body, whatever the touch position.
        return gameObject.GetComponent<FSBodyComponent>().PhysicsBody;
    }
    public virtual void MouseDrag()
    {
        if (this.mouseJoint != null)
        {
            // Moves the joint target to the clamped touch point; the joint then pulls the body
            // toward it, up to MaxForce.
            Microsoft.Xna.Framework.FVector2 fvector = new Microsoft.Xna.Framework.FVector2(MainTulShaker.MouseXWorldPhys, MainTulShaker.MouseYWorldPhys);
            this.mouseJoint.WorldAnchorB = fvector;
        }
    }
}
