/*
 * Each frame, if a target is set, copies its rotation and moves this object to its position plus
 * Offset.
 */
using UnityEngine;

public class FollowUpTransform : MonoBehaviour {
    [Header("需要同步位置的物体")]
    public Transform target;
    [Header("偏移位置")]
    public Vector3 Offset = Vector3.zero;

    // Update is called once per frame
    void Update() {
        if (target) {
            transform.position = target.position + Offset;
            transform.rotation = target.rotation;
        }
    }
}
