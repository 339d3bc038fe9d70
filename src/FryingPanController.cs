/*
 * Runs a frying pan scene by hooking into the food manager. It adds a component to each spawned
 * food, chooses where new food spawns, and cooks food lying in the pan. Start caches the manager,
 * subscribes the handlers, registers for touches and records the collision pivot's rest position,
 * and may then import tray food and start SpawnFoodCo. Each Update eases the pivot toward a target
 * set from the held touch's offset from the pan, fills CollisionReactionMovement, and applies the
 * cooking effect. OnDestroy detaches the handlers and silences the frying loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FryingPanController : Singleton<FryingPanController>
{
    /// <summary>
    /// Cached in Start. OnDestroy unsubscribes only when it is set, so a controller destroyed
    /// before Start skips that step.
    /// </summary>
    private EumsikJojulja EumsikJojulja;
    
    public Transform PanTransform;
    public float PanRadius;

    public GiguBupoom ComponentToAttach; // its type is added to every spawned food object
    
    public Transform CollisionRotationPivot;
    
    /// <summary>
    /// Offset of the held touch from the pan centre. It is rewritten every Update and is zero while
    /// no touch is held.
    /// </summary>
    [HideInInspector]
    public Vector3 CollisionReactionMovement;
    
    public GiguHyogwa CookingEffect;
    
	public float CookingDuration = 10;
	float panArea;
    float startTime;
    
    /// <summary>
    /// The rest position of CollisionRotationPivot, captured in Start, and the position Update
    /// eases it toward.
    /// </summary>
    Vector3 originalCollisionPos = new Vector3(0,0,0);
    Vector3 targetPosition = new Vector3(0,0,0);
    Quaternion originalCollisionRot = new Quaternion(0,0,0,0);
    Quaternion targetRotation = new Quaternion(0,0,0,0);
    Vector3 reactV;
    protected MTouch touch;
	protected Vector3 prevPos;
    protected bool limitParticles;
	
    public bool liquidFilling;
    public SoriJeryo fryingLoop;
    public GameObject eggPrefab;
    public EumsikBoksa huraiEggInstance;

	void Start()
	{
		startTime = Time.time;
		
		EumsikJojulja = Singleton<EumsikJojulja>.Instance; 
		 
		EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;
		EumsikJojulja.OnComputeFoodSpawnPosition += ComputeFoodSpawnPosition;
		EumsikJojulja.OnLiquidObjectSpawned += OnLiquidObjectSpawned;
        
        // Touch lists reach OnTouch through the touch system, and OnDestroy removes the delegate.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.LAST);
        
        originalCollisionPos = CollisionRotationPivot.position;
        targetPosition = originalCollisionPos;
        originalCollisionRot = CollisionRotationPivot.rotation;
        targetRotation = originalCollisionRot;
        
        panArea = Mathf.PI * Mathf.Pow(PanRadius, 2);
        
        // A value of -1 means no automatic import. Any other value spawns that tray food and runs
        // SpawnFoodCo.
        if(Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            
            StartCoroutine(SpawnFoodCo());
        }
	}
	
	
	/// <summary>
	/// Holds at most one touch. While a touch is held, a call only checks for its release. With
	/// none held, any unused press that misses the tray button is marked Used and kept, and the
	/// last such press in the list wins.
	/// </summary>
	private void OnTouch(List<MTouch> touches)
	{
		// if there is an active touch that has been released, remove it
		if(touch != null)
        {
			if(touch.State == MTouchState.Release)
				touch = null;
        }
		
		// otherwise take a new press that is not on the tray button
        else
        {
            foreach(MTouch t in touches)
            {
                RaycastHit hit;
                
                Collider col = Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().col;
                
                // raycasthit is true when the GUI-camera ray misses the tray button's collider
                // within 1000 units, so presses on that button are not claimed here.
                bool raycasthit = !col.Raycast( t.ToRay(Singleton<GUICamera>.Instance.getCam()) , out hit, 1000 );
                
                if(!t.Used && t.State == MTouchState.Press )
                {
					if( raycasthit )
					{
	                    touch = t;
	                    touch.Used = true;
	                    prevPos = touch.ScreenPositionAtDepthOnPlane(0);
					}
                }
            }
        }
	}
    public void OnDestroy()
    {
        if(Singleton<TouchSystem>.Instance != null)
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        
        if(EumsikJojulja != null)
        {
            EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
            EumsikJojulja.OnComputeFoodSpawnPosition -= ComputeFoodSpawnPosition;
        }		
        // When the pan goes away, the frying loop is muted and the oil bubble particle is moved
        // back to the origin.
        fryingLoop.Source.volume = 0f;
        Singleton<ParticleHub>.Instance.huraiOilbubble.trans.position = Vector3.zero;
    }
    /// <summary>
    /// The target is set relative to the rest position, not the current one, so repeated calls do
    /// not add up: an argument of (0.01,0,0) aims 0.01 to the right of rest.
    /// </summary>
    public void ReactToMovement(Vector3 speed)
    {
        targetPosition = speed;
        targetPosition = originalCollisionPos + targetPosition;
    }
	private void OnFoodGameObjectSpawned(EumsikMulchae fgo)
	{	
        fgo.gameObject.AddComponent(ComponentToAttach.GetType());
    }
    private void OnLiquidObjectSpawned(LiquidFoodGameObject fgo)
	{
	}
    public void Update()
    {
        // Eases with t = deltaTime*15, about 0.25 at 60 fps. Once the pivot is within 0.01 of its
        // target, the target returns to rest, so without a touch the pivot settles back at rest.
        CollisionRotationPivot.position = Vector3.Slerp ( CollisionRotationPivot.position,targetPosition, Time.deltaTime  * 15);
        
        if (Vector3.Distance(CollisionRotationPivot.position,targetPosition)<0.01f)
        {
            targetPosition = originalCollisionPos;
        }
        
        if (touch!=null)
        {
            // The touch is projected onto a plane through the pan's position. Its offset from the
            // pan centre, after NewY, goes through Remap with the ranges 0–0.15 and 0–0.01 before
            // it drives the pivot.
            Vector3 vec=touch.ScreenPositionAtCPosOnPlaneY(PanTransform.position);
			Vector3 myV=Maegae3.NewY(vec-PanTransform.position,0);
            
            myV.x=MathHelperDonut.Remap(myV.x,0,0.15f,0,0.01f);
            myV.z=MathHelperDonut.Remap(myV.z,0,0.15f,0,0.01f);
            ReactToMovement(myV);
            CollisionReactionMovement=myV;
            // While the touch is held, the value just set moves toward zero by up to
            // fixedDeltaTime*20, which is 0.4 when fixedDeltaTime is 0.02.
            if (touch.State==MTouchState.Hold)
            {
                CollisionReactionMovement = Vector3.MoveTowards(CollisionReactionMovement, Vector3.zero, Time.fixedDeltaTime *20) ;  
            }
            
        }
        else
        {
            CollisionReactionMovement=Vector2.zero;
        }
        
        ApplyCookiingEffect();
    }
	
	/// <summary>
	/// Finds where a spawned food's origin should go. It adds the food's centre offset, pushes the
	/// box away from overlapping active food, and keeps it inside the pan. It then subtracts the
	/// offset again so the result is an origin rather than a centre.
	/// </summary>
	private Vector3 ComputeFoodSpawnPosition(EumsikMulchae fgo)
	{
		var offset=(Vector2)fgo.GetCenter();
		var cp=Maegae2.New(fgo.trans.position)+offset;

		var p=(Vector3)cp;
		// The body runs once; the loop form lets the no-overlap case leave early with break.
		for (int c=0;c<1;c++)
		{
			// The food's box is rebuilt around the candidate p, using its transformed root centre
			// relative to its current position.
			var aabb=new Bounds(
				fgo.trans.TransformPoint(fgo.Instance.rootAABBCenter)
				-fgo.trans.position
				+p,
			Maegae3.UnitaryMul(fgo.Instance.rootAABBSize,fgo.Scale)
			);
		
			var offs=Vector3.zero;
			// Pushes are averaged. For example, one overlap pushing 0.25 along +x and another
			// pushing 0.15 along +y move p by (0.125, 0.075, 0).
			int colliderCount=0;
			for (int w=0;w<EumsikJojulja.activeFood.Count;w++)
			{
				var eo=EumsikJojulja.activeFood[w];
				
				// Destroyed entries are skipped, and so is the food itself, so it never pushes
				// against its own box.
				if (eo.Object==null) continue;
				if (eo.Object==fgo) continue;
	
				var aabb2=new Bounds(
					eo.Object.trans.TransformPoint(eo.rootAABBCenter),
					Maegae3.UnitaryMul(eo.rootAABBSize,fgo.Scale)
					);
				
				if (aabb.Intersects(aabb2))
				{
					// Each overlap adds to offs a push along the line between box centres, half
					// the sum of their largest extents; pushes are summed.
					offs+=((aabb.center-aabb2.center).normalized*((Mathf.Max(aabb2.size.x,aabb2.size.y)+Mathf.Max(aabb.size.x,aabb.size.y))*0.5f));
					colliderCount++;
				}
			}
			
			// The summed push is averaged over the overlap count and added to the position.
			if (colliderCount>0) p=p+offs/colliderCount;
			else break;
		}
        
        // The size used for pan clamping is the larger of the root box's x and y, times the x
        // scale.
        var radius=Mathf.Max(fgo.Instance.rootAABBSize.x,fgo.Instance.rootAABBSize.y)*fgo.Scale.x;
		return Maegae3.New(SnapPositionToPan(Maegae2.New(p),radius)-offset,0);
	}
	
    /// <summary>
    /// Pulls p toward the pan centre until it is no farther than PanRadius minus half the radius.
    /// With PanRadius 1 and radius 0.4 the limit is 0.8, so a point 1.0 out moves 0.2 inward.
    /// Points already within the limit come back unchanged.
    /// </summary>
    Vector2 SnapPositionToPan(Vector2 p, float radius)
    {
        var vec=p-Maegae2.New(PanTransform.position);
        float dist=vec.magnitude;
        float mink=PanRadius-radius*0.5f;
        if (dist>mink)
        {
            var d=vec/dist*(dist-mink);
            p=p-d;
        }
        
        return p;
    }

    protected void ApplyCookiingEffect()
    {
		// Share of the full cook for one frame. With CookingDuration 10 at 60 fps each frame
		// passes about 0.00167, and ten seconds of frames add up to 1.
		var preCookingDuration=Time.deltaTime/CookingDuration;

		//active foods
		foreach(var eo in EumsikJojulja.activeFood)
		{
			// A null object skips just that entry.
			if (eo.Object==null) continue;
			// Only food below pan height plus 0.1 counts as in the pan and is cooked.
			if (eo.Object.transform.position.y < PanTransform.position.y + 0.1f)
				eo.RootApplyToolEffect(preCookingDuration, CookingEffect);
			
		}
		//table liquid foods
		foreach(var eo in EumsikJojulja.tableLiquidFood)
		{
			// Table liquid food gets the same null skip, height test and cooking.
			if (eo.Object==null) continue;
			if (eo.Object.transform.position.y < PanTransform.position.y + 0.1f)
				eo.RootApplyToolEffect(preCookingDuration, CookingEffect);
		}
	}

    /// <summary>
    /// After the end of the frame, moves the first table liquid food to the spawn point and
    /// releases its touch. With no liquid food, that step is skipped.
    /// </summary>
    private IEnumerator SpawnFoodCo()
    {
        yield return new WaitForEndOfFrame();
        
        List<EumsikGakChae> skinOnEggList = new List<EumsikGakChae>();
        
        if(Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 0)
        {
            var curLqdInst = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0];
            
            curLqdInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
            
            curLqdInst.Object.drag.ReleaseTouch(false);
        }
        
        if(skinOnEggList.Count != 0)
        {
            for(int i = 0 ; i < skinOnEggList.Count ; ++i)
            {
                var curEgg = skinOnEggList[i];
                
                curEgg.Object.drag.Touch = null;
                Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(curEgg.Object);
            }
            GameObject eggObj = (GameObject)Instantiate(eggPrefab);
            eggObj.transform.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
            eggObj.GetComponent<Animation>().Play("OpenEgg");
            
            EumsikGakChae huraiEgg = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(huraiEggInstance);
            
            MTouch trickTouch = new MTouch();
            
            Singleton<EumsikJojulja>.Instance.CreateFood(huraiEgg, trickTouch, 
                                                         Singleton<GiguJojulja>.Instance.spawnPos.position + new Vector3(0,-0.15f,0), 
                                                         Quaternion.Euler(0,0,0) ,  false , false , 10);            
            yield return new WaitForEndOfFrame();
            
            huraiEgg.Object.drag.ReleaseTouch(false);
            int counter = 0;
            while(counter < 10)
            {
                huraiEgg.Object.customRenderScale = Mathf.Lerp(0.3f, 1f, counter / 10f);
                counter++;
                yield return new WaitForSeconds(0.15f);
            }
        }
        yield return null;
    }
}
