/*
 * Drives the boiler: BoilingPercentage ramps toward 1 once any solid food has been spawned
 * (isButtonPshd) and toward 0 otherwise, and while isButtonPshd is set, every frame applies
 * CookingEffect to solid and liquid items near the tool. Spawned solid food gets a NambiEumsik
 * component a few frames later, which reads BoilingPercentage to animate itself. On start, an
 * autoFoodImport other than -1 spawns tray food and then moves the table food to the spawn point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NambiJojulja : Singleton<NambiJojulja>
{
	public float CookingDuration = 10f;

	private EumsikJojulja EumsikJojulja;

	public Transform tool;

	public Collider ButtonCollider;

	public GiguBupoom ComponentToAttach;

	private MTouch touch;

	public bool isButtonPshd;

	private float pshdPosY;

	private float origPosY;

	public GiguHyogwa CookingEffect;

	public float BoilingPercentage;

	private float startTime;

	public Color tgcolor;

	public ParticleSystem[] BoilParticles;

	public SoriJeryo boilingAudio;

	private void Start()
	{
		isButtonPshd = false;
		pshdPosY = origPosY - 0.0004f;
		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;
		EumsikJojulja.OnLiquidObjectSpawned += OnLiquiudObjectSpawned;
		if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
		{
			Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
			StartCoroutine(SpawnFoodCo());
		}
	}

	private void OnDestroy()
	{
		if (EumsikJojulja != null)
		{
			EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
			EumsikJojulja.OnLiquidObjectSpawned -= OnLiquiudObjectSpawned;
		}
		// Silences the boiling audio when the boiler goes away.
		boilingAudio.Source.volume = 0f;
	}

	private void OnFoodGameObjectSpawned(EumsikMulchae fgo)
	{
		StartCoroutine(SpawnFoodDelay(fgo));
		if (!isButtonPshd)
		{
			isButtonPshd = true;
		}
	}

	private void OnLiquiudObjectSpawned(LiquidFoodGameObject fgo)
	{
		// Only when the first liquid lands: a new liquid instance in tgcolor is added, takes over
		// the spawned liquid's cooking state, and starts with Boiled 5 and Heat 1.
		if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count == 1)
		{
			LiquidFoodInstance liquidFoodInstance = new LiquidFoodInstance(tgcolor);
			Singleton<EumsikJojulja>.Instance.addTableLiquid(liquidFoodInstance);
			liquidFoodInstance.AddCookingStateFromLqdFoodinst(fgo.Instance);
			liquidFoodInstance.Boiled = 5f;
			liquidFoodInstance.Heat = 1f;
		}
	}

	private void updateFryingPercentage()
	{
		// A fixed step of 0.01 per frame, so a full ramp takes 100 frames whatever the frame rate;
		// at 60 fps that is about 1.7 seconds.
		float num = BoilingPercentage;
		if (isButtonPshd)
		{
			num += 0.01f;
		}
		else
		{
			num -= 0.01f;
		}
		BoilingPercentage = Mathf.Clamp(num, 0f, 1f);
	}

	private void Update()
	{
		updateFryingPercentage();
		if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count == 1)
		{
			// Keeps the single table liquid tinted tgcolor every frame.
			Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].SetColor(tgcolor);
		}
		if (isButtonPshd)
		{
			ApplyCookiingEffect();
		}
	}

	protected void ApplyCookiingEffect()
	{
		// delta is the share of CookingDuration that passed this frame; with the default 10 s and
		// a 1/60 s frame it is about 0.00167.
		float delta = Time.deltaTime / CookingDuration;
		foreach (EumsikGakChae activeFood in EumsikJojulja.activeFood)
		{
			if (activeFood.Object == null)
			{
				// Skip a destroyed object and keep applying the effect to the remaining items.
				continue;
			}
			Vector3 position = activeFood.Object.transform.position;
			// Solid food counts as in the pot up to 1 unit above the tool, liquid only up to 0.1
			// below.
			if (position.y < tool.position.y + 1f)
			{
				activeFood.RootApplyToolEffect(delta, CookingEffect);
				activeFood.AddBoiledColor();
			}
		}
		foreach (LiquidFoodInstance tableLiquidFood in EumsikJojulja.tableLiquidFood)
		{
			if (tableLiquidFood.Object == null)
			{
				continue;
			}
			Vector3 position2 = tableLiquidFood.Object.transform.position;
			if (position2.y < tool.position.y + 0.1f)
			{
				Debug.Log(CookingEffect);
				tableLiquidFood.RootApplyToolEffect(delta, CookingEffect);
			}
		}
	}

	private IEnumerator SpawnFoodDelay(EumsikMulchae fgo)
	{
		// The bobbing component is added three end-of-frames after the spawn event rather than
		// inside the handler.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		fgo.gameObject.AddComponent<NambiEumsik>();
	}

	private IEnumerator SpawnFoodCo()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// Each table food item and the first table liquid are moved to the spawn point and their
		// drag released with ReleaseTouch(false).
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
		{
			foreach (EumsikGakChae item in Singleton<EumsikJojulja>.Instance.tableFood)
			{
				EumsikGakChae curInst = item;
				curInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
				curInst.Object.drag.ReleaseTouch(false);
			}
		}
		if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 0)
		{
			LiquidFoodInstance curLqdInst = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0];
			curLqdInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
			curLqdInst.Object.drag.ReleaseTouch(false);
		}
		yield return null;
	}
}
