/*
 * Ramps the attached particle system's emission from 1 to 100 particles per second after one
 * second.
 */
using DG.Tweening;
using UnityEngine;

public class ParticleCtrl : MonoBehaviour {


    // Use this for initialization
    void Start () {
        float rateNum = 1;
        var emission = this.gameObject.GetComponent<ParticleSystem>().emission;
        emission.rateOverTime = rateNum;
        // Invoke calls Bigger by its name, so renaming the method breaks the ramp.
        Invoke("Bigger",1f);
    }

    private void Bigger() {
        float rateNum = 100;
        var emission = this.gameObject.GetComponent<ParticleSystem>().emission;
        emission.rateOverTime = rateNum;
    }
}
