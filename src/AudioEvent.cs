using UnityEngine;

/// <summary>
/// A named sound effect: plays one of its clips, picked at random, on the given source.
/// </summary>
[CreateAssetMenu(menuName = "Audio/Audio Event")]
public class AudioEvent : ScriptableObject
{
    public string EventName;
    public AudioClip[] clips;

    public void Play(AudioSource source, float volume, float pitch)
    {
        if (source == null)
        {
            return;
        }
        // With no clips the source still plays, silently, so a play stays visible on the source.
        source.clip = clips != null && clips.Length > 0 ? clips[Random.Range(0, clips.Length)] : null;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
    }
}
