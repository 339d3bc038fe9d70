/*
 * Drives the liquid mesh inside a cup. Start caches the top bone's rest position, the renderer's
 * material and its colour, and hides the renderer. FillUp moves the top bone along local x and
 * grows its scale as the fill level rises. UpdateColor and GetColor store and return the current
 * liquid colour.
 */
using UnityEngine;

public class JubangPlateCupWater : MonoBehaviour
{
    public Transform KeyTransform;
    public float res;
    private Vector3[] verticesOrg;
    private Vector3[] verticesBuffer;
    public Transform topBone;
    public float fill;

    private Vector3 orgP;
    private float topLen;

    bool isFillStart;

    private float curHeight;

    Material glassLiquidMat;
    int waterColor;
    private Color currentColor;
    private Color colorTarget;

    LiquidStream stream;
    float t;

    private int[] indices;

    private void Start()
    {
        isFillStart = false;
        orgP = topBone.localPosition;
        topLen = 0.07f;
        curHeight = 0f;
        glassLiquidMat = transform.GetComponent<Renderer>().material;
        waterColor = Shader.PropertyToID("_Color");
        currentColor = glassLiquidMat.color;
        colorTarget = glassLiquidMat.color;
        // The liquid renderer starts hidden.
        GetComponent<Renderer>().enabled = false;    // water cup hides it.
        stream = Singleton<LiquidStream>.Instance;

        magTemp = 0.0f;
    }

    Vector3 jsCupTempPos;
    float magTemp;
    float mag = 0f;
    private bool isFillingStart = false;
    void FillUp(float top)
    {
        if (!isFillingStart)
        {
            isFillingStart = true;
        }

        // With top at 0.5 the bone's x lands halfway between its rest x and -0.07, and its uniform
        // scale is 1.215 (halfway from 1 to 1.43).
        float JSScale = MathHelperDonut.Remap(top, 0f, 1f, orgP.x, -topLen);
        float cupScale = MathHelperDonut.Remap(top, 0f, 1f, 1f, 1.43f);

        topBone.localPosition = new Vector3(JSScale, topBone.localPosition.y, topBone.localPosition.z);
        topBone.localScale = new Vector3(cupScale, cupScale, cupScale);
    }

    private void GenerateInstance(LiquidFoodInstance liquidFoodInstance)
    {
        // Hands the liquid instance to EumsikJojulja's table liquids.
        Singleton<EumsikJojulja>.Instance.addTableLiquid(liquidFoodInstance);
    }

    void Update()
    {
    }

    private void OnDestroy()
    {
    }

    public void UpdateColor(Color currentColor)
    {
        colorTarget = currentColor;
        // Both target and current colour are set at once, so GetColor returns the new colour
        // immediately.
        this.currentColor = currentColor;
    }

    public Color GetColor()
    {
        return currentColor;
    }
}
