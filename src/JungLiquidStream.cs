/*
 * Drives a pouring stream. startStream and endStream toggle the particle system and the running
 * flag. While running, Update eases BottomBone toward the CupWater top bone; otherwise it eases
 * the bone back to its starting position.
 */
using UnityEngine;

public class JungLiquidStream : MonoBehaviour
{

    public ParticleSystem streamParticle;

	Color colorTarget;

	float lastStreamTime;
	public bool running;
	bool firstRun;

	Material mat;
	int _Color = 0;

	Color currentColor;

	bool smallStream;
	
	float firstRunTime = 0;
	
	JewsergiJojulja JewsergiJojulja;
	int waterColor;


	public Transform BottomBone;

	Vector3 targetBonePos;
	Vector3 bonePos;
	Vector3 orgBonePos;
	
	// Use this for initialization
	void Start ()
    {
        running = false;
		JewsergiJojulja = Singleton<JewsergiJojulja>.Instance;
        streamParticle.Stop();

		orgBonePos = BottomBone.position;
		bonePos = BottomBone.position;
		
	}
	
	// Update is called once per frame
	void Update () {


		if (running) {

			// When running but no CupWater exists, targetBonePos keeps its previous value.
			if (Singleton<CupWater>.Instance != null)
				targetBonePos = Singleton<CupWater>.Instance .topBone.position;
		}
		else {
			targetBonePos = orgBonePos;
		}
	


			// Each frame closes a deltaTime * 10 fraction of the gap, about 17% at 60 fps.
			bonePos = Vector3.Lerp (bonePos, targetBonePos, Time.deltaTime * 10);
			BottomBone.position = bonePos;
	}
	
	public void startStream()
	{
        streamParticle.Play();
        running = true;

	}
	
	public void endStream()
	{
        streamParticle.Stop();
        running = false;

	}
}
