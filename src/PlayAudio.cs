/*
 * Lets an event or script play soundID through AudioManager.PlayAudio.
 */
using UnityEngine;

public class PlayAudio : MonoBehaviour
{
    public void Play()
    {
        AudioManager.PlayAudio(this.soundID);
    }

    public string soundID = "click";
}
