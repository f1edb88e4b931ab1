/*
 * Network retry dialog that opens in an error state. Confirming switches it to a loading state and
 * checks reachability every half second until a network is available, then the dialog closes. It
 * writes RemoteCallbackState as -1 when shown, 0 while waiting and 1 once a network is reachable.
 */
using System.Collections;
using System.Collections.Generic;
using RenveVel;
using UnityEngine;

public class ReconnectView : BaseDialog {
    [Header("ReconnectView")]
    [SerializeField]
    private GameObject LoadingView;
    [SerializeField]
    private GameObject NetErrorView;

    private Coroutine waitCoroutine;

    protected override void Start() {
        base.Start();
        Singleton<EventLogger>.Instance.LogEvent("internet_retry_result", "action", "show");
        Singleton<CommonDataManager>.Instance.RemoteCallbackState = -1;
        ShowError();
    }

    protected override void OnDestroy() {
        // Stopping the poll here keeps it from running on after the dialog is destroyed.
        if (waitCoroutine != null) {
            StopCoroutine(waitCoroutine);
        }
        base.OnDestroy();
    }

    protected override void OnClickConfirm() {
        base.OnClickConfirm();
        Singleton<CommonDataManager>.Instance.RemoteCallbackState = 0;
        waitCoroutine = StartCoroutine(WaitForRemoteCallback());
        ShowLoading();
    }

    private void ShowError() {
        NetErrorView.SetActive(true);
        LoadingView.SetActive(false);
        // confirmButton comes from BaseDialog, and keeping it enabled only in the error state
        // stops a second tap from starting another polling coroutine.
        confirmButton.interactable = true;
    }

    private void ShowLoading() {
        NetErrorView.SetActive(false);
        LoadingView.SetActive(true);
        confirmButton.interactable = false;
    }

    IEnumerator WaitForRemoteCallback() {
        Debug.Log("RemoteCallbackState:" + Singleton<CommonDataManager>.Instance.RemoteCallbackState);
        while (true) {
            // Reachability only reports whether some network route exists, not that any server
            // answers.
            bool hasInternet = Application.internetReachability != NetworkReachability.NotReachable;
            if (hasInternet) {
                Singleton<CommonDataManager>.Instance.RemoteCallbackState = 1;
                //事件统计
                Singleton<EventLogger>.Instance.LogEvent("internet_retry_result", "action", "success");
                break;
            }
            yield return new WaitForSeconds(0.5f);
        }
        CloseDialog();
    }
}
