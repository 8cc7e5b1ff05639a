/*
 * When the object collides while moving faster than 1 unit per second, it spawns a noise source at
 * the first contact point and plays an impact sound.
 */
using UnityEngine;

public class DynamicObstacle : MonoBehaviour
{
    public NoiseSource noisePrefab;
    public Rigidbody rigidbody;

    private void OnCollisionEnter(Collision collision)
    {
        if(rigidbody.linearVelocity.magnitude > 1)
        {
            Pooler.Instance.CreateEffect(noisePrefab.gameObject, collision.contacts[0].point, null, 2);
            AudioManager2.main.PlayAudioInWorld("chair-hit", AudioType.World, transform.position);
        }
    }
}
