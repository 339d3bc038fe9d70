/*
 * Animates the liquid in a cup. It fills the top bone at Start, lowers it while the straw is
 * drinking and hides the mesh once it is nearly empty. Each frame it ripples the mesh's vertices
 * by an amount that follows how far the cup moved recently, then rebuilds flat normals. The straw
 * drives it through StartDrinking, StopDrinking and IsDrinkFinished. The colour starts from the
 * cup's LiquidFoodInstance and is written to the material every frame.
 */
using UnityEngine;

public class JubangTableCupWater : MonoBehaviour
{
    public float res;
    private Vector3[] verticesOrg;
    private Vector3[] verticesBuffer;
    public Transform topBone;
    
    public float fill;
    public float WarmupTime = 1f;
    public float MaxWaveHeight = 1f;
    public float MaxTimeSpeed = 5f;

    private Vector3 orgP;
    private float topLen;
    private bool isDrinkStart = false;
    
    public float curHeight;
    
    private Material glassLiquidMat;
    private int waterColor;
    private Color currentColor;
    private Color colorTarget;
    private float t;
    private Mesh mesh;
    private MeshFilter mf;
    private int[] indices;
    private Vector3[] normals;
    
    public JubangTableCup jsCup;
    private Vector3 jsCupTempPos = Vector3.zero;
    private float magTemp = 0;
    private float mag = 0;
    
    private bool isFillingStart = false;
    
    private void Start()
    {
        // The sharedMesh is edited in place, so every renderer using that mesh sees the ripple;
        // OnDestroy writes the original vertices back.
        mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        verticesOrg = mesh.vertices;
        verticesBuffer = mesh.vertices;
        normals = mesh.normals;
        indices = mesh.GetIndices(0);

        isDrinkStart = false;
        orgP = topBone.localPosition;
        topLen = 0.07f;
        curHeight = 0f;


        glassLiquidMat = GetComponent<SkinnedMeshRenderer>().material;
        waterColor = Shader.PropertyToID("_Color");
        var instance = jsCup.Instance;
        currentColor = instance.GetColor();
        colorTarget = currentColor;
        jsCupTempPos = jsCup.transform.position;
        
        magTemp = 0f;
        // The liquid starts full, at height 1.
        curHeight = 1f;
        FillUp(curHeight);
        GetComponent<Renderer>().enabled = true;
    }

    private void FillUp(float top)
    {
        if(!isFillingStart)
        {
            isFillingStart = true;
        }
        
        // Height 0 maps to the bone's original x and scale 1.0, and height 1 maps to x -0.07
        // (topLen) and scale 1.43.
        float currentDistance = MathHelperDonut.Remap(top, 0, 1, orgP.x, -topLen);
            float scaleValue = MathHelperDonut.Remap(top, 0, 1, 1.0f, 1.43f);

            topBone.localPosition = new Vector3(currentDistance, topBone.localPosition.y, topBone.localPosition.z);
            topBone.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
    }

    private void GenerateInstance()
    {
        var instance = new LiquidFoodInstance(currentColor);
        Singleton<EumsikJojulja>.Instance.addTableLiquid(instance);
    }

    private void Update()
    {
        Vector3 jsCupTemp = jsCup.transform.position;
        // magTemp keeps the largest distance the cup has moved in one frame and decays by 0.95
        // each frame at the end of Update.
        Vector3 sub = jsCupTemp - jsCupTempPos;
        float mag = sub.magnitude;
        if (mag > magTemp)
        {
            magTemp = mag;
        }

        // While drinking, the target is 1.0, but the clamp caps it at 0.0008. At that cap the wave
        // height is MaxWaveHeight × 0.0008 × 2000 = 1.6 × MaxWaveHeight.
        this.mag = Mathf.Clamp(Mathf.Lerp(this.mag, !this.isDrinkStart ? magTemp : 1.0f , Time.deltaTime), 0f, 0.0008f);
        
        glassLiquidMat.SetColor(waterColor, currentColor);

        if (isDrinkStart)
        {
            if (curHeight > 0.001f)
            {
                // The liquid drains 0.3 per second, so a full cup empties in about 3.3 seconds of
                // drinking.
                curHeight -= 0.3f * Time.deltaTime;
                FillUp(curHeight);
            }
        }

        // This uses the same 0.05 threshold as IsDrinkFinished, so the liquid disappears just as
        // drinking is reported finished.
        if (curHeight < 0.05f)
        {
            GetComponent<SkinnedMeshRenderer>().enabled = false;
        }
        
        float jesselmanSpeed = 1;
        t = t + Time.deltaTime * (MaxTimeSpeed * jesselmanSpeed);
        float jesselmanWave = MaxWaveHeight * jesselmanSpeed * (this.mag * 2000);
        
        for (int i = 0; i < verticesOrg.Length; i++)
        {
            Vector3 modifiedVertex = verticesOrg[i];
            BoneWeight boneWeight = mesh.boneWeights[i];

            // Vertices whose first bone weight is above 0.001 are held still. Only vertices with
            // almost no first-bone weight ripple.
            float weight = boneWeight.weight1;
            if (weight > 0.001f)
            {
                weight = 0.0f;
            }
            else
            {
                weight = 1.0f;
            }

            // A sine along x and a cosine along z share the phase t, and res sets how many waves
            // fit across the mesh.
            modifiedVertex.y += Mathf.Sin(modifiedVertex.x * res + t) * jesselmanWave * weight;
            modifiedVertex.y += Mathf.Cos(modifiedVertex.z * res + t) * jesselmanWave * weight;
            verticesBuffer[i] = modifiedVertex;
        }
        
        mesh.vertices = verticesBuffer;
        
        // The indices are read three at a time as triangles, and each vertex gets its triangle's
        // face normal. A vertex shared by several triangles keeps the normal of the last one.
        for (int j = 0; j < indices.Length; j += 3)
        {
            int index1 = indices[j];
            int index2 = indices[j + 1];
            int index3 = indices[j + 2];
            Vector3 v1 = verticesBuffer[index1];
            Vector3 instance2 = Vector3.Cross(verticesBuffer[index2] - v1, verticesBuffer[index3] - v1).normalized;
            normals[index1] = instance2;
            normals[index2] = instance2;
            normals[index3] = instance2;
        }
        
        mesh.normals = normals;
        
        jsCupTempPos = jsCup.transform.position;
        magTemp *= 0.95f;
    }

    private void OnDestroy()
    {
        mesh.vertices = verticesOrg;
    }

    /// <summary>
    /// This sets the colour at once, with no blending toward the target, the same as SetColor.
    /// </summary>
    public void UpdateColor(Color currentColor)
    {
        colorTarget = currentColor;
        this.currentColor = colorTarget;
    }

    public Color GetColor()
    {
        return currentColor;
    }

    public void SetColor(Color color)
    {
        currentColor = color;
        colorTarget = color;
    }

    public void StartDrinking()
    {
        isDrinkStart = true;
    }

    public void StopDrinking()
    {
        isDrinkStart = false;
    }

    public bool IsDrinkFinished()
    {
        return curHeight < 0.05f;
    }
}
