/*
 * Drives a parrot through three step lists: in the cage it watches, turning in steps, then sleeps;
 * while caged and alerted it keeps facing visible aggressors; once out of the cage it runs to a
 * random hidden point and sits there. Alert, called from outside, copies the detector's current
 * targets and picks the list, and Update hands the current list to Process each frame while the
 * parrot is alive. The step lambdas built in InitBehaviour share timer, counter, targetVector and
 * targetY, so each start_func resets what its step reads. The lists stay empty until Start has
 * called InitBehaviour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Parrot : Character_Base
{
    /// <summary>
    /// Degrees added to the facing on each look-around turn in security; four turns of 45 make a
    /// half circle.
    /// </summary>
    public float rotationAngle = 45;
    public GameObject model;
    public NavMeshAgent nmAgent;
    public NMA_Walker walker;
    public AlertDetector alertDetector;
    public GameObject sleepFX;
    public NoiseSource myNoise;
    public LayerMask obstaclesMask;
    public LayerMask groundMask;
    public List<Transform> hiddenPoints = new List<Transform>();
    /// <summary>
    /// Cleared by ParrotCage when the cage is knocked hard; OnEnable and Alert read it to choose
    /// between the cage lists and escape.
    /// </summary>
    public bool caged = true;
    [Space]
    [SerializeField] private string debug_state = "";

    private List<TaskStep> current_behaviour; // выбранная модель поведения
    
    // Passive - модель поведения, когда попугай сидит в клетке.
    private List<TaskStep> passive =  new List<TaskStep>();
    private TaskStep security =       new TaskStep();
    private TaskStep sleep =          new TaskStep();

    // Модель поведения при провоцирующих шумах.
    private List<TaskStep> noise_alert =   new List<TaskStep>();
    private TaskStep passive_noise =  new TaskStep();
    
    // Escape - модель побега, когда попугай усмотрел агрессора рядом.
    private List<TaskStep> escape =   new List<TaskStep>();
    private TaskStep run_to_hidden_place  = new TaskStep();
    private TaskStep sit_hidden_place     = new TaskStep();
    
    private float timer;
    private int counter;

    /// <summary>
    /// Vector3.zero means no turn target has been chosen yet; security picks a new one after each
    /// completed turn.
    /// </summary>
    private Vector3 targetVector = Vector3.zero;
    private List<AlertTarget> agressors = new List<AlertTarget>();
    /// <summary>
    /// Hidden points not yet visited; refilled from hiddenPoints when empty, so every point is used
    /// once per round.
    /// </summary>
    private List<Transform> hiddenPointsWorkList= new List<Transform>();
    private Transform targetHiddenPlace;

    /// <summary>
    /// Height the model eases toward during the run, refreshed every half second.
    /// </summary>
    private float targetY;

    private void Start()
    {
        // This Start hides Character_Base.Start, so it switches the ragdoll off itself.
        OnStart();
        InitBehaviour();
        current_behaviour = passive;
    }

    private void OnEnable()
    {
        if(passive != null)
        {
            nmAgent.enabled = true;
            // Re-enabling restarts the list that matches the cage state.
            if(caged)
            {
                passive.ResetAll();
                current_behaviour = passive;
            }
            else
            {
                escape.ResetAll();
                current_behaviour = escape;
            }
        }
    }

    private void OnDisable()
    {
        sleepFX.gameObject.SetActive(false);
        alertDetector.gameObject.SetActive(false);
    }

    private void Update()
    {
        // A dead parrot runs no more steps and makes no more calls.
        if(IsLife == false)
        {
            return;
        }

        current_behaviour.Process();

        // Requests the parrot sound on every frame the noise object is active, which is during
        // passive_noise and the run to cover.
        if(enabled && myNoise.isActiveAndEnabled)
        {
            AudioManager2.main.PlayAudioInWorld("parrot-1", AudioType.World, transform.position);
        }
    }

    private void InitBehaviour()
    {
        // Слежка в клетке
        security.start_func = () =>
        {
            debug_state = "security";
            timer = 0;
            counter = 0;
            alertDetector.gameObject.SetActive(true);
            sleepFX.SetActive(false);
        };
        security.process_func = () =>
        {
            timer += Time.deltaTime;
            // Turns only after 10 s of watching, and the reset below makes each turn wait another
            // 10 s, so four turns end the step after at least 40 s.
            if(timer > 10)
            {
                if(targetVector == Vector3.zero)
                    targetVector = transform.forward.RotateFromY_Deg(rotationAngle);
                bool reached = transform.SmoothRotationToVector(targetVector, Time.deltaTime * 150);

                if(reached)
                {
                    if(timer > 10)
                    {
                        timer = 0;
                        counter++;
                        targetVector = Vector3.zero;
                    }
                    // After the fourth turn the step ends; passive lists security first, then
                    // sleep.
                    if(counter >= 4)
                        security.complete = true;
                }
            }
        };

        // Сон
        sleep.start_func = () =>
        {
            debug_state = "sleep";
            sleepFX.SetActive(true);
            timer = 0;
            alertDetector.gameObject.SetActive(false);
        };
        sleep.process_func = () =>
        {
            timer += Time.deltaTime;
            // Sleeps 20 s with the detector off, then turns the detector back on.
            if(timer > 20)
            {
                sleep.complete = true;
                alertDetector.gameObject.SetActive(true);
                sleepFX.SetActive(false);
            }
        };

        // Пассивное поведение в клетке
        passive.Add(security);
        passive.Add(sleep);

        passive_noise.start_func = () =>
        {
            debug_state = "passive_noise";
            myNoise.gameObject.SetActive(true);
            sleepFX.SetActive(false);
        };
        passive_noise.process_func = () =>
        {
            // Деактивируемся, если нет видимых врагов
            if(AgressorsContacted() == false)
            {
                passive_noise.complete = true;
                // Only a caged parrot falls back to passive; an uncaged one leaves this step
                // complete until the next Alert starts escape.
                if(caged == true)
                {
                    myNoise.gameObject.SetActive(false);
                    passive.ResetAll();
                    current_behaviour = passive;
                }
            }
            else
            {
                // Turns toward the first aggressor in the list while any is visible.
                transform.SmoothRotationToVector((agressors[0].transform.position - transform.position).ToY(), Time.deltaTime * 150);
            }
        };
        noise_alert.Add(passive_noise);

        // Сбежал в укрытие
        run_to_hidden_place.start_func = () =>
        {
            debug_state = "run_to_hidden_place";
            nmAgent.enabled = true;
            alertDetector.meshRenderer.enabled = true;
            if(hiddenPointsWorkList.Count == 0)
            {
                hiddenPointsWorkList.AddRange(hiddenPoints);
            }
            // Random.Range with ints excludes the upper bound, so any remaining index can be
            // drawn.
            targetHiddenPlace = hiddenPointsWorkList[UnityEngine.Random.Range(0, hiddenPointsWorkList.Count)];
            hiddenPointsWorkList.Remove(targetHiddenPlace);
            
            // Drops the destination onto ground found within 4 units below the hidden point;
            // without ground the point itself is used.
            if(Physics.Raycast(targetHiddenPlace.position, Vector3.down, out RaycastHit h, 4, groundMask))
            {
                walker.StartMovement(targetHiddenPlace.position.ToY(h.point.y));
            }
            else
            {
                walker.StartMovement(targetHiddenPlace.position);
            }

            timer = 0;
            sleepFX.SetActive(false);
            myNoise.gameObject.SetActive(true);
        };
        run_to_hidden_place.process_func = () =>
        {
            timer += Time.deltaTime;
            // Probes headroom twice a second. Example: a parrot at y 0 under a ceiling at y 3 gets
            // targetY 1.5; with nothing within 10 units above, targetY is 1.3 above the body.
            if(timer > 0.5f)
            {
                timer = 0;
                if(Physics.Raycast(transform.position, Vector3.up, out RaycastHit hit, 10, obstaclesMask))
                {
                    targetY = transform.position.y + (hit.point.y - transform.position.y) * 0.5f;
                }
                else
                {
                    targetY = transform.position.y + 1.3f;
                }
            }
            // The model, not the agent's transform, eases toward that height, so the agent keeps
            // walking on the NavMesh while the model is raised.
            model.transform.SmoothMoveToPoint(transform.position.ToY(targetY), Time.deltaTime * 3);

            if(walker.DestinationIsReached())
            {
                if(AgressorsContacted() == false)
                {
                    run_to_hidden_place.complete = true;
                }
                else
                {
                    // Still seen on arrival: the step restarts and picks another hidden point.
                    run_to_hidden_place.Reset();
                }
            }
        };

        // Сидит в тайном месте
        sit_hidden_place.start_func = () =>
        {
            debug_state = "sit_hidden_place";
            timer = 0;
            alertDetector.meshRenderer.enabled = false;
            // Snaps the body's facing and the model's position to the hidden point, which replaces
            // the raised model height.
            transform.rotation = targetHiddenPlace.rotation;
            model.transform.position = targetHiddenPlace.position;
            myNoise.gameObject.SetActive(false);
        };
        // No per-frame work: the parrot stays put until a new Alert restarts escape.
        sit_hidden_place.process_func = () =>
        {
        };

        escape.Add(run_to_hidden_place);
        escape.Add(sit_hidden_place);
    }

    // Ситуация попадания в зону видимости врага
    // вызывается внешним триггером
    public void Alert()
    {
        // Aggressors are replaced, not merged, on every alert.
        agressors.Clear();
        agressors.AddRange(alertDetector.CurrentTargets);
        if(caged)
        {
            // Already reacting to noise: the running step continues instead of restarting.
            if(current_behaviour != noise_alert)
            {
                noise_alert.ResetAll();
                current_behaviour = noise_alert;
            }
            return;
        }

        // During the run to cover, repeated alerts do not restart it; once the parrot has arrived
        // or is sitting, an alert sends it to another point.
        if(current_behaviour == escape && run_to_hidden_place.complete == false)
        {
            return;
        }

        escape.ResetAll();
        current_behaviour = escape;
    }

    // Проверка, видит ли попугай врагов
    private bool AgressorsContacted()
    {
        bool result = false;
        for(int i = 0; i < agressors.Count; i++)
        {
            if(agressors[i].enabled == false)
                continue;
            // Casts up to 20 units from the model toward the aggressor's centre against
            // obstaclesMask only, so an aggressor counts as seen only if its collider is on a
            // layer in that mask.
            if(Physics.Raycast(model.transform.position, agressors[i].center.transform.position - model.transform.position, out RaycastHit hit, 20, obstaclesMask))
            {
                // The first hit must be on the aggressor's own object; a wall or another collider
                // in between blocks the sighting.
                if(hit.collider.gameObject == agressors[i].gameObject)
                {
                    result = true;
                }
            }
        }
        return result;
    }
}
