 /*
  * Creates, tracks, draws and removes the food and liquid objects of a cooking scene from one
  * place, reached through Singleton<EumsikJojulja>.Instance. Each Create method adds an instance
  * to tableFood and activeFood (or to the liquid lists), instantiates a prefab, initialises it,
  * may hand an active touch to its drag component, and raises a spawn event. The order of
  * activeFood and activeLiquidFood sets the render queue that LateUpdate gives each object, and
  * MoveToFront changes that order. Slice and Split cut a food's display mesh into hulls, recentre
  * each new mesh, and spawn the pieces at world positions that match the uncut food. The Destroy
  * and Clear methods take instances off the lists and notify listeners.
  */
 using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene-wide food manager. Start replaces every tracking list, so instances created before it runs
/// are dropped from them.
/// </summary>
public class EumsikJojulja : Singleton<EumsikJojulja> {
    /// <summary>
    /// Handler for OnComputeFoodSpawnPosition. It is given the spawned object after its transform
    /// has been moved to the clamped spawn point, and returns the position to use instead.
    /// </summary>
    public delegate Vector3 ComputeFoodPositionHandler(EumsikMulchae fgo);
    /// <summary>
    /// Handler for OnComputeFoodSpawnScale. Its result is multiplied into Vector3.one. When no
    /// handler is attached, a uniform scale of 1 is used.
    /// </summary>
    public delegate float ComputeFoodScaleHandler(EumsikGakChae instance);
    public delegate void OnCanOjectSpawnedHandler(CanFoodGameObject fGo);
    public delegate void OnFoodGameObjectDestroyedHandler(EumsikGakChae instance);
    public delegate void OnFoodGameObjectSpawnedHandler(EumsikMulchae fGo);
    public delegate void OnLiquidObjectSpawnedHandler(LiquidFoodGameObject fGo);
    public delegate void OnPackObjectSpawnedHandler(PackedFoodGameObject fGo);

	public GameObject FoodPrefab;
	public GameObject LiquidPrefab;
	public GameObject BreadPrefab;
	public GameObject PackPrefab;
	public GameObject MilkPackPrefab;
	public GameObject CanPackPrefab;
	public GameObject TulPrefab;
	public GameObject EggPackPrefab;
	public GameObject eggPrefab;
	public EumsikBoksa huraiEggInstance;
	public Material FoodNoZMaterial;
	public Material FoodFrontMaterial;
	public Material FoodFrontTex2Material;
	public Material FoodBackMaterial;
	public Material ChocoCanFrontMaterial;
	public Material Liquid;
	public Material MixtureMaterial;
	public Material DecoCandyMaterial;
	public Material MildaeBreadMaterial;
	public Material DecoItemMaterial;
	public Material DecoCreamMaterial;
	public Material CanMaterial;
	public Material MainTulMaterial;
	/// <summary>
	/// Set to zero in Awake, so any value from the Inspector is discarded.
	/// </summary>
	[HideInInspector]
	public float LiftingDelay;
    public AnimationCurve FoodEatCurve;
	public AnimationCurve FoodEatScaleCurve;
    public AnimationCurve FoodSelectPopScaleCurve;
	
    [HideInInspector]
    public List<EumsikGakChae> activeFood;
    /// <summary>
    /// Foods counted as lying on the table. RestoreTableFoodToTray and DestroyTableFood empty it.
    /// </summary>
    public List<EumsikGakChae> tableFood;
    /// <summary>
    /// Takes the place of tableFood for slice pieces created when no JuingongViewJojulja singleton
    /// exists.
    /// </summary>
    List<EumsikGakChae> toolFood = new List<EumsikGakChae>();
	public List<LiquidFoodInstance> activeLiquidFood;
	public List<LiquidFoodInstance> tableLiquidFood;	

	[HideInInspector]
	public List<EumsikGakChae> liquidFood;
    List<EumsikGakChae> cachedFood;
    /// <summary>
    /// Rebuilt from scratch on every SelectFood call. It is null until the first call.
    /// </summary>
    List<EumsikGakChae> selectedFood;
    public int MaxTableFood = 10;			// maximum number of active food items on the table
    public int MaxPiecesPerCombination = 10;// maximum number of pieces from one food instance after each slice activity
	public int MaxSlicesPerFood = 20;		// maximum number of slices the whole food could have, assuming each slice result 1 piece combine to 1 piece, 
											// and the droped action whole's body
											
	public GameObject togoBox;
	public Texture curTogoBoxTexture;
    /// <summary>
    /// Pre-incremented when an instance is created, so the first id handed out is 1. Food and
    /// liquid instances share this counter, so their ids never collide.
    /// </summary>
    int nextInstanceID;
    public float FoodEatTime;
    public int SnapingDelayFrames = 15;
    public float LiftingDelayCuttingBoard = 0.06f;
	public float FryedThreshold = 0.5f;				// temporary variables for differentiate food state
	public float BoiledThreshold = 0.5f;
	public float BakedThreshold = 0.5f;
	public float DeepFrydedThreshold = 0.5f;

    [HideInInspector]
    public EumsikGakChae LastInteractedFoodInstance;
    public float MinimumValidBoxArea = 1f;
    public float MinDistanceToSeparate = 1.0f;

    public int FoodLayer;

    int RenderQuqueCounter;

    /// <summary>
    /// LateUpdate starts numbering render queues from this value. MaxRenderQueue is this value plus
    /// 80, which is 2090 with the default.
    /// </summary>
    public static int RenderBase = 2010;
    public static int MaxRenderQueue = RenderBase + 80;

    Dictionary<IntPtr, List<int>> playedSounds = new Dictionary<IntPtr, List<int>>();
    int maxTypeSounds = 3;
    float lastSound;
    /// <summary>
    /// Radius of the sphere cast that OnTouch uses to find food under a finger press.
    /// </summary>
    float fingerSize;


    /// <summary>
    /// Raised once for every food object spawned through InstanceFoodObject or InstanceTulObject,
    /// to compute its spawn scale.
    /// </summary>
    public event ComputeFoodScaleHandler OnComputeFoodSpawnScale;
    public event OnFoodGameObjectSpawnedHandler OnFoodGameObjectSpawned;
    public event OnLiquidObjectSpawnedHandler OnLiquidObjectSpawned;
    public event OnPackObjectSpawnedHandler OnPackObjectSpawned;
    public event OnCanOjectSpawnedHandler OnCanObjectSpawned;
    public event ComputeFoodPositionHandler OnComputeFoodSpawnPosition;
    /// <summary>
    /// Raised after a food's game object has been queued for destruction and instance.Object has
    /// been set to null.
    /// </summary>
    public event OnFoodGameObjectDestroyedHandler OnFoodGameObjectDestroyed;

    public float BaseFingerSize = 1f;
    public float BaseLiftOffset = 1f;
    [HideInInspector]
    public float liftOffset;
    [HideInInspector]
    public Mesh ShadowMesh;
    public Material ShadowMaterial;
    bool AllowInnerCollision;

    [HideInInspector]
    public int _MainTex;
    [HideInInspector]
    public int _SecTex;
    [HideInInspector]
    public int _Blend;
    [HideInInspector]
    public int _ModColor;
    [HideInInspector]
    public int _ModColorBlend;
    [HideInInspector]
    public int _SplatOffset;

    /// <summary>
    /// Reset to MaxRenderQueue every frame in Update.
    /// </summary>
    public int TopRenderQueue;
    public float JubangTableFoodScale;
    public float TrayFoodScale;
    public float FridgeFoodScale;
    public GameObject foodGrpDrag;
    public GameObject mixtureMesh;
    public Texture defaultMixtureTex;
    public Texture emptyTex;
    public Material creamMat;
    public GameObject tulObj;
    public EumsikBoksa tulPrint;
    public List<int> tulIdx;
    public List<bool> tulFilled;
    public List<Material> tulMat;
    public List<GameObject> tultray;

    void Awake(){
        LiftingDelay = 0f;
    }

    /// <summary>
    /// Registers OnTouch for touches of the FOOD category, then allocates fresh lists and caches
    /// the shader IDs.
    /// </summary>
    void Start() {
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);
        activeFood = new List<EumsikGakChae>();
        tableFood = new List<EumsikGakChae>();
        activeLiquidFood = new List<LiquidFoodInstance>();
        tableLiquidFood = new List<LiquidFoodInstance>();
        liftOffset = BaseLiftOffset;       
        _MainTex = Shader.PropertyToID("_MainTex");
        _SecTex = Shader.PropertyToID("_SecTex");
        _Blend = Shader.PropertyToID("_Blend");
        _ModColor = Shader.PropertyToID("_ModColor");
        _ModColorBlend = Shader.PropertyToID("_ModColorBlend");
        _SplatOffset = Shader.PropertyToID("_SplatOffset");
    }

    /// <summary>
    /// Collects every active food whose OriginInstanceID matches the given food. Slice pieces copy
    /// this id from the food they were cut from, so the selection covers every piece of one
    /// original food, including the given food itself.
    /// </summary>
    public void SelectFood(EumsikGakChae EumsikGakChae){
        selectedFood = new List<EumsikGakChae>();
        foreach (EumsikGakChae EumsikGakChae2 in activeFood){
            if (EumsikGakChae2.OriginInstanceID == EumsikGakChae.OriginInstanceID){
                selectedFood.Add(EumsikGakChae2);
            }
        }
    }

    int[] indexSoundTypes;
    float playSoundsTime;
	
    /// <summary>
    /// The assignment inside the argument raises nextInstanceID first and then passes the new
    /// value. With the counter at 0, the new instance gets id 1.
    /// </summary>
    internal EumsikGakChae CreateFoodInstance(EumsikBoksa blueprint){
        return new EumsikGakChae(blueprint, nextInstanceID = nextInstanceID + 1, true);
    }
    internal LiquidFoodInstance CreateLiquidInstance(Mesh liquidMesh){
        return new LiquidFoodInstance(liquidMesh, nextInstanceID = nextInstanceID + 1, true);
    }
	
	/// <summary>
	/// The layer argument is always overwritten: it becomes 13 when a GiguJojulja singleton exists
	/// and 11 otherwise. The object is spawned with quickInit set and its touch released at once,
	/// so it settles on the table without being dragged.
	/// </summary>
	public EumsikMulchae CreateTableFood(EumsikGakChae instance, MTouch touch, Vector3 position, Quaternion rotation, int layer = 0){
		activeFood.Add(instance);
        tableFood.Add(instance);
		if(Singleton<GiguJojulja>.Instance != null){
			layer = 13;
		}else{
			layer = 11;
		}
            
        InstanceFoodObject(instance, position, rotation, true, false, layer);

		instance.Object.GetComponent<EumsikKkulGi>().ReleaseTouch (false);
        // The collider is given the display mesh, so hit tests match the visible shape rather than
        // the blueprint hull.
        instance.Object.transform.GetComponent<MeshCollider>().sharedMesh = instance.DisplayMesh;

        return instance.Object;
	}

	/// <summary>
	/// Links the instance and its object both ways before Init runs, so Init and the spawn handlers
	/// can reach either side.
	/// </summary>
	EumsikMulchae InstanceFoodObject(EumsikGakChae instance, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0) {
		EumsikMulchae fGo = (UnityEngine.Object.Instantiate(FoodPrefab, position, quaternion) as GameObject).GetComponent<EumsikMulchae>();
        instance.Object = fGo;
        fGo.Instance = instance;  
        Vector3 scale = Vector3.one * (OnComputeFoodSpawnScale != null ? OnComputeFoodSpawnScale(instance) : 1.0f);
		fGo.Init(instance, scale, quickInit, IntPtr.Zero, fromKnownPosition, layer);     

		if (OnFoodGameObjectSpawned != null){
			OnFoodGameObjectSpawned(fGo);
		}
        return fGo;
    }

	/// <summary>
	/// Spawns with the prefab's own rotation rather than the quaternion argument, then turns the
	/// trans child 180 degrees about Y and gives it the instance's display mesh.
	/// </summary>
	PackedFoodGameObject InstancePackObject(EumsikGakChae instance, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0) {
		PackedFoodGameObject fGo = null;

		fGo = (Instantiate(PackPrefab, position, PackPrefab.transform.rotation) as GameObject).GetComponent<PackedFoodGameObject>();
		fGo.Init(instance, quickInit, IntPtr.Zero, fromKnownPosition, layer);
		fGo.trans.GetComponent<MeshFilter>().sharedMesh = instance.DisplayMesh;
		fGo.trans.localRotation = Quaternion.Euler(0, 180, 0);
        if (OnPackObjectSpawned != null) {
            OnPackObjectSpawned(fGo);
        }
        return fGo;
    }
	
	CanFoodGameObject InstanceCanObject(EumsikGakChae instance, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0) {
		CanFoodGameObject fGo = null;
		
		// The rotation comes from the can prefab, as with packs, and the quaternion argument is
		// not used.
		fGo = (Instantiate(CanPackPrefab, position, CanPackPrefab.transform.rotation) as GameObject).GetComponent<CanFoodGameObject>();		
		fGo.Init(instance, quickInit, IntPtr.Zero, fromKnownPosition, layer);
		fGo.trans.GetComponent<MeshFilter>().sharedMesh = instance.DisplayMesh;
		fGo.trans.localRotation = Quaternion.Euler(0, 180, 0);
		if (OnCanObjectSpawned != null) {
			OnCanObjectSpawned(fGo);			
		}
		return fGo;
	}
	/// <summary>
	/// Variant of InstanceFoodObject for tul food. The collider uses the blueprint's display mesh
	/// and the root is scaled by 12 before Init runs.
	/// </summary>
	EumsikMulchae InstanceTulObject(EumsikGakChae instance, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0, GameObject tulObj = null) {
		EumsikMulchae fGo = (UnityEngine.Object.Instantiate(FoodPrefab, position, quaternion) as GameObject).GetComponent<EumsikMulchae>();
        instance.Object = fGo;
        fGo.Instance = instance;  
		fGo.GetComponent<MeshCollider>().sharedMesh = instance.OriginBlueprint.DisplayMesh;
		fGo.transform.localScale = Vector3.one * 12;
		if(tulObj != null){
			// The optional tulObj is copied as a child with a fixed local scale, position and
			// rotation. Its whole hierarchy is moved to the "tool" layer.
			GameObject newObj = Instantiate(tulObj, fGo.transform) as GameObject;
			newObj.transform.localScale = new Vector3(0.75f, 0.4f, 0.75f);
			newObj.transform.localPosition = new Vector3(0f, 0.0004f, 0f);
			newObj.transform.localRotation = Quaternion.identity;
			MathHelperDonut.ChangeLayersRecursively(newObj.transform, "tool");
		}
        Vector3 scale = Vector3.one * (OnComputeFoodSpawnScale != null ? OnComputeFoodSpawnScale(instance) : 1.0f);

        fGo.Init(instance, scale, quickInit, IntPtr.Zero, fromKnownPosition, layer);     

        if (OnFoodGameObjectSpawned != null){
            OnFoodGameObjectSpawned(fGo);
        }
        return fGo; 
    }

    /// <summary>
    /// The prefab comes from GiguJojulja.liquid, so this only works while that singleton exists.
    /// </summary>
    LiquidFoodGameObject InstanceLiquidObject(LiquidFoodInstance instance, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0) {
		LiquidFoodGameObject fGo = (UnityEngine.Object.Instantiate(Singleton<GiguJojulja>.Instance.liquid, position, quaternion) as GameObject).GetComponent<LiquidFoodGameObject>();
        instance.Object = fGo;
        fGo.Instance = instance;  
		
        Vector3 scale = new Vector3(1f,1f,1f);
        Color c = instance.GetColor();
		fGo.Init(c,instance, scale, quickInit, IntPtr.Zero, fromKnownPosition, layer);     
		// Renderer.material gives this renderer its own material copy. The colour and the three
		// _AddTex textures copied from the instance's front material therefore affect only this
		// object.
		Material m = fGo.transform.GetChild(0).GetComponent<Renderer>().material;
		m.SetColor("_Color", instance.GetColor());
		Debug.Log(instance.GetColor());
		m.SetTexture("_AddTex", instance.frontMaterial.GetTexture("_AddTex"));
		m.SetTexture("_AddTex2", instance.frontMaterial.GetTexture("_AddTex2"));
		m.SetTexture("_AddTex3", instance.frontMaterial.GetTexture("_AddTex3"));
        if (OnLiquidObjectSpawned != null) {
            OnLiquidObjectSpawned(fGo);
        }
        return fGo; 
    }
	/// <summary>
	/// Sikdang variant. The prefab comes from JuingongViewJojulja.liquid, holder is set before
	/// Init, and any touch goes to LiquidDragSikdang. No spawn event is raised here.
	/// </summary>
	LiquidFoodGameObjectSikdang InstanceLiquidObjectInSikdang(Transform holder, LiquidFoodInstance instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0) {
		LiquidFoodGameObjectSikdang fGo = (UnityEngine.Object.Instantiate(Singleton<JuingongViewJojulja>.Instance.liquid, position, quaternion) as GameObject).GetComponent<LiquidFoodGameObjectSikdang>();
		fGo.holder = holder;
		Vector3 scale = new Vector3(1,1,1);
		Color c = instance.GetColor();
		fGo.Init(c,instance, scale, quickInit, IntPtr.Zero, fromKnownPosition, layer);     
		if(touch != null){
			fGo.GetComponent<LiquidDragSikdang>().TakeTouch(touch, true);
		}
		return fGo;
	}	
    /// <summary>
    /// Moves the food to the end of activeFood, so LateUpdate gives it the highest render queue
    /// among foods and it draws above the others.
    /// </summary>
    internal void MoveToFront(EumsikMulchae fgo){
        activeFood.Remove(fgo.Instance);
        activeFood.Add(fgo.Instance);
    }


    /// <summary>
    /// Takes the food off the table only. It stays in activeFood and keeps being drawn.
    /// </summary>
    internal void RemoveFromTableFood(EumsikGakChae EumsikGakChae){
        if (tableFood.Contains(EumsikGakChae)){
            tableFood.Remove(EumsikGakChae);
        }
    }

	internal void RemoveFromTableLiquid(LiquidFoodInstance EumsikGakChae){
		if(tableLiquidFood.Contains(EumsikGakChae))
			tableLiquidFood.Remove(EumsikGakChae);
	}
	
	internal void addTableLiquid(LiquidFoodInstance lqd){
		tableLiquidFood.Add(lqd);
	}
	
	/// <summary>
	/// Adds the food to both lists, spawns it and may hand it the touch, then checks it is valid.
	/// Only after that are the collider and scale replaced with the blueprint's hull values.
	/// </summary>
	internal void CreateFood(EumsikGakChae instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit = false, bool fromKnownPosition = false, int layer = 0){
        tableFood.Add(instance);
        activeFood.Add(instance);
        
        InstanceFoodObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);
        if (touch != null){
            instance.Object.GetComponent<EumsikKkulGi>().TakeTouch(touch, true);
        }
        instance.Object.CheckValidObject();
        instance.Object.transform.GetComponent<MeshCollider>().sharedMesh = instance.OriginBlueprint.HullMesh;
       	// With GiguJojulja present, a uniform ColMeshSCale is used. Otherwise the per-axis
       	// SikdangColMeshScale vector is used.
       	if(Singleton<GiguJojulja>.Instance != null){
			float scale = instance.OriginBlueprint.ColMeshSCale;
			instance.Object.transform.localScale = new Vector3(scale, scale, scale);
		}else{
			instance.Object.transform.localScale = instance.OriginBlueprint.SikdangColMeshScale;			
		}
        // With the body kinematic and collision detection off, the food is moved only by code,
        // such as the drag component, and not by physics.
        instance.Object.GetComponent<Rigidbody>().isKinematic = true;
        instance.Object.GetComponent<Rigidbody>().detectCollisions = false;
		// Chocolate food in a scene with TopingController gets a cream child. The child is offset
		// by its CreamMesh values and placed on layer 16.
		if(Singleton<TopingController>.Instance != null && instance.isChocolateFood){
			GameObject cream = Instantiate (instance.OriginBlueprint.CreamObject,instance.Object.transform) as GameObject;
			cream.transform.localRotation = Quaternion.identity;
			cream.transform.localScale = Vector3.one;
			cream.transform.localPosition = new Vector3 (0 , cream.GetComponent<CreamMesh> ().offsetY, cream.GetComponent<CreamMesh> ().offsetZ);
			cream.layer = 16;
		}
		// In a scene with DecoDishJojulja, chocolate food gets the second cream object, placed by
		// its PowderMesh offsets.
		if(Singleton<DecoDishJojulja>.Instance != null && instance.isChocolateFood){
			GameObject cream = Instantiate (instance.OriginBlueprint.CreamObjectB,instance.Object.transform) as GameObject;
			cream.transform.localRotation = Quaternion.identity;
			cream.transform.localScale = Vector3.one;
			cream.transform.localPosition = new Vector3 (0 , cream.GetComponent<PowderMesh> ().offsetY, cream.GetComponent<PowderMesh> ().offsetZ);
			cream.layer = 16;
			
			// Fills every vertex colour with white at alpha 0. The array is written to sharedMesh,
			// so every object that uses that mesh asset sees the change.
			Color32[] color = new Color32[cream.transform.GetComponent<MeshFilter> ().sharedMesh.vertexCount];
			for(int i =0;i< cream.transform.GetComponent<MeshFilter> ().sharedMesh.vertexCount;i++){
				color[i] = new Color32(255,255,255,0);
			}
			cream.transform.GetComponent<MeshFilter> ().sharedMesh.colors32 = color;
		}
    }
	
	/// <summary>
	/// The liquid counterpart of CreateFood. The touch, if any, goes to LiquidDrag.
	/// </summary>
	internal void CreateLiquid(LiquidFoodInstance instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit = false, bool fromKnownPosition = false, int layer = 0){
        tableLiquidFood.Add(instance);
        activeLiquidFood.Add(instance);
        
        InstanceLiquidObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);

		if(touch != null){
            instance.Object.GetComponent<LiquidDrag>().TakeTouch(touch, true);
        }
    }
	
	/// <summary>
	/// The pack object is not scaled by OnComputeFoodSpawnScale. Any touch goes to PackFoodDrag.
	/// </summary>
	internal void CreatePack(EumsikGakChae instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit = false, bool fromKnownPosition = false, int layer = 0){
        tableFood.Add(instance);
        activeFood.Add(instance);
		
		PackedFoodGameObject fGo = InstancePackObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);

		if(touch != null){
			fGo.GetComponent<PackFoodDrag>().TakeTouch(touch, true);
		}
	}
	
	internal void CreateCan(EumsikGakChae instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit = false, bool fromKnownPosition = false, int layer = 0){
        tableFood.Add(instance);
        activeFood.Add(instance);
		
		CanFoodGameObject fGo = InstanceCanObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);

		if(touch != null){
			fGo.GetComponent<CanFoodDrag>().TakeTouch(touch, true);
		}
	}
	
	/// <summary>
	/// isTulFood is set before the object is spawned. RestoreTableFoodToTray uses this flag to send
	/// the food to AddTulFood.
	/// </summary>
	internal void CreateTul(EumsikGakChae instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0, GameObject tulObj = null){
        tableFood.Add(instance);
        activeFood.Add(instance);
		instance.isTulFood = true;
		EumsikMulchae fGo = InstanceTulObject(instance, position, quaternion, quickInit, fromKnownPosition, layer, tulObj);

		if(touch != null){
			fGo.GetComponent<EumsikKkulGi>().TakeTouch(touch, true);
		}
	}

	/// <summary>
	/// The holder is passed through so the Sikdang liquid object can be attached to it. The touch
	/// is handed over inside InstanceLiquidObjectInSikdang.
	/// </summary>
	internal void CreateLiquidInSikdang(Transform holder, LiquidFoodInstance instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0){
        tableLiquidFood.Add(instance);
        activeLiquidFood.Add(instance);
        
        InstanceLiquidObjectInSikdang(holder,instance, touch, position, quaternion, quickInit, fromKnownPosition, layer);
	}

	/// <summary>
	/// Same as CreateLiquid, followed by a validity check on the new object.
	/// </summary>
	internal void CreateLiquidTray(LiquidFoodInstance instance, MTouch touch, Vector3 position, Quaternion quaternion, bool quickInit, bool fromKnownPosition = false, int layer = 0){
        tableLiquidFood.Add(instance);
        activeLiquidFood.Add(instance);
        
        InstanceLiquidObject(instance, position, quaternion, quickInit, fromKnownPosition, layer);
        if (touch != null){
            instance.Object.GetComponent<LiquidDrag>().TakeTouch(touch, true);
        }
        instance.Object.CheckValidObject();
    }

	/// <summary>
	/// Removes the food from the selection, the active list and the table list. Each step is
	/// guarded, so a food missing from a list is skipped.
	/// </summary>
	internal void ClearFoodInstance(EumsikGakChae food){
        if (selectedFood != null && selectedFood.Contains(food)){
            selectedFood.Remove(food);
        }

        if (activeFood.Contains(food)){
            activeFood.Remove(food);
            // Outside the Sikdang scene, if exactly one food is left after the removal, activeFood
            // is emptied. For example, with two active foods, removing one clears the list, so the
            // other stops being drawn by LateUpdate while it stays in tableFood.
            if ((activeFood.Count == 1) &&  (Singleton<SceneLoader>.Instance.currentScene != SceneLoader.SceneList.Sikdang)){
                activeFood.Clear();
            }
        }

        if (tableFood.Contains(food)){
            tableFood.Remove(food);
        }
    }

    internal void ClearLiquidInstance(LiquidFoodInstance food){
        if (activeLiquidFood.Contains(food)){
            activeLiquidFood.Remove(food);
        }

        if (tableLiquidFood.Contains(food)){
            tableLiquidFood.Remove(food);
        }
    }

	/// <summary>
	/// Returns early when instance.Object is already null, so a second call for the same food does
	/// nothing.
	/// </summary>
	internal void DestroyFoodGameObject(EumsikMulchae EumsikMulchae){
        EumsikGakChae instance = EumsikMulchae.Instance;
        if (instance.Object == null){
            return;
        }
        // destroying is set before the lists are cleared, so the object can be seen as leaving
        // during the rest of this frame.
        EumsikMulchae.destroying = true;
        ClearFoodInstance(instance);
        if ((LastInteractedFoodInstance != null) && (LastInteractedFoodInstance.rootFoodInstance.Object == EumsikMulchae)){
            LastInteractedFoodInstance = null;
        }
        // Unity's Destroy takes effect at the end of the frame. Setting instance.Object to null
        // right away is what marks the instance as destroyed for the early return above.
        UnityEngine.Object.Destroy(instance.Object.gameObject);
        instance.Object = null;
        if (OnFoodGameObjectDestroyed == null){
            return;
        }
        OnFoodGameObjectDestroyed(instance);
    }
    
    
	
	/// <summary>
	/// Liquid counterpart of DestroyFoodGameObject. It raises no destroy event and does not touch
	/// LastInteractedFoodInstance.
	/// </summary>
	internal void DestroyLiquidFoodGameObject(LiquidFoodGameObject EumsikMulchae){
        LiquidFoodInstance instance = EumsikMulchae.Instance;
        if (instance.Object == null){
            return;
        }
        EumsikMulchae.destroying = true;
        ClearLiquidInstance(instance);
        UnityEngine.Object.Destroy(instance.Object.gameObject);
        instance.Object = null;
    }
	
	/// <summary>
	/// For a cup, "destroying" the liquid only resets its fill through InitFilling.
	/// </summary>
	internal void DestroyLiquidObject(CupWater cw){
		Debug.Log("FoodController__DestroyLiquidObject");
        cw.InitFilling();
    }
	
	/// <summary>
	/// Removes the liquid from both lists but leaves its game object in place.
	/// </summary>
	internal void DestroyLiquidObject(LiquidFoodInstance liquidFinst){
        ClearLiquidInstance(liquidFinst);
    }
	
    public List<EumsikGakChae> GetTableFood(){
        return tableFood;
    }

    /// <summary>
    /// Destroys the game object of every table food and takes each one off activeFood. This expects
    /// every table entry to still have an Object, because objectInstance.Instance is read without a
    /// null check.
    /// </summary>
    public void DestroyTableFood(){
        List<EumsikGakChae> instanceList = tableFood;
        int num = tableFood.Count;
        for (int i = 0; i < num; i++) {
            EumsikGakChae instance = tableFood[i];
            EumsikMulchae objectInstance = instance.Object;
            activeFood.Remove(objectInstance.Instance);
            UnityEngine.Object.Destroy(objectInstance.gameObject);
        }
        tableFood.Clear();
    }

	/// <summary>
	/// Clamps the object's x and y so its TestRadius stays above the ground and between the walls.
	/// A missing marker counts as ground 0 and walls at -1000 and 1000. For example, with ground at
	/// 0 and radius 0.5, a y of -2 becomes 0.5. z is dropped by the Vector2 cast.
	/// </summary>
	public Vector2 SolveSpawnPoint(EumsikMulchae fgo, bool fromKnownPosition = false, bool checkSafeSpot = true){
        Vector2 position = (Vector2)fgo.trans.position;
        if (!fromKnownPosition){
            float topOfGround = (!(Singleton<GroundMarker>.Instance != null)) ? 0f : Singleton<GroundMarker>.Instance.Y;
            float leftOfWall = (!(Singleton<LeftWallMarker>.Instance != null)) ? (-1000f) : Singleton<LeftWallMarker>.Instance.X;
			float rightOfWall = (!(Singleton<RightWallMarker>.Instance != null)) ? (1000f) : Singleton<RightWallMarker>.Instance.X;
            if (position.y < topOfGround + fgo.TestRadius){
                position.y = topOfGround + fgo.TestRadius;
            }
            if (position.x < leftOfWall + fgo.TestRadius){
                position.x = leftOfWall + fgo.TestRadius;
            }
			if(position.x > rightOfWall - fgo.TestRadius){
				position.x = rightOfWall - fgo.TestRadius;
			}
        }

        // The transform is moved to the clamped point only while the handler runs, then put back.
        // The handler sees the clamped position and the object keeps its original one.
        if (OnComputeFoodSpawnPosition != null) {
            Vector3 originPosition = fgo.trans.position;
            fgo.trans.position = position;
            Vector2 v2 = (Vector2)OnComputeFoodSpawnPosition(fgo);            
            fgo.trans.position = originPosition;
            return v2;
        }
        return position;
    }

    /// <summary>
    /// Acts only on Press touches. It sphere-casts from the game camera along the touch ray, up to
    /// 1000 units.
    /// </summary>
    void OnTouch(List<MTouch> touches) {
        foreach (MTouch theTouch in touches) {
            if (theTouch.State == MTouchState.Press){
                RaycastHit[] hit = Physics.SphereCastAll(theTouch.ToRay(Singleton<GameCamera>.Instance.GetComponent<Camera>()), fingerSize, 1000f);
                Collider collider = null;
                EumsikKkulGi foundDrag = null;
				LiquidDrag foundLiquidDrag = null;
                // Each hit that has a food with EumsikKkulGi, or a liquid with LiquidDrag,
                // overwrites the earlier match, so the last matching hit in the array wins. A food
                // drag and a liquid drag can both receive the same press.
                for (int i = 0; i < hit.Length; i++) {
                    EumsikMulchae fGo = hit[i].collider.GetComponent<EumsikMulchae>();
					EumsikKkulGi drag;
                    if (fGo != null) {
                        drag = fGo.GetComponent<EumsikKkulGi>();
                        if ((!(fGo == null) && !(drag == null))){
                            collider = hit[i].collider;
                            foundDrag = drag;
                        }
                    }
					LiquidFoodGameObject liquid = hit[i].collider.GetComponent<LiquidFoodGameObject>();
					if(liquid != null){
						LiquidDrag lqd = liquid.GetComponent<LiquidDrag>();
						if((liquid != null) && (liquid != null)){
							collider = hit[i].collider;
							foundLiquidDrag = lqd;
						}
					}
					
					
                }
                if (foundDrag) {
                    foundDrag.OnTouchPress(theTouch, collider);
				}
				
				if(foundLiquidDrag){
					foundLiquidDrag.OnTouchPress(theTouch, collider);
				}
            }
        }
    }

    /// <summary>
    /// Sends every table food and liquid to one empty tray spot found at the start. Chocolate foods
    /// are counted first so each AddChocolateFood call receives the total count along with its own
    /// chocoIdx.
    /// </summary>
    public void RestoreTableFoodToTray() {
        Debug.Log("restore! "+tableFood.Count +" "+tableLiquidFood.Count );
        SunbanJijum spot = Singleton<SunbanJojulja>.Instance.FindEmptySpot();
        int chocoIdx = 0;
        for (int i = 0; i < tableFood.Count; i++) {
            if (tableFood[i].isChocolateFood) {
                chocoIdx++;
            }
        }
        List<EumsikGakChae> objectList = tableFood;
        // Takes entries from the end of the list. Nothing in this loop removes from tableFood, so
        // the loop only ends if the spot's Add methods take that last entry off the list.
        while (tableFood.Count != 0) {
			EumsikGakChae instance = tableFood[tableFood.Count - 1];
			if(instance.isTulFood){
				spot.AddTulFood();
			}else if(instance.isChocolateFood){ 
                spot.AddChocolateFood(instance.Object, 0f, 0f, false, true, instance.Object.Instance.chocoIdx, chocoIdx);
            }else{        
                spot.AddFood(instance.Object, 0f, 0f, false, true);
            }
        }

		List<LiquidFoodInstance> objectLiquidList = tableLiquidFood;
		// Here each liquid is removed explicitly through ClearLiquidInstance after AddTrayLiquid,
		// so this loop shrinks the list itself.
		while (tableLiquidFood.Count != 0) {
			LiquidFoodInstance instance = tableLiquidFood[tableLiquidFood.Count - 1];
			spot.AddTrayLiquid(instance, 0f);
			ClearLiquidInstance(instance);
		}
    }
    /// <summary>
    /// Resets TopRenderQueue at the start of every frame.
    /// </summary>
    void Update() {
        TopRenderQueue = MaxRenderQueue;
    }

    /// <summary>
    /// Passes one counter by ref through every object's Render, starting at RenderBase. Each object
    /// can claim queue values after the previous one. Foods are numbered first, then liquids, each
    /// in list order.
    /// </summary>
    void LateUpdate() {
        int renderQueue = RenderBase;
        foreach (EumsikGakChae EumsikGakChae in activeFood) {
            if (EumsikGakChae.Object != null){
                EumsikGakChae.Object.Render(ref renderQueue);
            }
        }
		foreach (LiquidFoodInstance EumsikGakChae in activeLiquidFood) {
            if (EumsikGakChae.Object != null){
                EumsikGakChae.Object.Render(ref renderQueue);
            }
        }
    }

    /// <summary>
    /// Finds every food object under a stroke from lastTouchP to p, given in screen coordinates. It
    /// casts rays of 10 units from points spaced along the segment. A zero-length stroke or a
    /// stroke with no hits returns null, not an empty list.
    /// </summary>
    public List<EumsikMulchae> HitTestLine(Vector3 lastTouchP, Vector3 p) {
        List<EumsikMulchae> coveredFgo = new List<EumsikMulchae>();
		Vector3 distance = p - lastTouchP;
		float magnitude = distance.magnitude;
		if (magnitude == 0f){
			return null;
		}
		
		
		// With steps at 5, the interpolation factors are 0, 0.2, 0.4, 0.6, 0.8 and 1, running from
		// p toward lastTouchP.
		int steps = 5;
		List<Vector3> pos = new List<Vector3>(steps + 1);
		pos.Add(p);
		for(int i = 0; i <= steps; i ++){
			float dt = (float)i / (float)steps;
			Vector3 v = Vector3.Lerp(p, lastTouchP, dt);
			pos.Add(v);
		}
		
		Ray[] rays = new Ray[steps + 1];
		for(int i = 0; i <= steps; i ++){
			rays[i] = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay(pos[i]);
			RaycastHit[] hits = Physics.RaycastAll(rays[i], 10f);
			EumsikMulchae fGo = null;
			foreach(RaycastHit r in hits){
				EumsikMulchae fGo3 = r.collider.GetComponent<EumsikMulchae>();
				fGo = fGo3;
				// Each food object is added once, even when several sample rays hit it.
				if((fGo != null) && (!coveredFgo.Contains(fGo))){
					coveredFgo.Add(fGo);
				}			
			}
		}
		if(coveredFgo.Count == 0){
			return null;
		}
		return coveredFgo;
    }

    /// <summary>
    /// Maps the world slice centre into the food's mesh space by undoing the plate food's transform
    /// and then the instance's objectTransform. Hull.Piece then splits the mesh around that centre
    /// and radius. The first hull becomes a static piece on the plate spot and the second becomes a
    /// draggable body piece.
    /// </summary>
    public void Slice(EumsikGakChae fgoInstance,  JubangPlateFood jpFood, Vector3 sliceCenPos, float radius, MTouch touch) {
        Matrix4x4 prevFoodLocalToWorld = jpFood.transform.localToWorldMatrix;
        Matrix4x4 prevRenderTransform = fgoInstance.objectTransform;        
        Matrix4x4 transformToIf = fgoInstance.objectTransform.inverse * jpFood.transform.worldToLocalMatrix;
        Vector3 sliceCenPosLocal = transformToIf.MultiplyPoint(sliceCenPos);
        Mesh mesh = fgoInstance.DisplayMesh;
        Hull hull = new Hull(mesh);

        Hull hullA, hullB;
        hull.Piece(sliceCenPosLocal, radius, out hullA, out hullB);
        Mesh mesh2 = hullA.GetMesh();
        Mesh mesh3 = hullB.GetMesh();
        EumsikGakChae staticA = null;
		EumsikGakChae staticB = null;
        CompleteSideSlice(mesh2, staticA, fgoInstance, prevFoodLocalToWorld, prevRenderTransform, touch, true, jpFood.Spot);
        CompleteSideSlice(mesh3, staticB, fgoInstance, prevFoodLocalToWorld, prevRenderTransform, touch, false, jpFood.Spot);
    }

    /// <summary>
    /// Builds a new instance for one cut piece, carrying over the origin blueprint, the origin id
    /// and the cooking state, so SelectFood still groups it with its siblings.
    /// </summary>
    void CompleteSideSlice(Mesh mesh, EumsikGakChae EumsikGakChae, EumsikGakChae originFoodInstance, Matrix4x4 prevFoodLocalToWorld, Matrix4x4 prevRenderTransform, MTouch touch, bool staticFood, JubangPlateSpot jpSpot) {
        if (EumsikGakChae == null){
            EumsikGakChae = new EumsikGakChae(originFoodInstance.OriginBlueprint, originFoodInstance.OriginInstanceID, false);
        }
        EumsikGakChae.CopyCookingState(originFoodInstance);

        Vector3[] vertices = mesh.vertices;
        // Recentres the mesh on its own bounds in x and y. For example, a bounds centre of (0.2,
        // -0.1) shifts every vertex and hull point by (-0.2, 0.1), and the world position below
        // moves by that same centre through m, so the piece stays where it was drawn. The area is
        // computed before the shift, which does not change it.
        float num4 = mesh.bounds.center.x;
        float num5 = mesh.bounds.center.y;
        Vector2[] v = ConstructHullTriangleFromMesh(mesh);
        float num6 = ConstructHullAreaFromMesh(mesh);
        for (int j = 0; j < vertices.Length; j++){
            vertices[j].x -= num4;
            vertices[j].y -= num5;
        }
        for (int k = 0; k < v.Length; k++){
            v[k].x -= num4;
            v[k].y -= num5;
        }
        mesh.vertices = vertices;
        mesh.RecalculateBounds();
        EumsikGakChae.HullTriangles = v;
        EumsikGakChae.HullArea = num6;
        EumsikGakChae.DisplayMesh = mesh;
        Matrix4x4 m = prevFoodLocalToWorld * prevRenderTransform;
        Vector3 position = m.GetColumn(3);
        Vector3 vector = m.MultiplyVector(new Vector3(num4, num5));
        position.x += vector.x;
        position.y += vector.y;
        // The rotation is rebuilt from the forward (z) and up (y) columns of the combined matrix,
        // so the piece keeps the orientation of the uncut food.
        Quaternion quaternion = Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
        // A static piece is placed on the plate spot at scale 0.4 on layer 13. A body piece
        // becomes its own root, may take over the touch, and gets a fixed objectTransform that
        // raises it 0.015 in y and turns it 90 degrees about Y.
        if (staticFood){
            CreateFoodFromSlice(jpSpot, staticFood,EumsikGakChae, position, quaternion, new Vector3(0.4f, 0.4f, 0.4f), touch, true, 13);
        }else{
            CreateFoodFromBodySlice(EumsikGakChae, position, quaternion, Vector3.one, false, 13);
            if (touch != null){
                EumsikGakChae.Object.GetComponent<EumsikKkulGi>().TakeTouch(touch, true);
            }
            EumsikGakChae rootFoodInstance = EumsikGakChae;
            EumsikGakChae.rootFoodInstance = rootFoodInstance;
            EumsikGakChae.rootFoodInstance.RootComputeAABB();
            EumsikGakChae.rootFoodInstance.Object.CheckValidObject();
            EumsikGakChae.Sliced = true;
            EumsikGakChae.objectTransform = Matrix4x4.TRS(new Vector3(0f, 0.015f, 0f), Quaternion.Euler(0f, 90f, 0f), Vector3.one);
        }
        EumsikGakChae.isPiece = true;
    }

    /// <summary>
    /// Wraps the piece in a JubangPlateFood parented to the spot, then places it at the given world
    /// pose. The spot's JpFoods list is created the first time it is needed.
    /// </summary>
    internal void CreateFoodFromSlice(JubangPlateSpot jpSpot, bool staticFood, EumsikGakChae instance, Vector3 position, Quaternion quaternion, Vector3 scale, MTouch touch, bool fromKnownPosition = false, int layer = 0) {
        if (Singleton<JuingongViewJojulja>.Instance != null) {
            tableFood.Add(instance);
        } else {
            toolFood.Add(instance);
        }
        activeFood.Add(instance);      
        
        JubangPlateFood jpFood = UnityEngine.Object.Instantiate(Singleton<JubangTableController>.Instance.JpFoodPrefab).GetComponent<JubangPlateFood>();
        jpFood.Init (instance, jpSpot, 0.6f , true);
        jpFood.transform.parent = jpSpot.transform;		
        jpFood.transform.position = position;
        jpFood.transform.rotation = quaternion;

        if (jpSpot.JpFoods == null) {
            jpSpot.JpFoods = new List<JubangPlateFood>();
        }
        jpSpot.JpFoods.Add(jpFood);
    }

    /// <summary>
    /// Cuts a food along the line from start to end. The normal (dy, -dx, 0) is perpendicular to
    /// that line in the mesh plane. For example, start (0,0) and end (1,0) give the normal
    /// (0,-1,0), a horizontal cut. The plane passes through the local origin.
    /// </summary>
    public EumsikSsulgiOut Split(EumsikGakChae fgoInstance, Vector3 start, Vector3 cent, Vector3 end) {
        EumsikSsulgiOut output = new EumsikSsulgiOut(fgoInstance);
        Matrix4x4 prevFoodLocalToWorld = fgoInstance.rootFoodInstance.Object.trans.localToWorldMatrix;
        Matrix4x4 prevRenderTransform = fgoInstance.objectTransform;        
        Matrix4x4 transformToIf = fgoInstance.objectTransform.inverse * fgoInstance.rootFoodInstance.Object.trans.worldToLocalMatrix;
        Vector3 localStart = transformToIf.MultiplyPoint(start);
        Vector3 localCent = transformToIf.MultiplyPoint(cent);
        Vector3 localEnd = transformToIf.MultiplyPoint(end);
        Vector3 pointDelta = localEnd - localStart;
        Vector3 normal = new Vector3(pointDelta.y, -pointDelta.x, 0.0f);
        normal.Normalize();
        output.localSlicePlane = new Plane(normal, Vector3.zero);
        Plane[] localPlanes = { output.localSlicePlane };
        IList<Hull> newHulls;
        CreateNewHulls(ref output, localPlanes, out newHulls);
        // Fewer than two hulls means the cut missed the mesh. It returns null and leaves the
        // original food untouched.
        if (newHulls.Count == 0) {
            return null;
        }
        if (newHulls.Count == 1) {
            return null;
        }
        Mesh mesh2 = newHulls[0].GetMesh();
        Mesh mesh3 = newHulls[1].GetMesh();
        EumsikGakChae staticFood = null;
        EumsikGakChae staticFood2 = null;
        
        CompleteSide(mesh2, staticFood, fgoInstance, prevFoodLocalToWorld, prevRenderTransform);
        CompleteSide(mesh3, staticFood2, fgoInstance, prevFoodLocalToWorld, prevRenderTransform);

        // The original is destroyed only after both pieces exist. The returned output keeps the
        // old instance and the local slice plane.
        Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(fgoInstance.Object);
        return output;
    }

    /// <summary>
    /// Splits the display mesh by each plane in turn. The count snapshot and the always-index-0
    /// removal ensure that only hulls present before a plane are split by it, while the new halves
    /// are appended at the end. Empty halves are dropped, so one plane yields one or two hulls.
    /// </summary>
    private void CreateNewHulls(ref EumsikSsulgiOut foodSlicetOutput, Plane[] localPlanes, out IList<Hull> newHulls) {
        EumsikGakChae oldFoodInstance = foodSlicetOutput.oldFoodInstance;
        Mesh displayMesh = oldFoodInstance.DisplayMesh;
        Hull item = new Hull(displayMesh);
        newHulls = new List<Hull>();
        newHulls.Add(item);
        foreach (Plane plane in localPlanes) {
            int count = newHulls.Count;
            for (int i = 0; i < count; i++) {
                Hull hull = newHulls[0];
                Hull item2;
                Hull item3;
                // For a Unity Plane, normal times -distance is the point on the plane closest to
                // the origin, which is used as the split point.
                hull.Split(plane.normal * -plane.distance, plane.normal, true, out item2, out item3);
                newHulls.Remove(hull);
                if (!item2.IsEmpty) {
                    newHulls.Add(item2);
                }
                if (!item3.IsEmpty) {
                    newHulls.Add(item3);
                }
            }
        }
    }

    /// <summary>
    /// Split counterpart of CompleteSideSlice. Every piece becomes a free body piece spawned with
    /// quickInit, becomes its own root, and has a force added to its Rigidbody in +x and +y.
    /// </summary>
    private void CompleteSide(Mesh mesh, EumsikGakChae EumsikGakChae, EumsikGakChae originFoodInstance, Matrix4x4 prevFoodLocalToWorld, Matrix4x4 prevRenderTransform) { 
        if (EumsikGakChae == null){
            EumsikGakChae = new EumsikGakChae(originFoodInstance.OriginBlueprint, originFoodInstance.OriginInstanceID, false);
        }
        EumsikGakChae.CopyCookingState(originFoodInstance);

        Vector3[] vertices = mesh.vertices;
        float num4 = mesh.bounds.center.x;
        float num5 = mesh.bounds.center.y;
        Vector2[] v = ConstructHullTriangleFromMesh(mesh);
        float num6 = ConstructHullAreaFromMesh(mesh);
        for (int j = 0; j < vertices.Length; j++){
            vertices[j].x -= num4;
            vertices[j].y -= num5;
        }
        for (int k = 0; k < v.Length; k++){
            v[k].x -= num4;
            v[k].y -= num5;
        }
        mesh.vertices = vertices;
        mesh.RecalculateBounds();
        EumsikGakChae.HullTriangles = v;
        EumsikGakChae.HullArea = num6;
        EumsikGakChae.DisplayMesh = mesh;
        Matrix4x4 m = prevFoodLocalToWorld * prevRenderTransform;
        Vector3 position = m.GetColumn(3);
        Vector3 vector = m.MultiplyVector(new Vector3(num4, num5));
        position.x += vector.x;
        position.y += vector.y;
        Quaternion quaternion = Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
        
        CreateFoodFromBody(EumsikGakChae, position, quaternion, Vector3.one, true, 13);
        
        EumsikGakChae rootFoodInstance = EumsikGakChae;
        EumsikGakChae.rootFoodInstance = rootFoodInstance;
        EumsikGakChae.rootFoodInstance.RootComputeAABB();
        EumsikGakChae.rootFoodInstance.Object.CheckValidObject();
        EumsikGakChae.Sliced = true;
        EumsikGakChae.Object.trans.GetComponent<Rigidbody>().AddForce(new Vector3(1000000000000f, 1000000000000f, 0f));
    }

    public List<EumsikGakChae> GetActiveFood() {
        return activeFood;
    }
    /// <summary>
    /// Returns the x and y of the vertex at each index of submesh 0, so every three entries form
    /// one triangle. The array length equals the index count.
    /// </summary>
    public Vector2[] ConstructHullTriangleFromMesh(Mesh hull) {
        int[] indices = hull.GetIndices(0);
        Vector3[] vertices = hull.vertices;
        Vector2[] array3 = new Vector2[indices.Length];
        for (int i = 0; i < indices.Length; i++) {
            if (i % 3 == 0) {
                Vector3 vector = vertices[indices[i]];
                Vector3 vector2 = vertices[indices[i + 1]];
                Vector3 vector3 = vertices[indices[i + 2]];
            }
            Vector3 vector4 = vertices[indices[i]];
            array3[i] = vector4;
        }
        return array3;
    }
    /// <summary>
    /// Adds up the absolute triangle areas of submesh 0 in the xy plane, using the shoelace
    /// formula. For example, (0,0), (1,0), (0,1) gives |0*(0-1) + 1*(1-0) + 0*(0-0)| * 0.5 = 0.5.
    /// The index count must be a multiple of 3.
    /// </summary>
    public float ConstructHullAreaFromMesh(Mesh hull) {
        int[] indices = hull.GetIndices(0);
        Vector3[] vertices = hull.vertices;
        float num = 0f;
        for (int i = 0; i < indices.Length; i++) {
            if (i % 3 == 0) {
                Vector3 vector = vertices[indices[i]];
                Vector3 vector2 = vertices[indices[i + 1]];
                Vector3 vector3 = vertices[indices[i + 2]];
                num += Math.Abs(vector.x * (vector2.y - vector3.y) + vector2.x * (vector3.y - vector.y) + vector3.x * (vector.y - vector2.y)) * 0.5f;
            }
        }
        return num;
    }
    /// <summary>
    /// Same as CreateFoodFromBody except that the object is spawned with quickInit off.
    /// </summary>
    internal void CreateFoodFromBodySlice(EumsikGakChae instance, Vector3 position, Quaternion quaternion, Vector3 scale, bool fromKnownPosition = false, int layer = 0) {
        if (Singleton<JuingongViewJojulja>.Instance != null) {
            tableFood.Add(instance);
        } else {
            toolFood.Add(instance);
        }
        activeFood.Add(instance);
        InstanceFoodObjectWithBody(instance, position, quaternion, scale, false, fromKnownPosition, layer);
    }
    internal void CreateFoodFromBody(EumsikGakChae instance, Vector3 position, Quaternion quaternion, Vector3 scale, bool fromKnownPosition = false, int layer = 0) {
        if (Singleton<JuingongViewJojulja>.Instance != null) {
            tableFood.Add(instance);
        } else {
            toolFood.Add(instance);
        }
        activeFood.Add(instance);
        InstanceFoodObjectWithBody(instance, position, quaternion, scale, true, fromKnownPosition, layer);
    }

    /// <summary>
    /// Rebuilds the rotation from Maegae3.New with a zero Vector2 and the incoming z Euler angle.
    /// The scale argument is then replaced by the blueprint's ColMeshSCale and the collider is set
    /// to the blueprint's hull mesh. No spawn event is raised.
    /// </summary>
    void InstanceFoodObjectWithBody(EumsikGakChae instance, Vector3 position, Quaternion quaternion, Vector3 scale, bool quickInit, bool fromKnownPosition = false, int layer = 0) {
		quaternion = Quaternion.Euler (Maegae3.New(Vector2.zero, quaternion.eulerAngles.z));
		
        GameObject objectInstance = UnityEngine.Object.Instantiate(FoodPrefab, position, quaternion) as GameObject;
        objectInstance.transform.localScale = scale;
        EumsikMulchae fGo = objectInstance.GetComponent<EumsikMulchae>();

        // isToolFoodDraging is set on the drag component before Init runs.
        fGo.GetComponent<EumsikKkulGi>().isToolFoodDraging = true;
        instance.Object = fGo;

        MeshCollider colliderMesh = objectInstance.transform.GetComponent<MeshCollider>();
        Mesh hullShape = instance.OriginBlueprint.HullMesh;
		float scaler = instance.OriginBlueprint.ColMeshSCale;
		objectInstance.transform.localScale = new Vector3(scaler, scaler, scaler);

        colliderMesh.sharedMesh = hullShape;
        Vector3 scale2 = Vector3.one * (OnComputeFoodSpawnScale != null ? OnComputeFoodSpawnScale(instance) : 1.0f);

        fGo.Init(instance, scale2, quickInit, IntPtr.Zero, fromKnownPosition, layer);
	}
	/// <summary>
	/// Runs the egg sequence as a coroutine on this component, so it stops if the component is
	/// disabled or destroyed.
	/// </summary>
	public void DoGenerateEgg(EumsikGakChae curEgg, Vector3 curPos){
		StartCoroutine(GenerateEggHurai(curEgg, curPos));
	}
	/// <summary>
	/// Replaces an egg with a spawned egg prefab that plays its "OpenEgg" animation, plus a new
	/// huraiEggInstance food. Both are placed at the GiguJojulja spawn point, so that singleton
	/// must exist.
	/// </summary>
	IEnumerator GenerateEggHurai(EumsikGakChae curEgg, Vector3 curPos){
		Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(curEgg.Object);
		GameObject eggObj = Instantiate(eggPrefab) as GameObject;
		eggObj.transform.position = new Vector3(curPos.x, Singleton<GiguJojulja>.Instance.spawnPos.position.y,curPos.z);
		eggObj.GetComponent<Animation>().Play("OpenEgg");
		EumsikGakChae huraiEgg = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(huraiEggInstance);
		MTouch trickTouch = new MTouch();
		// A new MTouch is passed so the food's drag takes a touch on creation. It is released
		// after the end of the frame, once the object has initialised.
		Singleton<EumsikJojulja>.Instance.CreateFood(huraiEgg,trickTouch,Singleton<GiguJojulja>.Instance.spawnPos.position + new Vector3(0,-0.15f,0),Quaternion.Euler(0,0,0),false,false,10);
		yield return new WaitForEndOfFrame();
		huraiEgg.Object.drag.ReleaseTouch(false);
		int counter = 0;
		// Grows customRenderScale in 10 steps, 0.15 s apart. counter/10 runs from 0 to 0.9, so the
		// scale goes 0.3, 0.37, up to 0.93.
		while(counter < 10){
			huraiEgg.Object.customRenderScale = Mathf.Lerp(0.3f,1f,counter/10f);
			counter ++;
			yield return new WaitForSeconds(0.15f);
		}
		yield return null;
	}
}
