/*
 * Shows its message on the help widget of any player entering this trigger and hides the widget
 * when a player leaves.
 */
using UnityEngine;

public class PlayerHelp : MonoBehaviour
{
    [TextArea]
    public string message;

    private void OnTriggerEnter(Collider other)
    {
        if(other.TryGetComponent<Player>(out Player player))
        {
            player.help.Show(message);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(other.TryGetComponent<Player>(out Player player))
        {
            player.help.Hide();
        }
    }
}
