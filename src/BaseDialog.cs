/*
 * Base popup: Start wires exitButton to a close path, and wires confirmButton to a virtual hook
 * that only plays a sound and logs, so any closing on confirm is left to subclasses. Closing sets
 * the content animator's Disappear flag. A coroutine then waits closeAnimatioLength real seconds,
 * raises onDismiss and closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using BSKCore;
using BSKUtil;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseDialog : MonoBehaviour {
    /// <summary>
    /// Raised after the close delay and before the window closes. It is null when nothing is
    /// subscribed, which is why Close checks it.
    /// </summary>
    public event UnityAction onDismiss;

    [Header("BaseDialog")]
    [SerializeField]
    private Button exitButton;
    [SerializeField]
    protected Button confirmButton;
    [SerializeField]
    private Animator contentAnimator;

    /// <summary>
    /// Holds the pending close so that a repeated CloseDialog restarts the wait instead of firing
    /// onDismiss twice, and so that OnDestroy can cancel it.
    /// </summary>
    private Coroutine closeCoroutine = null;
    [SerializeField]
    private float closeAnimatioLength = .3f;

    // Use this for initialization
    protected virtual void Start() {
        if (exitButton) {
            exitButton.onClick.RemoveAllListeners();
            exitButton.onClick.AddListener(OnClickExit);
        }
        if (confirmButton) {
            confirmButton.onClick.RemoveAllListeners();
            confirmButton.onClick.AddListener(OnClickConfirm);
        }
    }

    protected virtual void OnDestroy() {
        if (closeCoroutine != null) {
            StopCoroutine(closeCoroutine);
        }
    }

    protected virtual void OnClickExit() {
        Singleton<SoundController>.Instance.PlayButtonPress();
        CloseDialog();

        Logger.I("Confirm Dialog " + gameObject.name, "Logger");
    }

    protected virtual void OnClickConfirm() {
        Singleton<SoundController>.Instance.PlayButtonPress();

        Logger.I("Confirm Dialog " + gameObject.name, "Logger");
    }

    protected void CloseDialog() {
        if (contentAnimator) {
            contentAnimator.SetBool("Disappear", true);
        }
        if (closeCoroutine != null) {
            StopCoroutine(closeCoroutine);
        }
        closeCoroutine = StartCoroutine(Close());
    }

    IEnumerator Close() {
        Singleton<SoundController>.Instance.PlayButtonPress();

        // Uses real time, so the delay still ends while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(closeAnimatioLength);
        if (onDismiss != null) {
            onDismiss();
        }

        WindowUtil.CloseWindow(this.gameObject);
    }
}
