/*
 * Holds the state of a packed food item and moves it each physics step. Init links it to its
 * EumsikGakChae and sets the starting float positions. Update eases floatPos toward floatPosTarget
 * while floating or eating. FixedUpdate places the transform from floatPos, from the drag's
 * curDragPos or, while PackFoodDrag reports isDragging, beside the toolGigu transform. playAnim
 * starts the Fill coroutine and can fade a child HuraiPanWater while tinting the first table
 * liquid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PackedFoodGameObject : MonoBehaviour
{
    public delegate void OnPinchDelegate();

    #region Member Variables
    public EumsikGakChae Instance;
    [HideInInspector]
    public Transform trans;
    [HideInInspector]
    public bool floating;
    [HideInInspector]
    public bool eating;

    [HideInInspector]
    public int LastRenderQueue;
    [HideInInspector]
    public Vector3 Scale;
    [HideInInspector]
    public PackFoodDrag drag;
    [HideInInspector]
    public BoxCollider colBox;
    [HideInInspector]
    public float TestRadius;
    [HideInInspector]
    public bool falling;

    [HideInInspector]
    public bool destroying;


    GameObject go;
    [HideInInspector]
    private EumsikJojulja EumsikJojulja;
    [HideInInspector]
    public bool attaching = false;
    /** Z-position in the scene. */
    [HideInInspector]
    public float zPosition;
    #endregion
    private Dictionary<int, EumsikGakChae> colliderToFoodInstance;
    public Vector3 floatPos;
    private Vector3 floatPosTarget;
    private Vector3 floatOffset;
    private Vector3 renderScale;
    public float attachScale = 1.0f;
    public float targetAttachScale;
    private bool shrinking;
    private bool frozen;
    public bool quickInit;  // says this came from a save file
    private EumsikMulchae.OnPinchDelegate OnPinch;
    private Animation anim;

    public Color tgColor;
    public float multVal;

    public bool isFilled;

    public GameObject Flourmixture;
    public GameObject FlourmixtureFlow;
    public GameObject FlourmixtureFlowPoint;
    public GameObject Milkmesh;
    public GameObject EggMesh;

    public float toolGiguOffset;

    public bool releaseFood = false;

    #region Monobehavior Functions

    void Start() {

        floating = false;
        eating = false;
        trans = transform;


        this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;

        drag = GetComponent<PackFoodDrag>();

        colBox = GetComponent<BoxCollider>();

        TestRadius = 1.5f;

        go = this.gameObject;

        zPosition = 0.0f;

        renderScale = Vector3.one;
        this.targetAttachScale = 0.5f;


        this.anim = GetComponent<Animation>();
    }

    internal void Init(EumsikGakChae instance, bool quickInit, System.IntPtr newBody, bool fromKnownPosition = false, int layer = 0) {
        Debug.Log("Init!! " + instance.DisplayMesh);
        // Start is run by hand so that trans, drag and the other cached references exist before
        // Init reads trans.
        this.Start();

        this.Instance = instance;
        this.quickInit = quickInit;
        // The EumsikGakChae gets a back-reference to this object, so the two are paired through
        // Init.
        this.Instance.packedObject = this;
        this.gameObject.layer = layer;
        this.floatPos = trans.position;
        this.floatPosTarget = trans.position;


    }

    /// <summary>
    /// Sets the layer on the given transform and then on every descendant, depth first.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, int layer) {
        trans.gameObject.layer = layer;
        foreach (Transform child in trans) {
            ChangeLayersRecursively(child, layer);
        }
    }
    /// <summary>
    /// A Layer of -1 keeps the current layers; any other value is applied to this object and all
    /// its children.
    /// </summary>
    public void StartFloat(int Layer = -1) {
        if (Layer != -1) {
            this.gameObject.layer = Layer;
            this.ChangeLayersRecursively(this.trans, Layer);
        }



        floating = true;
        this.floatOffset = Vector3.zero;
        this.floatPos = trans.position;


        this.targetAttachScale = 0.07f;
    }

    public void StopFloat() {
        // Cannot stop floating if object is in the queue waiting to be put on the table
        if (this.frozen) {
            return;
        }

        floating = false;
        this.targetAttachScale = 1;
    }

    public void FloatTo(Vector3 pos) {
        this.floatPosTarget = pos;
    }


    internal bool CheckValidObject() {
        return true;
    }

    public void IgnoreAttaching() {
        drag.ignoreAttaching = true;
    }

    void Update() {
        if (floating || eating) {
            // At 10 × deltaTime, floatPos closes about 17% of the gap per frame at 60 frames per
            // second.
            floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 10);
        }
    }


    void FixedUpdate() {
        if (!this.drag.isDragging) {
            if (floating) {
                // Inside FixedUpdate, Time.deltaTime is the fixed step. With a 0.02 step the
                // factor is 2, which Lerp clamps to 1, so the position lands on the target
                // outright.
                Vector3 pos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100);
                trans.position = pos;
            } else {
                Vector3 pos = Vector3.Lerp(floatPos, this.drag.curDragPos, Time.deltaTime * 100);
                trans.position = pos;
            }
        } else {
            // The target x is the tool's x minus toolGiguOffset and z matches the tool. y is 0.01
            // above the current height, recomputed each step. floatPos closes 3 × deltaTime of the
            // gap per step, which is 6% with a 0.02 step.
            Vector3 destPos;
            var packedFoodToolPos = Singleton<GiguJojulja>.Instance.toolGigu.transform.position;
            destPos = new Vector3(packedFoodToolPos.x - this.toolGiguOffset, this.trans.position.y + 0.01f, Singleton<GiguJojulja>.Instance.toolGigu.transform.position.z);
            floatPos = Vector3.Lerp(floatPos, destPos, Time.deltaTime*3);
            trans.position = floatPos;
        }

    }

    public void playAnim() {
        // The coroutine is started by name, so SelectPop's StopAllCoroutines also stops it.
        this.StartCoroutine("Fill");

        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 1) {
            if (Singleton<FryingPanController>.Instance != null) {
                transform.GetComponentInChildren<HuraiPanWater>().SetFade();
                // The first table liquid gains a tenth of this food's tint, alpha included. For
                // example, a tgColor of (1, 0.5, 0, 1) adds (0.1, 0.05, 0, 0.1).
                Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].Object.tgColor += this.tgColor * 0.2f / 2;
            }
        }
    }

    public void SelectPop() {
        this.StopAllCoroutines();
    }

    internal void StartAttach()
    {
        attaching = true;
    }

    internal void CancelAttach(bool withSoundFx = true)
    {
        attaching = false;
    }

    public void OnPinchResolved() {
        if (OnPinch != null)
            OnPinch();
        
    }

    public Vector3 GetCenter()
    {
        // TransformDirection applies only the rotation, so the centre is not moved by the
        // transform's position or scale. Scale is applied afterwards through Maegae3.UnitaryMul.
        return Maegae3.UnitaryMul(this.trans.TransformDirection(this.Instance.rootAABBCenter), Scale);
    }

    IEnumerator Fill() {
        Debug.Log("startFill!!");
        // releaseFood is set on the first step, and the coroutine ends after one frame.
        releaseFood = true;
        yield return null;
    }

    IEnumerator PickLiquid() {
        // After 0.2 seconds the attach scale target drops to 0.2 and the item is marked unfilled.
        yield return new WaitForSeconds(0.2f);
        this.targetAttachScale = 0.2f;
        this.isFilled = false;
        yield return null;
    }

    #endregion
}
