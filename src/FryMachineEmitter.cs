/*
 * Component whose Start and Update are empty, so it does nothing itself.
 */
using UnityEngine;

public class FryMachineEmitter : MonoBehaviour 
{
	void Start () 
	{
	}
	void Update () 
	{
	}
}
