/*
 * Shows a message panel that turns each frame to face along the camera's central view ray while
 * root is active. Show sets the text, starts an optional scale-up and rebuilds the layout at the
 * end of the frame. Show2 rebuilds at once, and Hide scales the panel down.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_HelpWidget : MonoBehaviour
{
    public Camera myCamera;
    public Transform root;
    public ScaleUpAnimationControl scaler;
    public TextMeshProUGUI messageTMP;
    public VerticalLayoutGroup layout;

    // Update is called once per frame
    void Update()
    {
        if (root.gameObject.activeSelf)
        { 
            // Falls back to the main camera when no camera is assigned.
            Camera cam = myCamera == null ? Camera.main : myCamera;
            // The ray through viewport centre (0.5, 0.5) gives the camera's viewing direction, so
            // the panel takes on the camera's facing.
            root.transform.rotation = Quaternion.LookRotation(cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)).direction);
        }     
    }

    public void Show(string message)
    {
        messageTMP.text = message;

        if (scaler != null)
        {
            scaler.ScaleUp(this);
        }

        this.StartTimerForEndOfFrame(() => 
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(layout.transform as RectTransform);            
        });
    }

    public void Show2(string message)
    {
        messageTMP.text = message;
        LayoutRebuilder.ForceRebuildLayoutImmediate(layout.transform as RectTransform);
    }

    public void Hide()
    {
        scaler.ScaleDown(this);
    }
}
