/*
 * Animates a skinned liquid mesh that fills, drains and ripples, and tracks its color. Filling and
 * draining move and scale topBone from curHeight, which Update raises while isFillStart is set and
 * lowers while isFillEmptyStart is set; FillUp and FillDown clear those flags at their end points.
 * Each frame, Update also offsets the vertices with little bone weight by sine and cosine waves,
 * rebuilds flat normals and eases currentColor toward colorTarget. Refill, called from Start with
 * GlazingController's color, resets through InitFilling and starts a fill.
 */
using UnityEngine;

public class GlazingLiquid : MonoBehaviour
{
    public Transform KeyTransform;
    public float res;
    /// <summary>
    /// Original vertices and a working buffer: Update writes waves into the buffer, and OnDestroy
    /// restores the originals.
    /// </summary>
    private Vector3[] verticesOrg;
    private Vector3[] verticesBuffer;
    //Below are the variables needed for waves
    public float MaxWaveHeight = 1f;
    public float MaxTimeSpeed = 5f;

    public Transform topBone;
    public float fill;

    Vector3 orgP;
    float topLen;
    bool isFillStart;
    bool isFillEmptyStart;
    float curHeight;

    Material glassLiquidMat;
    int waterColor;
    Color currentColor, colorTarget;
    LiquidStream stream;

    float t;

    Mesh mesh;
    MeshFilter mf;
    int[] indices;
    Vector3[] normals;

    private float magTemp;
    private float mag;
    private bool isFillingStart;
    private bool isFillingEmptyStart;

    private bool isFirstFilling = false;

    float fillingTime = 0f;
    public float topScale;

    public bool tst;

    void Start()
    {
        // The shared mesh is edited in place, so the vertex changes made in Update persist until
        // OnDestroy puts the cached originals back.
        mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        verticesOrg = mesh.vertices;
        verticesBuffer = mesh.vertices;

        normals = mesh.normals;
        indices = mesh.GetIndices(0);

        isFillStart = false;

        orgP = topBone.localPosition;
        topLen = 0.05f;

        curHeight = 0f;

        glassLiquidMat = transform.GetComponent<Renderer>().material;
        waterColor = Shader.PropertyToID("_Color");
        currentColor = glassLiquidMat.color;
        colorTarget = glassLiquidMat.color;

        GetComponent<Renderer>().enabled = false;

        stream = Singleton<LiquidStream>.Instance;

        magTemp = 0f;

        Refill(Singleton<GlazingController>.Instance.curColor);
    }

    void FillUp(float top)
    {
        if (isFillingStart == false)
        {
            isFillingStart = true;
        }

        // As top goes from 0 to 1, the bone X moves from its start to -topLen and its scale from 1
        // to topScale. Filling stops past 0.9, so at 1.3 per second a fill from empty takes about
        // 0.7 seconds.
        float topBoneP = MathHelperDonut.Remap(top, 0f, 1f, orgP.x, -topLen);
        float topBoneS = MathHelperDonut.Remap(top, 0f, 1f, 1f, topScale);

        topBone.localPosition = new Vector3(topBoneP, topBone.localPosition.y, topBone.localPosition.z);
        topBone.localScale = new Vector3(topBoneS, topBoneS, topBoneS);

        if (top > 0.9f)
        {
            StopFilling();
        }
    }
    
    void FillDown(float top)
    {
        float topBoneP = MathHelperDonut.Remap(top, 1f, 0f, -topLen, 0f);
        float topBoneS = MathHelperDonut.Remap(top, 1f, 0f, topScale, 1f);

        topBone.localPosition = new Vector3(topBoneP, topBone.localPosition.y, topBone.localPosition.z);
        topBone.localScale = new Vector3(topBoneS, topBoneS, topBoneS);

        // Draining ends only once top drops below 0.
        if (top <0f)
        {
            StopEmptyFilling();
        }
    }

    void GenerateInstance(LiquidFoodInstance liquidFoodInstance)
    {
        // Keeps at most two table liquids; when two are already present, nothing is added.
        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count < 2)
        {
            Singleton<EumsikJojulja>.Instance.addTableLiquid(liquidFoodInstance);
        }
    }

    internal void RootAddSpiceSplat(Color32 color)
    {
        float amount = 0.05f;
        Color tempColor = color;
        tempColor.a = colorTarget.a;
        // Each call moves the target 5% toward the new color and keeps the target's alpha.
        colorTarget = Color.Lerp(colorTarget, tempColor, amount);
    }

    void Update()
    {
        float dist = 0;
        if (dist > magTemp)
        {
            magTemp = dist;
        }
        // While filling, mag eases toward 1, and otherwise toward magTemp, but it is clamped to
        // 0..0.005, so waveHeight is at most 10 times MaxWaveHeight.
        mag = Mathf.Clamp(Mathf.Lerp(mag, !isFillStart ? magTemp : 1f, Time.deltaTime), 0, 0.005f);
        if (isFillStart && curHeight < 1)
        {
            curHeight += 1.3f * Time.deltaTime;
            FillUp(curHeight);
        }

        // The drain stops at (4 - donutCounter) / 4, so with 1 it stops at or just under 0.75. At
        // 4 the threshold is 0, curHeight goes negative, and FillDown calls StopEmptyFilling,
        // which then resets through InitFilling.
        if (isFillEmptyStart && curHeight > (4f - Singleton<TuigimgiController>.Instance.donutCounter) / 4f)
        {
            curHeight -= 1 * Time.deltaTime;
            FillDown(curHeight);
        }
        float ws = 1f;
        t += Time.deltaTime * (MaxTimeSpeed * ws);
        float waveHeight = MaxWaveHeight * ws * (mag * 2000f);

        for (int i = 0; i < verticesOrg.Length; i++)
        {
            Vector3 waterP = verticesOrg[i];
            BoneWeight b = mesh.boneWeights[i];
            float bf = b.weight1;

            // Vertices whose weight1 is above 0.001 stay still; only the others get waves.
            if (bf > 0.001f)
                bf = 0f;
            else
                bf = 1f;

            waterP.y += Mathf.Sin(waterP.x * res + t) * waveHeight * 1f * bf;
            waterP.y += Mathf.Cos(waterP.z * res + t) * waveHeight * 1f * bf;
            verticesBuffer[i] = waterP;
        }
        mesh.vertices = verticesBuffer;

        // Flat normals: each triangle writes its face normal to its three vertices, so a vertex
        // shared by several triangles keeps the last one written.
        for (int i = 0; i < indices.Length; i += 3)
        {
            var i1 = indices[i];
            var i2 = indices[i + 1];
            var i3 = indices[i + 2];
            var p1 = verticesBuffer[i1];

            var normal =
                Vector3.Cross(verticesBuffer[i2] - p1, verticesBuffer[i3] - p1)
                .normalized;

            normals[i1] = normal;
            normals[i2] = normal;
            normals[i3] = normal;
        }

        mesh.normals = normals;

        magTemp *= 0.95f;

        currentColor = Color.Lerp(currentColor, colorTarget, Time.deltaTime);

        // The color is pushed only when exactly one table liquid exists.
        if(Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count == 1)
        {
            Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].SetColor(currentColor);
        }
    }

    void OnDestroy()
    {
        mesh.vertices = verticesOrg;
    }

    public void UpdateColor(Color currentColor)
    {
        colorTarget = currentColor;
    }

    public Color GetColor()
    {
        return currentColor;
    }

    public void StartFilling()
    {
        GetComponent<Renderer>().enabled = true;
        
        if (!isFirstFilling)
        {
            isFirstFilling = true;
        }
        isFillStart = true;
    }

    public void StopFilling()
    {
        isFillStart = false;
        fillingTime = 0f;
    }

    public void StopEmptyFilling()
    {
        isFillEmptyStart = false;

        if(Singleton<TuigimgiController>.Instance.donutCounter==4)
        {
            InitFilling();
        }
    }

    public void StartEmptyFilling()
    {
        isFillEmptyStart = true;
    }

    public void InitFilling()
    {
        // Clears every table liquid, puts the bone X back, hides the renderer and sets curHeight
        // to 0.
        Singleton<EumsikJojulja>.Instance.tableLiquidFood.Clear();

        topBone.localPosition = new Vector3(orgP.x, topBone.localPosition.y, topBone.localPosition.z);
        GetComponent<Renderer>().enabled = false;

        isFirstFilling = false;

        curHeight = 0;
    }

    public void Refill(Color color)
    {
        // Resets, restarts the fill, then sets the material color directly.
        InitFilling();
        StartFilling();

        glassLiquidMat.color = color;
    }

    public bool IsFilling()
    {
        return isFillStart;
    }

    public bool IsFilled()
    {
        // True as soon as any filling has raised curHeight above 0.
        return curHeight > 0f;
    }
}
