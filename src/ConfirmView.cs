/*
 * Confirm popup for the chosen team that shows TeamManager's current team logo. BtnClose closes
 * only this popup, and BtnYes logs the choice and moves on to StartView.
 */
using RenveVel;
using BSKUtil;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmView : MonoBehaviour
{
    private System.Collections.Generic.Dictionary<string, GameObject> allObjects;
    void Awake()
    {
        allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        GameObject go = allObjects["BtnYes"];
        BSKCore.UIEventListener.Get(go).onClick = OnClickYes;
        GameObject btnClose = allObjects["BtnClose"];
        BSKCore.UIEventListener.Get(btnClose).onClick = OnClickClose;
        Image img = allObjects["TeamLogo"].GetComponent<Image>();
        // The logo is read once in Start, so a later team change is not reflected in it.
        img.sprite = TeamManager.Instance.CurrentTeamSprite;
    }

    private void OnClickClose(GameObject go)
    {
        WindowUtil.CloseWindow(gameObject);
    }

    private void OnClickYes(GameObject obj)
    {
        // Every open window is closed before the choice is logged and StartView is opened as a
        // normal window.
        WindowUtil.CloseAllWindow();
        Singleton<EventLogger>.Instance.LogEvent("choose_team", "action", "TeamName : " + TeamManager.Instance.CurrentTeamName);
        WindowUtil.ShowNormalWindow("StartView");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
