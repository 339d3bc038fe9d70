/*
 * Rebuilds the kitchen-table view of the tray each time a tool is destroyed while in the Jubang
 * scene. SetPlate spawns one plate or cup per tray plate, lays them out leftward and fills them
 * through the JubangPlateSpot Add methods. nPlates holds the spots built by the last rebuild, and
 * plates holds those with content. LateUpdate renders everything in plates, and IsJpTableEmpty
 * inspects nPlates.
 */
using System.Collections.Generic;
using UnityEngine;

public class JubangTableController : Singleton<JubangTableController> {

	List<SunbanJubsi> trayPlates;
	List<JubangPlate> plates;
	List<JubangPlate> nPlates;
	public Transform JTStuffHolder;

	public GameObject PlatePrefab;
	public GameObject CupPrefab;

	public int JTLayer;

	private float trayOrgY;
	private float trayHiddenY;
	public float CondimentWidth;
	float holderTargetX;
	float screenLeftSideX;
	float trayLength;

	float plateHolderOrgX;
	float holderOrgX;

	public GameObject JpFoodPrefab;
	public GameObject JpLiquidPrefab;
	public GameObject JpTulFoodPrefab;
	
	public GameObject CheckHint;

	void Start() {
		trayPlates = new List<SunbanJubsi> ();
		plates = new List<JubangPlate> ();
		nPlates = new List <JubangPlate> ();
		
		holderOrgX = JTStuffHolder.localPosition.x;

        // The subscription is tied to tool destruction, not to scene loads.
        Singleton<GiguLoader>.Instance.OnToolDestroyed += OnJubangLoaded;
	}

	void OnJubangLoaded(){
        if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Jubang)
        {
            Singleton<EumsikJojulja>.Instance.RestoreTableFoodToTray();
            SyncTraySpot();
		}
	}

	public void SyncTraySpot() {

		// Spots from the previous rebuild are removed before new ones are made, so rebuilding
		// never duplicates plates.
		if (nPlates.Count != 0) {
			DestroyPlate();
		}

		trayPlates = Singleton<SunbanJojulja>.Instance.getPlates();
		SetPlate();
	}

	void DestroyPlate() {
		List <JubangPlate> templist = nPlates;
		foreach (JubangPlate jb in templist) {
			Destroy (jb.gameObject);
		}
		// Destroy takes effect at frame end, so the list filter relies on nPlates membership, and
		// must run before Clear.
		plates.RemoveAll (p => p == null || nPlates.Contains (p));
		nPlates.Clear ();
	}

	public void RemovePlateGrpMember(JubangPlate jplate) {
		nPlates.Remove(jplate);
	}

	public void SetPlate() {


		int plateIndex = 0;
		foreach (SunbanJubsi jb in trayPlates) {
			GameObject SPlate;
			// A tray plate holding only liquids gets a cup prefab; every other tray plate gets a
			// plate.
			if (jb.GetTrayFoods().Count == 0 && jb.GetTrayLiquids().Count != 0) {
				LiquidFoodInstance lqd = jb.GetTrayLiquids()[0].Instance;
				SPlate = Instantiate (CupPrefab) as GameObject;
				SPlate.GetComponent<JubangTableCup>().Instance = lqd;
			} else {
			SPlate = Instantiate(PlatePrefab) as GameObject;
			}

			JubangPlate JBPlate = SPlate.GetComponent<JubangPlate>();
			JubangPlateDrag plateDrag = SPlate.GetComponent<JubangPlateDrag>();
			plateDrag.jplateIdx = plateIndex;
			SPlate.transform.parent = JTStuffHolder;
			// The offset is read before this spot is added, so spots land at x 0, -0.22, -0.44 and
			// so on.
			SPlate.transform.localPosition = new Vector3(-TotalSpotsWidth(), 0f, 0f);
			nPlates.Add(JBPlate);

			// for Eumsik
			if (jb.GetTrayFoods().Count != 0) {
				// get chocoIdx have values
				int chocolateFcount = 0;
				// Chocolate foods are counted before placing, so each one is passed the total
				// needed to pick its slot.
				for (int i = 0; i < jb.GetTrayFoods().Count; i++) {
					if (jb.GetTrayFoods()[i].Instance.isChocolateFood) {
						chocolateFcount++;
					}
				}
				foreach (SunbanEumsik se in jb.GetTrayFoods()) {
					if (se.isTulFood) {
						JBPlate.AddTulFood();
					} else if (se.Instance.isChocolateFood) {
						JBPlate.AddFood(se.Instance, 0f, true, se.Instance.chocoIdx, chocolateFcount);
					} else {
						JBPlate.AddFood(se.Instance, 0f, true);
					}
				}
				plates.Add(JBPlate);
			}

			// for Liquid
			if (jb.GetTrayLiquids().Count != 0) {
				LiquidFoodInstance lqd = jb.GetTrayLiquids()[0].Instance; 
                JBPlate.AddLiquidFood(false, jb.GetTrayLiquids()[0].Instance);
				plates.Add(JBPlate);
			}
			plateIndex++;
		}
	}
    
	void LateUpdate() {
		// One counter is shared by every plate, and each Render call can change it.
		int topRenderQueue = EumsikJojulja.MaxRenderQueue;
		foreach (JubangPlate jplate in plates) {
			jplate.Render(ref topRenderQueue);
		}
	}

	void SetFood() {


	}
	public void InitHint()
	{
		CheckHint.transform.parent = Singleton<JubangTableController>.Instance.transform;
		CheckHint.transform.localPosition = Vector3.zero;
		CheckHint.transform.GetComponent<JubangViewSelected>().SetTimeZero();
	}

	float TotalSpotsWidth() {
		// Each spot takes 0.22 units; for example, 3 spots give 0.66.
		return nPlates.Count * 0.22f;
	}


	void RecomputeTrayLength() {
		trayLength = plateHolderOrgX + TotalSpotsWidth();
	}


	//박테이블 위에 있는 음식의 갯수 세기(음식 구매 창에서 쿠킹 완료 체크할때 사용)
	public bool IsJpTableEmpty()
	{
		// Only foods with a nonzero bake, boil, fry or deep-fry value, or that are sliced, count.
		// Every liquid counts, so a table holding only raw foods reports empty.
		int foodCount = 0;
		foreach (JubangPlate jplate in nPlates)
		{
			foreach (JubangPlateFood jpfood in jplate.JpFoods)
			{
				if (jpfood.Instance.Baked != 0 || jpfood.Instance.Boiled != 0 || jpfood.Instance.Fryed != 0 || 
					jpfood.Instance.DeepFryed != 0 || jpfood.Instance.Sliced)
				{
					foodCount++;
				}
			}
			foreach (JubangLiquidFood jlfood in jplate.JpLiquidFoods)
			{
				foodCount++;
			}
		}
		if (foodCount == 0)
		{
			return true;
		}
		return false;
	}
}
