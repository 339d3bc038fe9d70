/*
 * Lets the player drag a shaker body that a Farseer fixed mouse joint holds, and when the shaker
 * is shaken it emits particles and blends a colour into the vertex colours of cream meshes below
 * it. InitStart adds the physics components, registers the touch handler and creates the joint;
 * dragging depends on it, since only InitStart registers OnTouch. OffPressure removes the
 * components and drops the joint. OnTouch holds a single press that hits the shaker's collider
 * until it is released. Update detects shakes from position changes between frames, then, while a
 * touch is held, clamps the touch point to a small box and moves the joint's target there.
 */
using UnityEngine;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;

using Vec2 = Microsoft.Xna.Framework.FVector2;

public class ShakerPressure : MonoBehaviour
{
    #region Field

    static Color32 OrgColor = new Color32(255, 255, 255, 0);

    MTouch touch;

    /// <summary>
    /// Pulls pressureBody toward WorldAnchorB; OffPressure sets it to null, and both places that
    /// use it check for null first.
    /// </summary>
    protected FixedMouseJoint mouseJoint;
    protected Vec2 mousePVec = new Vec2();

    public GameObject pressureGeo;
    private Collider pressureCollider;

    private Body pressureBody;

    /// <summary>
    /// Rest position in physics X/Y, captured in InitStart; releasing the touch sends the joint
    /// target back here.
    /// </summary>
    private Vec2 originTarget;

    private bool isPressed;

    public Transform spawnPoint;

    public List<Color> colorList;

    public EumsikBoksa spawnBluePrint;

    public GameObject topPackObj;
    public GameObject bottomPackObj;

    /// <summary>
    /// Last frame's position and vertical change, which Update compares against to detect a
    /// downward move that follows an upward one.
    /// </summary>
    private Vector3 prePos;
    private float lastDiff;

    public ParticleSystem burstParticleSystem;
    public ParticleSystem particleSystem;

    /// <summary>
    /// Number of particles emitted at once on each detected shake.
    /// </summary>
    public int ShakeEmitRate;

    public Color targetColor;
  
    public GameObject powderGeo;

    public SoriJeryo shakingLoop;
    public SoriHyogwa pepper;

    #endregion

    #region Property

    /// <summary>
    /// Clamped touch point, written by UpdateMouseWorld and read by MouseDrag; being static, it is
    /// shared by every instance.
    /// </summary>
    public static float MouseXWorldPhys = 0f;

    #endregion

    #region Mouse
    public static float MouseYWorldPhys = 0f;
    #endregion



    // Use this for initialization
    public void Start()
    {


    }

    public void InitStart()
    {
        Debug.Log("InitStart!!!");

        pressureGeo.gameObject.AddComponent<FSBodyComponent>();
        pressureGeo.gameObject.AddComponent<FSShapeComponent>();

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);

        pressureBody = pressureGeo.GetComponent<FSBodyComponent>().PhysicsBody;
        pressureCollider = pressureGeo.transform.GetComponent<Collider>();

        originTarget = new Vec2(pressureGeo.transform.position.x, pressureGeo.transform.position.y);

        // The joint is created at the rest position, so the shaker stays put until a drag moves
        // WorldAnchorB. A MaxForce of 20 × mass caps the pull at an acceleration of about 20
        // units/s² whatever the body's mass.
        mouseJoint = JointFactory.CreateFixedMouseJoint(FSWorldComponent.PhysicsWorld, pressureBody, originTarget);
        mouseJoint.CollideConnected = true;
        mouseJoint.DampingRatio = 0.1f;
        mouseJoint.MaxForce = 20f * pressureBody.Mass;
        mouseJoint.WorldAnchorB = originTarget;
        pressureBody.Awake = true;

        prePos = transform.position;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame; nulling the joint makes later drags and
    /// releases leave the body alone.
    /// </summary>
    public void OffPressure()
    {
        Destroy(pressureGeo.gameObject.GetComponent<FSBodyComponent>());
        Destroy(pressureGeo.gameObject.GetComponent<FSShapeComponent>());
        mouseJoint = null;
    }

    /// <summary>
    /// Holds at most one touch. With none held, it takes the first press that passes
    /// PressureTouchFilter and plays a sound; once one is held, it waits for that same MTouch's
    /// State to become Release, then plays another sound, sends the joint back to originTarget and
    /// clears the touch.
    /// </summary>
    private void OnTouch(List<MTouch> touches)
    {
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, PressureTouchFilter);

            if (touch != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerFulling, 1f, -1f);
            }

        }
        else if (touch.State == MTouchState.Release)
        {
            if (!isPressed)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerGlazing, 2f, -1f);
                if (mouseJoint != null)
                    mouseJoint.WorldAnchorB = originTarget;
            }
            touch = null;
        }

    }

    void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }

        if (shakingLoop != null)
        {
            shakingLoop.Source.volume = 0;
        }
    }

    /// <summary>
    /// Accepts a touch only when its ray hits the shaker's own collider within 1000 units.
    /// </summary>
    private bool PressureTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return pressureCollider.Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    public virtual void Update()
    {
        float diff = prePos.y - pressureGeo.transform.position.y;
        // Shake test: the shaker moved down by more than 0.0005 this frame after moving up the
        // frame before, or z dropped by more than 0.0005; && binds tighter than ||, so the z test
        // works alone. Example: y of 0.430, 0.432, 0.431 gives lastDiff −0.002, then diff 0.001,
        // which triggers.
        if (diff > 0.0005f && lastDiff < 0 || prePos.z - pressureGeo.transform.position.z > 0.0005f)
        {
            // Sound and particles play only while the DecoDishJojulja singleton's isButtonPshd is
            // set; the tinting below runs either way.
            if (Singleton<DecoDishJojulja>.Instance.isButtonPshd == true)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(pepper, 0.6f, -1f);

                SpawnParticle();
            }

            int cnt = 0;

            // Casts a sphere of radius 0.06 straight down from one unit above the emitter, up to
            // 100 units, against the "decoCream" layer only; each hit that carries a PowderMesh
            // gets tinted.
            RaycastHit[] hits = Physics.SphereCastAll(particleSystem.transform.position + Vector3.up, 0.06f, Vector3.down, 100f, 1 << LayerMask.NameToLayer("decoCream"));
            for (int i = 0; i < hits.Length; i++)
            {
                var powder = hits[i].collider.GetComponent<PowderMesh>();
                if (powder != null)
                {
                    // add splat 
                    RootAddSpiceSplat(hits[i].collider, hits[i].point, targetColor);

                    cnt++;
                }
            }
        }
        // Updated every frame, shake or not, so each comparison covers exactly one frame.
        lastDiff = diff;
        prePos = pressureGeo.transform.position;

        // Dragging needs a held touch, and isPressed also blocks it.
        if (touch == null)
            return;

        if (isPressed)
            return;

        UpdateMouseWorld();
        MouseDrag();
    }

    /// <summary>
    /// Moves the hit point into the collider's local space and blends every vertex within about
    /// 0.032 units (squared distance under 0.001) of it: RGB go 3% toward the colour per call and
    /// alpha 10% toward 255. Each vertex is scaled by localScale.x and shifted −0.02 in z before
    /// the distance test. Example: red 200 toward 100 becomes 197, alpha 0 becomes 25 after the
    /// cast to byte. Colours are read from sharedMesh but written through .mesh, which gives this
    /// filter its own mesh copy on first access.
    /// </summary>
    private void RootAddSpiceSplat(Collider collider, Vector3 point, Color32 color)
    {
        var WtoL = collider.transform.localToWorldMatrix.inverse;
        var hitpoint = WtoL.MultiplyPoint(point);

        Vector3[] _vertices = collider.GetComponent<MeshFilter>().sharedMesh.vertices;
        Color32[] _colors = collider.GetComponent<MeshFilter>().sharedMesh.colors32;

        for (int j = 0; j < _vertices.Length; j++)
        {
            var dist = (hitpoint - (_vertices[j] * collider.transform.localScale.x + new Vector3(0f, 0f, -0.02f))).sqrMagnitude;
            if (dist < 0.001f)
            {
                _colors[j].r = (byte)Mathf.Lerp((float)_colors[j].r, color.r, 0.03f);
                _colors[j].g = (byte)Mathf.Lerp((float)_colors[j].g, color.g, 0.03f);
                _colors[j].b = (byte)Mathf.Lerp((float)_colors[j].b, color.b, 0.03f);
                _colors[j].a = (byte)Mathf.Lerp((float)_colors[j].a, 255f, 0.1f);
            }
        }

        collider.GetComponent<MeshFilter>().mesh.colors32 = _colors;
    }

    /// <summary>
    /// Projects the touch onto the plane z = −2.7 and clamps it to a small box; values past the
    /// limits snap just inside, e.g. x 5.0 becomes 4.689 and y 0.3 becomes 0.401.
    /// </summary>
    public virtual void UpdateMouseWorld()
    {
        Vector3 point = touch.ScreenPositionAtDepthOnPlaneZ(-2.7f);

        if (point.x > 4.69f)
        {
            point.x = 4.689f;
        }

        if (point.x < 4.62f)
        {
            point.x = 4.625f;
        }

        if (point.y > 0.46f)
        {
            point.y = 0.459f;
        }

        if (point.y < 0.400f)
        {
            point.y = 0.401f;
        }

        MouseXWorldPhys = point.x;
        MouseYWorldPhys = point.y;
    }

    /// <summary>
    /// Returns the shaker's body whatever the touch position is.
    /// </summary>
    public virtual Body GetBodyAtMouse()
    {
        return (pressureGeo.GetComponent<FSBodyComponent>()).PhysicsBody;
    }

    /// <summary>
    /// Moves the joint target to the clamped point; the physics step then pulls the body toward it,
    /// limited by MaxForce.
    /// </summary>
    public virtual void MouseDrag()
    {

        if (mouseJoint != null)
        {
            Vec2 XY = new Vec2(MouseXWorldPhys, MouseYWorldPhys);
            mouseJoint.WorldAnchorB = XY;
        }
    }

    void SpawnParticle()
    {
        particleSystem.Emit(ShakeEmitRate);
    }
}
