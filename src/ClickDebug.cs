/*
 * Each time the left mouse button is released, logs the EventSystem's currently selected object as
 * an error.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickDebug : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            Debug.LogError("click event debug : " + EventSystem.current.currentSelectedGameObject);
        }
    }
}
