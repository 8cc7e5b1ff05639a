/*
 * Moves a projectile along vector at speed and casts a ray ahead as long as the current frame's
 * step, so the bullet cannot skip past a collider between frames. A hit on a Character_Base deals
 * damage using the hit point and direction. Any other hit leaves a decal and pushes a Rigidbody if
 * one is present. Either way the bullet deactivates, as it also does after maxLifeTimeSec, and
 * OnEnable restarts the timer when the bullet is reused.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private void OnEnable()
    {
        this.lifeTimer = 0f;
    }

    private void Update()
    {
        RaycastHit raycastHit;
        // The ray length matches the actual step only when vector has length 1.
        if (Physics.Raycast(base.transform.position, this.vector, out raycastHit, this.speed * Time.deltaTime, this.obstaclesLayer))
        {
            Character_Base character;
            if (raycastHit.collider.gameObject.TryGetComponent<Character_Base>(out character))
            {
                character.Hit(this.damage, raycastHit.point, this.vector);
                if (this.hitPrefab != null)
                {
                    GameObject hitEffect = Pooler.Instance.CreateEffect(this.hitPrefab, 5f, null);
                    // Effects sit 0.02 units back along the flight direction, in front of the
                    // surface. They are parented to the hit collider so they move with it.
                    hitEffect.transform.position = raycastHit.point - this.vector * 0.02f;
                    hitEffect.transform.rotation = Quaternion.LookRotation(raycastHit.normal);
                    hitEffect.transform.parent = raycastHit.collider.transform;
                }
            }
            else
            {
                if (this.decalPrefab != null)
                {
                    GameObject decal = Pooler.Instance.CreateEffect(this.decalPrefab, 5f, null);
                    decal.transform.position = raycastHit.point - this.vector * 0.02f;
                    decal.transform.rotation = Quaternion.LookRotation(raycastHit.normal);
                    decal.transform.parent = raycastHit.collider.transform;
                }
                if (this.hitPrefab != null)
                {
                    GameObject hitEffect = Pooler.Instance.CreateEffect(this.hitPrefab, 5f, null);
                    hitEffect.transform.position = raycastHit.point - this.vector * 0.02f;
                    hitEffect.transform.rotation = Quaternion.LookRotation(raycastHit.normal);
                    hitEffect.transform.parent = raycastHit.collider.transform;
                }
                Rigidbody rigidbody;
                if (raycastHit.collider.TryGetComponent<Rigidbody>(out rigidbody))
                {
                    // The push points from the bullet to the hit point and is scaled by force and
                    // speed.
                    rigidbody.AddForce((raycastHit.point - base.transform.position).normalized * this.force * this.speed);
                }
            }
            base.gameObject.SetActive(false);
        }
        else
        {
            base.transform.position += this.vector * this.speed * Time.deltaTime;
        }
        this.lifeTimer += Time.deltaTime;
        if (this.lifeTimer >= this.maxLifeTimeSec)
        {
            base.gameObject.SetActive(false);
        }
    }

    public float damage = 1f;

    public float force;

    public float speed = 10f;

    public float maxLifeTimeSec = 10f;

    public LayerMask obstaclesLayer;

    public Vector3 vector;

    public GameObject decalPrefab;

    public GameObject hitPrefab;

    private float lifeTimer;
}
