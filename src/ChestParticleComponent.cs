/*
 * When timeScale is below 0.01, advances each listed particle system by unscaled time.
 */
using UnityEngine;

public class ChestParticleComponent : MonoBehaviour {
    public ParticleSystem[] particles;

    private void Update() {
        if (Time.timeScale < 0.01f) {
            foreach (var p in particles) {
                p.Simulate(Time.unscaledDeltaTime, true, false);
            }
        }
    }
}
