/*
 * Turns mouse and touch input into per-object and global touch events by raycasting from the
 * screen into the scene. Each instance registers itself in a static list and moves its object onto
 * the "unityinputreceiver" layer. Only the first instance whose Update runs in a frame does the
 * work, guarded by the static processed flag that LateUpdate clears. For each touch, and for the
 * mouse on desktop, processTouchAt asks RayCastCameras for a hit and raises OnTouch,
 * OnTouchRelease, OnTouchMove and OnTouchAndRelease on the detector that was hit. It then raises
 * the static Anywhere events, whatever was hit. Camera choice and the raycast mask are static
 * settings shared by all instances.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region Class UnityInputDetectorBehaviour 

public class UnityInputDetectorBehaviour : MonoBehaviour
{

    public delegate void TouchHandler(UnityInputDetectorTouch touch);

    public event TouchHandler OnTouch;
    public event TouchHandler OnTouchRelease;
    public event TouchHandler OnTouchAndRelease;
    public event TouchHandler OnTouchStationary;          
    static public event TouchHandler OnTouchReleaseAnywhere; 
    static public event TouchHandler OnTouchAnywhere;        
    public event TouchHandler OnTouchMove;                
    static public event TouchHandler OnTouchMoveAnywhere;    

    /// <summary>
    /// Length of every pick ray. Colliders farther away are never hit.
    /// </summary>
    static public float maxRayCastDistance = 99999f;

    /// <summary>
    /// When true, the raycast skips colliders without a detector and returns the nearest one that
    /// has one. When false, the nearest collider of any kind wins and can hide a detector behind
    /// it.
    /// </summary>
    static public bool considerOnlyColliderWithScriptAttached = false;
    /// <summary>
    /// Set by the first Update in a frame and cleared in LateUpdate, so input is handled once per
    /// frame however many instances exist.
    /// </summary>
    static private bool processed = false;
    static private List<UnityInputDetectorBehaviour> instances = new List<UnityInputDetectorBehaviour>();  
    static private Vector3 lastMousePosition = new Vector3();  
    static private bool mouseDown = false;
    /// <summary>
    /// The detector under the last Began. An Ended over the same detector counts as a tap. It is a
    /// single static value, so all fingers share it.
    /// </summary>
    static private UnityInputDetectorBehaviour lastTouchedDetector = null;
    /// <summary>
    /// When this holds cameras, only they are tested. When it is null or empty, every Camera in the
    /// scene is tested.
    /// </summary>
    static private List<Camera> exclusiveCameras;
    /// <summary>
    /// A value of -1 means each camera's culling mask is used. Awake replaces it with the receiver
    /// layer's bit.
    /// </summary>
    static public int mask = -1;

    public bool detectMove;     

    private void Awake()
    {
        instances.Add(this);                                                                                
        this.gameObject.layer = LayerMask.NameToLayer("unityinputreceiver");                                
        // Sets the shared mask to that layer's single bit, so only objects on it are picked. For
        // example, layer 8 gives 1 << 8 = 256. Every instance writes the same value.
        mask = 1 << LayerMask.NameToLayer("unityinputreceiver");                                            
    }

    static private bool enableTouch = true;

    static public void SetExclusiveCamera(Camera camera)
    {
        // Clears the list before adding. Passing null leaves it empty, which returns to testing
        // every scene camera.
        if (exclusiveCameras == null)
            exclusiveCameras = new List<Camera>();

        exclusiveCameras.Clear();
        if (camera == null)
            return;

        exclusiveCameras.Add(camera);
    }

    static public void AddExclusiveCamera(Camera camera)
    {
        if (exclusiveCameras == null)
            exclusiveCameras = new List<Camera>();

        // Appends without clearing and without checking for duplicates.
        exclusiveCameras.Add(camera);
    }

    static public void RemoveExclusiveCamera(Camera camera)
    {
        if (exclusiveCameras == null)
            return;

        exclusiveCameras.Remove(camera);
    }

    private void OnDisable()
    {
        // Resetting the shared mouse state means no Moved or Stationary mouse phases are sent
        // until the button is pressed again.
        mouseDown = false;                                          
        Vector3 emptyVector = new Vector3();
        lastMousePosition = emptyVector;
    }

    private void Update()
    {
        if (!enableTouch)
            return;
        // Later instances this frame stop here. While DisableTouch is in effect the method returns
        // earlier, so processed is never set.
        if (processed)                                             
            return;
        processed = true;                                       
  
        bool isTouchBegin = false;
        TouchPhase touchPhase = new TouchPhase();

        
        // Desktop mouse emulation: press gives Began, release gives Ended, and holding gives Moved
        // or Stationary depending on whether the cursor changed since the last frame.
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)                   
        {
            if (Input.GetMouseButtonDown(0))                    
            {
                isTouchBegin = true;
                mouseDown = true;
                lastMousePosition = Input.mousePosition;            
                touchPhase = UnityEngine.TouchPhase.Began;          
            }
            else if (Input.GetMouseButtonUp(0))                 
            {
                isTouchBegin = true;
                mouseDown = false;
                touchPhase = UnityEngine.TouchPhase.Ended;          
            }
            else if (mouseDown)
            {
                isTouchBegin = true;
                if (Input.mousePosition != lastMousePosition)  
                {
                    lastMousePosition = Input.mousePosition;               
                    touchPhase = UnityEngine.TouchPhase.Moved;           
                }
                else
                {
                    touchPhase = UnityEngine.TouchPhase.Stationary;        
                }
            }
        }

        // loop thru touches
        foreach (Touch touch in Input.touches)
        {
            processTouchAt(touch.position, touch.phase, touch.fingerId);
        }

        // mouse!!!
        if (isTouchBegin)
            processTouchAt(Input.mousePosition, touchPhase, 0);
    }
	
	private int SortCamera(Camera a, Camera b)
    {
        // Orders cameras by descending depth, so the camera drawn last is tested first.
        if (a.depth > b.depth)              
            return -1;
        else if (a.depth == b.depth)
            return 0;
        else
            return 1;
    }

    private int SortHits(RaycastHit a, RaycastHit b)
    {
        // Orders hits by ascending distance, because RaycastAll gives no guaranteed order.
        if (a.distance < b.distance) 
            return -1;
        else if (a.distance == b.distance)
            return 0;
        else
            return 1;
    }

    private bool RayCastCameras(Vector3 position, out RaycastHit info, out Camera hitCamera, out Ray rayOut)
    {
        Ray ray = new Ray(Vector3.zero, Vector3.one);

        
        List<Camera> cameras
        = exclusiveCameras != null && exclusiveCameras.Count > 0 ? exclusiveCameras
        : new List<Camera>(FindObjectsOfType(typeof(Camera)) as Camera[]);

        // Sorting in place also reorders exclusiveCameras itself when that list is in use.
        cameras.Sort(SortCamera);                           
       
        foreach (Camera camera in cameras)                  
        {
            if (!camera.enabled)                            
                continue;

           
            ray = camera.ScreenPointToRay(position);
            Debug.DrawLine(ray.origin, ray.origin + ray.direction * maxRayCastDistance);

            // Physics.Raycast returns the nearest hit. The first camera, in depth order, that hits
            // anything ends the search.
            var pickMask = mask == -1 ? camera.cullingMask : mask;

            // should we ignore all colliders without UnityInputReceiver attached ?
            if (considerOnlyColliderWithScriptAttached)
            {

                
                List<RaycastHit> hits = new List<RaycastHit>(Physics.RaycastAll(ray, maxRayCastDistance, pickMask));       
                hits.Sort(SortHits);                  

                foreach (RaycastHit hit in hits)        
                {
                    if (hit.collider.GetComponent<UnityInputDetectorBehaviour>() != null)       
                    {
                        info = hit;                     
                        hitCamera = camera;             
                        rayOut = ray;                   
                        return true;
                    }
                }
            }
            //the old schoold normal way
            else
            {
                RaycastHit raycastHit;                  
                if (Physics.Raycast(ray, out raycastHit, maxRayCastDistance, pickMask))
                {
                    info = raycastHit;                  
                    hitCamera = camera;                 
                    rayOut = ray;                       
                    return true;
                }
            }
        }

        // nothing found
        info = new RaycastHit();                        
        // With no hit, rayOut is the last camera's ray, or the placeholder ray when no camera was
        // enabled.
        rayOut = ray;                                   
        hitCamera = null;                               
        return false;
    }

    private void processTouchAt(Vector2 position, TouchPhase phase, int index)
    {
        // Canceled touches raise no events at all, including the Anywhere ones.
        if (phase == TouchPhase.Canceled)               
            return;

        bool isEndedTouch = phase == TouchPhase.Ended;
        bool isBeganTouch = phase == TouchPhase.Began;   

        bool isMoveTouch = phase == TouchPhase.Moved;     
        bool isStationaryTouch = phase == TouchPhase.Stationary;   

        // QUERY BEHIND SCREEN POSITION
        RaycastHit raycastHit = new RaycastHit();
        Camera hitCamera;
        Ray ray;
        bool hasRaycastHit = RayCastCameras(position, out raycastHit, out hitCamera, out ray);      

        UnityInputDetectorBehaviour detector = null;                     
       
        if (hasRaycastHit) 
        {
            // Null when the nearest collider has no detector. Only the Anywhere events then fire.
            detector = raycastHit.collider.gameObject.GetComponent<UnityInputDetectorBehaviour>();    
        }

        
        UnityInputDetectorTouch inputTouch = new UnityInputDetectorTouch();     

        
        if (detector != null)                                                                   
        {
            // Since Canceled has already returned, every phase reaching this point is one of the
            // four listed, so this test passes whether or not detectMove is set.
            if (detector.detectMove || isEndedTouch || isBeganTouch || isMoveTouch || isStationaryTouch)     
            {
                // A disabled detector still stops the ray but receives no events.
                if ((detector) && detector.enabled == true)                                 
                {
                    
                    inputTouch.fingerId = index;            
                    inputTouch.position = position;         
                    inputTouch.source = detector;           
                    inputTouch.worldPosition = raycastHit.point;
                    inputTouch.camera = hitCamera;          
                    inputTouch.ray = ray;                   
                    

                    bool notify = false;                    

                    if (isBeganTouch)
                    {
                        lastTouchedDetector = detector;     
                        if (detector.OnTouch != null)       
                            detector.OnTouch(inputTouch);
                    }
                    else if (isEndedTouch)
                    {
                        // A release counts as a tap only over the detector that received the
                        // Began. The record is cleared either way.
                        if (lastTouchedDetector == detector)      
                            notify = true;
                        lastTouchedDetector = null;               
                        if (detector.OnTouchRelease != null)      
                            detector.OnTouchRelease(inputTouch);
                    }
                    else if (isMoveTouch || isStationaryTouch)
                    {
                        // Stationary phases are delivered through OnTouchMove.
                        if (detector.OnTouchMove != null)   
                            detector.OnTouchMove(inputTouch);
                    }
                    

                    // DO THE TOUCH SEQUENCE CHECK
                    if (notify && detector.OnTouchAndRelease != null) 
                    {
                        detector.OnTouchAndRelease(inputTouch);
                    }
                }
            }
        }

        // Reuses the same inputTouch, so when a detector was hit the Anywhere handlers also see
        // its source, world point, camera and ray.
        if (isEndedTouch || isBeganTouch )     
        {
            inputTouch.fingerId = index;                
            inputTouch.position = position;             
            if (isBeganTouch)
            {
                if (OnTouchAnywhere != null)
                    OnTouchAnywhere(inputTouch);
            }
            else
            {
                if (OnTouchReleaseAnywhere != null)
                    OnTouchReleaseAnywhere(inputTouch);
            }
        }
        else                                                
        {
            // touch anywhere move
            inputTouch.fingerId = index;                    
            inputTouch.position = position;
            if (OnTouchMoveAnywhere != null)
                OnTouchMoveAnywhere(inputTouch);
        }
    }

    private void LateUpdate()
    {
        // Reopens processing for the next frame's first Update.
        processed = false;                                       
    }

    private void OnDestroy()
    {
        instances.Remove(this);                 
    }

    public static void EnableTouch()
    {
        Debug.Log("UnityInputDetectorBehaviour: enable touch");
        enableTouch = true;
    }

    /// <summary>
    /// Only stops new processing. Static handlers and lastTouchedDetector keep their current state.
    /// </summary>
    public static void DisableTouch()
    {
        Debug.Log("UnityInputDetectorBehaviour: disable touch");
        enableTouch = false;
    }
}

#endregion


#region Class UnityInputDetectorTouch 

/// <summary>
/// The data passed to every handler. Finger id and screen position are always set. Source,
/// worldPosition (the raycast hit point), camera and ray are set only when a detector was hit.
/// </summary>
public class UnityInputDetectorTouch
{
    public int fingerId;                                 
    public Vector2 position;                             
    public UnityInputDetectorBehaviour source;           
    public Vector3 worldPosition;                        
    public Camera camera;                                
    public Ray ray;                                     
}

#endregion
