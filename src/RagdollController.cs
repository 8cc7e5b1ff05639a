/*
 * Switches a character between animation and physics ragdoll. DeactivateRagdoll enables the
 * Animator and main collider, makes the bone bodies kinematic and turns their colliders off.
 * ActivateRagdoll reverses that, optionally freezing the main body, moves the bones to
 * ragdollLayer and can push the head. AutoSetup fills the bone arrays from child Rigidbodies.
 */
using UnityEngine;

public class RagdollController : MonoBehaviour
{
    public Animator animator;
    public int ragdollLayer;

    public Rigidbody mainRB;
    public Rigidbody headRB;
    public Rigidbody[] bonesRB;
    public Collider mainCollider;
    public Collider[] bonesColliders;

    public float drag = 0.02f;

    public bool sleepMain = true;

    public Transform NearesBoneTo(Vector3 point)
    {
        return point.NearestCollider(bonesColliders).transform;
    }

    [ContextMenu("Deactivate")]
    public void DeactivateRagdoll()
    {
        animator.enabled = true;
        mainCollider.enabled = true;
        
        foreach (var rb in bonesRB)
        {
            rb.isKinematic = true;
        }

        for (int i = 0; i < bonesColliders.Length; i++)
        {
            bonesColliders[i].enabled = false;
        }
    }

    [ContextMenu("Activate")]
    public void ActivateRagdoll(bool addForce=false)
    {
        animator.enabled = false;
        // With sleepMain off, the main collider and body are left in whatever state they already
        // had.
        if (sleepMain)
        {
            mainCollider.enabled = false;
            mainRB.isKinematic = true;
        }        
        
        foreach (var rb in bonesRB)
        {
            rb.isKinematic = false;
            rb.gameObject.layer = ragdollLayer;
        }

        for (int i = 0; i < bonesColliders.Length; i++)
        {
            bonesColliders[i].enabled = true;
        }

        if (addForce && headRB != null)
        {
            // Both forces scale with the head's mass, so the acceleration is the same for any
            // mass. The push is forward-and-down plus a second push along the head's own right
            // axis.
            headRB.AddForce((transform.forward + Vector3.down).normalized * headRB.mass * 50);
            headRB.AddRelativeForce(Vector3.right * headRB.mass * 50);
        }
    }

    [ContextMenu("AutoSetup")]
    public void AutoSetup()
    {
        // Searches under the Animator's object when one is set, and otherwise under this object.
        Rigidbody[] rbs = animator != null ? animator.gameObject.GetComponentsInChildren<Rigidbody>() : gameObject.GetComponentsInChildren<Rigidbody>();
        int i = 0;
        // The arrays have one slot fewer than the Rigidbodies found, because the one on this
        // GameObject goes to mainRB. A bone without a Collider leaves its collider slot null.
        bonesRB = new Rigidbody[rbs.Length-1];
        bonesColliders = new Collider[rbs.Length - 1];

        for (int j = 0; j < rbs.Length; j++)
        {
            if(rbs[j].gameObject == this.gameObject)
            {
                mainRB = rbs[j];
                Collider c;
                if (mainRB.TryGetComponent(out c))
                {
                    mainCollider = c;
                }
            }
            else
            {
                Collider c;
                if (rbs[j].TryGetComponent(out c))
                {
                    bonesColliders[i] = c;
                }

                bonesRB[i] = rbs[j];
                i++;
                rbs[j].gameObject.layer = ragdollLayer;
                rbs[j].linearDamping = drag;
            }
        }
    }
}
