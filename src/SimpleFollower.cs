using UnityEngine;

public class SimpleFollower : MonoBehaviour
{
    public Transform follower;

    public Transform target;

    // Update is called once per frame
    void Update()
    {
        // Copies position only; rotation is left as it is.
        follower.position = target.position;
    }
}
