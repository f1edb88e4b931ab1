using BSKCore;
using BSKUtil;
using RenveVel;
using UnityEngine;

/// <summary>
/// The back key. With a pop-up open it is sent to the pop-ups as Message.PressEscape (sender: the
/// pop-up root, so only the topmost pop-up reacts); during a round it pauses the game; on the
/// start screen it leaves the game, after the exit interstitial when that is switched on and
/// ready.
/// </summary>
public class ExitGame : MonoBehaviour
{
    private const string POPUP_ROOT_NAME = "PoupRoot";

    /// <summary>
    /// Set by SkinView while it is open: the back key then goes to the pop-ups, never to quitting.
    /// </summary>
    public bool skinViewEnabled;

    void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape))
        {
            return;
        }

        GameObject poupRoot = GameObject.Find(POPUP_ROOT_NAME);
        if (skinViewEnabled || HasOpenPopUp(poupRoot))
        {
            NotificationController.Instance.SendNotification(BSKCore.Message.PressEscape, poupRoot);
        }
        else if (GameController.Instance.IsPlaying)
        {
            GameController.Instance.ChangeStateToPause();
            WindowUtil.ShowPopUpWindow("PauseView");
        }
        else if (FindObjectOfType<StartView>() != null)
        {
            QuitGame();
        }
    }

    private bool HasOpenPopUp(GameObject poupRoot)
    {
        foreach (Transform child in poupRoot.transform)
        {
            if (child.gameObject.activeSelf)
            {
                return true;
            }
        }
        return false;
    }

    private void QuitGame()
    {
        if (CommonDataManager.Instance.ShowExitGameInterAds && Singleton<InterstitialAdsManager>.Instance.IsCanShow())
        {
            Singleton<InterstitialAdsManager>.Instance.ShowAd("exit", OnExitAdResult);
        }
        else
        {
            Application.Quit();
        }
    }

    private void OnExitAdResult(AdResult result, string name)
    {
        Application.Quit();
    }
}
