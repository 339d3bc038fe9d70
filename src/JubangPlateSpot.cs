/*
 * Lets a tray or table spot hold solid and liquid food objects, place them, draw them and let the
 * user drag them off. Start registers OnTouch with the touch system, and OnDestroy removes it.
 * OnTouch claims a press on the spot, starts a vertical drag of the top food and restarts the
 * LongPress coroutine. LongPress then turns a still-held touch into a full drag. The Add methods
 * instantiate prefabs, parent them to the spot and append them to JpFoods or JpLiquidFoods. Render
 * walks both lists in that order, sharing one render-queue counter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class JubangPlateSpot : MonoBehaviour {
	protected Collider Col;
	/// <summary>
	/// Touch that carries a food object as user data and lies over this spot's collider; it is
	/// claimed and kept until it is released or stops passing TouchFilter.
	/// </summary>
	MTouch touch = null;
	public List<JubangPlateFood> JpFoods;
	public List<JubangLiquidFood> JpLiquidFoods;
	public int MaximumPiece = 2;
	/// <summary>
	/// Press on the spot while it holds food. It feeds both the vertical drag and LongPress, and is
	/// cleared on release.
	/// </summary>
	MTouch foodTouch = null;
	/// <summary>
	/// Set while LongPress runs or after it has started a full drag; no new foodTouch is taken
	/// until StopLongPress clears it.
	/// </summary>
	bool longPressing = false;
	Vector3 foodTouchOriginalPosition;
	JubangPlateFood touchingFood;
	float startTime;
	public float TouchDelay;
	/// <summary>
	/// While set, OnTouch ignores every touch; AddFood sets it for table food.
	/// </summary>
	private bool isJubangTable;

	public int curPiece;
	public int randomSeed;

    public bool isGrpSel = false;

    internal abstract void DetachFood(JubangPlateFood SunbanEumsik);

	public abstract JubangPlateFood AddTulFood ();
	public abstract JubangPlateFood AddFood (EumsikMulchae fgo, float extraRotation = 0f);
	public abstract JubangPlateFood AddChocolateFood(EumsikMulchae fgo, float extraRotation = 0f, int donutIdx = 0, int donutFCount = 0);
	public abstract JubangLiquidFood AddLiquidFood (bool isCup, LiquidFoodInstance lqd, float extraRotation = 0f);

	/// <summary>
	/// Lists are created only if the Inspector left them null, so foods added earlier are kept.
	/// </summary>
	protected virtual void Start () {
		startTime = Time.time;
		Col = GetComponent<Collider> ();

		if (JpFoods == null) {
			JpFoods = new List<JubangPlateFood>();
		}
		if (JpLiquidFoods == null) {
			JpLiquidFoods = new List<JubangLiquidFood>();
		}

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);

		// sibling index for random from plates.
		isJubangTable = false;
		// The seed starts from the sibling index so spots under one parent get different
		// placements.
		randomSeed = this.transform.GetSiblingIndex();
    }

	/// <summary>
	/// One counter, starting at RenderBase, runs through the solid foods and then the liquids, so
	/// liquids get later queue values. topRenderQueue is threaded through every plate the caller
	/// renders.
	/// </summary>
	public void Render(ref int topRenderQueue) {
		int curRQ = EumsikJojulja.RenderBase;
		foreach (JubangPlateFood jpf in this.JpFoods) {
			jpf.Render(ref curRQ, ref topRenderQueue);
		}

		foreach (JubangLiquidFood jlf in this.JpLiquidFoods) {
			jlf.Render (ref curRQ, ref topRenderQueue);
		}
	}

    /// <summary>
	/// Handling user touches for this plate
	/// </summary>
	/// <param name="touches"></param>
	public void OnTouch(List<MTouch> touches) {
		// A new press is only looked for while no claimed touch is active and the spot holds food.
		if (isJubangTable) {
			return;
		}

		// check if touch valid
		if (touch == null) {
			touch = TouchSystem.FilterTouch(touches, new TouchSystem.TouchCondition(TouchFilter));
            if (touch != null) {
            	touch.Used = true;
		    }
            else {
            	if (JpFoods.Count != 0 || JpLiquidFoods.Count != 0) {
            		if (!longPressing && foodTouch == null) {
						foodTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, new TouchSystem.TouchCondition(TouchFilter2), false);

						if (foodTouch != null) {

							// Outside the Sikdang scene this returns with foodTouch still set; the
							// release check on a later call clears it.
							if (Singleton<SceneLoader>.Instance.currentScene != SceneLoader.SceneList.Sikdang) {
								return;
							}

							foodTouchOriginalPosition = foodTouch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2.0f);
                        	// touch starts on eumsik
	                        if (JpFoods.Count != 0) {
                                // The last item in JpFoods counts as the top food.
                                touchingFood = JpFoods[JpFoods.Count - 1];

                                touchingFood.StartVerticalDrag(foodTouch);
							}
	                        foodTouch.Used = true;

							// LongPress is started by name so that StopCoroutine by the same name
							// can cancel a pending one.
							StopCoroutine("LongPress");
							StartCoroutine("LongPress");
						}
					}
            	}
            }
		}
		else if (touch.State == MTouchState.Release) {
			touch = null;
		}
		// check validity after touch has finished.
		else if (!TouchFilter(touch)) {
			touch = null;
		}

		// check if touch valid
		if (foodTouch == null) {
			return;
		}
		
		if (foodTouch.State == MTouchState.Release) {
			this.foodTouch = null;
			StopLongPress();
		}
	}
    
	void OnDestroy() {
		if (Singleton<TouchSystem>.Instance != null) {
   			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
   		}
   	}

	void StopLongPress() {
		StopCoroutine("LongPress");
		longPressing = false;
	}
	
	/// <summary>
	/// Accepts only touches carrying an EumsikMulchae or JubangPlateFood whose ray hits this
	/// collider within 1000 units.
	/// </summary>
	bool TouchFilter(MTouch filterTouch) {
		RaycastHit hit;
		return (filterTouch.UserData is EumsikMulchae || filterTouch.UserData is JubangPlateFood) && 
			Col.Raycast(filterTouch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out hit, 1000.0f);
	}

	/// <summary>
	/// Same collider hit test without the user-data check, used for presses on the plate itself.
	/// </summary>
	bool TouchFilter2(MTouch filterTouch) {
		RaycastHit hit;
		return Col.Raycast(filterTouch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out hit, 1000.0f);
	}

	/// <summary>
	/// Turns a plate food back into a free food at the same position and rotation, bound to the
	/// given touch. It is removed from this list and from the table food first, and the touch is
	/// then handed back through SunbanJojulja.
	/// </summary>
	internal void SpawnFood(JubangPlateFood SunbanEumsik, MTouch foodTouch) {
		JpFoods.Remove(SunbanEumsik);
        Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(SunbanEumsik.Instance);
        Singleton<EumsikJojulja>.Instance.CreateFood(SunbanEumsik.Instance, foodTouch, SunbanEumsik.transform.position, SunbanEumsik.transform.rotation);
        Singleton<SunbanJojulja>.Instance.ReleaseTouch(foodTouch);
    }

	/// <summary>
	/// Moves an existing food here from another spot. It is a no-op if the food is already here.
	/// DetachFood must run before SwitchPlate, because Spot still names the old owner only until
	/// then.
	/// </summary>
	internal void AddFood(JubangPlateFood SunbanEumsik) {
		if (SunbanEumsik.Spot == this) {
			return;
		}

		SunbanEumsik.Spot.DetachFood(SunbanEumsik);
		
		SunbanEumsik.SwitchPlate(this);
		JpFoods.Add(SunbanEumsik);
		SunbanEumsik.transform.parent = this.transform;
		Singleton<EumsikJojulja>.Instance.ClearFoodInstance(SunbanEumsik.Instance);
	}

	/// <summary>
	/// Builds a plate food from an instance at scale 0.2 and shares the display mesh with its
	/// MeshCollider for hit tests. Placement is seeded, so equal seeds give the same layout.
	/// </summary>
	internal void AddFood(EumsikGakChae instance, float extraRotation = 0f, bool isJubangTableFood = false, int chocolateIdx = 0, int chocolateFcount = 0) {
		GameObject food =
			MonoBehaviour.Instantiate(Singleton<JubangTableController>.Instance.JpFoodPrefab) as GameObject;
		JubangPlateFood jpfood = food.GetComponent<JubangPlateFood>();

		if (isJubangTableFood) {
			food.layer = Singleton<JubangTableController>.Instance.JTLayer;
			isJubangTable = true;
		}
		jpfood.Init(instance, this, 0.2f, isJubangTableFood);
		jpfood.transform.parent = this.transform;

        food.GetComponent<MeshCollider>().sharedMesh = instance.DisplayMesh;

		// food position
		randomSeed += jpfood.transform.GetSiblingIndex();
		// The first food sits at the center; later ones fall within a 0.01 radius.
		float maxDistance = JpFoods.Count == 0 ? 0f : 0.01f;
		Random.seed = randomSeed;
		var circleRandom = Random.insideUnitCircle * maxDistance;
		jpfood.transform.localPosition = new Vector3(circleRandom.x, 0.005f, circleRandom.y); // height
		Random.seed = randomSeed + 189;
		float randomAngle = Random.Range(-180f, 180f);
		jpfood.transform.localRotation = Quaternion.Euler(0f, randomAngle, 0f);

		// Chocolate foods take the blueprint rotation. They also take a fixed slot chosen by the
		// total count (6, 4 or 2) and the 1-based chocolateIdx; any other count or index keeps the
		// random position.
		if (jpfood.Instance.isChocolateFood) {
			jpfood.transform.localRotation = Quaternion.Euler(instance.OriginBlueprint.localReleaseRot);
			if (chocolateFcount == 6) {
				switch (chocolateIdx) {
				case 1:
					jpfood.transform.localPosition = new Vector3(0.00924f, 0.002f, -0.0059f);
					break;
				case 2:
					jpfood.transform.localPosition = new Vector3(0.00924f, 0.002f, 0.00511f);
					break;
				case 3:
					jpfood.transform.localPosition = new Vector3(-0.00019f, 0.002f, -0.00599f);
					break;
				case 4:
					jpfood.transform.localPosition = new Vector3(-0.00019f, 0.002f, 0.00511f);
					break;
				case 5:
					jpfood.transform.localPosition = new Vector3(-0.00933f, 0.002f, -0.00599f);
					break;
				case 6:
					jpfood.transform.localPosition = new Vector3(-0.00933f, 0.002f, 0.00511f);
					break;
				}
			}
			if (chocolateFcount == 4) {
				switch (chocolateIdx) {
				case 1:
					jpfood.transform.localPosition = new Vector3(0.0085f, 0.002f, -0.0059f);
					break;
				case 2:
					jpfood.transform.localPosition = new Vector3(0.0085f, 0.002f, 0.00511f);
					break;
				case 3:
					jpfood.transform.localPosition = new Vector3(-0.008f, 0.002f, -0.00599f);
					break;
				case 4:
					jpfood.transform.localPosition = new Vector3(-0.008f, 0.002f, 0.00511f);
					break;
				}
			}
			if (chocolateFcount == 2) {
				switch (chocolateIdx) {
				case 1:
					jpfood.transform.localPosition = new Vector3(-0.0001f, 0.002f, -0.0059f);
					break;
				case 2:
					jpfood.transform.localPosition = new Vector3(-0.0001f, 0.002f, 0.00511f);
					break;
				}
			}
		}


		// One box is spawned only for the food whose chocoIdx is 1, so a plate gets one box
		// however many decorated chocolates it holds. Every such food is scaled up and lifted.
		if (jpfood.Instance.isDecoFood && jpfood.Instance.isChocolateFood) {
			if (jpfood.Instance.chocoIdx == 1) {
				GameObject box = Instantiate(Singleton<EumsikJojulja>.Instance.togoBox, jpfood.transform.position, 
			                          Quaternion.Euler(new Vector3(0f, 90f, 0f)), this.transform) as GameObject;
				box.transform.localScale = Vector3.one * 1.97107f;
				box.transform.parent = this.transform;
				box.transform.localPosition = new Vector3(0f, 0.0042f, 0f);
				box.transform.localRotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
				box.layer = 12;
				
				box.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Singleton<EumsikJojulja>.Instance.curTogoBoxTexture);
				box.transform.GetChild(1).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Singleton<EumsikJojulja>.Instance.curTogoBoxTexture);
                box.GetComponent<TogoBox>().SetOpen();
            }
			jpfood.localScale = 1.6f;
			jpfood.transform.localPosition = new Vector3(jpfood.transform.localPosition.x, 0.00434f, jpfood.transform.localPosition.z);
		}

		// Runs last, so a can's fixed yaw overrides any earlier rotation.
		if (instance.OriginBlueprint.isCan) {
			jpfood.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		}

		// The list may still be null when this runs before Start.
		if (this.JpFoods == null) {
			this.JpFoods = new List<JubangPlateFood>();
		}
		this.JpFoods.Add(jpfood);
	}

	public List<JubangPlateFood> GetJpFoods() {
		return this.JpFoods;
	}

    /// <summary>
    /// Spawns at fgo's pose, but the local position is then reset to the spot center and the local
    /// rotation replaced. The kept tilt is a z angle drawn within ±0.01 degrees from seed
    /// randomSeed+3.
    /// </summary>
    protected JubangPlateFood AddTrayFood(EumsikMulchae fgo, float extraRotation = 0f) {
		JubangPlateFood food =
			(MonoBehaviour.Instantiate(Singleton<JubangTableController>.Instance.JpFoodPrefab,
			                          fgo.trans.position, 
			                          Quaternion.Euler(Maegae3.New(Vector2.zero, fgo.trans.eulerAngles.z + extraRotation)))
					as GameObject).GetComponent<JubangPlateFood>();

		food.Init(fgo.Instance, this, fgo.Scale.x);
		food.transform.parent = this.transform;
		// food position
		randomSeed += food.transform.GetSiblingIndex();
		float maxDistance = 0.01f;
		Random.seed = randomSeed;
		float x = Random.Range(-maxDistance, maxDistance);
		Random.seed = randomSeed + 1;
		float z = Random.Range(-maxDistance, maxDistance);
		Random.seed = randomSeed + 2;
		float randomAngle = Random.Range(-maxDistance, maxDistance);
		Random.seed = randomSeed + 3;
		float randomAngle2 = Random.Range(-maxDistance, maxDistance);
		food.transform.localPosition = new Vector3(0f, 0.005f, 0f); // height
		food.transform.localRotation = Quaternion.Euler(0f, 0f, randomAngle2);

		if (this.JpFoods == null) {
			this.JpFoods = new List<JubangPlateFood>();
		}
		this.JpFoods.Add(food);
		return food;
	}

	/// <summary>
	/// Replaces the DisplayMesh of the passed liquid instance with the tray liquid's shared mesh
	/// before Init, so the caller's instance is changed as well.
	/// </summary>
	protected JubangLiquidFood AddTrayLiquid (LiquidFoodInstance lqdInst, float extraRotation = 0f) {
		GameObject goLqdFood = MonoBehaviour.Instantiate(Singleton<JubangTableController>.Instance.JpLiquidPrefab, 
			this.transform.position, 
			this.transform.rotation) as GameObject;
		JubangLiquidFood jpLqdFood = goLqdFood.GetComponent<JubangLiquidFood>();
		
		Mesh ltInfMesh = Singleton<SunbanJojulja>.Instance.TrayLiquid.GetComponent<MeshFilter>().sharedMesh;
		lqdInst.DisplayMesh = ltInfMesh;

		jpLqdFood.Init(lqdInst, this, 1f);

		jpLqdFood.transform.parent = this.transform;
		jpLqdFood.attachScaleAdd = 1.5f;
		
		if (this.JpLiquidFoods == null) {
			this.JpLiquidFoods = new List<JubangLiquidFood>();
		}
		this.JpLiquidFoods.Add(jpLqdFood);
		return jpLqdFood;
	}
    /// <summary>
    /// Unlike AddTrayLiquid, this keeps the instance's own mesh, sits slightly below the spot
    /// origin and uses attachScaleAdd 1.
    /// </summary>
    protected JubangLiquidFood AddTrayLiquidCup(LiquidFoodInstance lqdInst, float extraRotation = 0f)
    {
        GameObject goLqdFood = MonoBehaviour.Instantiate(Singleton<JubangTableController>.Instance.JpLiquidPrefab,
            this.transform.position,
            this.transform.rotation) as GameObject;
        JubangLiquidFood jpLqdFood = goLqdFood.GetComponent<JubangLiquidFood>();

        Mesh ltInfMesh = Singleton<SunbanJojulja>.Instance.TrayLiquid.GetComponent<MeshFilter>().sharedMesh;

        jpLqdFood.Init(lqdInst, this, 1f);

        goLqdFood.transform.parent = this.transform;
        goLqdFood.transform.localPosition = new Vector3(0f, -0.001f, 0f);
        jpLqdFood.attachScaleAdd = 1f;

        

        if (this.JpLiquidFoods == null)
        {
            this.JpLiquidFoods = new List<JubangLiquidFood>();
        }
        this.JpLiquidFoods.Add(jpLqdFood);
        return jpLqdFood;
    }

    /// <summary>
    /// Builds the six-slot tray from tulPrint. It spawns above the spot, then is parented and
    /// turned 90 degrees.
    /// </summary>
    public JubangPlateFood AddTrayTulFood(Transform trs) {

        JubangPlateFood jpTulFood =
            (MonoBehaviour.Instantiate(Singleton<JubangTableController>.Instance.JpTulFoodPrefab,
                                      this.transform.position + new Vector3(0f, 0.04f, 0f),
                                      this.transform.rotation)
            as GameObject).GetComponent<JubangPlateFood>();
        

        EumsikGakChae tulFood = new EumsikGakChae(Singleton<EumsikJojulja>.Instance.tulPrint, 0, true);

        jpTulFood.Init(tulFood, this, 0.7f);
        jpTulFood.transform.parent = this.transform;
        jpTulFood.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
        jpTulFood.transform.localScale = Vector3.one * 1.21f;
        
        // chocolateIdx #'s.
        if (tulFood.chocolateIdxLst == null) {
            tulFood.chocolateIdxLst = new List<int>();
            for (int i = 0; i < 6; i++) {

                tulFood.chocolateIdxLst.Add(Singleton<EumsikJojulja>.Instance.tulIdx[i]);
            }
        }
        GameObject milkTea = null;
        for (int i = 0; i < 6; i++) {
            milkTea = Instantiate(Singleton<EumsikJojulja>.Instance.tultray[tulFood.chocolateIdxLst[i]],
                jpTulFood.transform.position, jpTulFood.transform.rotation, jpTulFood.transform) as GameObject;
            milkTea.transform.ChangeLayersRecursively("jubang");
            milkTea.transform.localScale = Vector3.one * 1.3f;
            // Child 0 is hidden for each slot whose tulFilled flag is false.
            if (!Singleton<EumsikJojulja>.Instance.tulFilled[i]) {
                milkTea.transform.GetChild(0).gameObject.SetActive(false);
            }

            switch (i) {
                case 0:
					milkTea.transform.localPosition = new Vector3(-0.00333f, 0.00052f, 0.00658f);
					break;
                case 1:
					milkTea.transform.localPosition = new Vector3(0.00333f, 0.00052f, 0.00658f);
                    break;
                case 2:
					milkTea.transform.localPosition = new Vector3(-0.00333f, 0.00052f, 0f);
					break;
                case 3:
					milkTea.transform.localPosition = new Vector3(0.00333f, 0.00052f, 0f);
					break;
                case 4:
					milkTea.transform.localPosition = new Vector3(-0.00333f, 0.00052f, -0.00658f);
					break;
                case 5:
					milkTea.transform.localPosition = new Vector3(0.00333f, 0.00052f, -0.00658f);
					break;
            }
            // This later assignment is the scale each slot keeps.
            milkTea.transform.localScale = new Vector3(1.3f, 0.77f, 1.3f);
        }

		if (this.JpFoods == null) {
			this.JpFoods = new List<JubangPlateFood>();
		}
		this.JpFoods.Add(jpTulFood);
        return jpTulFood;
		
	}
	/// <summary>
	/// After a 0.01 s wait, foodTouch is refiltered as a Hold over the collider. If that fails or
	/// the touch is gone, longPressing is cleared; otherwise it stays set until release.
	/// </summary>
	private IEnumerator LongPress() {
		longPressing = true;
		yield return new WaitForSeconds(0.01f);

		if (foodTouch != null) {
			float depth = 1f;
			Vector3 scPos = foodTouch.ScreenPositionAtDepthOnCameraPlane(depth, Singleton<SunbanCamera>.Instance.getCam());


			List<MTouch> foodTouches = new List<MTouch>();
			foodTouches.Add(foodTouch);
			foodTouch = TouchSystem.FilterTouch(foodTouches, MTouchState.Hold, new TouchSystem.TouchCondition(TouchFilter2), true);

			if (foodTouch != null) {

				if (JpFoods.Count != 0) {
					// Group mode walks from the top food down and drags at most 3 foods. Only y
					// and z are compared, because curPos copies x from scPos.
					if (isGrpSel) {
						int stack = 0;
						for (int i = JpFoods.Count - 1; i >= 0; i--) {
							JubangPlateFood current = JpFoods[i];
							Vector3 curPos = new Vector3(scPos.x, current.transform.position.y, current.transform.position.z);
							if ((scPos - curPos).magnitude < 0.1f && stack < 3) {
								current.StartFullDrag(foodTouch);
								stack++;
							}
						}
					}
					else {
						JubangPlateFood Cfood = JpFoods[JpFoods.Count - 1];
						Cfood.StartFullDrag(foodTouch);
					}
				} else if (JpLiquidFoods.Count != 0 && JpFoods.Count == 0) {
					JpLiquidFoods[0].StartFullDrag(foodTouch);
				}
			} else {
				longPressing = false;
			}
		} else {
			longPressing = false;
		}
		yield return null;
	}
}
