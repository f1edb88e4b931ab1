/*
 * Snaps the ring back to its starting local position whenever the object named "ball_2D" stops
 * touching it.
 */
using UnityEngine;

public class RingCtrl : MonoBehaviour {

    private Vector3 ringOriginPos;

    // Use this for initialization
    void Start () {
        ringOriginPos = transform.localPosition;
    }

    private void OnCollisionExit2D(Collision2D other) {
        if (other.gameObject.name == "ball_2D") {
            transform.localPosition = ringOriginPos;
        }
    }
}
