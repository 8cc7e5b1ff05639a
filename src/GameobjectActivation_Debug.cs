/*
 * Logs an error-level entry each time this GameObject is enabled or disabled.
 */
using UnityEngine;

public class GameobjectActivation_Debug : MonoBehaviour
{
    private void OnEnable()
    {
        Debug.LogError(gameObject + " On Enable");
    }

    private void OnDisable()
    {
        Debug.LogError(gameObject + " On Disable");
    }
}
