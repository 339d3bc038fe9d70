/*
 * Keeps one instance across scene loads, holding a clip-on flag that starts true and can only be
 * switched off.
 */
using UnityEngine;

public class StaticObject : MonoBehaviour {

	private bool isClipOn = true;

	private static StaticObject _instance;

	public static StaticObject Instance 
	{
		get{ return _instance;}
	}

	void Awake()
	{
		if (_instance == null) 
		{
			_instance = this;
			DontDestroyOnLoad (gameObject);
		} 
		else 
		{
			Destroy (this);
		}
	}

	public void SetCipOff()
	{
		Debug.Log ("fddffdd");
		Instance.isClipOn = false;
	}

	public bool GetClipOn()
	{
		return Instance.isClipOn;
	}
}
