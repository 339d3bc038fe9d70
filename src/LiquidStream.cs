/*
 * Drives the pouring stream as a singleton. startStream plays the particle system and colours both
 * the stream material and the particles from JewsergiJojulja.CalculateColor. While running, Update
 * eases the stream's bottom bone sideways to follow the top bone of the CupWater singleton.
 * endStream stops the particles, and the bone then returns to its start position.
 */
using UnityEngine;

public class LiquidStream : Singleton<LiquidStream>
{
    public ParticleSystem streamParticle;
    public Transform BottomBone; 
    private Color colorTarget;
    private float lastStreamTime;
    public bool running;
    private bool firstRun;
    private int _Color;
    private Color currentColor;
    private bool smallStream;

    Vector3 targetBonePosOrg, targetBonePos, bonePos, orgBonePos;
    private float firstRunTime;

    JewsergiJojulja JewsergiJojulja;
    int waterColor = 0;

    void Start()
    {
        running = false;
        JewsergiJojulja = Singleton<JewsergiJojulja>.Instance;
        streamParticle.Stop();
        orgBonePos = BottomBone.localPosition;
        bonePos = BottomBone.localPosition;

        // Caches the renderer's material; the .material property gives this renderer its own
        // material instance, so colour changes do not reach other users of the asset.
        renderer = meshTr.GetComponent<SkinnedMeshRenderer>();
        tgMat = renderer.material;
    }

    public Transform meshTr;
    SkinnedMeshRenderer renderer;
    Material tgMat;

    public float minStreamLen;
    public float maxStreamLen;


    void Update()
    {
        if (running)
        {
            var cupWater = Singleton<CupWater>.Instance;
            if (cupWater != null)
            {
                // If no CupWater exists, the last stored target stays in use.
                targetBonePosOrg = cupWater.topBone.localPosition;
            }
            // Only the bone's x follows the cup, remapped from the range 0 to −0.07 onto −0.3 to
            // 0; y and z stay at the bone's start position.
            var targetx = MathHelperDonut.Remap(targetBonePosOrg.x, 0, -0.07f, -0.3f, 0f);
            var targetPos = new Vector3(targetx, orgBonePos.y, orgBonePos.z);
            // Eases toward the target, covering about half the gap per frame at 60 fps (t ≈ 0.5).
            targetBonePos = Vector3.Lerp(targetBonePos, targetPos, Time.deltaTime * 30f);
        }
        else
        {
            // When stopped, the bone snaps straight back to its start position without easing.
            targetBonePos = orgBonePos;
        }
        BottomBone.localPosition = targetBonePos;
    }

    public void startStream()
    {
        streamParticle.Play();
        running = true;
        tgMat.SetColor("_Color", Singleton<JewsergiJojulja>.Instance.CalculateColor());
        streamParticle.startColor = Singleton<JewsergiJojulja>.Instance.CalculateColor();
    }

    public void endStream()
    {
        streamParticle.Stop(); 
        running = false;
    }
}
