/*
 * Runs a deep fryer tool: a touch button drops batter pieces, a joystick slides the emitter and
 * turns gears, and each frame the table food is fried. Start subscribes to food spawn events and
 * registers OnTouch with the TouchSystem, and OnDestroy removes both. OnTouch only records touch
 * state: which MTouch is held and whether the button is down. Update reads that state to animate
 * the button and joystick, move the emitter, set loop sound volumes and call ApplyCookiingEffect.
 * Each spawned food gets a TuigimgiEumsik component, and its isReleased flag decides whether
 * ApplyCookiingEffect fries that food.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TuigimgiController : Singleton<TuigimgiController>
{
	
	/// <summary>
	/// Set in Start. ApplyCookiingEffect reads its tableFood and OnDestroy unsubscribes from it, so
	/// both rely on Start having run.
	/// </summary>
	private EumsikJojulja EumsikJojulja;

	public Transform tool;
	public GiguBupoom ComponentToAttach;

	private DeepFryerBasket basket;

	public ParticleSystem Smoke;

	// button 인풋
	private MTouch touch = null; 
	private MTouch touchB = null; 
	private MTouch joystickTouch = null; 
	private MTouch basketTouch = null; 

	public Transform button;
	public Collider ButtonCollider;  

	/// <summary>
	/// Seconds of frying time. ApplyCookiingEffect hands out Time.deltaTime / CookingDuration each
	/// frame, so with a value of 10 the per-frame fractions add up to 1 after ten seconds of
	/// frames.
	/// </summary>
	public float CookingDuration = 10;     //튀겨지는 시간
	private float buttonTargetZ;
	/// <summary>
	/// Set by OnTouch on press and cleared on release. Update reads it to pick the button's target
	/// height and to grow FloatingPercentage.
	/// </summary>
	public bool isButtonPshd = false;
	private float pshdPosY;
	private float origPosY;

	public Transform buttonB;
	public Collider ButtonBCollider;  
	private float buttonBTargetZ;
	public bool isButtonBPshd = false;
	private float pshdBPosY;
	private float origBPosY;

	public GiguHyogwa CookingEffect;
	public float FryingPercentage;
	public float FloatingPercentage;

	private float startTime;


	public SoriJeryo tuigimAudio;
	public SoriJeryo tuigimMotorAudio;


	// joystick //////////////////////////////////////////////////////
	public GameObject joyStick;
	public GameObject joyStickHeader;
	/// <summary>
	/// Current joystick tilt in degrees about local z. Update clamps it to -24..24 and rebuilds the
	/// joystick rotation from it every frame.
	/// </summary>
	private float JoyStickRot = 0;
	private float JoyStickTargetRot = 0;

	private Quaternion JoyStickOriginRot;

	public Collider JoyStickCollider;
	/// <summary>
	/// Tilt beyond ±25 is pulled back to ±24, and tilt beyond ±23 moves the emitter, so only the
	/// last couple of degrees drive the machine.
	/// </summary>
	float joyStickLen = 25;

	float touchDeltaDist = 0;
	/// <summary>
	/// Screen position where the joystick press began. The drag is measured from here, not from the
	/// previous frame.
	/// </summary>
	Vector2 firstPrePos;

	/// <summary>
	/// Position from the previous Hold frame, used only to tell the drag direction for isRotaing.
	/// </summary>
	Vector2 prePos;

	public bool isRotaing = false;


	public FryMachineEmitter fryEmitter;

	public ZubGiMixture zubMixture;

	public EumsikBoksa donutBreadPrint;

	public Transform emitPos;

	public Transform basketTrs;
	public float basketOriginX;
	public float basketCurX;
	public float basketTargetX;

	public Collider basketCollider;
	public Collider basketBodyCollider;

	private bool isBasketOn;

	/// <summary>
	/// Counts spawned donuts and stops at 5. OnLight lights one lamp for each count from 1 to 4.
	/// </summary>
	public int donutCounter = 0;

	public GameObject gearA;
	public GameObject gearB;

	public GameObject donutLightA;
	public GameObject donutLightB;
	public GameObject donutLightC;
	public GameObject donutLightD;

	public Color beforeColor;
	public Color afterColor;

	/// <summary>
	/// Set true by Update while the emitter moves and false on joystick release. It sets the motor
	/// loop volume.
	/// </summary>
	public bool joystickMotorOn;

	public Collider tuigimgiEmitterCol;
	public Transform tuigimgiEmitterHolder;
	
	// Use this for initialization
	void Start ()
	{
		Singleton<BottomSunbanJojulja>.Instance.SetItems(2);

		JoyStickOriginRot = joyStick.transform.localRotation;
		JoyStickRot = joyStick.transform.localRotation.eulerAngles.x;
		
		isButtonPshd = false;
		origPosY = button.localPosition.y;
		// The pressed height sits 0.001 local units below the rest height.
		pshdPosY = origPosY - 0.001f;
		
		isButtonBPshd = false;
		pshdBPosY = origBPosY - 0.001f;

		basketOriginX = basketTargetX = basketTrs.transform.localPosition.x;
		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		basket = Singleton<DeepFryerBasket>.Instance;

		// Only food spawned after this subscription gets TuigimgiEumsik, and ApplyCookiingEffect
		// needs that component to read isReleased.
		EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;

		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);

		
		Smoke.Stop();


		// 자동 음식 import 가 설정돼 있으면, 바로 음식 넣어줌
		if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
		{
			// When autoFoodImport is not -1, that value is passed to SpawnTrayFood. SpawnFoodCo
			// then clears the table at the end of the frame.
			Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
			StartCoroutine(SpawnFoodCo());
		}
		
	}
	
	private void OnFoodGameObjectSpawned(EumsikMulchae fgo)
	{
		fgo.gameObject.AddComponent<TuigimgiEumsik>();
	}
	
	void OnDestroy()
	{
		// The TouchSystem singleton may already be gone during teardown, hence the null check
		// before removing the delegate.
		if (Singleton<TouchSystem>.Instance != null)
		{
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate( OnTouch );
		}
		
		if (EumsikJojulja != null)
		{
			EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
		}
		
		if (tuigimAudio != null)
		{
			// Sets the frying loop volume to 0 so it stops sounding once the fryer is destroyed.
			tuigimAudio.Source.volume = 0;
		}
	}

	/// <summary>
	/// Handles the button first, then the joystick. Each slot keeps one MTouch from press until
	/// release; while a slot is empty, FilterTouch looks for a new press on the matching collider.
	/// </summary>
	private void OnTouch(List<MTouch> touches) {

		if( touch == null) {   // 누르고
			touch = TouchSystem.FilterTouch(touches, MTouchState.Press, ButtonTouchFilter);
			if (touch != null) {
				
				isButtonPshd = true;
				Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.DeepFryerButtonClick);
				// A donut spawns only when the mixture reports isFilled; the click sound plays
				// either way.
				if (zubMixture.isFilled == true) {
					StartCoroutine (SpawnDonutCo ());
				}
			}
		}else {
			// While the button touch is still held, the method returns here, so joystick press and
			// release are not handled in that call.
			if( touch.State != MTouchState.Release) {
				return;
			}
			// 띄고
			isButtonPshd = false;
			touch = null;
		}
//----------------------------------------------------------------------------
		if (joystickTouch == null) {   // 누르고
			joystickTouch = TouchSystem.FilterTouch (touches, MTouchState.Press, JoyStickTouchFilter);
			if (joystickTouch != null) {
				Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ReleaseJoystick);
				firstPrePos = joystickTouch.Position;
			}
		} else {
			if (joystickTouch.State == MTouchState.Release) {  // 띄고
				Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ReleaseJoystick, .6f);

				// Update sets this back to true while the tilt is still past ±23 and the emitter
				// has room to move.
				joystickMotorOn = false;
				joystickTouch = null;
			}
		}
	}
	
	/// <summary>
	/// Hit-tests the touch ray against the button collider up to 1000 units. The three filters
	/// differ only in which collider they test.
	/// </summary>
	private bool ButtonTouchFilter(MTouch MTouch) {
		RaycastHit HitInfo;
		return ButtonCollider.Raycast(MTouch.ToRay(), out HitInfo, 1000);;
	}
	
	private bool JoyStickTouchFilter(MTouch MTouch) {
		RaycastHit HitInfo;
		return JoyStickCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out HitInfo, 1000);;
	}
	
	private bool BasketTouchFilter(MTouch MTouch) {
		RaycastHit HitInfo;
		return basketCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out HitInfo, 1000);;
	}
	
	

	/// <summary>
	/// Steps FryingPercentage up by 0.01 while the button is held and down by 0.01 otherwise,
	/// clamped to 0..1. From 0 it takes 100 held calls to reach 1.
	/// </summary>
	void updateFryingPercentage() {
		float changed = FryingPercentage;
		
		if (isButtonPshd == true) {
			changed += 0.01f;
		} else {
			changed -= 0.01f;
		}
		FryingPercentage = Mathf.Clamp(changed, 0, 1);
	}

	/// <summary>
	/// Only ever rises, by 0.01 per frame while the button is held, and stops at 1.
	/// </summary>
	void updateFloatingPercentage() {
		float changed = FloatingPercentage;
		if (isButtonPshd == true) {
			changed += 0.01f;
		}
		FloatingPercentage = Mathf.Clamp(changed, 0, 1);
	}


	void Update () {

		if (joystickTouch == null) {
			// Without a touch, the tilt eases toward JoyStickTargetRot, which starts at 0, at a
			// rate of deltaTime*5: about 8% of the gap per frame at 60 fps.
			JoyStickRot = Mathf.Lerp(JoyStickRot, JoyStickTargetRot,Time.deltaTime*5);
		}else {	
			if(joystickTouch.State == MTouchState.Hold ){

				Vector2 ScreenPoint = Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStickHeader.transform.position);

				// Vertical drag scaled by 1.5, so a drag of 100 upward gives 150.
				touchDeltaDist = (joystickTouch.Position.y - firstPrePos.y)*1.5f;
				Vector2 dirB = (joystickTouch.Position - prePos).normalized;

				// The tilt comes from Remap with input range -300..100 and output range 30..-30.
				// While held, the result replaces JoyStickRot directly with no easing.
				float joystickRot = MathHelperDonut.Remap(touchDeltaDist, -300, 100, 30, -30);

				JoyStickRot = joystickRot; 

				// isRotaing is true on any frame where the finger moved downward since prePos.
				if(dirB.y < 0){
					isRotaing = true;
				}else{
					isRotaing = false;
				}

				prePos = joystickTouch.Position;
			}
		}


		// Out-of-range tilt is set one degree inside the limit: -30 becomes -24 and 30 becomes 24.
		if (JoyStickRot < joyStickLen * -1) {
			JoyStickRot = (joyStickLen-1) * -1;

		}
		if (JoyStickRot > joyStickLen){
			JoyStickRot = joyStickLen-1;;
		}

		
		// Past -23 degrees the emitter slides toward lower local z at 0.015 per second until z
		// reaches 0.012. The gears keep turning after the emitter stops.
		if (JoyStickRot < (joyStickLen-2) * -1) {
			if(fryEmitter.transform.localPosition.z > 0.012f){
				joystickMotorOn = true;
				fryEmitter.transform.localPosition = new Vector3(fryEmitter.transform.localPosition.x, fryEmitter.transform.localPosition.y, fryEmitter.transform.localPosition.z -0.015f* Time.deltaTime);
			}
			RotateGear(true);

		}
		// Past +23 degrees the emitter moves the other way, up to z 0.024. Crossing the 0.012 span
		// takes 0.8 seconds.
		if (JoyStickRot >(joyStickLen-2)){
			if(fryEmitter.transform.localPosition.z < 0.024f){
				joystickMotorOn = true;
				fryEmitter.transform.localPosition = new Vector3(fryEmitter.transform.localPosition.x, fryEmitter.transform.localPosition.y, fryEmitter.transform.localPosition.z +0.015f* Time.deltaTime);
			}
			RotateGear(false);
		}

		// Only z is driven; x and y come from the rotation saved in Start.
		joyStick.transform.localRotation = Quaternion.Euler(JoyStickOriginRot.eulerAngles.x, JoyStickOriginRot.eulerAngles.y, JoyStickRot);

		updateFloatingPercentage();

		// 버튼 모션
		Vector3 buttonPos = button.localPosition;
		
		// The button eases toward its pressed or rest height at deltaTime*30, which is half the
		// gap per frame at 60 fps.
		buttonTargetZ = (isButtonPshd ? pshdPosY : origPosY);
		buttonPos.y = Mathf.Lerp(buttonPos.y, buttonTargetZ, Time.deltaTime * 30);
		button.localPosition = buttonPos;

		
		// 튀기는 소리
		bool anyFoodInBasket = Singleton<EumsikJojulja>.Instance.tableFood.Count > 0;
		
		// PlayLoop's return value is stored so the next frame passes the same loop back in. Motor
		// volume is 0.5 while joystickMotorOn is set, else 0.
		tuigimMotorAudio = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<AlvafenSoriJungsim>.Instance.DeepFryerMotorIngLoop, tuigimMotorAudio, ((joystickMotorOn) ? 0.5f : 0f), 1);
		// Frying loop volume is 0.2 when any table food exists and 0.02 otherwise.
		tuigimAudio = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<AlvafenSoriJungsim>.Instance.DeepFryingLoop, tuigimAudio, .02f * ((anyFoodInBasket == true) ? 10f : 1f), 1);
		
		ApplyCookiingEffect();
	}


	/// <summary>
	/// With true, gearA turns -180 degrees per second about y and gearB turns the opposite way;
	/// false reverses both.
	/// </summary>
	void RotateGear(bool dir){
		float angle = dir ? -2f:2f;

		gearA.transform.Rotate(0,angle*(90*Time.deltaTime),0);
		gearB.transform.Rotate(0,-angle*(90*Time.deltaTime),0);
	}

	/// <summary>
	/// Each count from 1 to 4 recolours its own lamp through a property block. Earlier lamps keep
	/// their colour, and a count of 5 lights nothing new.
	/// </summary>
	void OnLight() {
		if (donutCounter == 1) {
			MaterialPropertyBlock thisMpB = new  MaterialPropertyBlock();
			thisMpB.SetColor("_Color", afterColor);
			donutLightA.transform.GetComponent<Renderer> ().SetPropertyBlock (thisMpB);
		}
		if (donutCounter == 2) {
			MaterialPropertyBlock thisMpB = new  MaterialPropertyBlock();
			thisMpB.SetColor("_Color", afterColor);
			donutLightB.transform.GetComponent<Renderer> ().SetPropertyBlock (thisMpB);
		}
		if (donutCounter == 3) {
			MaterialPropertyBlock thisMpB = new  MaterialPropertyBlock();
			thisMpB.SetColor("_Color", afterColor);
			donutLightC.transform.GetComponent<Renderer> ().SetPropertyBlock (thisMpB);
		}
		if (donutCounter == 4) {
			MaterialPropertyBlock thisMpB = new  MaterialPropertyBlock();
			thisMpB.SetColor("_Color", afterColor);
			donutLightD.transform.GetComponent<Renderer> ().SetPropertyBlock (thisMpB);
		}
	}

	void OffLight() {
		donutLightA.GetComponent<Renderer> ().material.SetColor ("_Color", beforeColor);
		donutLightB.GetComponent<Renderer> ().material.SetColor ("_Color", beforeColor);
		donutLightC.GetComponent<Renderer> ().material.SetColor ("_Color", beforeColor);
		donutLightD.GetComponent<Renderer> ().material.SetColor ("_Color", beforeColor);
	}

	// 튀기는 효과 
	protected void ApplyCookiingEffect() {
		//테이블 위의 음식을 튀김,한 프레임 당 튀김 percentage
		
		float percentage = Time.deltaTime / CookingDuration;
		// Food fries only after its TuigimgiEumsik reports isReleased. Each such item gets the
		// same per-frame fraction for both the tool effect and the mesh change.
		foreach (var instance in EumsikJojulja.tableFood) {
			// A null object skips just that entry.
			if(instance.Object == null){
				continue;
			}
			if(instance.Object.trans.GetComponent<TuigimgiEumsik>().isReleased){
				instance.RootApplyToolEffect(percentage, CookingEffect);
				instance.ToCookedMesh(percentage);
			}
		}
	}
	
	/// <summary>
	/// Everything before the single yield runs as soon as StartCoroutine is called, so the donut
	/// appears on the same frame as the press.
	/// </summary>
	IEnumerator SpawnDonutCo(){
		if (donutCounter < 5) {
			donutCounter++;
		}

		zubMixture.StartEmptyFilling();

		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.lever,1);

		EumsikGakChae decoEumsikGakChae = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(donutBreadPrint);
		MTouch touch = null;
		Singleton<EumsikJojulja>.Instance.CreateFood(decoEumsikGakChae, touch, emitPos.transform.position, Quaternion.Euler(0f,0f,0f), true, false, 10);

		decoEumsikGakChae.Object.gameObject.layer = 13;
		decoEumsikGakChae.Object.GetComponent<Rigidbody> ().detectCollisions = true;
		decoEumsikGakChae.Object.gameObject.AddComponent<DecoColliderDetection>();
		// The scale is multiplied, so a spawn scale of 1 becomes 0.6.
		decoEumsikGakChae.Object.trans.localScale *= 0.6f;

		OnLight();

		yield return 0;
	}


	IEnumerator SpawnFoodCo(){
		// Waits until the end of the frame, after the tray food spawned in Start, before moving
		// table items.
		yield return new WaitForEndOfFrame();
		// 테이블 위에 있는 음식물을 치움
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
		{
			// Every table food is released from its drag and moved to the GiguJojulja spawn
			// position. Only the first liquid entry is handled.
			foreach (EumsikGakChae curInst in Singleton<EumsikJojulja>.Instance.tableFood)
			{
				curInst.Object.drag.ReleaseTouch(false);
				curInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
			}
		}
		
		// 테이블 위에 있는 액체도 치움		
		if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 0)
		{
			LiquidFoodInstance curLqdInst = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0];
			curLqdInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
			curLqdInst.Object.drag.ReleaseTouch(false);
		}
		yield return null;
	}
}
