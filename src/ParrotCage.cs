using UnityEngine;

public class ParrotCage : MonoBehaviour
{
    public Parrot parrot;
    public Rigidbody myRB;

    private void OnCollisionEnter(Collision collision)
    {
        // Only a moving cage (over 0.5 units/s) frees the parrot, once; a gentle touch does nothing.
        if(parrot.caged && myRB.linearVelocity.magnitude > 0.5f)
        {
            parrot.transform.parent = null;
            parrot.caged = false;
            // Keeps just the yaw, so a tipped cage does not leave the parrot tilted.
            parrot.transform.rotation = Quaternion.Euler(0, parrot.transform.eulerAngles.y, 0);
            // Starts the ray 0.2 above to find the floor even when the parrot is already at floor
            // level.
            if(Physics.Raycast(parrot.transform.position + Vector3.up * 0.2f, Vector3.down, out RaycastHit hit, 3.5f))
            {
                parrot.transform.position = parrot.transform.position.ToY(hit.point.y);
            }
            // Called after caged is cleared, so Alert takes the escape branch.
            parrot.Alert();
        }
    }
}
