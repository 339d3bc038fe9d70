using UnityEngine;
using System.Collections;
using Microsoft.Xna.Framework;

using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using System.Collections.Generic;

/// <summary>
/// Drives the pressing tool. While a touch is held, fixed mouse joints pull the tool body and its
/// line root toward the touch point. Once the tool is pushed low enough, a timed press copies the
/// current pattern texture onto the product under the holder, and everything then returns to rest.
/// </summary>
public class GlazingPressure : MonoBehaviour {
	public GameObject lineRootGeo;
	public GameObject lineRootGeo2;
	public GameObject pressureGeo;

	private UnityEngine.Collider pressureCollider;
	private FarseerPhysics.Dynamics.Body pressureBody;

	MTouch touch;
	protected FixedMouseJoint mouseJoint;
	protected FixedMouseJoint lineRootJoint;
	protected FVector2 mousePVec = new FVector2();
	public static float MouseXWorldPhys = 0;
	public static float MouseYWorldPhys = 0;

	FVector2 originTarget;
	bool isPressed = false;

	static UnityEngine.Color32 OrgColor = new Color32(255, 255 ,255, 0);

	protected FixedMouseJoint lineRootJoint2;
	FVector2 originLineHolderTarget;
	FVector2 originSubLineHolderTarget;

	FarseerPhysics.Dynamics.Body lineRootBody;

	FVector2 originLineHolderTarget2;
	FVector2 originSubLineHolderTarget2;

	FarseerPhysics.Dynamics.Body lineRootBody2;
	public Texture curTex;
	public ParticleSystem pressureParticle;
	public GameObject patternGeo;

	/// <summary>
	/// Each joint is anchored at its body's starting position, so the parts hold still until
	/// touched. Each line root's offset from the tool is stored so it can follow the tool at the
	/// same relative position.
	/// </summary>
	public void Start() {
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
		pressureBody = pressureGeo.GetComponent<FSBodyComponent>().PhysicsBody;
		pressureCollider = pressureGeo.transform.GetComponent<UnityEngine.Collider>();

		originTarget = new FVector2(pressureGeo.transform.position.x,pressureGeo.transform.position.y);
		mouseJoint = JointFactory.CreateFixedMouseJoint(FSWorldComponent.PhysicsWorld, pressureBody, originTarget);
		mouseJoint.CollideConnected = true;
		mouseJoint.DampingRatio = 0.1f;
		// Max force scales with body mass, so the pull gives the same acceleration whatever mass
		// the body has.
		mouseJoint.MaxForce = 20 * pressureBody.Mass;
		mouseJoint.WorldAnchorB = originTarget;
		pressureBody.Awake = true;

		lineRootBody = lineRootGeo.GetComponent<FSBodyComponent>().PhysicsBody;
		originLineHolderTarget = new FVector2(lineRootGeo.transform.position.x,lineRootGeo.transform.position.y);
		lineRootJoint = JointFactory.CreateFixedMouseJoint(FSWorldComponent.PhysicsWorld, lineRootBody, originLineHolderTarget);
		// MouseDrag adds this offset to the touch point to place the line root.
		originSubLineHolderTarget = originLineHolderTarget-originTarget;

		lineRootBody2 = lineRootGeo2.GetComponent<FSBodyComponent>().PhysicsBody;
		originLineHolderTarget2 = new FVector2(lineRootGeo2.transform.position.x,lineRootGeo2.transform.position.y);
		lineRootJoint2 = JointFactory.CreateFixedMouseJoint(FSWorldComponent.PhysicsWorld, lineRootBody2, originLineHolderTarget2);
		originSubLineHolderTarget2 = originLineHolderTarget2-originTarget;
	}

	/// <summary>
	/// Only one touch is tracked, and a new one is taken only on a press over the tool collider. On
	/// release the tool is sent back to rest unless a press is running; in that case the coroutine
	/// sends it back.
	/// </summary>
	private void OnTouch(List<MTouch> touches) {
		if (touch == null) {
			touch = TouchSystem.FilterTouch(touches, MTouchState.Press, PressureTouchFilter);
			if (touch != null) {
				Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerFulling, 1.0f, -1.0f);
			}
		} else {
			if (touch.State == MTouchState.Release) {
				if (!isPressed) {
					Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerGlazing, 2.0f, -1.0f);
					mouseJoint.WorldAnchorB = originTarget;
					lineRootJoint.WorldAnchorB = originLineHolderTarget;
				}
				touch = null;
			}
		}
	}
	private void OnDestroy() {
		Debug.Log("destroy");
		if(Singleton<TouchSystem>.Instance != null) {
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	private bool PressureTouchFilter(MTouch MTouch) {
		RaycastHit hit = new RaycastHit();
		return pressureCollider.Raycast(MTouch.ToRay(), out hit, 1000.0f);
	}

	/// <summary>
	/// Dragging stops while a press runs, so it cannot overwrite the joint targets the coroutine
	/// sets.
	/// </summary>
	public virtual void Update()
	{

		if (touch == null) {
			return;
		}

		if (isPressed) {
			return;
		}

		UpdateMouseWorld();
		MouseDrag();
	}

	/// <summary>
	/// Converts the mouse's position from screen to world space.
	/// <para>__Useful:__ Any other script can read <see cref="MouseXWorldPhys"/> and <see cref="MouseYWorldPhys"/> after this method has executed.</para>
	/// <para>This method is called in <see cref="Update"/>, so the user shouldn't generally need to call it.</para>
	/// </summary>
	public virtual void UpdateMouseWorld() {
		// The touch is projected onto the plane z = -2.62 and held to about 3.04–3.07 in x and at
		// least 0.304 in y. The y floor lies below the 0.308 press line, so any drag to the floor
		// starts a press. isPressed keeps a second coroutine from starting.
		Vector3 Mouse = touch.ScreenPositionAtDepthOnPlaneZ(-2.62f);
		if (Mouse.x > 3.07f) {Mouse.x = 3.069f;}
		if (Mouse.x < 3.04f) {Mouse.x = 3.041f;}
		if (Mouse.y < 0.305f) {Mouse.y = 0.304f;}
		if (Mouse.y < 0.308f && !isPressed) {
			isPressed = true;
			StartCoroutine(GlazingPressureCo());
		}

		// These statics keep the last clamped point for MouseDrag and other readers.
		MouseXWorldPhys = Mouse.x;
		MouseYWorldPhys = Mouse.y;
	}

	public virtual Body GetBodyAtMouse()
	{
		return pressureGeo.GetComponent<FSBodyComponent>().PhysicsBody;
	}
	public void ChangePattern(Texture Tex) {
		curTex = Tex;
		patternGeo.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Tex);
	}

	/// <summary>
	/// Applies pulling force in the mouse joint's direction.
	/// Called in <see cref="Update"/>.
	/// </summary>
	public virtual void MouseDrag() {

		// ------------------
		// Update target
		//
		// Build the target position from the current mouse position.
		if (mouseJoint != null)
		{

			Microsoft.Xna.Framework.FVector2 target = new FVector2(MouseXWorldPhys, MouseYWorldPhys);
			mouseJoint.WorldAnchorB = target;
		}
		// ------------------
		// update lineRoot
		//
		// Build the target position from the current mouse position and the line holder's offset.
		if (lineRootJoint != null)
		{

			FVector2 lineRootTarget = new FVector2(MouseXWorldPhys + originSubLineHolderTarget.X, MouseYWorldPhys + originSubLineHolderTarget.Y);
			lineRootJoint.WorldAnchorB = lineRootTarget;
		}
	}
	/// <summary>
	/// A ray cast upward from rayPointA looks for a GlazingHolder; if several are hit, the last one
	/// in the array is used. The tool only moves onto the holder when the holder's first child has
	/// children, and the pattern is applied 2 seconds later. If no holder is hit, the tool is
	/// simply returned to rest.
	/// </summary>
	IEnumerator GlazingPressureCo() {
		RaycastHit[] hits = Physics.RaycastAll(Singleton<TopingController>.Instance.rayPointA.transform.position, Vector3.up, 1.0f);
		Transform holder = null;
		for (int i = 0; i < hits.Length; i++) {
			RaycastHit hit = hits[i];
			if (hit.collider.transform.GetComponent<GlazingHolder>() != null) {
				holder = hit.collider.transform;
			}
		}

		if (holder != null) {
			if (holder.transform.GetChild(0).childCount != 0) {
				mouseJoint.WorldAnchorB = new FVector2(holder.transform.position.x,holder.transform.position.y);
				yield return new WaitForSeconds(1.0f);
				Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.glazerPressure, 2.0f, -1.0f);
				yield return new WaitForSeconds(1.0f);
				if (holder.transform.GetChild(0).GetChild(0).childCount != 0) {
					holder.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", curTex);
				}

			}

		}

		// The reset also runs for a holder with no product, or with no holder, which simply returns the tool.
		mouseJoint.WorldAnchorB = originTarget;
		lineRootJoint.WorldAnchorB = originLineHolderTarget;
		isPressed = false;


		yield return null;
	}

	/// <summary>
	/// Sets the color of every vertex within about 0.032 units of the hit point (squared distance
	/// 0.001). Vertices are scaled by localScale.x only and shifted -0.02 in z before the
	/// comparison. Colors are read from the shared mesh and written to the instance mesh, with
	/// alpha forced to 255.
	/// </summary>
	internal void RootAddSpiceSplat (RaycastHit hit, Color32 color) {
		Matrix4x4 localMatrix = hit.collider.transform.localToWorldMatrix.inverse;
		Vector3 localSpaceHit = localMatrix.MultiplyPoint(hit.point);

		Vector3[] verts = hit.collider.GetComponent<MeshFilter>().sharedMesh.vertices;
		Color32[] colors = hit.collider.GetComponent<MeshFilter>().sharedMesh.colors32;

		for(int i=0; i<verts.Length; i++)
		{
			float sqrMagnitude = (localSpaceHit - (verts[i]*hit.collider.transform.localScale.x+new Vector3(0,0,-0.02f))).sqrMagnitude;
			if(sqrMagnitude < 0.001f)
			{
				colors[i].r = color.r;
				colors[i].g = color.g;
				colors[i].b = color.b;
				colors[i].a = 255;
			}
		}
		hit.collider.GetComponent<MeshFilter>().mesh.colors32 = colors;
	}
}
