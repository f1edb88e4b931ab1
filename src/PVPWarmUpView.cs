/*
 * Runs a 3-2-1 countdown on a text element before a match, then closes its own window and sends
 * PlayStart so that play begins.
 */
using BSKCore;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class PVPWarmUpView : MonoBehaviour {

    // Use this for initialization
    [Header("动画UI")]
    public Text CountDownTxt;
    private const float Count_Down_Time = 1f;

    void Start () {
        StartCoroutine(CountDown());
	}

    void OnDestroy() {
        StopCoroutine(CountDown());
    }

    IEnumerator CountDown() {
        CountDownTxt.transform.localScale = new Vector3(1.5f,1.5f,1);
        CountDownTxt.transform.DOScale(Vector3.one,0.5f);
        yield return new WaitForSeconds(0.5f);
        // Each pass shows i and fades and grows the text over 0.9 seconds; the one-second wait
        // keeps the passes from overlapping.
        for (int i = 3; i > 0; i--) {
            Singleton<SoundController>.Instance.PlayCountDown();
            CountDownTxt.text = i.ToString();
            CountDownTxt.CrossFadeAlpha(0, 0.9f, false);
            // The callback reads the captured i at 0.9 seconds, before the loop decrements it, so
            // it shows the next number. With i = 3 it shows "3" and then "2" just before the next
            // pass; the final pass shows "0".
            CountDownTxt.transform.DOScale(new Vector3(3,3,3), 0.9f).OnComplete(() => 
            {
                CountDownTxt.CrossFadeAlpha(1, 0.1f, false);
                string finalCountDown = string.Empty;
                if (i-1 == 0) {
                    finalCountDown = "0";
                } else {
                    finalCountDown = (i - 1).ToString();
                }               
                CountDownTxt.text = finalCountDown;
                CountDownTxt.transform.DOScale(new Vector3(1, 1, 1), 0.1f);
            });
            yield return new WaitForSeconds(Count_Down_Time);
        }
        Singleton<SoundController>.Instance.PlayLastCountDown();
        yield return new WaitForSeconds(0.5f);
        EndCountDown();
    }

    /// <summary>
    /// The window closes before PlayStart is sent, so listeners react only after this countdown is
    /// gone.
    /// </summary>
    void EndCountDown() {
        BSKUtil.WindowUtil.CloseWindow(this.gameObject);
        Singleton<NotificationController>.Instance.SendNotification(Message.PlayStart);
        Singleton<SoundController>.Instance.StopEnvrionmentAudio();
    }
}
