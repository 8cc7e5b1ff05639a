/*
 * Places a sound in the world at center through AudioManager2.main, optionally parented under
 * parentForSound. It then applies its own radius and rolloff when the special flags are set, or
 * the template defaults otherwise. With playOnEnable it fires on each enable. The gizmo draws
 * radius as a wire sphere.
 */
using UnityEngine;

public class PlayAudio3D : MonoBehaviour
{
    private void OnEnable()
    {
        if (this.playOnEnable)
        {
            this.PlayAudio();
        }
    }

    public void PlayAudio()
    {
        if (AudioManager2.main == null)
        {
            return;
        }
        AudioTemplate audioTemplate = AudioManager2.main.PlayAudioInWorld(this.id, this.type, this.center.position, this.parentForSound);
        if (audioTemplate != null)
        {
            audioTemplate.SetupMaxDistance(this.useSpecialRadius, this.radius);
            audioTemplate.SetupVolumeRollof(this.useSpecialRollof, this.rollofMode);
            audioTemplate.audioSource.playOnAwake = this.playOnEnable;
            // Toggling enabled lets the source's playOnAwake take effect again when it is
            // re-enabled.
            audioTemplate.audioSource.enabled = false;
            audioTemplate.audioSource.enabled = true;
        }
    }

    private void OnDrawGizmos()
    {
        if (this.onGizmo && this.center != null)
        {
            Gizmos.color = this.gizmoColor;
            Gizmos.DrawWireSphere(this.center.position, this.radius);
        }
    }

    public bool playOnEnable;

    public string id;

    public AudioType type;

    public Transform center;

    public Transform parentForSound;

    [Space]
    public bool useSpecialRadius;

    public float radius;

    [Space]
    public bool useSpecialRollof;

    public AudioRolloffMode rollofMode;

    [Space]
    public bool onGizmo = true;

    public Color gizmoColor = new Color(0.5f, 0.7f, 0.9f);
}
