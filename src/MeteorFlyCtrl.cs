/*
 * Flashes a meteor effect on each Count_Goal notification. The effect is created once in Start,
 * and each goal turns it on 0.2 seconds later and off 1.3 seconds after that; OnDestroy
 * unsubscribes.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using BSKCore;

public class MeteorFlyCtrl : MonoBehaviour {

    private GameObject _MeteorFly;

    // Use this for initialization
    void Start () {
        _MeteorFly = BSKUtil.WindowUtil.ShowThreeDWindow("MeteorFly", -1);
        Singleton<NotificationController>.Instance.AddNotificationListener(Message.Count_Goal, Goal);
    }

    private void Goal(Notification notification) {
        if (gameObject.activeInHierarchy) {
            StartCoroutine(OnGoal());
        }
    }
    IEnumerator OnGoal() {
        yield return new WaitForSeconds(0.2f);
        _MeteorFly.SetActive(true);
        yield return new WaitForSeconds(1.3f);
        _MeteorFly.SetActive(false);
    }
    /// <summary>
    /// Unsubscribing here keeps the notification singleton from calling Goal on a destroyed
    /// component.
    /// </summary>
    void OnDestroy() {
        Singleton<BSKCore.NotificationController>.Instance.RemoveEventListener(BSKCore.Message.Count_Goal, Goal);
        StopAllCoroutines();
    }
}
