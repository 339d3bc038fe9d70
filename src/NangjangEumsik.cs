/*
 * Holds one fridge food item. Init builds its EumsikGakChae body and fits the BoxCollider to the
 * body's root bounds. Render draws it through the spawner, and SpawnFood creates a table food from
 * the same body and frees the spawner's slot.
 */
using UnityEngine;

public class NangjangEumsik : MonoBehaviour {
	public NangjangEumsikSpawner spawner;
	bool started;
	Transform trans;
	NangjangDragable drag;
	BoxCollider boxCol;

	EumsikGakChae EumsikGakChae;
	
	Vector3 lastP;
	Vector3 lastVel;
	
	Vector3 squishyDir;
	float squishyStr;
	Vector3 squishyScale;
	

	void Start () {
		// The started guard lets Init call Start before Unity does without running the lookups
		// twice.
		if (started)
			return;
		
		started = true;
		boxCol = GetComponent<BoxCollider>();

		drag = GetComponent<NangjangDragable>();
		trans = transform;
	}

	internal void Init(EumsikBoksa EumsikBoksa, NangjangEumsikSpawner NangjangEumsikSpawner) {
		Start();
		
		// body
		this.EumsikGakChae = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(EumsikBoksa);
		spawner = NangjangEumsikSpawner;
		
		// colider
		boxCol.center = this.EumsikGakChae.rootAABBCenter;
		boxCol.size = this.EumsikGakChae.rootAABBSize;
	}
	
	public void Render(ref int queue, ref int topQueue) {
		
		// The uniform scale is FridgeFoodScale times the parent's x scale; for example, 0.5 and 2
		// give 1.
		Vector3 scale=Vector3.one*Singleton<EumsikJojulja>.Instance.FridgeFoodScale*trans.parent.localScale.x;
		Matrix4x4 m = trans.localToWorldMatrix * Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
		
		// While dragged it draws into topQueue rather than queue.
		if(!drag.IsDraging())
			this.EumsikGakChae.RootRender(ref m, gameObject.layer, ref queue, true);
		else
			this.EumsikGakChae.RootRender(ref m, gameObject.layer, ref topQueue, true);
	}
	
	public void SpawnFood(MTouch touch, Vector3 initialVel) {
		// The table food starts at this item's position and rotation; the spawner slot is freed
		// right after.
		EumsikMulchae fgo = Singleton<EumsikJojulja>.Instance.CreateTableFood(this.EumsikGakChae, touch, trans.position, trans.rotation, 11);
		fgo.IgnoreAttaching();
		Singleton<EumsikJojulja>.Instance.SelectFood(fgo.Instance);
		spawner.DeleteCurrentFoodd();
		if(Singleton<JuingongJojulja>.Instance != null)
			Singleton<JuingongJojulja>.Instance.ReactToSpawnFood(fgo);
		
	}
	
	public EumsikGakChae GetFoodInstance() {
		return this.EumsikGakChae;
	}
}
