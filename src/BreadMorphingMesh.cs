/*
 * Holds upper and bottom joint object lists with a length for each; Start and Update are empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class BreadMorphingMesh : MonoBehaviour
{

    public List<GameObject> upperJointLst;
    public List<GameObject> bottomJointLst;

    public float upperLength;
    public float bottomLength;

    void Start()
    {
    }

    void Update()
    {
    }

}
