/*
 * Holds the EumsikGakChae a food object shows, draws it through RootRender and places its
 * transform. Update eases floatPos and the attach scale toward their targets. FixedUpdate, only
 * while drag.isDragging is false, moves the transform to floatPosTarget when floating and to
 * drag.curDragPos otherwise. Init calls Start directly so fields are ready at once, but Unity
 * still calls Start on the first frame, which resets floating, eating and targetAttachScale again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class EumsikMulchae : MonoBehaviour
{
	public delegate void OnPinchDelegate();

	public EumsikGakChae Instance;

	[HideInInspector]
	public Transform trans;

	[HideInInspector]
	public bool floating = false;

	[HideInInspector]
	public bool eating = false;

	[HideInInspector]
	public int LastRenderQueue;

	[HideInInspector]
	public Vector3 Scale;

	[HideInInspector]
	public EumsikKkulGi drag;

	[HideInInspector]
	public float TestRadius;

	[HideInInspector]
	public bool falling = false;

	[HideInInspector]
	public bool destroying = false;

	private GameObject go;

	[HideInInspector]
	private EumsikJojulja EumsikJojulja;

	[HideInInspector]
	public bool attaching;

	[HideInInspector]
	public float zPosition;

	/// <summary>
	/// Keyed by Collider.GetInstanceID(); read by FindFoodInstanceForColliderIncludeTrash.
	/// </summary>
	private Dictionary<int, EumsikGakChae> colliderToFoodInstance = new Dictionary<int, EumsikGakChae>();

	private Vector3 floatPos;

	private Vector3 floatPosTarget;

	private Vector3 floatOffset;

	private Vector3 renderScale;

	private float attachScale = 1f;

	/// <summary>
	/// Goal for attachScale: 0.2 while floating, otherwise set each frame in Update from the tool's
	/// foodScale or 1.
	/// </summary>
	public float targetAttachScale;

	private bool shrinking = false;

	private bool frozen;

    public float customRenderScale = 1f;

    public float customRenderTgScale = 1f;

    public bool quickInit;

	private OnPinchDelegate OnPinch;

	public float AttachScale
    {
		get
		{
			return this.attachScale;
		}
		set
        {
			attachScale = value;
        }
    }


    // 초기화 함수, 공식 wiki에 따르면 Start는 첫 프레임에서만 쓸 때, 오브젝트가 켜진 순간 한 번만 호출된다.
    //https://docs.unity3d.com/kr/530/ScriptReference/MonoBehaviour.Start.html
    private void Start()
	{
		this.floating = false;
		this.eating = false;
		this.trans = transform;
		
		this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		this.drag = GetComponent<EumsikKkulGi>();
		this.TestRadius = 1.5f;
		this.go = base.gameObject;
		this.zPosition = 0f;

		
		renderScale = Vector3.one;
		targetAttachScale = 1f;
	}

    SoriJeryo hitSc;


	// 충돌 시 효과음을 재생하는 콜백 함수
	// https://docs.unity3d.com/kr/530/ScriptReference/Collision.html
	private void OnCollisionEnter(Collision collision)
    {
        // Skips a new hit sound while the previous one is playing; sliced food needs a relative
        // speed over 0.5, whole food over 0.2.
        if (hitSc != null && hitSc.Source.isPlaying) return; // 아직 hitSc가 플레이 중이면 리턴한다.

		if (collision.relativeVelocity.magnitude > (this.Instance.Sliced ? 0.5f : 0.2f)){ // 상대에게 전달하는 충돌력의 크기
			hitSc = Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FoodHit, 0.6f);
		} // hit SoundClip file에 접근하여 playeffect message를 보낸다.
	}

	/// <summary>
	/// Start runs first so trans and the other cached references exist before floatPos is read from
	/// the position.
	/// </summary>
	internal void Init(EumsikGakChae instance, Vector3 scale, bool quickInit, IntPtr newBody, bool fromKnownPosition = false, int layer = 0 /* == Default */)
	{
		this.Scale  = scale;
		Start ();
		this.Instance = instance;
        this.quickInit = quickInit;
		gameObject.layer = layer;
		this.floatPos = this.trans.position;
		this.floatPosTarget = this.trans.position;
	}

	public void StartFloat(int Layer = -1)
	{
		if (Layer != -1)
        {
			this.gameObject.layer = Layer;
		}
		this.floating = true;
		this.floatOffset = Vector3.zero;
		this.floatPos = this.trans.position;
		this.floatPosTarget = this.trans.position;
		this.targetAttachScale = 0.2f;
	}

	public void StopFloat()
	{
		if (this.frozen)
		{
			return;
		}
		this.floating = false;
		this.targetAttachScale = 1f;
		this.EumsikJojulja.MoveToFront(this);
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
		this.drag.ignoreAttaching = true;
	}

	/// <summary>
	/// Scale is renderScale × attachScale × blueprint Scale, times 1.3 when DecoDishJojulja exists,
	/// and for O_CHOCO times (1 − Melted): Melted 0.25 gives 75 % size.
	/// </summary>
	public void Render(ref int renderQueue)
	{
		Vector3 scale = this.renderScale * this.attachScale * this.Instance.OriginBlueprint.Scale;

		if (Singleton<DecoDishJojulja>.Instance != null)
        {
			scale = 1.3f * scale;
        }

		if (this.Instance.OriginBlueprint.Type == EumsikJongryu.O_CHOCO)
		{
			scale = (1f - this.Instance.Melted) * scale;
		}

        Matrix4x4 mat = Matrix4x4.TRS(this.trans.position, this.trans.rotation, scale);
		// Falling or floating food draws into the shared TopRenderQueue and records the
		// MaxRenderQueue read before drawing; other food uses the caller's counter and records
		// whatever RootRender leaves in it.
		if (this.falling || this.floating)
		{
			int maxRenderQueue = EumsikJojulja.MaxRenderQueue;
			this.Instance.RootRender(ref mat, this.go.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
			this.LastRenderQueue = maxRenderQueue;
			return;
		}
		
		this.Instance.RootRender(ref mat, this.go.layer, ref renderQueue, true);
		this.LastRenderQueue = renderQueue;
		
	}

	private void Update()
	{
		if (this.falling)
		{
			int zero = 0;
			// Falling food is drawn from here every frame, with a throwaway counter, since that
			// branch uses TopRenderQueue anyway.
			this.Render(ref zero);
		}
		if (this.floating || this.eating)
		{
			this.floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 10f);
		}
		if (!this.floating)
		{
            // 부착 모드, 부착모드에서 초코렛 스케일 바꿀 때는 여기서 조정 가능
            if (Singleton<GiguJojulja>.Instance != null)
			{
				targetAttachScale = Singleton<GiguJojulja>.Instance.foodScale * customRenderScale;
			}
			else
			{
				
				targetAttachScale = 1f;
			}
		}
		// Eases a deltaTime*10 share per frame, about 0.17 at 60 fps.
		this.attachScale = Mathf.Lerp(attachScale, targetAttachScale, Time.deltaTime * 10f);
	}

	/// <summary>
	/// With the default 0.02 s fixed step, t = 2, which Lerp clamps to 1, so the transform lands on
	/// the target each physics step.
	/// </summary>
	private void FixedUpdate()
	{
		if (!this.drag.isDragging)
		{
			if (this.floating)
			{
                // Lerp 구간을 1을 크게 할수록 많이 움직인다.
                Vector3 temp = Vector3.Lerp(this.floatPos, this.floatPosTarget, Time.deltaTime * 100f);

				// location 조정라인
				this.trans.position = temp;
			}
			else
			{
				Vector3 temp = Vector3.Lerp(this.floatPos, this.drag.curDragPos, Time.deltaTime * 100f);

				this.trans.position = temp;
			}
		}
	}

	/// <summary>
	/// Returns Instance for every collider.
	/// </summary>
	public EumsikGakChae FindFoodInstanceForCollider(Collider coll)
	{
        EumsikGakChae result = null;

		return this.Instance;
	}


	/// <summary>
	/// Falls back to Instance when the collider has no entry.
	/// </summary>
	public EumsikGakChae FindFoodInstanceForColliderIncludeTrash(Collider coll)
	{
		EumsikGakChae result = null;
		if (this.colliderToFoodInstance.TryGetValue(coll.GetInstanceID(), out result))
		{
			return result;
		}
		return this.Instance;
	}

	/// <summary>
	/// Callers pass Vector3 points, and the conversion to Vector2 drops z. The ray starts 100 units
	/// in front of the object on z and points along +z, and BoxColliders are tested in
	/// GetComponents order; the first hit decides, and a miss returns Instance.
	/// </summary>
	public EumsikGakChae GetFoodInstanceByPosition(Vector2 position)
	{
        // 터치 위치 (x, y)에서 z - 100 뒤에서 Vector.forward 방향으로 레이를 쏜다.
        Ray ray = new Ray(new Vector3(position.x, position.y, this.trans.position.z - 100f), Vector3.forward);
        // 각 스크린 터치 x, y에 대한 ray를 쏴서, collider에 끝에 닿았을 때, raycasthit 변수에 담음
		// 각각의 돌기는 boxcollider
		RaycastHit raycastHit;
		foreach (BoxCollider boxCollider in base.GetComponents<BoxCollider>())
		{
			// 처음 맞은 콜라이더의 음식을 선택함
            // 지정한 스크린 유니티 world 위치의 +z 방향으로, collider를 만났을 때
			if(boxCollider.Raycast(ray, out raycastHit, 1000f))
            {

				return FindFoodInstanceForCollider(boxCollider);
            }
		}
		return this.Instance;
	}

	public void SelectPop()
	{
		this.EumsikJojulja.MoveToFront(this);
		base.StopAllCoroutines();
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
		if (this.OnPinch != null)
		{
			this.OnPinch();
		}
	}

	public Vector3 GetCenter()
	{
		// TransformDirection applies only rotation, so position and scale do not enter before the
		// Scale step.
		Vector3 point = this.trans.TransformDirection(this.Instance.rootAABBCenter);
		return Maegae3.UnitaryMul(point, this.Scale);
	}
}
