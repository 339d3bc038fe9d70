/*
 * Drives a candy dispenser with a joystick. A press on JoyStickCollider starts tracking, and
 * dragging down tilts the stick from 0 toward 90 degrees. Each time the tilt passes 85 degrees,
 * ten candies drop at spawnPoint into TopingController's candy holder, and the latch resets once
 * the stick is back under 3 degrees. ChangePack swaps the candy blueprint, colors and pack
 * texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopingMachine : MonoBehaviour
{
    MTouch touch = null;

    public Collider ButtonCollider;

    public GameObject joyStick;
    public GameObject joyStickHeader;

    /// <summary>
    /// Current stick pitch in degrees. While untouched it eases toward JoyStickTargetRot.
    /// </summary>
    float JoyStickRot;
    float JoyStickTargetRot;
    Quaternion JoyStickOriginRot;
    private float joyStickLen = 25f;

    public Collider JoyStickCollider;

    float touchDeltaDist;
    MTouch joystickTouch = null;
    Vector2 firstPrePos;
    Vector2 prePos;

    /// <summary>
    /// True while the latest drag step moves down the screen.
    /// </summary>
    public bool isRotaing = false;

    // geometry rotate
    bool isRotGeoMoved = false;

    public Transform rayPoint;
    public Transform spawnPoint;

    public List<Color> colorList;
    public EumsikBoksa spawnBluePrint;
    public GameObject topPackObj;
    public GameObject bottomPackObj;

    public Collider packCol;

    void Start()
    {
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);

        JoyStickOriginRot = joyStick.transform.localRotation;
    }

    /// <summary>
    /// Only one joystick touch is tracked at a time; its release frees the slot for the next press.
    /// </summary>
    void OnTouch(List<MTouch> touches)
    {
        if (joystickTouch == null)
        {
            joystickTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, JoyStickTouchFilter);

            if (joystickTouch != null)
            {
                firstPrePos = joystickTouch.Position;
            }
        }
        else
        {
            if (joystickTouch.State == MTouchState.Release)
            {
                joystickTouch = null;
            }
            else
            {
                return;
            }
        }
    }

    void OnDestroy()
    {
        Debug.Log("destroy");
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }
    }

    void Update()
    {
        if (joystickTouch == null)
        {
            JoyStickRot = Mathf.Lerp(JoyStickRot, JoyStickTargetRot, Time.deltaTime * 5f);
        }
        else
        {
            if (joystickTouch.State == MTouchState.Hold)
            {
                Vector2 joySpinePoint = Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStickHeader.transform.position);

                // The delta is the vertical drag measured from where the press began, scaled by 1.5.
                touchDeltaDist = (joystickTouch.Position.y - firstPrePos.y) * 1.5f;
                Vector2 joyDir = (joystickTouch.Position - prePos).normalized;
                // Deltas from -300 to -500 map onto 0 to 90 degrees. Since the delta is scaled by
                // 1.5, tilting starts after a 200-pixel downward drag and reaches full tilt at
                // about 333 pixels.
                float tempRot = MathHelperDonut.Remap(touchDeltaDist, -300f, -500f, 0f, 90f);
                JoyStickRot = tempRot;

                if (joyDir.y < 0)
                {
                    isRotaing = true;
                }
                else
                {
                    isRotaing = false;
                }

                prePos = joystickTouch.Position;
            }
        }
        
        // Out-of-range pitch is snapped just inside, to 1 or 89 degrees.
        if (JoyStickRot < 0)
        {
            JoyStickRot = 1f;
        }
        if (JoyStickRot > 90f)
        {
            JoyStickRot = 89f;
        }

        // Spawns once per push past 85 degrees; the stick must come back under 3 degrees before it
        // can spawn again.
        if (JoyStickRot > 85f && isRotGeoMoved == false)
        {
            SpawnCandy();
            isRotGeoMoved = true;
        }
        
        if (JoyStickRot < 3f)
        {
            isRotGeoMoved = false;
        }

        joyStick.transform.localRotation = Quaternion.Euler(JoyStickRot, JoyStickOriginRot.eulerAngles.y, JoyStickOriginRot.eulerAngles.z);
    }
    
    void SpawnCandy()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.candyFalling, 1f);

        // Each of the ten candies gets a random color from colorList and is marked sliced. It is
        // put on layer 13 with collisions and a DecoColliderDetection, parented to candyHolder,
        // and removed from tableFood.
        for (int i = 0; i < 10; i++)
        {
            Vector3 v = spawnPoint.transform.position;
            EumsikGakChae curInst = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(spawnBluePrint);
            curInst.frontMaterial.SetColor("_Color", colorList[(int)Random.RandomRange(0f, colorList.Count - 1f)]);
            curInst.Sliced = true;
            MTouch touch = null;
            Singleton<EumsikJojulja>.Instance.CreateFood(curInst, touch, v, Quaternion.Euler(0, 0, 0), true, false, 10);
            curInst.Object.gameObject.layer = 13;
            curInst.Object.GetComponent<Rigidbody>().detectCollisions = true;
            curInst.Object.gameObject.AddComponent<DecoColliderDetection>();
            curInst.Object.transform.SetParent(Singleton<TopingController>.Instance.candyHolder);
            curInst.isDecoCandy = true;
            Singleton<EumsikJojulja>.Instance.tableFood.Remove(curInst);
        }
    }

    bool ButtonTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return ButtonCollider.Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    bool JoyStickTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return JoyStickCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    /// <summary>
    /// The texture goes on each renderer's material instance. Later SpawnCandy calls use the new
    /// blueprint and colors.
    /// </summary>
    public void ChangePack(EumsikBoksa Boksa, List<Color> Color, Texture Tex)
    {
        spawnBluePrint = Boksa;
        colorList = Color;
        topPackObj.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Tex);
        bottomPackObj.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Tex);
    }
}
