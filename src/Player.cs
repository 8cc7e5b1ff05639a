/*
 * Turns the controlled player's input into camera-relative movement through a NavMeshAgent and
 * animator parameters, and into the weapon's aim and attack calls. Start looks up the input
 * actions and links the camera; Update then runs only while the character is alive and
 * activeControl is set. Aim and attack calls are edge-triggered, so an AttackStart is followed by
 * its AttackFinish once the button is released. Teleport and SetupWeapon are called by portals and
 * weapon stands.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;

public class Player : Character_Base
{
    public bool activeControl = false;
    [SerializeField] private NavMeshAgent nmAgent;
    [SerializeField] private Animator animator;

    public PlayerCamera myCamera;
    public UI_HelpWidget help;
    public Weapon_Base weapon;
    public Transform hitPointMarker;
    
    private InputAction moveAction;
    private InputAction jumpAction;
    private InputAction attackAction;
    private InputAction attack1Action;
    private InputAction sprintAction;

    /// <summary>
    /// Record which attack buttons have sent their Start, so Start and Finish fire once per press.
    /// </summary>
    private bool attackPressed = false;
    private bool attack1Pressed = false;
    private bool aimMode;

    void Start()
    {
        // This Start hides Character_Base.Start, so it switches the ragdoll off itself.
        OnStart();
        moveAction =    InputSystem.actions.FindAction("Move");
        jumpAction =    InputSystem.actions.FindAction("Jump");
        attackAction =  InputSystem.actions.FindAction("Attack");
        attack1Action = InputSystem.actions.FindAction("Attack1");
        sprintAction =  InputSystem.actions.FindAction("Sprint");

        myCamera.target = transform;
        help.myCamera = myCamera.camera;
    }

    void Update()
    {
        if(IsLife == false || activeControl == false)
        {
            return;
        }

        // Without an agent only the weapon part below runs.
        if(nmAgent != null)
        {
            Vector2 inputValue = moveAction.ReadValue<Vector2>();
            if(inputValue != Vector2.zero)
            {
                Camera cam = myCamera.camera;
                Vector2 camForward = new Vector2(cam.transform.forward.x, cam.transform.forward.z);
                Vector2 localNorthVector = new Vector2(0, 1);

                // Camera yaw on the XZ plane measured from +Z; a camera looking along +Z gives 0,
                // and input then maps to the world axes unchanged.
                float angle = Vector2.SignedAngle(localNorthVector, camForward);

                var dif = new Vector3(inputValue.x, 0, inputValue.y).RotateFromY_Deg(angle);

                Quaternion targetRotation = Quaternion.LookRotation(new Vector3(dif.x, 0, dif.z));
                transform.rotation = targetRotation;
                // Moves at full agent speed in the facing direction whatever the stick's
                // magnitude; only the animation blend reflects it.
                nmAgent.Move(transform.forward.normalized * Time.deltaTime * nmAgent.speed);
                animator.SetBool("movement", true);
                // Example: stick (0.3, 0.4) sums to 0.7 and selects blend 0; a keyboard diagonal
                // near (0.71, 0.71) sums to 1.42 and selects 1.
                if(Mathf.Abs(inputValue.x) + Mathf.Abs(inputValue.y) >= 1)
                {
                    animator.SetFloat("blend_movement", 1);
                }
                else
                {
                    animator.SetFloat("blend_movement", 0);
                }
            }
            else
            {
                // No input stops the walking animation, and no Move call is made this frame.
                PauseMovement();
            }
        }

        // Weapon
        // Aiming lasts while Sprint is held, and on until a started attack's button is released,
        // so that release still sends its Finish.
        if(sprintAction.IsPressed() || attackPressed || attack1Pressed)
        {
            // Aiming
            if(aimMode == false)
            {
                // AimStart is sent once on entering aim mode; AimUpdate then runs every frame
                // while aiming.
                aimMode = true;
                if(weapon != null)
                {
                    weapon.AimStart(this);
                }
            }

            if(weapon != null)
            {
                weapon.AimUpdate(this);
            }

            // Primary Atack
            if(attackAction.IsPressed())
            {
                if(attackPressed == false)
                {
                    if(weapon != null)
                    {
                        weapon.AttackStart(this);
                    }
                    attackPressed = true;
                }
            }
            else
            {
                if(attackPressed)
                {
                    if(weapon != null)
                    {
                        weapon.AttackFinish(this);
                    }
                    attackPressed = false;
                }
            }

            // Secondary Atack
            if(attack1Action.IsPressed())
            {
                if(attack1Pressed == false)
                {
                    if(weapon != null)
                    {
                        weapon.Attack1Start(this);
                    }
                    attack1Pressed = true;
                }
            }
            else
            {
                if(attack1Pressed)
                {
                    if(weapon != null)
                    {
                        weapon.Attack1Finish(this);
                    }
                    attack1Pressed = false;
                }
            }
        }
        else
        {
            // Exit aiming
            if(aimMode == true)
            {
                aimMode = false;
                if(weapon != null)
                {
                    weapon.AimFinish(this);
                }
            }
        }
    }

    private void PauseMovement()
    {
        animator.SetBool("movement", false);
        animator.SetFloat("blend_movement", 0);
    }

    public void Teleport(Vector3 point)
    {
        var oldPos = transform.position;
        transform.position = point;
        // Warp moves the NavMeshAgent itself to the point along with the transform.
        nmAgent.Warp(point);
        myCamera.gameObject.SetActive(false);
        // The follower takes the new X and Z but keeps the old height, and is moved while the
        // camera object is inactive.
        myCamera.follower.transform.position = point.ToY(oldPos.y);
        myCamera.gameObject.SetActive(true);
    }

    public void SetupWeapon(Weapon_Base _weapon)
    {
        // A held weapon blocks pickup; WeaponHolder clears weapon first when it swaps.
        if(weapon == null)
        {
            weapon = _weapon;
            // A zeroed local pose places the weapon at the player's origin, facing the player's
            // forward.
            weapon.transform.parent = this.transform;
            weapon.transform.localPosition = Vector3.zero;
            weapon.transform.localRotation = Quaternion.identity;
            weapon.ActivateModel(true);
            AudioManager2.main.PlayAudioInWorld("weapon_setup", AudioType.World, transform.position);
        }
    }

    public void OnStep()
    {
        AudioManager2.main.PlayAudioInWorld("step-1", AudioType.World, transform.position);
    }
}
