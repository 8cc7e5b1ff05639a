using UnityEngine;
using UnityEngine.InputSystem;

public class Portal : MonoBehaviour
{
    public Portal connect;
    public new Collider collider;
    public bool autoTeleportSphereCages = false;

    private InputAction jumpAction;
    private bool pressed;

    void Start()
    {
        jumpAction = InputSystem.actions.FindAction("Jump");
    }

    public void OnTriggerStay(Collider other)
    {
        // Latches a press; the teleport fires on a later frame while Jump is still held, so one
        // press moves the player once.
        if(jumpAction.IsPressed())
        {
            pressed = true;
        }

        if(other.TryGetComponent<Player>(out Player player) && player.activeControl && pressed && jumpAction.WasPressedThisFrame() == false)
        {
            // Disables the destination collider for 0.5 s so the player is not instantly sent
            // back.
            connect.collider.enabled = false;
            this.StartTimer(0.5f, () => {connect.collider.enabled = true;});
            player.Teleport(connect.transform.position);
            pressed = false;
            AudioManager2.main.PlayAudioInWorld("portal", AudioType.World, transform.position);
        }
        else if(autoTeleportSphereCages && other.TryGetComponent<SphereCage>(out SphereCage sphereCage))
        {
            // Puts the sphere one radius above the exit so it does not overlap the floor; it then
            // never expires.
            sphereCage.transform.position = connect.transform.position + Vector3.up * sphereCage.character.radius;
            sphereCage.infinityLife = true;
            AudioManager2.main.PlayAudioInWorld("portal", AudioType.World, transform.position);
        }
    }
}
