/*
 * Holds two cameras, a few scene objects and a target colour in the inspector, for other code to
 * reach through the singleton; Awake does nothing.
 */
using UnityEngine;

public class JubangViewRootController : Singleton<JubangViewRootController>
{
	public Camera jubangTableCam;
	public Camera jubangCam;
	
	public GameObject tuigimgiGeoLock;
	public GameObject tuigimgi;
	public GameObject tuigimgiLock;
	
	public Color giguTargetColor;

	public void Awake()
	{
	}
}
