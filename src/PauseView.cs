/*
 * Pause window whose two buttons either resume play or reload the menu scene. While the window is
 * enabled, an Escape notification also resumes play, but only when this window is the last child
 * of the sender.
 */
using BSKCore;
using System.Collections.Generic;
using UnityEngine;

public class PauseView : MonoBehaviour {

    private Dictionary<string, GameObject> allObjects;
    private GameObject _ResumeButton;
    private GameObject _RestartButton;

    // Use this for initialization
    void Start() {
        InitView();
    }

    /// <summary>
    /// Subscribing on enable and unsubscribing on disable means a hidden pause view ignores Escape.
    /// </summary>
    void OnEnable() {
        Singleton<BSKCore.NotificationController>.Instance.AddNotificationListener(BSKCore.Message.PressEscape, Escape);
    }

    void OnDisable() {
        Singleton<BSKCore.NotificationController>.Instance.RemoveEventListener(BSKCore.Message.PressEscape, Escape);
    }

    private void InitView() {
        // Buttons are found by object name, and the dictionary indexer throws if either name is
        // missing from the hierarchy.
        allObjects = BSKUtil.GameUIUtils.CollectAllGameObjects(gameObject);
        _ResumeButton = allObjects["ButtonResume"];
        _RestartButton = allObjects["ButtonHome"];
        BSKCore.UIEventListener.Get(_ResumeButton).onClick = OnResumeGame;
        BSKCore.UIEventListener.Get(_RestartButton).onClick = OnRestart;
    }

    private void OnResumeGame(GameObject go) {
        Singleton<SoundController>.Instance.PlayButtonPress();
        BSKUtil.WindowUtil.CloseWindow(gameObject);
        MonoSingleton<GameController>.Instance.ChangeStateToPlay();
    }

    private void Escape(Notification notific) {
        // The last child is drawn on top, so this check, done by name, makes Escape close only the
        // frontmost window.
        if (notific.sender.gameObject.transform.childCount >= 1 && notific.sender.gameObject.transform.GetChild(notific.sender.gameObject.transform.childCount - 1).name == gameObject.name) {
            BSKUtil.WindowUtil.CloseWindow(gameObject);
            MonoSingleton<GameController>.Instance.ChangeStateToPlay();
        }

    }

    private void OnRestart(GameObject go) {
        Singleton<SoundController>.Instance.PlayButtonPress();
        BSKSceneManager.RestartMenuScene();
    }
}
