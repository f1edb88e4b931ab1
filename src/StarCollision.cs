/*
 * Collects a star when a collider named "ball_2D" enters its trigger: it increments the shared
 * counter, plays an effect and sound, sends COLLECT_STAR and deactivates itself.
 */
using UnityEngine;
using BSKCore;
public class StarCollision : MonoBehaviour {

    public IntVariable collectStarNum;
    public GameObject ExploreEffect;

    void OnTriggerEnter2D(Collider2D collideGO)
    {
        // Matching is by object name, so any other collider is ignored.
        if (collideGO.name == "ball_2D") {
            collectStarNum.Value++;
            GameObject explosion = Instantiate(ExploreEffect, transform.position, Quaternion.identity);
            ParticleSystem particle = explosion.GetComponent<ParticleSystem>();
            particle.Play();

            Singleton<SoundController>.Instance.PlayStar();
            Singleton<NotificationController>.Instance.SendNotification((uint)NOTIFICATION_ENUM.COLLECT_STAR);
            Disappear();
        }
    }

    private void Disappear() {
        gameObject.SetActive(false);
    }

}
