/*
 * A tray food item that follows a touch, gets handed to plates and spawns a food object when
 * dragged off the tray. It is bound to an EumsikGakChae and a SunbanJijum spot through Init, and
 * it draws itself through Render with a scaled matrix. StartFullDrag or StartVerticalDrag hands it
 * a touch. In FULL state Update moves it toward the touch point, and once the touch ray leaves the
 * tray collider it detaches from its spot and asks the spot to spawn the matching food. On release
 * OnTouch gives it to the closest available plate. With no touch it eases back to initPos.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A food item placed on the tray that can be dragged out onto the table.
/// </summary>
public class SunbanEumsik : MonoBehaviour
{
    // Enumerators
    public enum DragState
    {
        LIMITED = 0,
        FULL = 1
    }

    // Public Attributes
    [HideInInspector]
    public EumsikGakChae Instance;
    [HideInInspector]
    public SunbanJijum Spot;
    [HideInInspector]
    public SunbanEumsik.DragState dragState;
    public bool isJubangFood;
    public bool enableDrag;
    public Vector3 initPos;
    public bool isTulFood;
    public bool isCanFood;
    public bool isPackFood;
    public float localScale;
    public bool isDonutFood;
    public bool isChocolateFood;

    // Private Attributes
    private bool started;
    private MeshFilter mf;
    private Transform trans;
    private NangjangDragable drag;
    private BoxCollider boxCol;
    private MTouch touch;
    private float scale;
    private bool absorbing;
    private float firstTouchTime;  // Only used for SunbanEumsik on DragState.LIMITED

    // Private Attributes
    private Vector2 firstTouchPos;
    private Vector2 firstTouchPosOffset;
    private float currentLerpTime;
    private Vector3 absorbStartPosition;
    private float fgoScaling;
    private float depthToCam;

    /// <summary>
    /// The started guard lets Init call Start early, so the components are fetched before boxCol is
    /// sized; the later Unity call to Start then returns at once. The distance to the camera is
    /// measured only once, here.
    /// </summary>
    private void Start()
    {
        if (this.started)
        {
            return;
        }
        this.enableDrag = true;
        this.started = true;
        this.mf = base.GetComponent<MeshFilter>();
        this.boxCol = base.GetComponent<BoxCollider>();
        this.drag = base.GetComponent<NangjangDragable>();
        this.trans = base.transform;
        this.scale = 1f;
        this.localScale = 1f;
        base.StartCoroutine(this.StartCO());
        float depthLen = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
        this.depthToCam = depthLen;
    }

    /// <summary>
    /// Init must run Start first, because boxCol is null until Start fetches it. Jubang table food
    /// gets enableDrag false, so Update returns at its first line and the item stays where it is.
    /// </summary>
    public void Init(EumsikGakChae EumsikGakChae, SunbanJijum SunbanJijum, float fgoScale = 1f, bool isJubangTableFood = false)
    {
        this.Start();
        this.Instance = EumsikGakChae;
        this.Spot = SunbanJijum;
        this.boxCol.size = EumsikGakChae.DisplayMesh.bounds.size;
        this.fgoScaling = fgoScale;
        this.isJubangFood = isJubangTableFood;
        if (this.isJubangFood)
        {
            this.enableDrag = false;
        }
    }
    
    /// <summary>
    /// The uniform scale is the tray or jubang table scale, times the blueprint trayScale, times
    /// localScale; for example 0.5 * 2 * 1 gives 1. While the item holds a touch it renders into
    /// EumsikJojulja's TopRenderQueue instead of the caller's renderQueue.
    /// </summary>
    public void Render(ref int renderQueue, ref int topRenderQueue)
    {
        if (trans == null)
        {
            return;
        }
        // Scale this thing
        float scale;
        if (!this.isJubangFood)
        {
            scale = Singleton<EumsikJojulja>.Instance.TrayFoodScale;
        }
        else
        {
            scale = Singleton<EumsikJojulja>.Instance.JubangTableFoodScale;
        }

        var matrix = UnityEngine.Matrix4x4.TRS(trans.position, trans.rotation, Vector3.one * scale * this.Instance.OriginBlueprint.trayScale * localScale);

        if (this.touch != null)
            this.Instance.RootRender(ref matrix, gameObject.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
        else
            this.Instance.RootRender(ref matrix, gameObject.layer, ref renderQueue, true);
    }

    /// <summary>
    /// Acts only when this item holds a touch that has reached Release; presses and holds are
    /// ignored here.
    /// </summary>
    public void OnTouch(List<MTouch> touches)
    {
        if (this.touch == null || this.touch.State != MTouchState.Release)
        {
            return;
        }
        if (this.touch.State == MTouchState.Release)
        {
            this.OnTouchRelease();
        }
        this.touch = null;
    }

    /// <summary>
    /// Handles the logics of requesting a dish on touch release.
    /// </summary>
    private void OnTouchRelease()
    {
        Vector3 myPos = this.transform.position;

        // The plate returned by FindClosestAvailablePlateForFood is used directly, and AddFood is
        // called on it.
        SunbanJijum belt = Singleton<SunbanJojulja>.Instance.FindClosestAvailablePlateForFood(this.Instance, myPos);
        belt.AddFood(this);
    }
    
    private void Update()
    {
        // With drag disabled the item neither follows a touch nor eases back to initPos.
        if (!this.enableDrag) return;

        if (this.touch != null)
        {
            Vector3 myPos = this.trans.transform.position;
            // Target depth on the camera plane: 1.0 in the Sikdang scene, 0.33 elsewhere.
            float depth = (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang) ? 
                1.0f :
                0.33f;
            Vector3 backToMe = this.touch.ScreenPositionAtDepthOnCameraPlane(depth, Singleton<SunbanCamera>.Instance.getCam());
            backToMe.y = backToMe.y + Singleton<EumsikJojulja>.Instance.liftOffset;

            if (this.dragState == SunbanEumsik.DragState.FULL)
            {
                // A rate of 10 per second means that at 60 fps about 1/6 of the remaining gap is
                // closed each frame.
                trans.position = Vector3.Lerp(myPos, backToMe, Time.deltaTime * 10f);

                // add gigu restriction to can, chocolate, tul
                int restrictionCount = 0;
                // Each food kind that GiguJojulja does not allow adds one to the count, and any
                // nonzero count blocks leaving the tray.
                if (this.Instance.OriginBlueprint.isCan && !Singleton<GiguJojulja>.Instance.AllowCan) {restrictionCount +=1;}
                if (this.Instance.OriginBlueprint.isChocoTul && !Singleton<GiguJojulja>.Instance.AllowChocoTul) {restrictionCount +=1;}
                if (this.Instance.OriginBlueprint.isCanFood && !Singleton<GiguJojulja>.Instance.AllowCanFood) {restrictionCount +=1;}
                if (this.Instance.isChocolateFood && !Singleton<GiguJojulja>.Instance.AllowChocoFood) {restrictionCount +=1;}
                if (this.Instance.isDecoFood && !Singleton<GiguJojulja>.Instance.AllowDecoFood) {restrictionCount +=1;}

                // restrict canfood if gigu off
                if (restrictionCount > 0) {
                    Vector3 clampedPos = this.trans.transform.localPosition;
                    // Caps local x at 0.01. The return skips the tray-exit check below, so
                    // restricted food can't spawn.
                    if (this.trans.localPosition.x > 0.01f ) {clampedPos.x = 0.01f; this.trans.localPosition = clampedPos;}
                    return;
                }

                RaycastHit hit;
                bool hitTrayCollider = Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(this.touch.ToRay(), out hit, 1000f);
                // When the touch ray misses the tray, non-jubang food leaves its spot and the spot
                // spawns a can, pack, plain or tul variant. The touch is then cleared, so this
                // happens once per drag and the item eases back afterwards.
                if (!hitTrayCollider && !isJubangFood)
                {
                    this.Spot.DetachFood(this);
                    if (!isTulFood)
                    {
                        if (this.Instance.OriginBlueprint.isCan)
                        {
                            if (Singleton<GiguJojulja>.Instance.AllowCan) {this.Spot.SpawnCanFood(this, this.touch);}
                        }
                        else if (this.Instance.OriginBlueprint.isPack)
                        {
                            this.Spot.SpawnPackFood(this, this.touch);
                        }
                        else
                        {
                            this.Spot.SpawnFood(this, this.touch);
                        }
                    }
                    else
                    {
                        Debug.Log("spawnTul!");
                        // Tul food also passes its first child's GameObject.
                        this.Spot.SpawnTulFood(this, this.touch, trans.GetChild(0).gameObject);
                    }
                    this.touch = null;
                }
            }
        }
        else
        {
            // Lerp it back to initialized position
            Vector3 myPos = this.trans.transform.localPosition;
            // The rest position is initPos raised 0.01 on y, and the easing is skipped while
            // absorbing is set.
            Vector3 initPosWithOffset = initPos + new Vector3(0, 0.01f, 0);
            if (!absorbing)
                trans.transform.localPosition = Vector3.Lerp(myPos, initPosWithOffset, Time.deltaTime * 10f);
        }
    }
    
    /// <summary>
    /// Claims the touch by setting Used and setting UserData to this item. It records the first
    /// touch point on a plane 2 units in front of the tray shelf's z.
    /// </summary>
    private void SetUpDraging(MTouch touch)
    {
        this.touch = touch;
        this.firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
        this.firstTouchPosOffset = (Vector2)touch.ScreenPositionAtDepthOnPlane(0f) - this.firstTouchPos;
        touch.Used = true;
        touch.UserData = this;
        int renderQueue = EumsikJojulja.RenderBase + 90;
    }
    
    /// <summary>
    /// Takes the scroll touch away from the tray and switches to FULL, the only state in which
    /// Update makes the item follow.
    /// </summary>
    internal void StartFullDrag(MTouch touch)
    {
        this.SetUpDraging(touch);
        Singleton<SunbanJojulja>.Instance.LoseScrollTouch();
        this.dragState = SunbanEumsik.DragState.FULL;
    }

    /// <summary>
    /// In LIMITED state Update leaves the position untouched while the touch is held.
    /// </summary>
    internal void StartVerticalDrag(MTouch touch)
    {
        this.SetUpDraging(touch);
        this.firstTouchTime = Time.time;
        this.dragState = SunbanEumsik.DragState.LIMITED;
    }

    internal void SwitchPlate(SunbanJijum SunbanJijum)
    {
        this.Spot = SunbanJijum;
    }

    /// <summary>
    /// Registration waits until the end of the first frame, then adds OnTouch under the TRAY_ITEMS
    /// priority.
    /// </summary>
    private IEnumerator StartCO()
    {
        yield return new WaitForEndOfFrame();
        Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch), TouchWoosun.TRAY_ITEMS);
        yield return null;
    }
}
