/*
 * Holds a position, set by the constructor, and a separately assigned index.
 */
using UnityEngine;

public class Point
{
    public Point(Vector3 position)
    {
        this.position = position;
    }

    public Vector3 position;
    public int index;
}
