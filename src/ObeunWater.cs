/*
 * Animates a liquid surface mesh each frame and keeps its colour in step with the owning
 * LiquidFoodGameObject. Start caches the skinned mesh's vertices, normals and indices, and gives
 * this object its own material. Update measures how far the toolGigu transform moved since the
 * last frame and turns that into a damped ripple strength. It then offsets every original vertex
 * by two travelling waves, rebuilds flat normals, and eases the colour toward the food's tint, its
 * baked colour and any fade alpha. When the faded alpha nearly reaches zero, the food object is
 * handed to EumsikJojulja for destruction.
 */
using UnityEngine;

public class ObeunWater : MonoBehaviour {
    public float WarmupTime = 1.0f;
    public float MaxWaveHeight = 1.0f;
    public float MaxTimeSpeed = 5.0f;
    public float res;
    Vector3[] verticesOrg;
    Vector3[] verticesBuffer;
    public Transform topBone;
    public float fill;
    Vector3 orgP;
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

    public float targetY;
    public float orgY;

    private void Start() {
        this.lqdFgo = transform.parent.GetComponent<LiquidFoodGameObject>();


        mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;

        // Each read of mesh.vertices returns a new array, so verticesOrg stays as the rest shape
        // while verticesBuffer is rewritten every frame. Because sharedMesh is edited in place,
        // OnDestroy writes verticesOrg back.
        verticesOrg = mesh.vertices;
        verticesBuffer = mesh.vertices;

        normals = mesh.normals;


        indices = mesh.GetIndices(0);

        this.isFillStart = false;
        this.curHeight = 0;
        this.isFillStart = false;

        // Renderer.material gives this renderer its own material instance, so the colour set here
        // does not reach other objects using the same asset.
        this.glassLiquidMat = transform.GetComponent<Renderer>().material;
        this.waterColor = Shader.PropertyToID("_Color");
        this.currentColor = lqdFgo.Instance.GetColor();
        this.colorTarget = lqdFgo.Instance.GetColor();
        this.glassLiquidMat.SetColor(this.waterColor, currentColor);

        isFading = false;

        panTransfrom = Singleton<GiguJojulja>.Instance.toolGigu;
        panTempPos = panTransfrom.position;

        this.magTemp = 0.0f;

        this.orgY = this.transform.localPosition.y;
        this.targetY = 0.0f;

        topBone.localScale = new Vector3(1.3f, 1, 1.3f);
    }

    void FillUp(float top) {
    }

    void Update() {
        var ob_a = panTransfrom.transform.position;


        var curPanMag = (ob_a - panTempPos).magnitude;

        // magTemp keeps the largest per-frame movement seen so far. It decays by 5% per frame at
        // the end of Update, so a quick stir keeps the waves going briefly after the tool stops.
        if (curPanMag > magTemp) {
            magTemp = curPanMag;
        }


        // mag is capped at 0.001 and later multiplied by 1000, which gives a wave scale from 0 to
        // 1. For example, mag 0.0005 gives 0.5, and with MaxWaveHeight 1 each of the two wave
        // terms then swings by up to ±0.5.
        mag = Mathf.Clamp(Mathf.Lerp(mag, Singleton<ObeunJojulja>.Instance.liquidFilling ? 0.1f : magTemp, Time.deltaTime), 0, 0.001f);

        if (this.isFillStart) {
            mag = Mathf.Clamp(Mathf.Lerp(mag, isFillStart ? 1 : magTemp, Time.deltaTime), 0, 0.0008f);
        }


        if (this.isFillStart && this.curHeight < 1) {
            this.curHeight += 0.01f;
            FillUp(curHeight);
        }

        // At 0.2 units per second, targetY goes from 0 to -0.25 in about 1.25 seconds. The vertex
        // loop adds targetY to every vertex, so the whole surface drops with it.
        if (this.isFillStart && this.targetY > -0.25f) {
            this.targetY -= Time.deltaTime * 0.2f;
        }

        var p = transform.localPosition;
        p.y = Mathf.Lerp(p.y, this.targetY, Time.deltaTime * 30);

        //animate
        float ratio = 1;
        t += Time.deltaTime * (MaxTimeSpeed * ratio);


        //generates `infinite` waves :-)
        float height = MaxWaveHeight * ratio;

        // Waves are always built from verticesOrg rather than the previous frame's result, so
        // offsets never accumulate.
        for (int i = 0; i < verticesOrg.Length; i++) {
            Vector3 v = verticesOrg[i];
            v.y += (Mathf.Sin((v.x * res) + t) * height * (this.mag * 1000));
            v.y += (Mathf.Cos((v.z * res) + t) * height * (this.mag * 1000));
            v.y += this.targetY;
            verticesBuffer[i] = v;

        }
        mesh.vertices = verticesBuffer;



        //recalc normals
        for (int i = 0; i < indices.Length; i += 3) {
            int a = indices[i];
            int b = indices[i + 1];
            int c = indices[i + 2];

            var pa = verticesBuffer[a];
            var normal = Vector3.Cross(verticesBuffer[b] - pa, verticesBuffer[c] - pa).normalized;

            normals[a] = normal;
            normals[b] = normal;
            normals[c] = normal;
        }
        mesh.normals = normals;


        // Fading multiplies the target alpha by 0.7 per frame (1, 0.7, 0.49, ...). currentColor's
        // alpha trails it through the Lerp and falls toward the 0.0001 destroy threshold.
        if (isFading) {
            colorTarget.a *= 0.7f;
        }
        // RGB is taken from the food's tgColor each frame while alpha is kept from the previous
        // target, so a fade survives this reassignment. CookEffectLqdColor must run after this
        // line so the baked blend applies to the fresh tint.
        colorTarget = new Color(this.lqdFgo.tgColor.r, this.lqdFgo.tgColor.g, this.lqdFgo.tgColor.b, colorTarget.a);
        CookEffectLqdColor();
        currentColor = Color.Lerp(currentColor, colorTarget, 1.0f * (Time.deltaTime));
        this.glassLiquidMat.SetColor(waterColor, currentColor);


        this.panTempPos = panTransfrom.position;
        this.magTemp *= 0.95f;
        if (this.currentColor.a < 0.0001f) {
            Singleton<EumsikJojulja>.Instance.DestroyLiquidFoodGameObject(this.lqdFgo);
        }

        this.lqdFgo.Instance.SetColor(this.currentColor);

        // Smoke fires once every five frames while Baked is above zero.
        if (this.lqdFgo.Instance.Baked > 0.0f && Time.frameCount % 5 == 0) {
            Singleton<ParticleHub>.Instance.FireEffect(ref Singleton<ParticleHub>.Instance.OvenFoodSmoke, this.lqdFgo.trans.position);
        }
    }

    void CookEffectLqdColor() {
        var color = this.colorTarget;

        // Baked acts as the 0..1 blend weight: 0 keeps the liquid colour, 1 gives
        // LiquidBakedColor's RGB; alpha is kept so a fade is not undone.
        color = Color.Lerp(color, this.lqdFgo.Instance.LiquidBakedColor, this.lqdFgo.Instance.Baked);
        color.a = this.colorTarget.a;

        this.colorTarget = color;
    }


    void OnDestroy() {
        mesh.vertices = verticesOrg;
    }

    public void SetFade() {
        this.isFading = true;
    }

    public void UpdateColor(Color currentColor) {
        this.colorTarget = currentColor;
    }


    public Color GetColor() {
        return currentColor;
    }

    /// <summary>
    /// curHeight only grows while filling, so any non-zero value means filling has begun.
    /// </summary>
    public bool IsFilled() {
        return this.curHeight > 0;
    }
}
