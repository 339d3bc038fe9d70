/*
 * Places the main game camera. Start gives it to the touch system, picks a field of view from the
 * aspect ratio and initialises button scale. Each Update eases a local offset toward targets set
 * by the Move calls and adds it, rotated into the camera's axes, to the rest position OrgPos,
 * unless an animation has paused the easing. A FollowCam, if assigned, then overrides position and
 * rotation.
 */
using UnityEngine;

public class GameCamera : Singleton<GameCamera>
{
    private Camera cam;
    public Transform FollowCam;
    
    [HideInInspector]
    public Transform trans;
    public Vector3 OrgPos;

    /// <summary>
    /// moveOffsetX and moveOffsetY are cleared after every Update, so callers must set them each
    /// frame to hold an offset. The Y2, Y3, Y4 and Z targets stay until they are set again.
    /// </summary>
    float moveOffsetX=0.0f;
    float moveOffsetY=0.0f;
    float moveOffsetY2=0.0f;
    float moveOffsetY3=0.0f;
    float moveOffsetY4=0.0f;
    float moveOffsetZ=0.0f;
    
    Vector3 Offset;

    bool animateing = false;
    Vector3 animationPos;
    
    public float extraMove;
    
	void Start () 
	{
        cam = GetComponent<Camera>();
        trans = transform;
        
        Singleton<TouchSystem>.Instance.MainCamera = cam;
        OrgPos = trans.localPosition;
        Offset = Vector3.zero;
        
        // 16:9 is about 1.78 and 3:2 is 1.5, and both get FOV 23. Narrower screens such as 4:3,
        // about 1.33, get 28 in the JuBang scene and 24 elsewhere.
        if(cam.aspect >= 1.7)
        {
            Debug.Log("16:9");
			cam.fieldOfView = 23.0f;
        }
        else if(cam.aspect >= 1.5)
        {
            Debug.Log("3:2");
            cam.fieldOfView = 23.0f;
        }
        else
        {
            if(Singleton<GiguLoader>.Instance.currentScene == "JuBang")
            {
                cam.fieldOfView = 28;
            }
            else
            {
                cam.fieldOfView = 24f;
            }
            
            
            Debug.Log("4:3");
        }

		Singleton<GuiJojulja>.Instance.InitButtonScale();
    }
	
	void Update()
    {
        if(!animateing)
        {
            // X eases at t = deltaTime*20, about 0.33 at 60 fps; Y and Z ease at deltaTime*10. The
            // Y target is the sum of the four Y offsets.
            Offset.x = Mathf.Lerp(Offset.x, moveOffsetX, Time.deltaTime * 20f);
            Offset.y = Mathf.Lerp(Offset.y, moveOffsetY + moveOffsetY2 + moveOffsetY3 + moveOffsetY4 , Time.deltaTime * 10f);
            Offset.z = Mathf.Lerp(Offset.z, moveOffsetZ, Time.deltaTime *10f);
            
            trans.localPosition = OrgPos + trans.TransformDirection(Offset);
        }

        // Runs after the offset step, so a FollowCam replaces that position entirely.
        if(FollowCam != null)
        {
            trans.position = FollowCam.position;
            trans.rotation = FollowCam.rotation;
        }
        
        moveOffsetX = 0;
        moveOffsetY = 0;

    }
    
    public void MoveX(float x)
    {
        animateing = false;
        moveOffsetX = x ;
    }

    internal void MoveY(float y)
    {
        animateing = false;
        moveOffsetY = y;
    }

    internal void MoveY2(float y)
    {
        animateing = false;
        moveOffsetY2 = y;
    }

    internal void MoveY3(float y)
    {
        animateing = false;
        moveOffsetY3 = y;
    }

    internal void MoveY4(float y)
    {
        animateing = false;
        moveOffsetY4 = y;
    }

    internal void MoveZ(float z)
    {
        animateing = false;
        moveOffsetZ = z;
    }
    
    
    public Vector2 ScreenToWorldPoint(Vector2 screenPos, Vector3 projectionPlane)
    {
        
        
        // The ray distance is the plane's z minus the camera's z plus its near clip. With the
        // plane at z 5, the camera at -10 and near clip 0.3, the point lies 14.7 along the ray.
        // Only z of projectionPlane is used, and the returned point loses its z in the conversion
        // to Vector2.
        float scDist = projectionPlane.z - (trans.position.z + cam.nearClipPlane);
        
        return cam.ScreenPointToRay(screenPos).GetPoint(scDist);
    }
    
    /// <summary>
    /// Stops Update from easing the offset until a Move call or SetAnimationFalse clears the flag.
    /// </summary>
    public void SetAnimationPos(Vector3 p)
    {
        animateing = true;
        animationPos = p;
    }
    public void SetAnimationFalse()
    {
        animateing = false;
    }
    /// <summary>
    /// Takes the current local position as the new rest position for offsets.
    /// </summary>
    public void SetOrigP()
    {
        OrgPos = trans.localPosition;
    }
    
    public Camera getCam()
    {
        return cam;
    }
}
