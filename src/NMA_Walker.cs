/*
 * Moves a character along a NavMeshAgent path to one point and reports when it gets there.
 * StartMovement sets the destination and clears the reached flag. Update then tests for arrival,
 * and optionally for being stuck, and calls PauseMovement, which stops the agent and the movement
 * animation. With autoActivationDeactivation, the component enables itself while walking and
 * disables itself on pause, so Update runs only during travel.
 */
using UnityEngine;
using UnityEngine.AI;

public class NMA_Walker : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private float stopDistance = 0.25f;

    [SerializeField]
    private NavMeshAgent nmAgent;
    public Vector3 targetPoint;

    public bool checkStuck;
    [SerializeField]
    private bool autoActivationDeactivation;

    private Vector3 lastPosition;
    
    private float stuck_timer;

    /// <summary>
    /// True until the first StartMovement, so an idle walker reports its destination as reached.
    /// </summary>
    bool last_point_reached = true;

    public void SetPosition(Vector3 position)
    {
        // Warp moves the agent without pathing; the transform is set as well.
        nmAgent.Warp(position);
        transform.position = position;
    }

    public Vector3 CurrentDestination
    {
        get { return targetPoint;  }
    }
    void Start()
    {
        targetPoint = transform.position;
    }

    void Update()
    {
        if (!last_point_reached)
        {
            if (checkStuck)
            {
                CheckStuck(Time.deltaTime);
            }
            
            if (MovementControl())
            {
                PauseMovement();
            }
        }
    }
    void OnDisable()
    {
        PauseMovement();
    }

    public bool DestinationIsReached() 
    {
        return last_point_reached;
    }
    public bool DestinationIs(Vector3 point)
    {
        return targetPoint == point;
    }
    public float RemainsDistanceToDestination() 
    {
        // Measured on the ground plane only, unlike the full 3D squared distance used to test
        // arrival.
        return transform.position.DistanceXZ(targetPoint);
    }

    public float SqrRemainsDistanceToDestination()
    {
        return transform.position.SqrDistance(targetPoint);
    }

    bool MovementControl()
    {
        if (last_point_reached)
        {
            return true;
        }

        // Compares squared values: with stopDistance 0.25, a squared distance up to 0.0625, that
        // is 0.25 units, counts as reached.
        last_point_reached = stopDistance * stopDistance >= transform.position.SqrDistance(targetPoint);

        if (!last_point_reached && autoActivationDeactivation && !enabled)
        {
            enabled = true;
        }

        return last_point_reached;
    }

    void CheckStuck(float deltaTime) 
    {
        if (deltaTime <= 0 || last_point_reached || nmAgent.isStopped)
        {
            stuck_timer = 0;
            return;
        }

        // A position left exactly unchanged for more than 0.1 seconds counts as stuck; the walk is
        // then marked reached, so callers waiting on DestinationIsReached move on.
        if (lastPosition == transform.position)
        {
            stuck_timer += deltaTime;
            if (stuck_timer > 0.1f)
            {
                last_point_reached = true;
                stuck_timer = 0;
                PauseMovement();
                return;
            }
        }
        else
        {
            stuck_timer = 0;
            lastPosition = transform.position;
        }
    }

    public void StartMovement(Vector3 new_point) 
    {
        targetPoint = new_point;

        // PauseMovement leaves isStopped set, so it has to be cleared for the new path.
        nmAgent.isStopped = false;
        nmAgent.SetDestination(targetPoint);
        if (animator != null)
        {
            animator.SetBool("movement", true);
        }
        
        last_point_reached = false;
        stuck_timer = 0;

        if (autoActivationDeactivation && !enabled)
        {
            enabled = true;
        }
    }
    public void PauseMovement() 
    {
        // isStopped is set only on an active agent; Human turns its agent off while sitting and
        // sleeping.
        if (nmAgent.isActiveAndEnabled)
        {
            nmAgent.isStopped = true;
        }
        
        if (animator != null)
            animator.SetBool("movement", false);

        if (autoActivationDeactivation && enabled)
            enabled = false;
    }

    public void LookAtPoint(Vector3 point) 
    {
        Vector3 look_vector = point - transform.position;
        // Height is dropped, so the character turns only about the vertical axis.
        look_vector.y = 0;
        
        transform.rotation = Quaternion.LookRotation(look_vector);
    }

    public void LookAtVector(Vector3 vector)
    {
        
        vector.y = 0;
        transform.rotation = Quaternion.LookRotation(vector);
    }
}
