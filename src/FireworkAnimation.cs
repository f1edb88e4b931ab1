using UnityEngine;

/// <summary>
/// The firework over a ring after a goal: shows the object and plays its particle systems.
/// </summary>
public class FireworkAnimation : MonoBehaviour
{
    public void StartAnimation()
    {
        gameObject.SetActive(true);
        foreach (ParticleSystem particle in gameObject.GetComponentsInChildren<ParticleSystem>())
        {
            particle.Play();
        }
    }
}
