/*
 * Switches between an orbit camera that follows the target and an aim camera steered by look
 * input. Nothing happens for 3 s after Start; the coroutine then sets the orbit's starting angles
 * and finds the Look action that LateUpdate reads. AimMode, set by the weapon, toggles the orbit,
 * the aim camera and the aim canvas together.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerCamera : MonoBehaviour
{
    public Camera camera;
    public Transform follower;
    public Transform target;
    public CinemachineOrbitalFollow orbitalFollow;
    public GameObject aimCamera;
    public Transform aimPoint;
    public LayerMask aimLayer;
    public GameObject aimCanvas;

    bool startDelayCompleted;
    bool aimMode;
    public bool AimMode
    {
        get
        {
            return aimMode;
        }
        set
        {
            aimMode = value;
            orbitalFollow.gameObject.SetActive(value == false);
            aimCanvas.SetActive(value);
            if(value)
            {
                aimCamera.SetActive(true);
                // Locks aim input until the view has reached the aim camera's pose.
                aim_lock = true;
            }
            else
            {
                aimCamera.SetActive(false);
            }
        }
    }

    InputAction lookAction;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(3);
        startDelayCompleted = true;

        orbitalFollow.HorizontalAxis.Value = -180;
        orbitalFollow.VerticalAxis.Value = 30;
        orbitalFollow.RadialAxis.Reset();

        lookAction = InputSystem.actions.FindAction("Look");   
    }

    private bool aim_lock = false;

    private void LateUpdate()
    {
        if(startDelayCompleted == false)
        {
            return;
        }

        if(aimMode)
        {
            // Exact equality of position and rotation ends the lock, so look input is ignored
            // until the rendered camera sits exactly on the aim camera.
            if(aim_lock && (camera.transform.position != aimCamera.transform.position || camera.transform.rotation != aimCamera.transform.rotation))
            {
                return;
            }
            aim_lock = false;

            var deltaMouse = lookAction.ReadValue<Vector2>();
            // Example: a horizontal look value of 10 with a 60° field of view on a 1920-pixel-wide
            // screen gives 10 × 60 / 1920 × 10 ≈ 3.1°; the vertical angle uses ×4 and the screen
            // height.
            float horizontalAngle = (deltaMouse.x * camera.fieldOfView) / Screen.width * 10;
            float verticalAngle = (deltaMouse.y * camera.fieldOfView) / Screen.height * 4;

            aimPoint.transform.RotateAround(aimPoint.transform.position, Vector3.up, horizontalAngle);
            // Yaw around world up, then pitch around aimPoint's own right axis, both about its own
            // position.
            aimPoint.transform.RotateAround(aimPoint.transform.position, aimPoint.transform.right, -verticalAngle);
        }
        else
        {
            if(target != null)
            {
                follower.transform.position = target.position;
                follower.transform.rotation = target.rotation;
            }
        }
    }
}
