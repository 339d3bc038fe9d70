/*
 * Turns one press-and-release touch into a slicing stroke across the food on the table. Start
 * registers OnTouch with the touch system at LAST priority. When an auto-import food index is set,
 * Start also spawns that tray food and, a frame later, moves the table food to the spawn point.
 * OnTouch claims a free pressed touch. Update records the world and screen point on press and
 * again on release, then calls OnTouchRelease, which hit-tests the screen line and splits each
 * food it hits. The touch field and both endpoints are shared state, and every release clears
 * them, so a zero endpoint means "not recorded".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CalJojulja : MonoBehaviour
{
    private MTouch touch;
    public Transform SwishEffect;
    private Vector3 lastTouchP;
    private float lastCutTime;
    private EumsikJojulja EumsikJojulja;
    bool validData;
    private float timeAtTouch;
    private bool playedFastCut;
    private float lastFastCutTime;
    public Transform domaTransform;
    private Vector3 testP;
    public int MinParticlesOnSlice = 1;
    public int MaxParticlesOnSlice = 4;
    private bool foodSound = true;
    private float swishPitchLerp = 1f;
    public GameObject mySp;

    Vector3 firstTouch;
    Vector3 secondTouch;
    Vector3 firstScreenTouch;
    Vector3 secondScreenTouch;

    public ParticleSystem limitParticle;

   

    // Use this for initialization
    void Start()
    {
        // OnDestroy removes this same delegate, so the touch system keeps no callback into a
        // destroyed component.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.LAST);
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;

        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }
    }

    void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
    }


    public void OnTouch(List<MTouch> touches)
    {
        // Only one touch is tracked at a time, and later presses are ignored until the release
        // path sets touch back to null.
        if (touch != null)
            return;

        foreach(MTouch t in touches)
        {
            if(t.State == MTouchState.Press && !t.Used)
            {
                touch = t;
                break;
            }
        }

        if (touch == null)
            return;


        timeAtTouch = Time.time;
        // Setting Used stops this loop, and any other handler that checks Used, from claiming the
        // same touch as a free press.
        touch.Used = true;
        // These values are reset for each new stroke so nothing from the last touch carries over.
        lastTouchP = Vector3.zero;
        validData = false;
    }


    public void OnTouchRelease()
    {
        if (touch == null)
            return;

        if (touch.State != MTouchState.Release)
            return;

        // With more than five foods on the table, for example six, the stroke is thrown away and
        // only the limit particle plays.
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 5)
        {
            StartCoroutine(LimitFood());
            touch = null;
            firstTouch = Vector3.zero;
            secondTouch = Vector3.zero;
            return;
        }

        // A zero vector stands for an endpoint that was never recorded, so a stroke is only
        // processed when both ends were set.
        if (secondTouch != Vector3.zero && firstTouch != Vector3.zero)
        {
            Vector3 dir = firstTouch - secondTouch;
            float length = dir.magnitude;
            validData = !(firstTouch == secondTouch);


            if (validData && length != 0)
            {
                // Strokes of 0.05 world units or less are ignored. For example, 0.03 slices
                // nothing, while 0.06 goes on to the hit test.
                if (length > 0.05f)
                {
                    // The ray starts at the release point and points back toward the press point.
                    // Ray normalizes its direction, so origin plus direction lies one unit along
                    // the stroke.
                    Ray ray = new Ray(secondTouch, dir);
                    // Which foods are cut is decided from the screen positions. The world points
                    // only supply the points passed to Split.
                    var lstHit = EumsikJojulja.HitTestLine(firstScreenTouch, secondScreenTouch);
                    // A null or empty hit list slices nothing; the touch and endpoints are still
                    // cleared below.
                    if (lstHit != null && lstHit.Count > 0)
                    foreach (EumsikMulchae block in lstHit)
                    {
                        SliceFoodGameObject(block, ray.origin, ray.origin + ray.direction);
                        // The cut particle is raised 0.01 above the block and tinted with the
                        // summed liquid colour of all table food.
                        Singleton<ParticleHub>.Instance.FireEffect(ref Singleton<ParticleHub>.Instance.domaCutparticle, block.transform.position + new Vector3(0, 0.01f, 0), CalculateColor());
                        
                    }

                }
            }
            else
            {
                validData = !(firstTouch == secondTouch);
            }
        }


        touch = null;
        firstTouch = Vector3.zero;
        secondTouch = Vector3.zero;
    }


    Color CalculateColor()
    {
        // Starts from black and adds each food's liquid colour, so components can pass 1. For
        // example, two pure reds give r = 2. An empty table returns black.
        Color color = Color.black;
        if(Singleton<EumsikJojulja>.Instance.tableFood.Count != 0)
        {
            foreach (var containLiquid in Singleton<EumsikJojulja>.Instance.tableFood)
                color += containLiquid.GetLiquidColor();
        }
        
        return color;
    }







    void SliceFoodGameObject(EumsikMulchae fgo, Vector3 start, Vector3 end)
    {
        // Operator precedence divides only end by 2. With start at the origin and end at (0,0,1),
        // center is (0,0,0.5).
        Vector3 center = start + end / 2.0f;
        var inst = fgo.Instance;

        Singleton<EumsikJojulja>.Instance.Split(inst, start, center, end);
    }


    void Update()
    {

        if (touch == null)
            return;

        if (touch.State == MTouchState.Press)
        {
            // On press, the point at depth 0.53 on the camera plane becomes the first endpoint.
            // The raw screen position is kept alongside it for the hit test.
            firstTouch = touch.ScreenPositionAtDepthOnCameraPlane(0.53f);
            
            firstScreenTouch = touch.Position;
        
        }
        if (touch.State == MTouchState.Release)
        {
            // On release, the second endpoint is recorded first, because OnTouchRelease reads both
            // ends and then clears the touch.
            secondTouch = touch.ScreenPositionAtDepthOnCameraPlane(0.53f);

            secondScreenTouch = touch.Position;

            OnTouchRelease();
            
            return;
        }
       
        if (touch.State == MTouchState.Release)
            return;
        
        if (touch.State == MTouchState.Press)
            return;

        if (touch.State != MTouchState.Hold)
            return;

        // While held, the code only draws a debug line from the press point to the current point.
        // Cutting happens on release alone.
        if(firstTouch == Vector3.zero)
            return;



        Vector3 second = touch.ScreenPositionAtDepthOnCameraPlane(0.53f);
        Vector3 first = firstTouch;

        Vector3 dir = second - first;
        Debug.DrawLine(first, first + dir);

        return;
    }

    IEnumerator SpawnFoodCo()
    {
       // Waits until the end of the frame before touching the table food, then releases each
       // item's drag and moves it to the tool's spawn position.
       yield return new WaitForEndOfFrame();
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
        {
           foreach(EumsikGakChae curInst in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                
                    curInst.Object.drag.ReleaseTouch();
                    curInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
                
            }
        }

        yield return null;
    }

    IEnumerator LimitFood()
    {
        // Shows the limit particle for one second, then stops it.
        limitParticle.Play();
        yield return new WaitForSeconds(1f);
        limitParticle.Stop();
        yield return null;
    }
}
