/*
 * A component whose Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

public class DecoItem : MonoBehaviour {

	void Start() {

	}

	void Update () {

	}
}
