/*
 * Controls a liquid food object in the scene: Init stores its scale, data instance and colour,
 * reruns Start to cache its components, and parents it under the toolGigu of
 * Singleton<GiguJojulja> when that singleton exists. Every frame Update eases the uniform local
 * scale toward targetAttachScale. Every physics step FixedUpdate places the object from the
 * LiquidDragSikdang state: it moves toward curDragPos when not dragging, and while dragging it
 * eases floatPos toward the tool. Collider and position lookups all resolve to the one
 * LiquidFoodInstance held in Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LiquidFoodGameObjectSikdang : MonoBehaviour
{

    /// <summary>
    /// The data object for this liquid; FindFoodInstanceForCollider and GetFoodInstanceByPosition
    /// always return it, whatever they hit.
    /// </summary>
    public LiquidFoodInstance Instance;
    [HideInInspector] public Transform trans;
    [HideInInspector] public bool eating;
    [HideInInspector] public Vector3 Scale;
    [HideInInspector] public LiquidDragSikdang drag;
    [HideInInspector] public BoxCollider colBox;
    [HideInInspector] public float TestRadius;
    [HideInInspector] private EumsikJojulja EumsikJojulja;
    [HideInInspector] public bool attaching;
    [HideInInspector] public float zPosition;

    Dictionary<int, EumsikGakChae> colliderToFoodInstance;

    public Vector3 floatPos;
    /// <summary>
    /// Current uniform scale, written to localScale each frame by Update; it moves toward
    /// targetAttachScale rather than jumping to it.
    /// </summary>
    public float attachScale = 1f;
    public float targetAttachScale;
    
    void Start()
    { 
        eating = false;
        trans = transform;
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        drag = GetComponent<LiquidDragSikdang>();

        colBox = GetComponent<BoxCollider>();
        TestRadius = 1.5f;
        zPosition = 0f;
        targetAttachScale = 1f;
        anim = GetComponent<Animation>();
    }

    internal void Init(
      Color color, LiquidFoodInstance instance, Vector3 scale, bool quickInit,
      IntPtr newBody, bool fromKnownPosition = false, int layer = 0)
    {
        Scale = scale;
        // Start is called directly so that trans and drag are set before Init uses trans. Unity
        // still calls Start once more before the first Update, which resets eating, TestRadius,
        // zPosition and targetAttachScale (back to 1) again.
        Start();
        
        if (Singleton<GiguJojulja>.Instance != null)
        {
            trans.parent = (Singleton<GiguJojulja>.Instance).toolGigu;
        }

        Instance = instance;
        tgColor = color;
        gameObject.layer = layer;
    }

    /// <summary>
    /// Depth-first: sets the layer on the given transform, then recurses into every child, so the
    /// whole hierarchy ends up on one layer.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;

        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, layer);
        }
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
		// renderQueue is not used here
	}

	void Update () 
    {
        // Mathf.Lerp clamps t to 0..1. At 60 fps t is about 0.17, so each frame closes roughly a
        // sixth of the remaining gap between attachScale and targetAttachScale.
        attachScale = Mathf.Lerp(attachScale, targetAttachScale, Time.deltaTime * 10f);
        
        trans.localScale =
            new Vector3(attachScale, attachScale, attachScale);
               
	}

    
    void FixedUpdate()
    {
        if (!drag.isDragging)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step. With the default 0.02 s, t is
            // 2 and clamps to 1, so the object lands on curDragPos each step. floatPos is not
            // updated here.
            var newPos = Vector3.Lerp(floatPos, drag.curDragPos, Time.deltaTime * 100f);
            trans.position = newPos;
        } 
        else 
        {
            // While dragging, floatPos closes 6% of its gap to the tool each step with the default
            // 0.02 s step (0.02 × 3), and the object follows floatPos.
            floatPos = Vector3.Lerp(floatPos, Singleton<GiguJojulja>.Instance.toolGigu.transform.position, Time.deltaTime*3f);
            trans.position = floatPos;
            // Keeps the x and y Euler angles and zeroes the z roll.
            trans.rotation = Quaternion.Euler(trans.rotation.eulerAngles.x, trans.rotation.eulerAngles.y, 0);
        }
    }

    
    public LiquidFoodInstance FindFoodInstanceForCollider(Collider coll)
    {
        return Instance;
    }

    public LiquidFoodInstance GetFoodInstanceByPosition(Vector2 position)
    {
        // The ray starts 100 units behind the object in z and points along +z with a reach of
        // 1000, so it passes through each BoxCollider on this object at the given x and y.
        Ray r = new Ray(new Vector3(position.x, position.y, trans.position.z - 100), Vector3.forward);
        foreach (BoxCollider col in GetComponents<BoxCollider>())
        {
            RaycastHit outHit;
            if (col.Raycast(r, out outHit, 1000))
            {
                return FindFoodInstanceForCollider(col);
            }
        }
        return Instance;
    }

    /// <summary>
    /// Stops every coroutine on this behaviour, including a running PickLiquid, so
    /// targetAttachScale is not set to 0.5 afterwards.
    /// </summary>
    public void SelectPop()
    {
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

    public delegate void OnPinchDelegate();
    public void OnPinchResolved()
    {
        if (OnPinch != null)
        {
            OnPinch();
        }
    }


    EumsikMulchae.OnPinchDelegate OnPinch;
    Animation anim;
    public Color tgColor;


    public Transform holder;

    public Vector3 GetCenter()
    {
        // TransformDirection applies only this transform's rotation to the stored AABB centre. The
        // result is an offset that does not include the object's position.
        return Maegae3.UnitaryMul(trans.TransformDirection(Instance.rootAABBCenter), Scale);
    }

    /// <summary>
    /// After 0.2 s, sets the scale target to 0.5; Update then shrinks the object to half size over
    /// the following frames.
    /// </summary>
    IEnumerator PickLiquid()
    {
        yield return new WaitForSeconds(0.2f);
        targetAttachScale = 0.5f;
        yield return null;
    }
}
