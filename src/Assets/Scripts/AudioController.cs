/*
 * Plays clips loaded by Resources path through its object's AudioSource: music replaces the clip
 * and restarts it, and a sound plays once on top; Awake keeps the newest instance in the static
 * field.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static AudioController audioController;
    private AudioSource source;

    private void Awake()
    {
        audioController = this;
        source = GetComponent<AudioSource>();
    }

    public void SelectMusic(bool inLevel, int level = -1)
    {
        source.clip = Resources.Load<AudioClip>(inLevel ? "Music/Level" + level : "Music/Menu");
        source.Play();
    }

    public void PlaySound(string sound) // "powerup" or "powerdown"
    {
        source.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + sound));
    }
}
