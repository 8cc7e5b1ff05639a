/*
 * Tracks a character's health, switches it to ragdoll on death and spawns pooled blood effects
 * when it is hit. Start runs the virtual OnStart, which puts any ragdoll back in animated mode.
 * Hit and Damage subtract health and call Death once it reaches zero or below. Death turns the
 * ragdoll on and disables an AlertTarget component if the object has one.
 */
using UnityEngine;

public class Character_Base : MonoBehaviour
{
    public bool IsLife = true;
    public GameObject bloodSplashFX, bloodFX;
    public float health = 1f;
    public float gravityMass = 1f;
    public RagdollController ragdoll;
    public Transform center;
    public float radius;

    private void Start()
    {
        OnStart();
    }

    public virtual void OnStart()
    {
        if (ragdoll != null)
        {
            ragdoll.DeactivateRagdoll();
        }
    }

    public virtual void Damage(float damage)
    {
        health -= damage;
        if (health <= 0)
        {
            Death();
        }
    }

    public virtual void Hit(float damage, Vector3 pos, Vector3 vectorHit)
    {
        // Hits on a dead character are ignored, so they produce neither damage nor effects.
        if (!IsLife)
            return;

        health -= damage;
        if (health <= 0)
        {
            Death();
        }

        if (bloodFX != null)
        {
            if (ragdoll != null)
            {
                // Effects are parented to the bone nearest the hit point, so they move with the
                // ragdoll, and are put away after 5 seconds.
                var bone = ragdoll.NearesBoneTo(pos);

                Pooler.Instance.CreateEffect(bloodSplashFX, pos, Quaternion.LookRotation(-vectorHit), bone, 5);

                if (health <= 0)
                {
                    Pooler.Instance.CreateEffect(bloodFX, pos, Quaternion.LookRotation(-vectorHit), bone, 5);
                }                
            }
            else
            {
                Pooler.Instance.CreateEffect(bloodSplashFX, pos, Quaternion.LookRotation(-vectorHit), transform, 5);
            }
        }
    }

    public virtual void Death()
    {
        IsLife = false;
        ragdoll.ActivateRagdoll();

        AlertTarget alertTarget;
        if (this.gameObject.TryGetComponent(out alertTarget))
        {
            alertTarget.enabled = false;
        }
    }
}
