/*
 * Animates a mold's upper joints when it is enabled and copies a liquid food's look onto its mesh.
 * OnEnable plays a sound and calls DoStartAnim, which resets the first joint and starts a
 * coroutine that moves every joint's local x along startCv over 1.5 seconds. CopyMat is separate
 * and pulls color and textures from lqdInst.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BbangTul : MonoBehaviour {
    public List<GameObject> upperJoints;

    public AnimationCurve startCv;
    public AnimationCurve bakingCv;

    bool isAnimationRunning = false;

    public LiquidFoodInstance lqdInst;

    public Tul tul;

    public float initUpperJointsY;

    // Use this for initialization
    void Start () {
         // Caches the first joint's local x as its reset value. Unity calls OnEnable before Start
         // on the first enable, so at that moment this field still holds its serialized value.
         initUpperJointsY = upperJoints[0].transform.localPosition.x;
        // Caches the Tul on the parent object.
        tul = transform.parent.GetComponent<Tul>();
    }
	
    public void OnEnable()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(AlvafenSoriJungsim.Instance.fallMixtureTulDown, 0.6f);
        DoStartAnim();
    }

    public void DoStartAnim()
    {
        // Cleared before starting, so the new coroutine is not skipped because an earlier run set
        // the flag.
        isAnimationRunning = false;
        upperJoints[0].transform.localPosition = new Vector3(initUpperJointsY, upperJoints[0].transform.localPosition.y, upperJoints[0].transform.localPosition.z);
        StartCoroutine(StartAnimationCo(1.5f));
    }


    public void CopyMat()
    {
        // Renderer.material gives this renderer its own material instance, so the color and
        // textures set below affect only this mold.
        Material newMat = GetComponentInChildren<Renderer>().material;
      
            newMat.SetColor("_Color", lqdInst.GetColor());
       
        newMat.SetTexture("_AddTex", lqdInst.frontMaterial.GetTexture("_AddTex"));
        newMat.SetTexture("_AddTex2", lqdInst.frontMaterial.GetTexture("_AddTex2"));
        newMat.SetTexture("_AddTex3", lqdInst.frontMaterial.GetTexture("_AddTex3"));
    }

    private IEnumerator StartAnimationCo(float time)
    {
        if (!isAnimationRunning)
        {
            isAnimationRunning = true;
            float i = 0;
            // i runs from 0 to 1 over `time` seconds: with 1.5, rate is about 0.667, so at 60 fps
            // i grows about 0.011 per frame and the loop takes about 90 frames.
            float rate = 1.0f / time;
            while (i < 1.0f)
            {
                i += Time.deltaTime * rate;

                for (int idx = 0; idx < upperJoints.Count; idx++)
                {
                    // Every joint gets the same x, the negated curve value scaled by 0.001; y and
                    // z are kept.
                    Vector3 targetVec = new Vector3(-startCv.Evaluate(i) * 0.001f, upperJoints[idx].transform.localPosition.y, upperJoints[idx].transform.localPosition.z);
                  
                    upperJoints[idx].transform.localPosition = targetVec;

                }

                yield return 0;
            }

            isAnimationRunning = false;
        }

        yield return new WaitForSeconds(0.2f);

        yield return 0;
    }
}
