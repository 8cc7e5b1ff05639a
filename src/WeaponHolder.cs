/*
 * A weapon stand that trades with the controlled player in its trigger: each new Interact press
 * takes the stored weapon, swaps it with the player's, or puts the player's weapon down, depending
 * on which side holds one.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class WeaponHolder : MonoBehaviour
{
    public Transform previewPoint;
    public Weapon_Base myWeapon;

    InputAction InteractAction;
    bool interactPressed = false;

    void Start()
    {
        InteractAction = InputSystem.actions.FindAction("Interact");
    }

    private void Interactive(Player player)
    {
        if(player.weapon == null)
        {
            if(myWeapon != null)
            {
                player.SetupWeapon(myWeapon);
                myWeapon = null;
            }
        }
        else
        {
            if(myWeapon != null)
            {
                var oldPlayerWeapon = player.weapon;
                // Cleared first because Player.SetupWeapon ignores the call while a weapon is
                // held.
                player.weapon = null;
                player.SetupWeapon(myWeapon);
                SetupWeapon(oldPlayerWeapon);
            }
            else
            {
                SetupWeapon(player.weapon);
                player.weapon = null;
            }
        }
    }

    private void SetupWeapon(Weapon_Base _weapon)
    {
        myWeapon = _weapon;
        myWeapon.ActivateModel(false);
        // Falls back to the stand's own transform when previewPoint is unassigned.
        myWeapon.transform.SetParent(previewPoint ? previewPoint : this.transform);
        myWeapon.transform.localPosition = Vector3.zero;
        myWeapon.transform.localRotation = Quaternion.identity;
    }

    private void OnTriggerStay(Collider other)
    {
        // Serves only the player in control, the one the Interact press belongs to.
        if(other.TryGetComponent<Player>(out Player player) && player.activeControl)
        {
            if(InteractAction.IsPressed())
            {
                // Holding Interact acts once; the flag clears when the button is seen released.
                if(interactPressed == false)
                {
                    Interactive(player);
                    interactPressed = true;
                }
            }
            else
            {
                interactPressed = false;
            }
        }
    }
}
