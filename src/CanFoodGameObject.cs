/*
 * Moves a can food object and pours it. FixedUpdate picks the position source: the float target
 * while floating, CanFoodDrag.curDragPos before the drag component reports isDragging, or a point
 * above the tool afterwards. Update separately eases floatPos toward floatPosTarget while floating
 * or eating. Init calls Start itself and links the EumsikGakChae instance both ways. playAnim
 * starts Fill, which for can blueprints plays the flow clip, spawns melting pieces when
 * MeltingJojulja exists, removes the instance from table food and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CanFoodGameObject : MonoBehaviour
{
    public EumsikGakChae Instance;

    [HideInInspector]
    public Transform trans;

    [HideInInspector]
    public bool floating = false;

    [HideInInspector]
    public bool eating = false;

    [HideInInspector]
    public int LastRenderQueue = 0;

    [HideInInspector]
    public Vector3 Scale;

    [HideInInspector]
    public CanFoodDrag drag;

    [HideInInspector]
    public BoxCollider colBox;

    [HideInInspector]
    public float TestRadius = 0;

    [HideInInspector]
    public bool falling = false;

    [HideInInspector]
    public bool destroying = false;

    GameObject go;

    [HideInInspector]
    private EumsikJojulja EumsikJojulja;

    [HideInInspector]
    public bool attaching = false;
    
    [HideInInspector]
    public float zPosition = 0;

    Dictionary<int, EumsikGakChae> colliderToFoodInstance;

    // Object transforms
    public Vector3 floatPos;
    private Vector3 floatPosTarget = Vector3.zero;
    private Vector3 floatOffset = default(Vector3);
    
    private Vector3 renderScale;

    public float attachScale;
    public float targetAttachScale;
    private bool shrinking;
    private bool frozen;
    public bool quickInit;

    public delegate void OnPinchDelegate();
    private EumsikMulchae.OnPinchDelegate OnPinch;

    Animation anim;

    public Color tgColor;
    public float multVal;

    public CanFoodGameObject()
    {
        // attachScale starts at 1 before Start runs, and Start then sets the target scale to 0.5.
        this.attachScale = 1f;
    }

    private void Start()
    {
        floating = false;
        eating = false;
        this.trans = transform;
        this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        this.drag = GetComponent<CanFoodDrag>();
        this.colBox = GetComponent<BoxCollider>();
        this.TestRadius = 1.5f;

        this.go = gameObject;

        this.zPosition = 0;




        this.renderScale = Vector3.one;

        this.targetAttachScale = 0.5f;

        anim = GetComponent<Animation>();
    }

    internal void Init(EumsikGakChae instance, bool quickInit, System.IntPtr newBody, bool fromKnownPosition = false, int layer = 0)
    {
        Debug.Log("Init!! " + instance.DisplayMesh);
        // Start is called directly so trans and the components are set before floatPos reads trans
        // below. Unity still calls Start itself later, which resets floating, eating and
        // targetAttachScale.
        Start();
        Instance = instance;
        this.quickInit = quickInit;
        // The instance points back to this object so code holding only the instance can reach it.
        Instance.canObject = this;

        gameObject.layer = layer;

        floatPos = trans.position;
        floatPosTarget = trans.position;
    }

    /// <summary>
    /// Walks every descendant depth-first, setting each one to the same layer.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach(Transform child in trans)
        {
            ChangeLayersRecursively(child, layer);
        }
    }

    // Now the automatic floating mechanism is enabled
    public void StartFloat(int Layer = -1)
    {
        // A Layer of -1 leaves this object's and its children's layers unchanged.
        if(Layer != -1)
        {
            gameObject.layer = Layer;
            ChangeLayersRecursively(this.trans, Layer);
        }
        this.floating = true;
        floatOffset = new Vector3(0, 0, 0);
        this.floatPos = this.trans.position;
        this.targetAttachScale = 0.07f;
    }

    public void StopFloat()
    {
        // While frozen, StopFloat leaves floating and the target scale as they are.
        if (this.frozen) return;
        this.floating = false;
        this.targetAttachScale = 1f;
    }

    public void FloatTo(Vector3 pos)
    {
        floatPosTarget = pos;
    }

    internal bool CheckValidObject()
    {
        return true;
    }

    public void IgnoreAttaching()
    {
        this.drag.ignoreAttaching = true;
    }

    private void Update()
    {
        if (floating || eating)
        {
            // At 60 fps this moves floatPos about 17% of the way toward the target each frame.
            floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 10f);
        }
    }

    private void FixedUpdate()
    {
        if(drag.isDragging == false)
        {
            if(floating == true)
            {  
                // Inside FixedUpdate, deltaTime is the fixed step. With 0.02 the factor is 2,
                // which Lerp clamps to 1, so the item snaps to the target.
                Vector3 tgTgFpos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100f);
                trans.position = tgTgFpos;
            }
            else
            {
                Vector3 tgTgFposAfterDrag = Vector3.Lerp(floatPos, drag.curDragPos , Time.deltaTime * 100f);
                trans.position = tgTgFposAfterDrag;
            }
        }
        else
        {
            // The tool's x and z are followed at a rate of 9 × deltaTime, about 18% per 0.02 step.
            // The height target is always 0.05 above the current height.
            float magic = 3f;

            Vector3 v = new Vector3(
                            Singleton<GiguJojulja>.Instance.toolGigu.transform.position.x,
                            trans.position.y + 0.05f,
                            Singleton<GiguJojulja>.Instance.toolGigu.transform.position.z);

            floatPos = Vector3.Lerp(floatPos, v, Time.deltaTime * 3f * magic);
            
            trans.position = floatPos;
        }
    }

    public void playAnim()
    {
        StartCoroutine("Fill");

        // With more than one liquid food and a frying pan present, the pan water fades, and 0.1 ×
        // tgColor is added to the first liquid's target colour.
        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 1 && Singleton<FryingPanController>.Instance != null)
        {
            transform.GetComponentInChildren<HuraiPanWater>().SetFade();
            Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].Object.tgColor = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].Object.tgColor + tgColor * 0.2f / 2f;
        }
    }

    public void SelectPop()
    {
        // Stops Fill, along with any other coroutine on this object.
        StopAllCoroutines();
    }

    internal void StartAttach()
    {
        this.attaching = true;
    }

    internal void CancelAttach(bool withSoundFx = true)
    {
        this.attaching = false;
    }

    public void OnPinchResolved()
    {
        if (OnPinch == null) return;
        OnPinch();
    }

    public Vector3 GetCenter()
    {
        // Turns the root bounding-box centre into a world direction, then scales it component by
        // component by Scale.
        return Maegae3.UnitaryMul(trans.TransformDirection(Instance.rootAABBCenter), Scale);
    }




    IEnumerator Fill()
    {
        if (Instance.OriginBlueprint.isCan == true)
        {
            GetComponent<Animation>().Play("Can_flow_v01");
            // Waits the full clip length so the pieces appear only after the pour animation
            // finishes.
            yield return new WaitForSeconds(GetComponent<Animation>().GetClip("Can_flow_v01").length);

            if(Singleton<MeltingJojulja>.Instance != null)
            {
                int i = 0;

                while (i < 20)
                {
                    // Each piece spawns within 0.02 of a point 0.1 below the can.
                    Vector3 tgPosition = trans.position + Random.onUnitSphere * 0.02f + new Vector3(0, -0.1f, 0);
                    EumsikGakChae decoEumsikGakChae = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(Instance.spawnInstance);
                    MTouch tgTouch = null;

                    Singleton<EumsikJojulja>.Instance.CreateFood(decoEumsikGakChae, tgTouch, tgPosition, Quaternion.Euler(0, 0, 0), true);
                    decoEumsikGakChae.Object.gameObject.layer = 13;
                    decoEumsikGakChae.Object.GetComponent<Rigidbody>().detectCollisions = true;

                    decoEumsikGakChae.Object.gameObject.AddComponent<MeltingEumsik>();
                    decoEumsikGakChae.Object.trans.parent = Singleton<MeltingJojulja>.Instance.spawnHolder;
                    // Twenty pieces spaced 0.025 s apart take about half a second.
                    yield return new WaitForSeconds(0.025f);
                    i++;
                }
            }

            // The instance is removed from table food before destroying the object, so the list
            // keeps no entry for a destroyed object.
            Singleton<EumsikJojulja>.Instance.tableFood.Remove(Instance);
            Destroy(gameObject);
        }

        yield return null;
    }

    IEnumerator PickLiquid()
    {
        
        // After 0.2 s, the target scale becomes 0.2 and isFilled is cleared.
        yield return new WaitForSeconds(0.2f);
        targetAttachScale = 0.2f;
       

        isFilled = false;
        yield return null;
    }

    public bool isFilled = false;
}
