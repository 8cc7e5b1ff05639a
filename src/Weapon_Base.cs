/*
 * Base for weapons a Player holds: ActivateModel shows the combat model when the weapon is held
 * and the preview model on a stand, skipping any unassigned model, and the empty virtual hooks
 * receive Player's aim calls and two attack start and finish pairs for subclasses to override.
 */
using UnityEngine;

public class Weapon_Base : MonoBehaviour
{
    public GameObject combatModel;
    public GameObject previewModel;

    public void ActivateModel(bool combat)
    {
        if(combatModel != null)
        {
            combatModel.SetActive(combat);
        }
        if(previewModel != null)
        {
            previewModel.SetActive(!combat);
        }
    }

    public virtual void AimStart(Player player)
    {

    }

    public virtual void AimUpdate(Player player)
    {
        
    }

    public virtual void AimFinish(Player player)
    {

    }

    public virtual void AttackStart(Player player)
    {

    }

    public virtual void AttackFinish(Player player)
    {

    }

    public virtual void Attack1Start(Player player)
    {

    }

    public virtual void Attack1Finish(Player player)
    {

    }
}
