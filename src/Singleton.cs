/*
 * Exposes the most recently enabled T as Instance, which becomes null whenever an instance of T is
 * disabled.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {		
	private static T _instance;

	public static T Instance
	{
		get	{
			return _instance;
		}
	}
	
	protected void OnEnable()
	{
		_instance = this as T;
	}

	protected void OnDisable()	{
		_instance = null;
	}
}
