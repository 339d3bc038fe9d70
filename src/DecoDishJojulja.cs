/*
 * Runs a decoration station: a press button toggles a shaker tool and two pressure visuals, moves
 * the camera while it is pressed, and places newly spawned food inside a round pan. Start
 * subscribes to EumsikJojulja's spawn events and to the touch system, and OnTouch only flips
 * isButtonPshd. Each frame, Update eases the button, the shaker rotation and the camera offsets
 * toward targets chosen from that flag. Once the shaker comes within 0.1 degrees of zero, the
 * pressure components are initialised once, and they are not initialised again until a release
 * clears isShakerDynamicOn. ComputeFoodSpawnPosition pushes a new piece away from overlapping
 * active food, and SnapPositionToPan then pulls it back inside the pan rim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DecoDishJojulja : Singleton<DecoDishJojulja>
{
	protected MTouch touch;

	EumsikJojulja EumsikJojulja;

    public GiguBupoom ComponentToAttach;
	public Transform PanTransform;
	public float PanRadius;
    public bool liquidFilling = false;
	private float rotateVal = 0;
	public bool isRotaing = false;
	public GameObject rotateCenter;
	private Vector2 prePos;
    public Collider rotCollider;
	private float touchDeltaDist;
    public Collider boxCollider;
    public GameObject togoBox;

	//프라이팬 재료 시작 스폿
	public Transform SlotA;
	public Transform SlotB;
	public Transform SlotC;
	public Transform SlotD;
	public Transform SlotE;
	public Transform SlotF;

    private MTouch buttonTouch;
    public Collider ButtonCollider;
    public bool isButtonPshd;
    private float buttonTargetZ;
    public Transform button;
    private float pshdPosY;
    private float origPosY;

    //쉐이커 도구
    public GameObject ShakerTool;
    private float curShakerRotVal;
    private Quaternion originShakerRot;
    private bool isShakerDynamicOn;
    public ShakerPressure shakerPressure;
    private float cameraTargetOffsetX;
    private float cameraOffsetX;
    private float cameraTargetOffsetY;
    private float cameraOffsetY;
    private float cameraTargetOffsetZ;
    private float cameraOffsetZ;
    public DecoPressure decoPressureA;
    public DecoPressure decoPressureB;

	// Use this for initialization
	void Start () {
		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;
        EumsikJojulja.OnComputeFoodSpawnPosition += ComputeFoodSpawnPosition;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.LAST);
        if(Singleton<GiguLoader>.Instance.autoFoodImport != -1) {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }

        isButtonPshd = false;

        origPosY = button.localPosition.y;
        // When pressed, the button rests 0.005 units lower in local Y than its starting height.
        pshdPosY = origPosY - 0.005f;

        originShakerRot = ShakerTool.transform.localRotation;
        // Starting at -70 matches the released target in Update, so the shaker begins at rest and
        // nothing is initialised until the first press.
        curShakerRotVal = -70f;
    }
	
	void OnTouch(List<MTouch> touches) {
        if(buttonTouch == null) {
            // Only a Press touch whose ray hits ButtonCollider is taken, and it is held until
            // Release, so each tap toggles the state once.
            buttonTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, ButtonTouchFilter);
            if(buttonTouch != null) {
                // Leaving the pressed state switches off the shaker and both deco pressures and
                // clears isShakerDynamicOn, so the next press initialises them again.
                if(isButtonPshd) {
                    shakerPressure.OffPressure();
                    decoPressureA.Off();
                    decoPressureB.Off();
                    isShakerDynamicOn = false;

                    isButtonPshd = false;
                } else {
                    isButtonPshd = true;
                }
            }
        } else {
            if(buttonTouch.State != MTouchState.Release) return;
            buttonTouch = null;
        }
    }
	bool ButtonTouchFilter(MTouch MTouch) {
		RaycastHit hit;
		return ButtonCollider.Raycast(MTouch.ToRay(), out hit, 1000f);
	}

    bool TouchFilter (MTouch MTouch) {
		RaycastHit hit;
		return rotCollider.Raycast(MTouch.ToRay(), out hit, 1000f);
	}

	void Update() {
        var targetPos = button.localPosition;
        buttonTargetZ = isButtonPshd? pshdPosY : origPosY;
        // A lerp factor of deltaTime*30 gives a fast ease: at 60 fps each frame closes about half
        // of the remaining gap.
        targetPos.y  = Mathf.Lerp(targetPos.y, buttonTargetZ, Time.deltaTime * 30f);
        button.localPosition = targetPos;

        // The shaker swings toward 0 degrees while pressed and back toward -70 when released, at
        // the slower rate of 5.
        curShakerRotVal = Mathf.Lerp(curShakerRotVal, isButtonPshd? 0f : -70f, Time.deltaTime * 5f);
        ShakerTool.transform.localRotation = Quaternion.Euler(curShakerRotVal, 0, 0);

        // The lerp only approaches 0, so the trigger is a band (above -0.1) rather than an exact
        // value, and the flag keeps it to one call per press.
        if(curShakerRotVal > -0.1f && !isShakerDynamicOn) {
            isShakerDynamicOn = true;
            shakerPressure.InitStart();
            decoPressureA.Init();
            decoPressureB.Init();
        }

        if(isButtonPshd) {
            //카메라 이동
            if(Singleton<GameCamera>.Instance != null) {
                // While pressed, each target comes from GiguJojulja's offset scale, or 0 when no
                // GiguJojulja exists.
                cameraTargetOffsetX =  Singleton<GiguJojulja>.Instance != null? Singleton<GiguJojulja>.Instance.CamDownOffsetScale : 0f;
                cameraTargetOffsetY = Singleton<GiguJojulja>.Instance != null? Singleton<GiguJojulja>.Instance.CamLeftOffsetScale : 0f;
                cameraTargetOffsetZ = Singleton<GiguJojulja>.Instance != null? Singleton<GiguJojulja>.Instance.CamZOffsetScale : 0f;
            }
        } else {
            //카메라 제자리로
            if (Singleton<GameCamera>.Instance != null) {
                cameraTargetOffsetX = 0f;
                cameraTargetOffsetY = 0f;
                cameraTargetOffsetZ = 0f;
            }
        }

        // All three offsets ease at rate 7 and are pushed to the camera every frame, so when the
        // targets drop to 0 the camera glides back to where it started.
        cameraOffsetX = Mathf.Lerp(cameraOffsetX, cameraTargetOffsetX, Time.deltaTime * 7f);
        Singleton<GameCamera>.Instance.MoveX(cameraOffsetX);
        cameraOffsetY = Mathf.Lerp(cameraOffsetY, cameraTargetOffsetY, Time.deltaTime * 7f);
        Singleton<GameCamera>.Instance.MoveY3(cameraOffsetY);
        cameraOffsetZ = Mathf.Lerp(cameraOffsetZ, cameraTargetOffsetZ, Time.deltaTime * 7f);
        Singleton<GameCamera>.Instance.MoveZ(cameraOffsetZ);
	}

	public void OnDestroy() {
		if(Singleton<TouchSystem>.Instance  != null) {
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate( OnTouch );
		}
		if (EumsikJojulja != null) {
			EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
			EumsikJojulja.OnComputeFoodSpawnPosition -= ComputeFoodSpawnPosition;
		}

        // Zeroing all three offsets on destroy leaves the camera without this station's shift.
        Singleton<GameCamera>.Instance.MoveX(0f);
        Singleton<GameCamera>.Instance.MoveZ(0f);
        Singleton<GameCamera>.Instance.MoveY3(0f);
    }

    private void OnFoodGameObjectSpawned(EumsikMulchae fgo) {
		// With worldPositionStays set to true, the food keeps its spawn position while it becomes
		// a child of rotateCenter and then moves with it.
		fgo.gameObject.transform.SetParent(rotateCenter.transform, true);
		fgo.gameObject.layer = 15;
        fgo.Instance.isDecoFood = true;
	}

    private void OnLiquidObjectSpawned(LiquidFoodGameObject fgo) {
    }

    private Vector3 ComputeFoodSpawnPosition(EumsikMulchae fgo) {

		// The work is done in XY: cp shifts the position to the food's centre, and the Z value is
		// recomputed as 0 at the end.
		float tz = fgo.trans.position.z;
		Vector2 cp = fgo.GetCenter();
		Vector2 nextpos2 = Maegae2.New(fgo.trans.position) + cp;
		Vector3 nextpos = nextpos2;

        for(int iter = 0; iter < 1; iter += 1) {
            // This is the new food's box placed at nextpos: its root centre in world space,
            // shifted by (nextpos - position), with rootAABBSize scaled per component by Scale.
            var fgoAabb = new Bounds(fgo.trans.TransformPoint(fgo.Instance.rootAABBCenter)
                                     - fgo.trans.position + nextpos, Maegae3.UnitaryMul(fgo.Instance.rootAABBSize, fgo.Scale));

            Vector3 velDirection = Vector3.zero;
            int numSnaps = 0;

            for(int i = 0; i < EumsikJojulja.activeFood.Count; i += 1) {
                EumsikGakChae f = EumsikJojulja.activeFood[i];

                if (f.Object == null)
                    continue;

                // The food being placed is skipped so that it never pushes against itself.
                if (f.Object == (EumsikMulchae)fgo)
                    continue;

                var faabb = new Bounds(f.Object.trans.TransformPoint(f.rootAABBCenter),
                                       Maegae3.UnitaryMul(f.rootAABBSize, fgo.Scale));

                if (!fgoAabb.Intersects(faabb))
                    continue;

                // Each overlap adds a candidate point: nextpos moved along the line from the other
                // box's centre to this one, by half the sum of both larger XY extents. For
                // example, two boxes 0.1 wide with centres 0.02 apart on X give nextpos + (0.1, 0,
                // 0).
                velDirection += nextpos + (fgoAabb.center - faabb.center).normalized *
                              (Mathf.Max(faabb.size.x, faabb.size.y) + Mathf.Max(fgoAabb.size.x, fgoAabb.size.y)) * 0.5f;

                numSnaps += 1;
            }

            if (numSnaps != 0) {
                // The candidates are averaged. With no overlaps the loop breaks and nextpos stays
                // unchanged. The loop makes a single pass.
                nextpos = velDirection / (float)numSnaps;
            }
            else {
                break;
            }

        }

        // v is the food's larger XY root extent times Scale.x. It is used as a diameter, so half
        // of it is kept inside the rim.
        float v = Mathf.Max(fgo.Instance.rootAABBSize.x, fgo.Instance.rootAABBSize.y) * fgo.Scale.x;
        // Subtracting cp turns the snapped centre back into a transform position.
        return Maegae3.New(SnapPositionToPan(Maegae2.New(nextpos), v) - cp, 0f);
	}
    /// <summary>
    /// A point farther than PanRadius - radius/2 from the pan centre in XY is moved back along that
    /// line to exactly that distance. For example, PanRadius 1 and radius 0.4 give r = 0.8, so a
    /// point at distance 1.0 moves in by 0.2; points already inside are returned unchanged.
    /// </summary>
    private Vector2 SnapPositionToPan(Vector2 p, float radius) {
        var toPan = p - Maegae2.New(PanTransform.position);
        var d = toPan.magnitude;
        var r = PanRadius - radius * 0.5f;
        if(d > r) {
            var d2 = toPan / d * (d - r);
            p -= d2;
        }

        return p;
    }

    IEnumerator SpawnFoodCo() {
        // Waiting until the end of the frame lets the tray food spawned in Start appear before
        // every table food's drag is released with false.
        yield return new WaitForEndOfFrame();
        List<EumsikGakChae> skinOnEggList = new List<EumsikGakChae>();

        if(Singleton<EumsikJojulja>.Instance.tableFood.Count > 0) {
            foreach(var curInst in Singleton<EumsikJojulja>.Instance.tableFood) {
                curInst.Object.drag.ReleaseTouch(false);
            }
        }

        yield return null;
    }
}
