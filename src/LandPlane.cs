/*
 * Tests whether a point lies inside the horizontal footprint of this object's MeshRenderer bounds,
 * ignoring height. The type strings, lock flags and check flags are only stored here.
 */
using System.Collections.Generic;
using UnityEngine;

public class LandPlane : MonoBehaviour
{
    public bool lockScaleX, lockScaleZ;
    public string type = "type";

    public List<string> additionalTypes = new List<string>();

    public bool checkType = true;
    public bool checkY = true;
    // Start is called before the first frame update
    void Start()
    {

    }

    public bool ContainsPoint(Vector3 point)
    {
        var meshRenderer = GetComponent<MeshRenderer>();

        // Centred on the transform position rather than the bounds centre, so a mesh offset from
        // its pivot shifts the tested area. Points exactly on an edge count as inside.
        if (transform.position.z + meshRenderer.bounds.extents.z < point.z)
            return false;

        if (transform.position.z - meshRenderer.bounds.extents.z > point.z)
            return false;

        if (transform.position.x + meshRenderer.bounds.extents.x < point.x)
            return false;

        if (transform.position.x - meshRenderer.bounds.extents.x > point.x)
            return false;

        return true;
    }

    public bool ContainsPointIgnoreZero(Vector3 point)
    {
        var meshRenderer = GetComponent<MeshRenderer>();

        // Extents are clamped to at least 0.5, so a flat or zero-size renderer still covers a 1x1
        // square. For example, extents of (0, y, 3) accept x within centre ±0.5 and z within ±3.
        float x_extent = Mathf.Max(meshRenderer.bounds.extents.x, 0.5f);
        float y_extent = Mathf.Max(meshRenderer.bounds.extents.z, 0.5f);

        if (meshRenderer.bounds.center.z + y_extent < point.z)
            return false;

        if (meshRenderer.bounds.center.z - y_extent > point.z)
            return false;

        if (meshRenderer.bounds.center.x + x_extent < point.x)
            return false;

        if (meshRenderer.bounds.center.x - x_extent > point.x)
            return false;

        return true;
    }
}
