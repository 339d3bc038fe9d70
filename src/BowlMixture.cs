/*
 * Animates the liquid in a mixing bowl and tracks how full it is. While filling is on, each frame
 * raises the fill through the top bone. Each frame also eases the shown color toward colorTarget
 * and pushes it to a lone table liquid food. The shared mesh is rippled with sine and cosine waves
 * whose height follows how much the bowl moved, after which flat normals are rebuilt and the
 * parent is spun. StartFilling, StopFilling and InitFilling switch the fill state that Update,
 * IsFilling and IsFilled read.
 */
using System;
using UnityEngine;

public class BowlMixture : Singleton<BowlMixture>
{
    #region Variables

    public Transform KeyTransform;
    public float res;
    Vector3[] verticesOrg;
    Vector3[] verticesBuffer;
    public Transform topBone;
    public float fill;
    Vector3 orgP;
    public float topLen;
    bool isFillStart;
    public float curHeight;
    Material glassLiquidMat;
    int waterColor;
    Color currentColor;
    Color colorTarget;
    LiquidStream stream;
    float t;
    public float MaxWaveHeight = 1f;
    public float MaxTimeSpeed = 5;
    Mesh mesh;
    MeshFilter mf;
    int[] indices;
    Vector3[] normals;
    public MixerBowlController bowl;
    Vector3 bowlTempPos;
    float magTemp;
    float mag;
    bool isFillingStart;
    bool isFirstFilling;
    float targetRotateVal;
    float curRotateVal;

    #endregion

    #region Methods

    /// <summary>
    /// Caches the shared mesh data that Update rewrites and keeps the liquid hidden until
    /// StartFilling.
    /// </summary>
    void Start()
    {
        mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        verticesOrg = mesh.vertices;
        // Separate buffer so wave offsets are always applied to the untouched verticesOrg and
        // never pile up.
        verticesBuffer = mesh.vertices;
        normals = mesh.normals;
        indices = mesh.GetIndices(0);
        isFillStart = false;
        orgP = topBone.localPosition;
        curHeight = 0;
        glassLiquidMat = this.gameObject.transform.GetComponent<Renderer>().material;
        waterColor = Shader.PropertyToID("_Color");
        currentColor = glassLiquidMat.color;
        colorTarget = glassLiquidMat.color;
        GetComponent<Renderer>().enabled = false;
        stream = Singleton<LiquidStream>.Instance;
        bowlTempPos = bowl.transform.position;
        magTemp = 0;
    }

    void FillUp(float top)
    {
        if (!isFillingStart)
        {
            isFillingStart = true;
        }
        // Maps fill 0..1 to orgP.x..topLen and writes it into the bone's local x; with orgP.x 0
        // and topLen 2, a fill of 0.5 gives 1.
        float hei = MathHelperDonut.Remap(top, 0, 1, orgP.x, topLen);
        topBone.localPosition = new Vector3(hei, topBone.localPosition.y, topBone.localPosition.z);
    }

    void GenerateInstance(LiquidFoodInstance liquidFoodInstance)
    {
        // Adds the instance only while fewer than two table liquids exist.
        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count < 2)
        {
            Singleton<EumsikJojulja>.Instance.addTableLiquid(liquidFoodInstance);
        }
    }

    /// <summary>
    /// Moves the target color 5% toward the given color, keeping the target's alpha; a white target
    /// with pure red gives (1, 0.95, 0.95).
    /// </summary>
    internal void RootAddSpiceSplat(Color32 color)
    {
        float t = 0.05f;
        Color t2 = color;
        t2.a = colorTarget.a;
        colorTarget = Color.Lerp(colorTarget, t2, t);
    }

    void Update()
    {
        var curPos = bowl.transform.position;
        Vector3 diff = curPos - bowlTempPos;

        var mTemp = diff.magnitude;
        // magTemp keeps the largest recent per-frame bowl move; it decays by 5% each frame further
        // down.
        if (mTemp > magTemp)
        {
            magTemp = mTemp;
        }
        // mag eases toward that peak, or toward 1 while filling, and is capped at 0.005, which
        // bounds tempRes at 10 × MaxWaveHeight.
        mag = Mathf.Clamp(Mathf.Lerp(mag, !isFillStart ? magTemp : 1.0f, Time.deltaTime), 0, 0.005f);

        if (isFillStart && curHeight < 1f)
        {
            // At 0.2 per second the fill goes from empty to full in about 5 seconds.
            curHeight += 0.2f * Time.deltaTime;
            FillUp(curHeight);
        }

        currentColor = Color.Lerp(currentColor, colorTarget, 1.0f * Time.deltaTime);
        glassLiquidMat.SetColor(waterColor, currentColor);

        var tempMaxWaveHeight = 1f;
        t += Time.deltaTime * (MaxTimeSpeed * tempMaxWaveHeight);
        var tempRes = MaxWaveHeight * tempMaxWaveHeight * (mag * 2000f);
        for (int i = 0; i < verticesOrg.Length; i++)
        {
            Vector3 vertex = verticesOrg[i];
            // Each vertex gets a sine along x and a cosine along z, so it moves at most twice
            // tempRes from its rest height.
            vertex.y += Mathf.Sin((vertex.x * res) + (t)) * tempRes * 1f;
            vertex.y += Mathf.Cos((vertex.z * res) + (t)) * tempRes * 1f;
            verticesBuffer[i] = vertex;
        }
        mesh.vertices = verticesBuffer;

        // Reads submesh 0 as triangles; each triangle writes its face normal to its three
        // vertices, so a shared vertex keeps the normal of the last triangle that uses it.
        for (int i = 0; i < indices.Length; i += 3)
        {
            int i0 = indices[i + 0];
            int i1 = indices[i + 1];
            int i2 = indices[i + 2];

            Vector3 v0 = verticesBuffer[i0];
            Vector3 normal = Vector3.Cross(verticesBuffer[i1] - v0, verticesBuffer[i2] - v0).normalized;
            normals[i0] = normal;
            normals[i1] = normal;
            normals[i2] = normal;
        }
        mesh.normals = normals;

        bowlTempPos = bowl.transform.position;

        magTemp *= 0.95f;

        // Color is pushed only when exactly one table liquid exists.
        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count == 1)
        {
            Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].SetColor(currentColor);
        }

        curRotateVal = Mathf.Lerp(curRotateVal, Singleton<MeltingJojulja>.Instance.rotateVal, Time.deltaTime * 3.0f);

        // Rotates by curRotateVal degrees every frame, so spin speed depends on frame rate.
        transform.parent.Rotate(new Vector3(0, curRotateVal, 0));
    }

    void OnDestroy()
    {
        // Restores the shared mesh vertices, which Update changes in place.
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
        // The first start after InitFilling resets both colors to white.
        if (!isFirstFilling)
        {
            isFirstFilling = true;
            currentColor = Color.white;
            colorTarget = Color.white;
        }
        isFillStart = true;
    }

    public void StopFilling()
    {
        isFillStart = false;
    }


    public void InitFilling()
    {
        // Also clears the table liquid and food lists, hides the liquid and makes the next
        // StartFilling reset the color.
        Singleton<EumsikJojulja>.Instance.tableLiquidFood.Clear();
        Singleton<EumsikJojulja>.Instance.tableFood.Clear();
        // Bone x returns to orgP.x, where FillUp starts.
        topBone.localPosition = new Vector3(orgP.x, topBone.localPosition.y, topBone.localPosition.z);
        GetComponent<Renderer>().enabled = false;
        isFirstFilling = false;
        curHeight = 0;
    }

    public bool IsFilling()
    {
        return isFillStart;
    }

    public bool IsFilled()
    {
        // True after any filling frame until InitFilling, even once filling has stopped.
        return curHeight > 0;
    }

    #endregion
}
