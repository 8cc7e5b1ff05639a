/*
 * Traps a character in a sphere for lifeTimeSec seconds unless infinityLife is set:
 * SpherizeCharacter disables the character and its NavMeshAgent and parents it to the sphere, and
 * Update undoes that on expiry.
 */
using UnityEngine;
using UnityEngine.AI;

public class SphereCage : MonoBehaviour
{
    public float lifeTimeSec = 100;
    public Character_Base character;
    public bool infinityLife;

    private float lifeTimer;

    // Помещает персонажа в шар.
    public void SpherizeCharacter(Character_Base _character)
    {
        // A body part resolves to its main character, so the whole character is trapped and later
        // released.
        if(_character as CharacterPart)
        {
            _character = (_character as CharacterPart).main;
        }
        character = _character;
        transform.position = character.center.position;
        // Sized to the character's diameter; for example, radius 0.5 gives scale 1 on every axis.
        transform.localScale = Vector3.one * character.radius * 2;
        character.enabled = false;
        if(character.TryGetComponent<NavMeshAgent>(out NavMeshAgent agent))
        {
            agent.enabled = false;
        }
        character.transform.SetParent(transform);
        // Restarted here because spheres come from a pool and may have run before.
        lifeTimer = 0;
    }

    private void Update()
    {
        if(infinityLife)
        {
            return;
        }

        lifeTimer += Time.deltaTime;
        // On expiry the character is released and enabled with its NavMeshAgent, and the sphere
        // is deactivated for reuse.
        if(lifeTimer > lifeTimeSec)
        {
            character.transform.SetParent(null);
            character.enabled = true;
            if(character.TryGetComponent<NavMeshAgent>(out NavMeshAgent agent))
            {
                agent.enabled = true;
            }
            gameObject.SetActive(false);
        }
    }   
}
