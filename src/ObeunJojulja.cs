/*
 * Drives the oven door, pan and cooking. A tap on the hatch or body acts on release: it closes
 * when the last direction was Down and opens otherwise. Close pulls the pan in, swings the hatch
 * to 0 after 0.5 s and sets isClosed 1 s later. While the oven is closed, Update accumulates
 * CookingTime and applies baking each frame until CookFinised reopens it. Open swings the hatch to
 * 78.5 and slides the pan out after 0.3 s; Update eases hatch angle and pan z toward these targets
 * every frame.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ObeunJojulja : Singleton<ObeunJojulja> {
	public Collider HatchCollider;
	public Collider BodyCollider;
	public Transform Hatch;
	public Transform ObeunPan;
	
	public GiguBupoom ComponentToAttach;

	/// <summary>
	/// Seconds closed before cooking ends; it also scales the per-frame bake amount.
	/// </summary>
	public float CookingDuration = 5;

	enum Direction {
		Up,
		Down,
		None
	}
	Direction direction;
	/// <summary>
	/// Last direction set by Open or Close; the release branch of OnTouch uses it to choose between
	/// closing and opening.
	/// </summary>
	Direction prevDirection;
	float targetRotation;
	float targetRotationX;
	float originalXRot;
	
	float animateDoorTime;
	
	float originalPanZ;
	float targetPanZOffset;
	float panZOffset;

	
	MTouch touch;
	
	float CookingTime;
	
	EumsikJojulja EumsikJojulja;
	
	void Awake() {
		animateDoorTime = 0.0f;
	}

	public bool isClosed;
	
	public bool liquidFilling;
	
	public Texture ovenOffTexture, ovenOnTexture;
	public Transform ovenBody;
	
	Material ovenBodyMat;
	
	public bool isMoving;
	
	public SoriJeryo ovenIngAudio;
	
	public ParticleEffect ovenFoodSmokeParticle;
	public ParticleEffect jubangFoodSmokeParticle;

	void OnFoodGameObjectSpawned(EumsikMulchae fgo) {
		fgo.gameObject.AddComponent<ObeunFood>();
	}
	
	void Start() {
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.SHELVES);

		direction = Direction.Down;
		prevDirection = Direction.Down;

		originalXRot = 0f;
		targetRotation = 120f;
		
		originalPanZ = ObeunPan.localPosition.z;
		targetPanZOffset = 0.0052f;
		
		panZOffset = 0f;

		this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		// Every food spawned from now on gets an ObeunFood; unsubscribed in OnDestroy.
		this.EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;
		
		ovenBodyMat = ovenBody.GetComponent<Renderer>().material;
		
		// The oven starts open.
		StartCoroutine("Open");
		StartCoroutine(DelaySpawnFoodCo());
	}
	
	void OnDestroy () {
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		
		if (this.EumsikJojulja != null) {
			this.EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
		}
	}
	
	void OnTouch(System.Collections.Generic.List<MTouch> touches) {
		if(touch == null)
		{
			touch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, false);
			if (touch == null)
				return;
			
			touch.Used = true;
			
		}
		else if(touch.State == MTouchState.Release)
		{
			touch = null;

			if(prevDirection == Direction.Down) {
				if(Singleton<EumsikJojulja>.Instance.GetTableFood().Count>0)
					StartCoroutine("SetRigid");
				
				StartCoroutine("Close");
			}else{
				
				Singleton<SoriJojulja>.Instance.StopAllEffects();
				// Stopping Close keeps it from setting isClosed after the oven has been reopened.
				StopCoroutine("Close");
				StartCoroutine("Open");
				if(Singleton<EumsikJojulja>.Instance.GetTableFood().Count>0)
					StartCoroutine("FinishRigid");

			}
		}
	}
	
	void OnRelease() {
		
	}
	
	bool TouchFilter(MTouch MTouch) {
		RaycastHit hit;
		return HatchCollider.Raycast(MTouch.ToRay(), out hit, 1000) || BodyCollider.Raycast(MTouch.ToRay(), out hit, 1000);
	}
	
	void Update() {
		Vector3 rotation = Hatch.localEulerAngles;
		// LerpAngle handles wrap-around at 360; a factor of deltaTime*5 closes about 8% of the gap
		// per frame at 60 fps.
		rotation.y = Mathf.LerpAngle(rotation.y, this.targetRotation, Time.deltaTime*5f);
		Hatch.localEulerAngles = rotation;
		
		Vector3 panTrans = ObeunPan.localPosition;
		// The pan's local z becomes panZOffset itself, easing toward 0.0052 when closing and 0.016
		// when open.
		panZOffset = Mathf.Lerp(panZOffset, targetPanZOffset, Time.deltaTime * 3);
		panTrans.z = panZOffset;
		ObeunPan.localPosition = panTrans;
		
		if(isClosed) {
			CookingTime += Time.deltaTime;
			ApplyCookiingEffect();
			// CookFinised resets CookingTime and Open clears isClosed before its first yield, so
			// this fires once per closing.
			if(CookingTime > CookingDuration) {
				CookFinised();
			}
		}
	}
	
	void ForceOpen() {
		isClosed = false;
		CookingTime = 0;
		direction = Direction.Down;
		prevDirection = Direction.Down;
		this.targetRotation = 78.5f;
	}
	
	void CookFinised() {
		StartCoroutine("Open");
		if(Singleton<EumsikJojulja>.Instance.GetTableFood().Count>0)
			StartCoroutine("FinishRigid");
		
		CookingTime = 0;
	}

	protected void ApplyCookiingEffect () {
		// Spread so a full CookingDuration adds up to 1; for example, 5 s at 60 fps gives 1/300
		// per frame, and mesh deformation gets a quarter of that.
		float multiplier = Time.deltaTime / CookingDuration;
		foreach(EumsikGakChae inst in Singleton<EumsikJojulja>.Instance.activeFood) {
			inst.RootApplyToolEffect(multiplier, GiguHyogwa.BAKEING);
			inst.DeformingMesh(multiplier*0.25f);
		}
		
		foreach(LiquidFoodInstance inst in this.EumsikJojulja.tableLiquidFood) {
			inst.RootApplyToolEffect(multiplier, GiguHyogwa.BAKEING);
		}
	}
	
	/// <summary>
	/// The part before the first yield runs as soon as StartCoroutine is called, so isClosed and
	/// CookingTime reset in the same frame; the pan slides out only 0.3 s later.
	/// </summary>
	IEnumerator Open() {
		isClosed = false;
		isMoving = true;
		
		this.CookingTime = 0;
		
		direction = Direction.Down;
		prevDirection = Direction.Down;
		targetRotation = 78.5f;
		
		yield return new WaitForSeconds(0.3f);
		

		targetPanZOffset = 0.016f;
		isMoving = false;
		
		yield return null;
	}
	
	/// <summary>
	/// isClosed is set only after 1.5 s in total, so stopping this coroutine earlier means no
	/// cooking happens.
	/// </summary>
	IEnumerator Close() {
		isMoving = true;
		targetPanZOffset = 0.0052f;
		
		yield return new WaitForSeconds(0.5f);
		
		direction = Direction.Up;
		prevDirection = Direction.Up;
		targetRotation = 0;
		
		yield return new WaitForSeconds(1f);
		
		isClosed = true;
		isMoving = false;
		
		for(int i=0;i< Singleton<EumsikJojulja>.Instance.tableFood.Count;i++)
		{
			// isTulFood is cleared on every table food once the oven is shut.
			if(Singleton<EumsikJojulja>.Instance.tableFood[i].isTulFood)
			{
				Debug.Log("TulFood!!!!");
				Singleton<EumsikJojulja>.Instance.tableFood[i].isTulFood = false;
			}
		}
		
		yield return null;
	}
	
	IEnumerator FinishRigid() {
		// Food stays z-locked for 0.6 s after opening begins.
		yield return new WaitForSeconds(0.6f);
		
		foreach(EumsikGakChae f in Singleton<EumsikJojulja>.Instance.GetTableFood()){
			if(f.Object.GetComponent<ObeunFood>() != null) {
					ObeunFood fg = f.Object.GetComponent<ObeunFood>();
					fg.FinishRigid();
				}
		}
		
		yield return null;
	}
	
	
	IEnumerator SetRigid() {
		
		foreach(EumsikGakChae f in Singleton<EumsikJojulja>.Instance.GetTableFood()){
			if(f.Object.GetComponent<ObeunFood>() != null) {
					ObeunFood fg = f.Object.GetComponent<ObeunFood>();
					fg.SetRigid();
				}
		}
		
		yield return null;
	}
	
	IEnumerator DelaySpawnFoodCo () {
		yield return new WaitForSeconds(1f);
		// With autoFoodImport at -1 nothing is spawned; otherwise a tray food is spawned 1 s after
		// start.
		if (Singleton<GiguLoader>.Instance.autoFoodImport != -1) {
			Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
			StartCoroutine (SpawnFoodCo());
		}
		yield return null;
	}
	
	IEnumerator SpawnFoodCo () {
		// After the end of the frame, each table food is moved to the spawn position and released,
		// and isMildaeFood items are turned 90 degrees about y.
		yield return new WaitForEndOfFrame();
		
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0) {
			foreach (EumsikGakChae curInst in Singleton<EumsikJojulja>.Instance.tableFood) {
				curInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
				curInst.Object.drag.ReleaseTouch(false);
				if (curInst.isMildaeFood) {
					curInst.Object.trans.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
				}
			}
		}
		
		yield return null;
	}
}
