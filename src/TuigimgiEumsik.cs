/*
 * Makes a fried item bob on the oil. Start caches its components and sets a float height just
 * below the fryer's emitter. Update advances a wave phase and a small Perlin drift, and
 * FixedUpdate applies them. While the item is not dragged and has sunk past the float height, it
 * is locked to the surface and gives off bubbles. Any drag unlocks it.
 */
using UnityEngine;

public class TuigimgiEumsik : GiguBupoom {
    private EumsikMulchae fgo;
    private Transform trans;
    private Rigidbody rigid;
    public bool isReleased;
    private float offsetY;

    private float t;

    private TuigimgiController tuigimgi;

    Vector2 BoilingGitterSpeed = new Vector2(1, 6.5f);
    Vector2 BoilingGitterAmount = new Vector2(0f, 0.1f);

    private float waveHeight;

    private DeepFryerBasket basket;

    void Start() {
        trans = transform;
        fgo = trans.GetComponent<EumsikMulchae>();
        rigid = GetComponent<Rigidbody>();
        tuigimgi = Singleton<TuigimgiController>.Instance;
        // The float height is 0.022 below the emitter. FixedUpdate locks the item once it drops
        // 0.005 under this height.
        offsetY = tuigimgi.emitPos.transform.position.y - 0.022f;
        basket = Singleton<DeepFryerBasket>.Instance;
        EumsikKkulGi = trans.GetComponent<EumsikKkulGi>();
        random = Random.Range(-1f, 1f);

        GetComponent<EumsikMulchae>().Instance.SetDecookMesh();

        GetComponent<EumsikKkulGi>().isToolFoodDraging = true;
    }

    public void SetRigid() {
        // The Y freeze only stops physics moving it. FixedUpdate still writes Y directly on each
        // step so the item can follow the wave.
        rigid.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        isReleased = true;
    }

    public void FinishRigid() {
        rigid.constraints = RigidbodyConstraints.None;
        isReleased = false;
    }

    Vector3 noise;
    bool isAttached;

    float random;

    EumsikKkulGi EumsikKkulGi;

    void Update() {
        float noiseX = MathHelperDonut.Remap01(Mathf.PerlinNoise(Time.time * 1f, random * 10f), -1, 1);
        float noiseZ = MathHelperDonut.Remap01(Mathf.PerlinNoise(random * 10f, Time.time * 1f), -1, 1);
        noise = new Vector3(noiseX, 0f, noiseZ) * 0.005f;

        var curPos = trans.position;

        // Frying progress adds up to 0.06 radians of phase per frame, and this is not scaled by
        // frame time. A well-fried item therefore bobs faster at higher frame rates.
        var attachingOffsetRate = Mathf.Lerp(0f, 0.06f, tuigimgi.FryingPercentage);

        t = t + Time.deltaTime * tuigimgi.FloatingPercentage + attachingOffsetRate;

        if (isReleased) {
            if (Time.frameCount % 2 == 0) {
                Singleton<ParticleHub>.Instance.FireEffect(ref Singleton<ParticleHub>.Instance.DeepFryerBubbels, trans.position + new Vector3(0, -0.02f, 0), 1);
            }
        }

        // Maps sin(t) from [-1,1] onto [0,1]. When sin(t) is 1 the offset is -0.005, and when
        // sin(t) is -1 it is +0.005, so the item moves 0.005 either way around the float height.
        var basketOffset = Mathf.Lerp(0.005f, -0.005f, (1 + Mathf.Sin(t)) / 2);
        waveHeight = basketOffset;
    }

    void FixedUpdate() {
        if (!EumsikKkulGi.Dragging()) {
            if (isReleased) {
                trans.position = new Vector3(trans.position.x, offsetY + waveHeight, trans.position.z);
                trans.localRotation = Quaternion.Lerp(trans.localRotation, Quaternion.identity, Time.deltaTime * 2f);
            }
            rigid.AddForce(noise);

            // This check also runs on an item that is already released, so an item stays locked
            // while it sits on the surface.
            if (trans.position.y < offsetY - 0.005f) {
                SetRigid();
            }
        } else {
            FinishRigid();
        }
    }
}
