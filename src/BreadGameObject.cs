/*
 * Keeps the per-object state of a food piece: the EumsikGakChae it draws, its float target and its
 * attach scale. Update eases floatPos and attachScale toward their targets, FixedUpdate moves the
 * transform toward the float target or the drag component's curDragPos while that component is not
 * dragging, and Render draws the instance with a scale built from these values. Collisions above a
 * speed threshold play a hit sound.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BreadGameObject : MonoBehaviour
{
    public delegate void OnPinchDelegate();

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
    public EumsikKkulGi drag;

    [HideInInspector]
    public float TestRadius;

    [HideInInspector]
    public bool falling;

    [HideInInspector]
    public bool destroying;

    private GameObject go;
    [HideInInspector]
    private EumsikJojulja EumsikJojulja;

    [HideInInspector]
    public bool attaching;

    [HideInInspector]
    public float zPosition;

    private Dictionary<int, EumsikGakChae> colliderToFoodInstance = new Dictionary<int, EumsikGakChae>();

    private Vector3 floatPos;
    private Vector3 floatPosTarget;

    private Vector3 floatOffset;
    private Vector3 renderScale;
    private float attachScale = 1f;
    public float targetAttachScale;
    private bool shrinking;
    private bool frozen;
    public bool quickInit;

    private OnPinchDelegate OnPinch;
    public float customRenderScale = 1f;
    public float customRenderTgScale = 1f;
    /// <summary>
    /// Last hit sound, kept so that no new one starts while it still plays.
    /// </summary>
    private SoriJeryo hitSc;

    public float AttachScale
    {
        set
        {
            attachScale = value;
        }
        get
        {
            return attachScale;
        }
    }

    void Start()
    {
        floating = false;
        eating = false;
        trans = transform;
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        drag = GetComponent<EumsikKkulGi>();
        TestRadius = 1.5f;
        go = gameObject;
        zPosition = 0f;
        renderScale = Vector3.one;
        targetAttachScale = 1f;
    }
    
    void OnCollisionEnter(Collision collision)
    {
        if (hitSc != null && hitSc.Source.isPlaying)
            return;

        // Sliced foods need a relative speed above 0.5 to sound, whole ones above 0.2.
        if (collision.relativeVelocity.magnitude > (Instance.Sliced ? 0.5f : 0.2f))
        {
                hitSc = Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FoodHit, 0.6f, -1f);
        }
    }

    internal void Init(EumsikGakChae instance, Vector3 scale, bool quickInit, System.IntPtr newBody, bool fromKnownPosition = false, int layer = 0)
    {
        Scale = scale;
        // Start runs here so trans, drag and the scale fields are ready right after Init; Unity
        // still calls Start later, which resets floating, eating and the scales, while Instance,
        // quickInit and the float points stay.
        Start();
        this.Instance = instance;
        this.quickInit = quickInit;
        this.gameObject.layer = layer;
        this.floatPos = transform.position;
        this.floatPosTarget = transform.position;
    }

    public void StartFloat(int Layer = -1)
    {
        if (Layer != -1)
            gameObject.layer = Layer;
        floating = true;
        floatOffset = Vector3.zero;
        floatPos = trans.position;
        floatPosTarget = trans.position;
        targetAttachScale = 0.2f;
    }

    public void StopFloat()
    {
        // While frozen the piece keeps floating and keeps its float scale target.
        if(frozen)
        {
            return;
        }
        floating = false;
        targetAttachScale = 1f;
    }

    public void FloatTo(Vector3 pos)
    {
        this.floatPosTarget = pos;
    }

    internal bool CheckValidObject()
    {
        return true;
    }

    public void IgnoreAttaching()
    {
        drag.ignoreAttaching = true;
    }

    public void Render(ref int renderQueue)
    {
        // Multiplies the eased render and attach scales by the blueprint scale and, for tul or
        // mildae food, the blueprint's extra bread scale; e.g. attach 0.8, blueprint 1.5 and a tul
        // scale of 0.5 give 0.6.
        Vector3 finalscale = renderScale * attachScale * Instance.OriginBlueprint.Scale *
            (Instance.isTulFood ? Instance.OriginBlueprint.tulBreadScale : 1f) *
            (Instance.isMildaeFood ? Instance.OriginBlueprint.mildaeBreadScale : 1f);
        Matrix4x4 transformation = Matrix4x4.TRS(trans.position, trans.rotation, finalscale);
        // Falling and floating pieces advance the shared TopRenderQueue counter instead of the
        // caller's and record the MaxRenderQueue read before drawing; other pieces record the
        // caller's counter after RootRender.
        if (this.falling)
        {
            int maxq = EumsikJojulja.MaxRenderQueue;
            Instance.RootRender(ref transformation, gameObject.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
            LastRenderQueue = maxq;
        }
        else if (this.floating)
        {
            int maxq = EumsikJojulja.MaxRenderQueue;
            Instance.RootRender(ref transformation, gameObject.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
            LastRenderQueue = maxq;
        }
        else
        {
            Instance.RootRender(ref transformation, gameObject.layer, ref renderQueue, true);
            LastRenderQueue = renderQueue;
        }
    }

    void Update()
    {
        if (falling)
        {
            // This local counter is never advanced, since Render's falling branch uses
            // TopRenderQueue.
            int zero = 0;
            Render(ref zero);
        }
        if (floating || eating)
        {
            floatPos = Vector3.Lerp(this.floatPos, this.floatPosTarget, Time.deltaTime * 10f);
        }

        if (!floating)
        {
            // When not floating, the scale target is the tool's food scale times
            // customRenderScale, e.g. 0.8 × 1.25 = 1.0, or 1 when no tool exists.
            if (Singleton<GiguJojulja>.Instance != null)
            {
                targetAttachScale = Singleton<GiguJojulja>.Instance.foodScale * customRenderScale;
            }
            else
            {
                targetAttachScale = 1f;
            }
        }

        attachScale = Mathf.Lerp(attachScale, targetAttachScale, Time.deltaTime * 10);
    }

    void FixedUpdate()
    {
        // In FixedUpdate deltaTime is the fixed step, so with Unity's default 0.02 the factor is 2
        // and Lerp clamps it to 1: the transform lands on the target each step, starting from
        // floatPos rather than the current position.
        if (!drag.isDragging)
        {
            if (floating)
            {
                Vector3 newPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100);
                trans.position = newPos;
            }
            else
            {
                Vector3 newPos = Vector3.Lerp(floatPos, this.drag.curDragPos, Time.deltaTime * 100);
                trans.position = newPos;
            }
        }
    }

    public EumsikGakChae FindFoodInstanceForCollider(Collider coll)
    {
        EumsikGakChae result = null;

        return Instance;
    }

    public EumsikGakChae FindFoodInstanceForColliderIncludeTrash(Collider coll)
    {
        EumsikGakChae result;
        // colliderToFoodInstance is never filled here, so this falls back to Instance.
        if (colliderToFoodInstance.TryGetValue(coll.GetInstanceID(), out result))
        {
            return result;
        }
        return Instance;
    }

    public EumsikGakChae GetFoodInstanceByPosition(Vector2 position)
    {
        // Casts from 100 units behind the object along +z at the given x and y against each of its
        // box colliders; a hit and a miss both end in Instance, since FindFoodInstanceForCollider
        // returns it.
        Ray ray = new Ray(new Vector3(position.x, position.y, trans.position.z - 100.0f), Vector3.forward);
        RaycastHit hit;
        BoxCollider[] clds = GetComponents<BoxCollider>();
        foreach (BoxCollider c in clds)
        {
            if (c.Raycast(ray, out hit, 1000.0f))
            {
                return FindFoodInstanceForCollider(c);
            }
        }
        return Instance;
    }

    internal void StartAttach()
    {
        attaching = true;
    }

    internal void CancelAttach(bool withSoundFx = true)
    {
        attaching = false;
    }

    public void OnPinchResolved()
    {
        if (OnPinch != null)
        {
            OnPinch();
        }
    }

    public Vector3 GetCenter()
    {
        // TransformDirection applies only the rotation, so the result is an offset from the pivot,
        // scaled per axis by Scale, not a world position.
        Vector3 result = trans.TransformDirection(Instance.rootAABBCenter);
        result = Maegae3.UnitaryMul(result, Scale);
        return result;
    }
}
