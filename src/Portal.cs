using UnityEngine;
using UnityEngine.InputSystem;

public class Portal : MonoBehaviour
{
    public Portal connect;
    public new Collider collider;
    public bool autoTeleportSphereCages = false;

    private InputAction jumpAction;
    private bool pressed;
    private SphereCage arrived;

    void Start()
    {
        jumpAction = InputSystem.actions.FindAction("Jump");
    }

    public void OnTriggerStay(Collider other)
    {
        // Latches a new press of the controlled player standing here; the teleport fires on a later
        // frame, so one press moves the player once.
        bool controlled = other.TryGetComponent<Player>(out Player player) && player.activeControl;
        if(controlled && jumpAction.WasPressedThisFrame())
        {
            pressed = true;
        }

        if(controlled && pressed && jumpAction.WasPressedThisFrame() == false)
        {
            // Disables the destination collider for 0.5 s so the player is not instantly sent
            // back.
            connect.collider.enabled = false;
            this.StartTimer(0.5f, () => {connect.collider.enabled = true;});
            player.Teleport(connect.transform.position);
            pressed = false;
            AudioManager2.main.PlayAudioInWorld("portal", AudioType.World, transform.position);
        }
        else if(autoTeleportSphereCages && other.TryGetComponent<SphereCage>(out SphereCage sphereCage) && sphereCage != arrived)
        {
            // Puts the sphere one radius above the exit so it does not overlap the floor; it then
            // never expires. The exit does not send it back until it has left that portal.
            sphereCage.transform.position = connect.transform.position + Vector3.up * sphereCage.character.radius;
            connect.arrived = sphereCage;
            sphereCage.infinityLife = true;
            AudioManager2.main.PlayAudioInWorld("portal", AudioType.World, transform.position);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        // A press latched for a player who walks out is not kept for a later entry, and a cage that
        // came out here may be sent back once it has left.
        pressed = false;
        if(arrived != null && other.gameObject == arrived.gameObject)
        {
            arrived = null;
        }
    }
}
