/*
 * Animates a liquid surface. Each frame it ripples the shared skinned mesh's vertices with waves
 * whose height follows the mixer bowl's movement, rebuilds flat normals, and eases the colour
 * toward a target. Colour targets come from UpdateColor and RootAddSpiceSplat. The eased colour is
 * pushed to the table liquid when exactly one exists. Start caches the rest vertices, which
 * OnDestroy writes back.
 */
using UnityEngine;

public class MilkWater : Singleton<MilkWater>
{

    public float MaxWaveHeight = 1f;
    public float MaxTimeSpeed = 5;
    public Transform KeyTransform;
    public float res;
    private Vector3[] verticesOrg;
    private Vector3[] verticesBuffer;
    public Transform topBone;
    public float fill;
    private Vector3 orgP;
    private float topLen;
    private bool isFillStart = false;
    private float curHeight;
    private Material glassLiquidMat;
    private int waterColor;
    private Color currentColor;
    private Color colorTarget;
    private float t = 0.0f;
    Mesh mesh;
    MeshFilter mf;
    int[] indices;
    Vector3[] normals;
    float magTemp = 0;
    private float mag = 0;
    private bool isFillingStart = false;
    private bool isFirstFilling = false;
    Vector3 bowlTempPos;
    public Color color;
    private LiquidFoodInstance Instance;

    void Start() {
        // sharedMesh is the mesh asset itself, so the wave edits reach every renderer using it
        // until OnDestroy restores the vertices.
        mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        verticesOrg = mesh.vertices;
        verticesBuffer = mesh.vertices;
        normals = mesh.normals;
        indices = mesh.GetIndices(0);
        isFillStart = false;
        orgP = topBone.localPosition;
        topLen = 0.07f;
        curHeight = 0f;
        glassLiquidMat = transform.GetComponent<Renderer>().material;
        waterColor = Shader.PropertyToID("_Color");
        currentColor = color;
        colorTarget = color;
        magTemp = 0;
    }

    public LiquidFoodInstance GenerateInstance()
    {
        Instance = new LiquidFoodInstance(color);
        return Instance;
    }

    void FillUp(float top) {

    }

    internal void RootAddSpiceSplat(Color32 color)
    {
        // Moves the target 5% toward the splat colour, keeping the target's alpha; a red target
        // hit by blue becomes (0.95, 0, 0.05).
        float lerpAmount = 0.05F;
        Color color2 = color;
        color2.a = colorTarget.a;
        colorTarget = Color.Lerp(colorTarget, color2, lerpAmount);

    }

    void Update() {

        Vector3 currentMixerPos = Singleton<MixerController>.Instance.mxBowl.transform.position;
        Vector3 deltaPos = currentMixerPos - bowlTempPos;
        float mag = deltaPos.magnitude;

        // magTemp keeps the largest per-frame bowl movement seen so far and decays 5% per frame at
        // the end of Update.
        if(mag > magTemp) {
            magTemp = mag;
            
        }
        if (Singleton<MixerController>.Instance != null) {

            // Eases toward that peak, or toward 0.1 while the mixer is filling, then clamps to
            // 0..0.001, so filling quickly pins it at the cap.
            this.mag = Mathf.Clamp(Mathf.Lerp(this.mag, (!Singleton<MixerController>.Instance.liquidFilling) ? magTemp : 0.1f, Time.deltaTime), 0, 0.001f);
        }

            float speed = 1f;

            t += Time.deltaTime * (MaxTimeSpeed * speed);
            // Scaling mag by 2000 means that at the 0.001 cap, height equals twice MaxWaveHeight;
            // the sine on x and cosine on z each add up to height.
            float height = MaxWaveHeight * speed * (this.mag * 2000.0f);

            for (int i = 0; i < verticesOrg.Length; i++)
            {
                Vector3 vertex = verticesOrg[i];

                BoneWeight boneWeight = mesh.boneWeights[i];
                float boneWeightBIT = boneWeight.weight1;
                // Vertices with a second bone weight above 0.001 keep their rest height; only
                // vertices without second-bone influence wave.
                if (boneWeightBIT > 0.001f)
                {
                    boneWeightBIT = 0;
                }
                else
                {
                    boneWeightBIT = 1;
                }

                vertex.y += Mathf.Sin(vertex.x * res + t) * height * boneWeightBIT;
                vertex.y += Mathf.Cos(vertex.z * res + t) * height * boneWeightBIT;

                verticesBuffer[i] = vertex;
            
            }
            mesh.vertices = verticesBuffer;



            // Flat normals per triangle; a vertex shared by several triangles keeps the normal of
            // the last one in the index list.
            for (int i = 0; i < indices.Length; i += 3)
            {
                int id0 = indices[i + 0];
                int id1 = indices[i + 1];
                int id2 = indices[i + 2];

                Vector3 p = verticesBuffer[id0];
                Vector3 n = Vector3.Cross(verticesBuffer[id1] - p, verticesBuffer[id2] - p).normalized;
                normals[id0] = n;
                normals[id1] = n;
                normals[id2] = n;
            }

        mesh.normals = normals;
            bowlTempPos = Singleton<MixerController>.Instance.mxBowl.transform.position;
        magTemp *= 0.95f;

        currentColor = Color.Lerp(currentColor, colorTarget, Time.deltaTime);

        // Only a single table liquid receives the colour.
        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count == 1)
        {
            Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].SetColor(currentColor);
        }
    }

    void OnDestroy() {
        mesh.vertices = verticesOrg;
    }

    public void UpdateColor(Color currentColor)
    {
            colorTarget = currentColor;
    }

    public Color GetColor() {
        return currentColor;
    }

    public void StartFilling()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FlowLiquid, 0.6f, -1);
        isFillStart = true;
    }

    public void StopFilling()
    {
        isFillStart = false;
    }

    public void InitFilling() {
    }

    public bool IsFilling() {
        return isFillStart;
    }

    public bool IsFilled() {
        return curHeight > 0;
    }

}
