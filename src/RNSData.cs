/*
 * Plain holder pairing a position, velocity, distance and transformation matrix.
 */
using UnityEngine;

public class RNSData 
{
    public Vector3 position;
    public Vector3 velocity;
    public float distance;
    public Matrix4x4 m;
}
