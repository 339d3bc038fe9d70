/*
 * Animates a liquid surface mesh. Each frame it offsets the original vertices with sine and cosine
 * waves plus a vertical level, writes them back and rebuilds flat normals per triangle. Wave size
 * follows how far the `toolGigu` transform moved since the last frame, decays by 5% per frame and
 * has a tighter cap while filling. The material color eases toward the parent
 * `LiquidFoodGameObject`'s `tgColor` and is written back to its instance. `JewsergiJojulja` calls
 * `StartFilling` and `StopFilling` at the start and end of mixing.
 */
using UnityEngine;

public class JewsergiWater : MonoBehaviour
{
    public Transform KeyTransform;
    public float WarmupTime = 1.0f;
    public float MaxWaveHeight = 1.0f;
    public float MaxTimeSpeed = 5.0f;
    public float res;
    /// <summary>
    /// `verticesOrg` keeps the untouched base positions; `verticesBuffer` is rewritten from them
    /// every frame, so waves never accumulate.
    /// </summary>
    private Vector3[] verticesOrg;
    private Vector3[] verticesBuffer;
    public Transform topBone;

    public float fill;
    private Vector3 orgP;
    private bool isFillStart;
    private float curHeight;
    private Material glassLiquidMat;
    private int waterColor;
    private Color currentColor;
    private Color colorTarget;
    private float t;

    private Mesh mesh;
    private MeshFilter mf;
    private int[] indices;
    private Vector3[] normals;
    private float magTemp;
    private float mag;
    private bool isFading;
    private LiquidFoodGameObject lqdFgo;
    private Transform panTransfrom;
    private Vector3 panTempPos;
    public float targetY = 0;
    public float orgY = 0;
    
    // Use this for initialization
    void Start()
    {
        lqdFgo = transform.parent.GetComponent<LiquidFoodGameObject>();
        // `sharedMesh` is edited directly, so any other renderer using it sees the waves;
        // `OnDestroy` writes the original vertices back.
        mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        verticesOrg = mesh.vertices;
        verticesBuffer = mesh.vertices;
        normals = mesh.normals;

        indices = mesh.GetIndices(0);

        isFillStart = false;
        curHeight = 0f;
        isFillStart = false;
        glassLiquidMat = transform.GetComponent<Renderer>().material;
        waterColor = Shader.PropertyToID("_Color");
        
        currentColor = lqdFgo.Instance.GetColor();
        colorTarget = lqdFgo.Instance.GetColor();
        glassLiquidMat.SetColor(waterColor, currentColor);

        panTransfrom = Singleton<GiguJojulja>.Instance.toolGigu;
        panTempPos = panTransfrom.position;
        magTemp = 0;
        orgY = transform.localPosition.y;
        targetY = 0;
    }

    void FillUp(float top)
    {

    }

    // Update is called once per fram
    void Update()
    {
        Vector3 panPos = panTransfrom.transform.position;

        // The largest frame-to-frame move of the pan is kept in `magTemp`, and `mag` eases toward
        // it but is clamped to 0.001. In the wave formula, `mag * 2000` is then at most 2, so each
        // wave term is at most twice `MaxWaveHeight`.
        float disTemp = (panPos - panTempPos).magnitude;
        if (disTemp > magTemp) magTemp = disTemp;
        mag = Mathf.Clamp(Mathf.Lerp(mag, !Singleton<JewsergiJojulja>.Instance.liquidFilling ? magTemp : 0.1f, Time.deltaTime), 0f, 0.001f);

        if (isFillStart)
        {
            // While filling, the cap drops to 0.0008, which limits the wave factor to 1.6.
            mag = Mathf.Clamp(Mathf.Lerp(mag, !isFillStart ? magTemp : 1f, Time.deltaTime), 0f, 0.0008f);
        }

        if (isFillStart && curHeight < 1.0f)
        {
            curHeight += 0.01f;
            FillUp(curHeight);
        }
        // `targetY` sinks 0.2 per second until it passes -0.25, which takes about 1.25 s; it is
        // added to every vertex below.
        if (isFillStart && targetY > -0.25f)
        {
            targetY -= Time.deltaTime * 0.2f;
        }

        Vector3 pos = transform.localPosition;
        pos.y = Mathf.Lerp(pos.y, targetY, Time.deltaTime *30);


        float warmupFactor = 1.0f;
        
        t += Time.deltaTime * (MaxTimeSpeed * warmupFactor);

        float waveHeight = MaxWaveHeight * warmupFactor;
        for (var i = 0; i < verticesOrg.Length; i++)
        {
            Vector3 vertex = verticesOrg[i];
            vertex.y += Mathf.Sin(vertex.x * res + t) * waveHeight * (mag * 2000);
            vertex.y += Mathf.Cos(vertex.z * res + t) * waveHeight * (mag * 2000);
            vertex.y += targetY;
            verticesBuffer[i] = vertex;
        }

        mesh.vertices = verticesBuffer;


        // Each triangle's cross product becomes its face normal; a vertex shared by several
        // triangles keeps the normal of the last one processed.
        for (int i = 0; i < indices.Length; i += 3)
        {
            int i1 = indices[i];
            int i2 = indices[i + 1];
            int i3 = indices[i + 2];

            Vector3 point = verticesBuffer[i1];
            Vector3 normal = Vector3.Cross(verticesBuffer[i2] - point, verticesBuffer[i3] - point).normalized;

            normals[i1] = normal;
            normals[i2] = normal;
            normals[i3] = normal;
        }
        mesh.normals = normals;



        colorTarget = new Color(lqdFgo.tgColor.r, lqdFgo.tgColor.g, lqdFgo.tgColor.b, lqdFgo.tgColor.a);
        // Moves a `deltaTime` fraction of the way per frame, so color changes take roughly a
        // second to settle.
        currentColor = Color.Lerp(currentColor, colorTarget, 1f * Time.deltaTime);

        glassLiquidMat.SetColor(waterColor, currentColor);

        // The stored position feeds next frame's distance, and the 0.95 decay lets the slosh fade
        // once the pan stops.
        panTempPos = panTransfrom.position;
        magTemp *= 0.95f;

        lqdFgo.Instance.SetColor(currentColor);
    }

    void OnDestroy() {
        mesh.vertices = verticesOrg;
    }

    public void SetFade() {
        isFading = true;
    }

    public void UpdateColor(Color currentColor) {
        colorTarget = currentColor;
    }

    public Color GetColor() {
        return currentColor;
    }

    public void StartFilling() {
        GetComponent<Renderer>().enabled = true;
        isFillStart = true;
    }

    public void StopFilling() {
        isFillStart = false;
    }

    public void InitFilling() {

    }
    /// <summary>
    /// True once `curHeight` has risen, which happens on the first `Update` after `StartFilling`.
    /// </summary>
    public bool IsFilled() {
        return curHeight > 0;
    }
}
