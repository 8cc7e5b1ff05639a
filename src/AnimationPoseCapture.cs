/*
 * Stores a flag and lists of names, positions and rotations, and has no methods that use them.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationPoseCapture : MonoBehaviour
{
    public bool useNames = false;
    public List<string> names = new List<string>();
    public List<Vector3> positions = new List<Vector3>();
    public List<Quaternion> rotations = new List<Quaternion>();
}
