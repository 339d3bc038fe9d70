/*
 * Added to each table food that spawns while the oven exists. SetRigid freezes the body's z,
 * records its depth relative to the oven pan and starts smoke, and FixedUpdate then keeps that
 * depth as the pan slides. FinishRigid lifts the constraint, and DelaySmoke stops both
 * pan-following and smoke 5 s later.
 */
using UnityEngine;
using System.Collections;

public class ObeunFood : MonoBehaviour {
	EumsikMulchae fgo;
	Transform trans;
	Rigidbody rigid;
	bool isReleased;
	float offsetZ;
	
	Vector2 BoilingGitterSpeed = new Vector2(1, 6.5f);
	Vector2 BoilingGitterAmount = new Vector2(0, 0.1f);
	
	float t;
	float waveHeight;
	Vector3 noise;
	
	bool isAttached;
	
	
    float random;
    
    Transform obeunPan;

	void Start () {
		trans = transform;
		fgo = trans.GetComponent<EumsikMulchae>();
		
		rigid = GetComponent<Rigidbody>();
		offsetZ = 0;
		
		obeunPan = Singleton<ObeunJojulja>.Instance.ObeunPan.transform;
	}
	
	public void SetRigid() {
		rigid.constraints = RigidbodyConstraints.FreezePositionZ;
		
		// save offset z
		isReleased = true;
		// Taken now so FixedUpdate can hold the food at the same depth relative to the pan while
		// the pan moves.
		this.offsetZ = this.obeunPan.position.z - this.trans.position.z;
	}
	
	public void FinishRigid() {
		rigid.constraints = RigidbodyConstraints.None;
		StartCoroutine("DelaySmoke");
	}

	void FixedUpdate () {
		
		if (isReleased) {
			this.trans.position = new Vector3(this.trans.position.x, this.trans.position.y, this.obeunPan.position.z - this.offsetZ);
		}
	}
	
	void Update () {
		
		if(this.isReleased) {
			// Smoke is fired every fifth frame while released.
			if(Time.frameCount % 5 == 0) {
				Singleton<ParticleHub>.Instance.FireEffect(ref Singleton<ParticleHub>.Instance.OvenFoodSmoke, this.trans.position);
					
			}
		} else {
			// 이 경우, 다른 객체에서 이펙트가 진행될 수 있으니까
			Singleton<ParticleHub>.Instance.StopEffect(ref Singleton<ParticleHub>.Instance.OvenFoodSmoke);
		}
	}
	
	
	IEnumerator DelaySmoke() {
		yield return new WaitForSeconds(5f);
		isReleased = false;
		yield return null;
	}
	
	
}
