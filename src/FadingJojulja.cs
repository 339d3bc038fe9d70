/*
 * Fades the materials of a set of renderers from one colour to another in a coroutine and raises
 * an event when each fade ends. Awake caches one material per transform, builds fully transparent
 * black and white, and may apply a starting colour. Each public Fade method starts FadeRoutine,
 * which raises a lerp fraction every frame and writes the blended colour to every cached material.
 * The public fadeing flag stays true while a fade runs.
 */
using UnityEngine;
using System.Collections;

public class FadingJojulja : MonoBehaviour 
{
	public Transform[] FadeTransforms;
	Material[] fadeMaterials;
	
	public float LerpTime;
	
	Color black;
	Color clearBlack;
	
	public bool StartBlack;
	
	Color clearWhite;
	public bool StartWhite;
	
	public bool fadeing = false;
	
	void Awake()
	{
		// Each transform needs a Renderer, since GetComponent returns null otherwise and Awake
		// would throw when it reads the material.
		fadeMaterials = new Material[FadeTransforms.Length];
		for(int i = 0 ; i < FadeTransforms.Length ; ++i)
		{
			Transform FadeTrans = FadeTransforms[i];
			fadeMaterials[i] = new Material(FadeTrans.GetComponent<Renderer>().material.shader);
			fadeMaterials[i] = FadeTrans.GetComponent<Renderer>().material;
		}
		
		clearBlack = Color.black;
		clearBlack.a = 0.0f;
		
		clearWhite = Color.white;
		clearWhite.a = 0.0f;
		
		black = Color.white;
		
		if(StartBlack)
			SetColor(black);
		else if(StartWhite)
			SetColor(Color.white);
		
	}
	void Start () 
	{
	}
	
	/// <summary>
	/// Applies one colour to every cached material at once, with no fade.
	/// </summary>
	private void SetColor(Color color)
	{
		foreach (Material material in fadeMaterials)
		{
			material.color = color;
		}
	}
    
    public delegate void FadeQuadDelegate();
    public event FadeQuadDelegate FadedToBlack;
    public event FadeQuadDelegate FadedToClear;
    public event FadeQuadDelegate FadedToWhite;
    
	public void FadeToBlack()
	{
		StartCoroutine(FadeRoutine(clearBlack, black, FadedToBlack));
	}

	public void FadeToClear()
	{
		StartCoroutine(FadeRoutine(black, clearBlack, FadedToClear));
	}

	public void FadeToClearFromWhite()
	{
		StartCoroutine(FadeRoutine(Color.white, clearWhite, FadedToClear));
	}
	
	public void FadeToWhite()
	{
		StartCoroutine(FadeRoutine(clearWhite, Color.white, FadedToWhite));
	}
	
	IEnumerator FadeRoutine(Color startColor, Color endColor, FadeQuadDelegate endDelegate )
	{
		float CcurrentLerpValue = 0.0f;
		
		// The fraction grows by deltaTime/LerpTime per frame, so a LerpTime of 2 at 60 fps takes
		// about 120 frames. Color.Lerp clamps t, so the last frame lands on endColor even when the
		// fraction passes 1.
		while(CcurrentLerpValue < 1.0)
		{
         	fadeing = true;
			CcurrentLerpValue += (1.0f / LerpTime) * Time.deltaTime;
			
			for(int i = 0 ; i < fadeMaterials.Length; ++i)
			{
				Material CfadeMaterial = fadeMaterials[i];
				CfadeMaterial.color = Color.Lerp(startColor, endColor, CcurrentLerpValue);
			}
			
			yield return null;
		}
		
		fadeing = false;
		// The event is raised only if it has subscribers; FadeToClear and FadeToClearFromWhite
		// both raise FadedToClear.
		if(endDelegate != null) endDelegate();
	}
}
