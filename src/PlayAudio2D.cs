/*
 * Plays id with its type through AudioManager2.main, without giving a position.
 */
using UnityEngine;

public class PlayAudio2D : MonoBehaviour
{
    public void PlayAudio()
    {
        AudioManager2.main.PlayAudio(this.id, this.type);
    }

    public string id;

    public AudioType type;
}
