/*
 * Copies the GameCamera's position and rotation every frame while one exists, and exposes its own
 * Camera through the singleton.
 */
using UnityEngine;

public class SunbanCamera : Singleton<SunbanCamera> {	
	public Camera Cam;
	private Transform trans;

	public CullableCamera cullable;

	// Use this for initialization
	void Start () {	
		trans = transform;
		Cam = GetComponent<Camera>();
		cullable = GetComponent<CullableCamera>();
	}
	
	// Update is called once per frame
	void Update () {
		if (Singleton<GameCamera>.Instance == null)
			return;
		trans.position = Singleton<GameCamera>.Instance.trans.position;
		trans.rotation = Singleton<GameCamera>.Instance.trans.rotation;
	}

	public Camera	getCam() 
	{ 
		return this.Cam; 
	}
}
