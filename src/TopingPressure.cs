/*
 * Lets a touch drag a physics-driven press body and drops a batch of decorative candy each time
 * the drag turns from rising to falling. Start registers OnTouch with the TouchSystem at TOOL
 * priority and builds a fixed mouse joint anchored at the body's starting position. OnTouch
 * captures a press that hits the press collider and lets it go on release, while Update feeds the
 * clamped touch position into the joint each frame and watches the body's vertical motion.
 * ChangePack swaps what is spawned and the pack textures, and RootAddSpiceSplat paints vertex
 * colors near a raycast hit.
 */
using UnityEngine;
using System.Collections.Generic;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

public class TopingPressure : MonoBehaviour
{
    #region common
    static Color32 OrgColor = new Color32(255, 255, 255, 0);
    MTouch touch;
    protected FixedMouseJoint mouseJoint;
    public GameObject pressureGeo;
    private Collider pressureCollider;
    private FarseerPhysics.Dynamics.Body pressureBody;
    protected FVector2 mousePVec = new FVector2();
    /// <summary>
    /// Clamped touch position written by UpdateMouseWorld and read by MouseDrag; being static, it
    /// is shared by every instance.
    /// </summary>
    public static float MouseXWorldPhys = 0;
    public static float MouseYWorldPhys = 0;

    /// <summary>
    /// Where the press body sat at Start; the joint anchor returns here when a touch ends.
    /// </summary>
    FVector2 originTarget;
    bool isPressed = false;

    public Transform spawnPoint;
    public List<Color> colorList;
    public EumsikBoksa spawnBluePrint;

    public GameObject topPackObj;
    public GameObject bottomPackObj;

    #endregion 

    #region public method 



    public void Start()
    {
        // TOOL priority 7 is below GUI's 10, so GUI delegates receive each touch list first.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(this.OnTouch, TouchWoosun.TOOL);

        pressureBody = this.pressureGeo.GetComponent<FSBodyComponent>().PhysicsBody;
        pressureCollider = this.pressureGeo.transform.GetComponent<Collider>();
        originTarget = new FVector2(this.pressureGeo.transform.position.x, this.pressureGeo.transform.position.y);
        // The joint pulls pressureBody toward WorldAnchorB, so anchoring at the starting position
        // keeps the body at rest until a touch moves the anchor.
        mouseJoint = JointFactory.CreateFixedMouseJoint(FSWorldComponent.PhysicsWorld, pressureBody, originTarget);
        mouseJoint.CollideConnected = true;
        mouseJoint.DampingRatio = 0.1f;
        // Scaling the force cap by mass gives the same maximum acceleration of 20 whatever the
        // body weighs.
        mouseJoint.MaxForce = 20f * pressureBody.Mass;
        mouseJoint.WorldAnchorB = originTarget;

        pressureBody.Awake = true;

        prePos = this.transform.position; 
    }

    private void OnTouch(List<MTouch> touches)
    {
        // Only one touch is tracked at a time: a new one is picked only while none is held, taking
        // the first unused pressed touch whose ray hits the press collider.
        if (this.touch == null)
        {
            this.touch = TouchSystem.FilterTouch(touches, MTouchState.Press, PressureTouchFilter);
            if (this.touch != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerFulling,1f,-1f);
            }
        }
        else if (this.touch.State == MTouchState.Release)
        {
            if(!isPressed)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerGlazing, 2f, -1f);
                // Moving the anchor back to originTarget lets the joint pull the body back to its
                // resting place.
                mouseJoint.WorldAnchorB = originTarget;
            }
                // Clearing the touch stops Update from driving the joint and lets the next press
                // be captured.
                this.touch = null;
        }
    }

    private void OnDestroy()
    {
        Debug.Log("destroy");
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(this.OnTouch);
        }
    }

    private bool PressureTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        // Tests only the press collider, up to 1000 units along the touch ray, so touches
        // elsewhere are ignored.
        return pressureCollider.Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    #endregion 
    public void ChangePack(EumsikBoksa Boksa,List<Color> Color,Texture Tex)
    {
        spawnBluePrint = Boksa;
        colorList = Color;
        // Reading .material gives each renderer its own material instance, so the shared asset is
        // not changed.
        topPackObj.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Tex);
        bottomPackObj.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Tex);
     
    }

    #region mousejoint method 
    public virtual void Update()
    {
        if (this.touch != null)
        {
            if (isPressed) return;

            this.UpdateMouseWorld();
            this.MouseDrag();
            
            // diff is positive when the body moved down since the last frame, and a spawn fires on
            // the frame motion turns from rising to falling: if y rose from 1.00 to 1.02 last
            // frame (lastDiff -0.02) and falls to 1.01 now (diff 0.01 > 0.001), SpawnCandy runs
            // once.
            var diff = prePos.y - pressureGeo.transform.position.y;
            var isOverFlag = diff > 0.001f && lastDiff < 0;

            if (isOverFlag) SpawnCandy();

            lastDiff = diff;
            prePos = pressureGeo.transform.position;
        }
    }


    public virtual void UpdateMouseWorld()
    {
        // Projects the touch onto the plane at depth -2.62, then clamps it. For example, x of 3.0
        // becomes 2.936 and x of 2.90 becomes 2.914. y has a floor of 0.304 but no ceiling, so the
        // drag is close to vertical.
        Vector3 pos = this.touch.ScreenPositionAtDepthOnPlane(-2.62f);
        if (pos.x > 2.937f)
        {
            pos.x = 2.936f;
        }

        if (pos.x < 2.915f)
        {
            pos.x = 2.914f;
        }

        if (pos.y < 0.305f)
        {
            pos.y = 0.304f;
        }

        MouseXWorldPhys = pos.x;
        MouseYWorldPhys = pos.y;
    }

    public virtual FarseerPhysics.Dynamics.Body GetBodyAtMouse()
    {
        return this.pressureGeo.GetComponent<FSBodyComponent>().PhysicsBody;
    }

    public virtual void MouseDrag()
    {
        if (mouseJoint != null)
        {
            FVector2 p = new FVector2(MouseXWorldPhys, MouseYWorldPhys);
            // Moving the anchor rather than the body lets the joint pull the body within its force
            // cap and damping.
            mouseJoint.WorldAnchorB = p;
        }
    }

    private void SpawnCandy()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.candyFalling, 1f, -1f);

        // Spawns 10 instances, each placed on a sphere of radius 0.02 around spawnPoint so they do
        // not start at one point.
        for(int i = 0; i < 10; i++)
        {
            Vector3 pos = spawnPoint.transform.position + Random.onUnitSphere * 0.02f;  
            EumsikGakChae gojulja = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(spawnBluePrint);
            // Random.Range with int bounds excludes the upper bound, so any index can be picked;
            // colorList must not be empty.
            gojulja.frontMaterial.SetColor("_Color", colorList[Random.Range(0, colorList.Count)]);
            gojulja.Sliced = true;
            MTouch touch = null;
            Singleton<EumsikJojulja>.Instance.CreateFood(gojulja, touch, pos, Quaternion.Euler(0, 0, 0), true,false,10);
            gojulja.Object.gameObject.layer = 13;
            gojulja.Object.GetComponent<Rigidbody>().detectCollisions = true;
            gojulja.Object.gameObject.AddComponent<DecoColliderDetection>();
            gojulja.Object.transform.SetParent(Singleton<TopingController>.Instance.candyHolder);
            gojulja.isDecoCandy = true;
            Singleton<EumsikJojulja>.Instance.tableFood.Remove(gojulja);
        }
    }
    #endregion

    #region add spice region
    internal void RootAddSpiceSplat(RaycastHit hit, Color32 color)
    {
        // The inverse local-to-world matrix maps the world hit point into the collider's local
        // space so it can be compared with vertex positions.
        Matrix4x4 inverseMatrix = hit.collider.transform.localToWorldMatrix.inverse;

        //get local space of contact point
        Vector3 localSpacePoint = inverseMatrix.MultiplyPoint(hit.point);

        Vector3[] verticesLocalSpace = hit.collider.GetComponent<MeshFilter>().sharedMesh.vertices;
        // Colors come from the shared mesh and are indexed with the vertex counter, so the mesh
        // needs one color per vertex.
        Color32[] colors32 = hit.collider.GetComponent<MeshFilter>().sharedMesh.colors32;

        for (int i = 0; i < verticesLocalSpace.Length; i++)
        {
            //check distance in local space
            Vector3 ver = verticesLocalSpace[i] * hit.collider.transform.localScale.x + new Vector3(0, 0, -0.02f);
            float distanceToContactSqr = (localSpacePoint - ver).sqrMagnitude; //sqrMagnitude avoids callin a squareroot function which is less efficient

            // A squared threshold of 0.001 paints vertices within about 0.0316 local units of the
            // hit.
            if(distanceToContactSqr < 0.001f)
            {
                //we're close enough so set the vertex color
                colors32[i].r = color.r;
                colors32[i].g = color.g;
                colors32[i].b = color.b;
                colors32[i].a = 255;
            }
        }
        // Writing through .mesh puts the colors on the renderer's own mesh instance rather than
        // the shared asset.
        hit.collider.GetComponent<MeshFilter>().mesh.colors32 = colors32;
    }
    #endregion

    /// <summary>
    /// Vertical movement from the previous frame, used by Update to spot a rise-to-fall reversal.
    /// </summary>
    float lastDiff = 0;
    /// <summary>
    /// Start seeds this from this object's position; Update then sets it from pressureGeo's
    /// position.
    /// </summary>
    Vector3 prePos;
}
