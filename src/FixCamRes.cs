/*
 * Fits every camera to a 5:3 area by shrinking its viewport rect and filling the freed strips with
 * two cloned bar cameras. A screen wider than 5:3 gets side bars and a taller one gets top and
 * bottom bars. At exactly 5:3 nothing changes.
 */
using UnityEngine;

public class FixCamRes : Singleton<FixCamRes> 
{
	public static FixCamRes self;
	public GameObject m_objBackScissor;
	
	void Awake () 
	{
	}

	public void UpdateResolution () 
	{
		Debug.Log("updateResolution");
		Camera[] cameras = Camera.allCameras;
		// Comparing width/5 with height/3 is the same as comparing the screen's aspect ratio with
		// 5:3.
		float invAspect = (float)Screen.width/5.0f;
		float aspect = (float)Screen.height/3.0f;

		if(invAspect > aspect)
		{
			float diff = invAspect - aspect;
			diff = diff * 0.5f;
			// diff is the share of the width to trim from each side. For 1920x1080 the two values
			// are 384 and 360, so diff = 24*0.5/384 = 0.03125.
			diff = diff / invAspect;

			for(int i=0 ; i < cameras.Length ; i++)
			{
				// Screen.width*diff/Screen.width is just diff. Each rect's x and width are
				// squeezed into the band from diff to 1-diff, so a full-screen camera ends up at x
				// 0.03125 with width 0.9375.
				cameras[i].rect = new Rect( Screen.width*diff/Screen.width + cameras[i].rect.x*(1-2*diff), 
											cameras[i].rect.y,
											cameras[i].rect.width*(1-2*diff),
											cameras[i].rect.height);
			}

			// The two clones cover the left strip from 0 to diff and the right strip from 1-diff
			// to 1.
			GameObject backScissor  = (GameObject)Instantiate(m_objBackScissor);
			backScissor.GetComponent<Camera>().rect = new Rect( 0, 0, Screen.width*diff/Screen.width, 1);

			GameObject backScissor2 = (GameObject)Instantiate(m_objBackScissor);
			backScissor2.GetComponent<Camera>().rect = new Rect((Screen.width-Screen.width*diff)/Screen.width, 0, Screen.width*diff/Screen.width, 1);
		}
		else if(invAspect < aspect)
		{
			float diff = aspect - invAspect;
			diff = diff * 0.5f;
			// For 1024x768 the values are 204.8 and 256, so diff = 0.1. Cameras then use the band
			// from 0.1 to 0.9 in height, and the bars cover the bottom and top tenths.
			diff = diff / aspect;

			for(int i=0 ; i < cameras.Length ; i++)
			{
				cameras[i].rect = new Rect( cameras[i].rect.x, 
											Screen.height*diff/Screen.height + cameras[i].rect.y*(1-2*diff),
											cameras[i].rect.width,
											cameras[i].rect.height*(1-2*diff));
			}
			
			GameObject backScissor  = (GameObject)Instantiate(m_objBackScissor);
			backScissor.GetComponent<Camera>().rect = new Rect( 0, 0, 1, Screen.height*diff/Screen.height);

			GameObject backScissor2 = (GameObject)Instantiate(m_objBackScissor);
			backScissor2.GetComponent<Camera>().rect = new Rect( 0, (Screen.height-Screen.height*diff)/Screen.height, 1, Screen.height*diff/Screen.height);
		}
	}


	/// <summary>
	/// Applies the same trimming as UpdateResolution, but only to the GameCamera's camera and
	/// without creating bar cameras.
	/// </summary>
	public void UpdateGameCamResolution () 
	{
		Debug.Log("updateResolution");
		Camera[] cameras = Camera.allCameras;
		float invAspect = (float)Screen.width/5.0f;
		float aspect = (float)Screen.height/3.0f;
		
		if(invAspect > aspect)
		{
			float diff = invAspect - aspect;
			diff = diff * 0.5f;
			diff = diff / invAspect;

			Camera cam = 		Singleton<GameCamera>.Instance.getCam();
			
			cam.rect = new Rect( Screen.width*diff/Screen.width + cam.rect.x*(1-2*diff), 
			                                cam.rect.y,
			                                cam.rect.width*(1-2*diff),
			                                cam.rect.height);
			
		}
		else if(invAspect < aspect)
		{
			float diff = aspect - invAspect;
			diff = diff * 0.5f;
			diff = diff / aspect;

			Camera cam = 		Singleton<GameCamera>.Instance.getCam();
			
			
			cam.rect = new Rect( cam.rect.x, 
			                                Screen.height*diff/Screen.height + cam.rect.y*(1-2*diff),
			                                cam.rect.width,
			                                cam.rect.height*(1-2*diff));
			
		}
	}
}
