/*
 * Draws a fan-shaped field-of-view mesh and periodically tests every registered AlertTarget
 * against the same cone, firing alertEvent when a target with a listed tag enters it. Update runs
 * two separate throttles, one redrawing the mesh through DrawFOV and one running CheckAlert. Both
 * use maxDistance and obstaclesMask, and the zone test takes its width from halfAngle, which is
 * cached in Start. The targets currently inside are kept in currentTargets, which is emptied when
 * the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AlertDetector : MonoBehaviour
{
    /// <summary>
    /// Only targets whose alertTag appears here can trigger; an empty list means nothing ever
    /// alerts.
    /// </summary>
    public List<string> tags = new List<string> { };

    public float angle = 90f;
    public float segment = 10f;
    public float maxDistance = 2f;

    public MeshRenderer meshRenderer;
    public LayerMask obstaclesMask;
    public MeshFilter meshfilter;

    public bool raycastObstacles = true;
    public bool flat = true;

    /// <summary>
    /// When true, a target that stays inside the cone fires alertEvent again on every check, not
    /// only when it enters.
    /// </summary>
    public bool repeatAlert = false;

    public UnityEvent alertEvent;
    /// <summary>
    /// Seconds between mesh redraws and between alert checks; a value of zero makes that step run
    /// every frame.
    /// </summary>
    public float updateVisualTime = 0.5f;
    public float updateAlertTime = 0.5f;

    /// <summary>
    /// Returns the live list itself, so callers see and can change the detector's own state.
    /// </summary>
    public List<AlertTarget> CurrentTargets { get => currentTargets; }
    [SerializeField] private List<AlertTarget> currentTargets = new List<AlertTarget>() { };

    Mesh fovMesh;
    /// <summary>
    /// Set once in Start from angle, so later changes to angle do not reach it, although DrawFOV
    /// reads angle directly.
    /// </summary>
    float halfAngle;
    float draw_timer;
    float alert_timer;

    void Start()
    {
        halfAngle = angle * 0.5f;
        fovMesh = new Mesh();
        meshfilter.mesh = fovMesh;

        // Starting both timers at their limits makes the first Update draw the mesh and run a
        // check at once.
        draw_timer = updateVisualTime;
        alert_timer = updateAlertTime;
    }

    void Update()
    {
        if (flat)
        {
            // Keeps only the yaw and zeroes pitch and roll every frame, so the cone stays level.
            transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
        }

        #region DrawFov
        if (draw_timer >= updateVisualTime)
        {
            DrawFOV(ref fovMesh, raycastObstacles);
            draw_timer = 0;
        } else { draw_timer += Time.deltaTime; }
        #endregion
        #region CheckAlert
        if (alert_timer >= updateAlertTime)
        {
            CheckAlert();
            alert_timer = 0;
        }
        else { alert_timer += Time.deltaTime; }
        #endregion
    }

    void DrawFOV(ref Mesh mesh, bool castObstacles)
    {
        // Counts the whole segments that fit, plus one narrower triangle for any remainder: angle
        // 95 with segment 10 gives 9 full triangles and one of 5 degrees, 10 triangles and 30
        // vertices, while angle 90 gives exactly 9.
        int segmentCount = Mathf.FloorToInt(angle / segment);
        int i = segmentCount;
        if (angle > segment * segmentCount)
        {
            i = segmentCount + 1;
        }

        // The sweep starts halfAngle off forward and steps by minus segment each time; direction
        // aims the rays, forward gives the edge points written into the mesh.
        Vector3 direction = transform.forward.RotateFromY_Deg(halfAngle).normalized;
        Vector3 forward = direction.RotateFromY_Deg(transform.eulerAngles.y);

        // Far end of the previous fan edge; it is cut to the hit distance when the first ray meets
        // an obstacle.
        Vector3 currentHitPoint = forward * maxDistance;
        if (castObstacles && Physics.Raycast(new Ray(transform.position, direction), out var avHit, maxDistance, obstaclesMask))
        {
            currentHitPoint = forward * Vector3.Distance(transform.position, avHit.point);

        }

        Vector3[] vertices = new Vector3[3 * i];

        Vector3[] normals = new Vector3[3 * i];

        int[] triangles = new int[3 * i];

        int j = 0;

        // Each triangle is the origin, the previous edge end and the new edge end, so neighbouring
        // triangles meet without gaps; vertices are not shared, three per triangle.
        for (; j < segmentCount; j++)
        {
            //rotates in world space, current segment angle 
            direction = direction.RotateFromY_Deg(-segment);

            //rotates local axis to world space and keep current rotation (rotate axis)
            forward = forward.RotateFromY_Deg(-segment);

            if (castObstacles && Physics.Raycast(new Ray(transform.position, direction), out var rayHit, maxDistance, obstaclesMask))
            {
                vertices[j * 3 + 0] = Vector3.zero;
                vertices[j * 3 + 1] = Vector3.zero + currentHitPoint;
                vertices[j * 3 + 2] = Vector3.zero + forward * Vector3.Distance(transform.position, rayHit.point);

                currentHitPoint = forward * Vector3.Distance(transform.position, rayHit.point);
            }
            else
            {
                vertices[j * 3 + 0] = Vector3.zero;
                vertices[j * 3 + 1] = Vector3.zero + currentHitPoint;
                vertices[j * 3 + 2] = Vector3.zero + forward * maxDistance;

                currentHitPoint = forward * maxDistance;
            }


            Vector3 normal = Vector3.up;

            normals[j * 3 + 0] = normal;
            normals[j * 3 + 1] = normal;
            normals[j * 3 + 2] = normal;

            triangles[j * 3 + 0] = j * 3 + 0;
            triangles[j * 3 + 1] = j * 3 + 1;
            triangles[j * 3 + 2] = j * 3 + 2;
        }

        // Remainder triangle for the part of angle that is not a whole multiple of segment; j now
        // equals segmentCount, so it fills the last three slots.
        if (angle > segmentCount * segment)
        {
            direction = direction.RotateFromY_Deg(-(angle - segmentCount * segment));

            forward = forward.RotateFromY_Deg(-(angle - segmentCount * segment));

            if (castObstacles && Physics.Raycast(new Ray(transform.position, direction), out var rayHit, maxDistance, obstaclesMask))
            {
                vertices[j * 3 + 0] = Vector3.zero;
                vertices[j * 3 + 1] = Vector3.zero + currentHitPoint;
                vertices[j * 3 + 2] = Vector3.zero + forward * Vector3.Distance(transform.position, rayHit.point);

                currentHitPoint = forward * Vector3.Distance(transform.position, rayHit.point);
            }
            else
            {
                vertices[j * 3 + 0] = Vector3.zero;
                vertices[j * 3 + 1] = Vector3.zero + currentHitPoint;
                vertices[j * 3 + 2] = Vector3.zero + forward * maxDistance;

                currentHitPoint = forward * maxDistance;
            }

            Vector3 normal = Vector3.up;

            normals[j * 3 + 0] = normal;
            normals[j * 3 + 1] = normal;
            normals[j * 3 + 2] = normal;

            triangles[j * 3 + 0] = j * 3 + 0;
            triangles[j * 3 + 1] = j * 3 + 1;
            triangles[j * 3 + 2] = j * 3 + 2;
        }

        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.triangles = triangles;

        // Replaces the up normals assigned above with normals computed from the triangles, and
        // refreshes the bounds.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.RecalculateTangents();
    }

    /// <summary>
    /// Brings currentTargets in line with the zone and calls Alert once per newly entered target,
    /// so two targets entering in one check fire it twice.
    /// </summary>
    void CheckAlert()
    {
        // AlertTarget.all holds only enabled targets, so a disabled target never reaches the
        // second loop; the first loop is what drops it.
        List<AlertTarget> targetList = AlertTarget.all;

        //delete no more actual alert targets from alertZone
        for (int i = 0; i < currentTargets.Count; i++)
        {
            if (!currentTargets[i].isActiveAndEnabled && currentTargets.Contains(currentTargets[i]))
            {
                currentTargets.Remove(currentTargets[i]);
            }
        }

        //add actual alert targets to alertZone
        for (int i = 0; i < targetList.Count; i++)
        {
            if (InZone(targetList[i].center.position) && tags.Contains(targetList[i].alertTag))
            {
                if (currentTargets.Contains(targetList[i]))
                {
                    if (repeatAlert) { Alert(); }
                }
                else
                {
                    currentTargets.Add(targetList[i]);
                    Alert();
                }
            }
            else if (currentTargets.Contains(targetList[i]))
            {
                currentTargets.Remove(targetList[i]);
            }
        }
    }

    private bool InZone(Vector3 pos)
    {
        // The distance check uses squared lengths to avoid a square root. The angle is measured in
        // the horizontal plane only. A ray to the target that hits anything on obstaclesMask
        // before reaching it hides it.
        return Vector3.SqrMagnitude(pos - transform.position) < maxDistance * maxDistance && Vector3.Angle(transform.forward.ToY(0), (pos - transform.position).ToY(0)) < halfAngle && !Physics.Raycast(transform.position, pos - transform.position, Vector3.Distance(transform.position, pos), obstaclesMask);
    }

    void Alert()
    {
        alertEvent?.Invoke();
    }

    private void OnDisable()
    {
        // After re-enabling, every target already in the zone counts as new and triggers Alert
        // again.
        currentTargets.Clear();
    }
}
