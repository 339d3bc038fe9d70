/*
 * Lets the player drag a piping tool and lay cream on decorated objects. A press that hits the
 * tool's box collider, seen through SunbanCamera, latches the touch. Each Update then eases the
 * tool toward the touch point and toward targetDownRot. While the touch is held, Update casts a
 * ray from GameCamera through emitPos onto the decoObj layer and has CreamController build or
 * extend a piping mesh there. On release the tool eases back to its start pose, and the first
 * mouse joint returns to its starting anchor.
 */
using UnityEngine;

public class PipperController : MonoBehaviour
{

    MTouch touch;
    BoxCollider boxCol;
    
    Vector3 lastP;

    enum DragState { LIMITED=0, FULL}
    
    DragState dragState;
    
    Vector3 originPos;
    Vector3 curPos;
    
    Quaternion originRot;
    Quaternion curRot;
    
    public Vector3 targetDownRot;
    
	public bool isOn;

	public static float MouseXWorldPhys;
    
    public static float MouseYWorldPhys;

	public Transform emitPos;
	
	void Start()
	{
	    boxCol = GetComponent< BoxCollider >();
	    Singleton<TouchSystem>.Instance.AddTouchDelegate( OnTouch, TouchWoosun.FOOD );
	    curPos =originPos = transform.position;
	    originRot = transform.localRotation;

		// MVertex 읽기
		readMeshVertex = new System.Collections.Generic.List<Vector3>();
		// Vertex positions are read once, in world space, from the children of
		// readMeshVertexObject; later moves of those children are not picked up.
		for( int i=0; i < readMeshVertexObject.transform.childCount; i++)
		{
			readMeshVertex.Add( readMeshVertexObject.transform.GetChild(i).transform.position );
		}

		// LineHolder 초기화
		lineRootBody = lineRootGeo.GetComponent<FSBodyComponent>().PhysicsBody;
		originLineHolderTarget = new Microsoft.Xna.Framework.FVector2( lineRootGeo.transform.position.x,lineRootGeo.transform.position.y );
		// A fixed mouse joint pins the line body at its start position. While touched, Update
		// moves the joint's anchor to lineTopTrs.
		lineRootJoint = FarseerPhysics.Factories.JointFactory.CreateFixedMouseJoint( FSWorldComponent.PhysicsWorld, lineRootBody, originLineHolderTarget);
		originSubLineHolderTarget = originLineHolderTarget- originTarget;


		// LineHolder2 초기화
		lineRootBody2 = lineRootGeo2.GetComponent<FSBodyComponent>().PhysicsBody;
		originLineHolderTarget2 = new Microsoft.Xna.Framework.FVector2( lineRootGeo2.transform.position.x,lineRootGeo2.transform.position.y );
		lineRootJoint2 = FarseerPhysics.Factories.JointFactory.CreateFixedMouseJoint( FSWorldComponent.PhysicsWorld, lineRootBody2, originLineHolderTarget2);
		originSubLineHolderTarget2 = originLineHolderTarget2- originTarget;


	}

	public GameObject pippingHolder;

	public GameObject pippingMesh;
	
	public void OnTouch( System.Collections.Generic.List< MTouch > touches )
	{
		// Without GiguJojulja there is no tool position for Update to project touches onto, so
		// touches are ignored.
		if( Singleton< GiguJojulja >.Instance == null)
			return;

        if( touch == null )
        {
            touch = TouchSystem.FilterTouch( MTouchState.Press, CheckTouch );
            if( touch != null )
            {
                isOn = true;
            }
        }
        else if( touch.State == MTouchState.Release )
        {
			isOn = false;
            touch = null;
			lineRootJoint.WorldAnchorB = originLineHolderTarget;

        }
	}
	
	void OnDestroy()
	{
        // The touch system may already be gone during teardown, so it is checked before
        // unregistering.
        if( Singleton<TouchSystem>.Instance != null )
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate( OnTouch );
        }
	}
	
	bool CheckTouch( MTouch touch )
	{
		Ray ray = touch.ToRay( Singleton<SunbanCamera>.Instance.Cam );
		RaycastHit rhit = new RaycastHit(); 
		return boxCol.Raycast( ray, out rhit, 1000f );
	}
    void Update()
    {
        // Lerp clamps its factor to 1. At 60 fps the factor is 0.5, so the tool covers half the
        // remaining distance each frame; at 30 fps or less it jumps straight to the target.
        float deltaT = Time.deltaTime * 30;
        
        if( touch != null )
        {
            Vector3 touchP = touch.ScreenPositionAtCPosOnPlaneY( Singleton<GiguJojulja>.Instance.tool.position + new Vector3( 0, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0 ) );
            curPos = Vector3.Lerp( curPos, touchP, deltaT );
            
			curRot = Quaternion.Slerp( curRot, Quaternion.Euler( targetDownRot ),Time.deltaTime * 5 );

			// Any state other than Hold returns here, so on those frames the new curPos and curRot
			// are not applied and the joint is not moved.
			if( touch.State != MTouchState.Hold)
				return;

			RaycastHit hit;
			Ray ray = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay( 
			                                Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint( emitPos.transform.position) );
			
			
			if( Physics.Raycast( ray , out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("decoObj") ) )
			{
                Singleton<CreamController>.Instance.SetRadius( radius );
                Singleton<CreamController>.Instance.SetVertexList( readMeshVertex );
				Singleton<CreamController>.Instance.divVal = readMeshVertex.Count;

				// A new piping object starts when the ray hits a different collider or when
				// nextIdx differs from curIdx; otherwise the existing mesh is extended.
				// PippingMesh receives true only in the new-object case.
				if( curCollider != hit.collider || curIdx != nextIdx)
				{
					curIdx = nextIdx;
					// The mesh object is parented to the hit collider's transform, so the cream
					// moves with the decorated object.
					meshComponent = (GameObject) Instantiate( pippingMesh, hit.collider.transform );
					meshComponent.GetComponent<Renderer> ().material.SetColor ("_Color", color);
					meshComponent.transform.GetComponent< MeshFilter >().mesh = Singleton<CreamController>.Instance.PippingMesh(hit, meshComponent, true );		
					curCollider = hit.collider;

					if( isFirst )
					{
						isFirst = false;
					}
				}
				else if(curCollider == hit.collider )
				{
					meshComponent.transform.GetComponent< MeshFilter >().mesh = Singleton<CreamController>.Instance.PippingMesh(hit, meshComponent, false );
				}

			}

        }
        else
        {
            curPos = Vector3.Lerp( curPos, originPos, deltaT );
            curRot = Quaternion.Slerp( curRot, originRot, Time.deltaTime * 5 );
        }
        
        transform.position = curPos;
        transform.localRotation = curRot;
        
		if( touch == null)
			return;

		if( lineRootJoint != null )
		{
			Vector3 pos = lineTopTrs.position;
			Microsoft.Xna.Framework.FVector2 target = new Microsoft.Xna.Framework.FVector2( pos.x, lineTopTrs.position.y);
			lineRootJoint.WorldAnchorB = target;
		}

    }

    GameObject meshComponent;
    Collider curCollider;

	public Color color;

	public float radius;

	bool isShakerDynamicOn = false;

	System.Collections.Generic.List<Vector3> readMeshVertex;
	public GameObject readMeshVertexObject;
	
	Microsoft.Xna.Framework.FVector2 originTarget;


	// Jewsergi_LineHolder 
	public GameObject lineRootGeo;
	public GameObject lineRootGeo2;

	protected FarseerPhysics.Dynamics.Joints.FixedMouseJoint lineRootJoint;
	FarseerPhysics.Dynamics.Body lineRootBody;
	Microsoft.Xna.Framework.FVector2 originLineHolderTarget; 
	Microsoft.Xna.Framework.FVector2 originSubLineHolderTarget; 


	protected FarseerPhysics.Dynamics.Joints.FixedMouseJoint lineRootJoint2;
	FarseerPhysics.Dynamics.Body lineRootBody2;
	Microsoft.Xna.Framework.FVector2 originLineHolderTarget2; 
	Microsoft.Xna.Framework.FVector2 originSubLineHolderTarget2; 

	public Transform lineTopTrs;

	public int curIdx = 0;
	public int nextIdx = 0;

	bool isFirst = true;
    
}
