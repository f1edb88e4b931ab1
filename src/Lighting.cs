/*
 * Shows a lightning effect briefly after each Count_Goal notification. Start creates the effect
 * window and subscribes, each goal starts a timed coroutine, and OnDestroy unsubscribes.
 */
using BSKCore;
using UnityEngine;
using System.Collections;

public class Lighting : MonoBehaviour {
    private GameObject _Lighting;
    private bool isFromUnlock = false;
    // Use this for initialization
    void Start () {
        _Lighting = BSKUtil.WindowUtil.ShowThreeDWindow("Lightning_Animation", -1);
        Singleton<NotificationController>.Instance.AddNotificationListener(Message.Count_Goal, Goal);
    }

    private void Goal(Notification notification) {
        // StartCoroutine cannot run on an inactive object, so goals that arrive while this one is
        // hidden are ignored.
        if (gameObject.activeInHierarchy) {
            StartCoroutine(OnGoal());
        }
    }
    IEnumerator OnGoal() {
        yield return new WaitForSeconds(0.2f);
        _Lighting.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        _Lighting.SetActive(false);
    }
    void OnDestroy() {
        Singleton<BSKCore.NotificationController>.Instance.RemoveEventListener(BSKCore.Message.Count_Goal, Goal);
        StopAllCoroutines();
    }
}
