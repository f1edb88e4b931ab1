/*
 * Shows a loading popup and blocks input on the UIRoot canvas, then after two seconds closes the
 * popup and restores input.
 */
using UnityEngine;
using BSKUtil;

public class RestoreBtn : MonoBehaviour {

    GameObject dialog;
    CanvasGroup rootCanvasGroup;

	public void ShowLoading () {
        dialog = BSKUtil.WindowUtil.ShowPopUpWindow("LoadingDialog", -1, false);
        rootCanvasGroup = GameObject.Find("UIRoot").GetComponent<CanvasGroup>();
        if(rootCanvasGroup != null)
        {
            rootCanvasGroup.blocksRaycasts = false;
        }
        // Invoke finds the method by its string name, so renaming DismissLoading stops the timer
        // without a compile error.
        Invoke("DismissLoading", 2.0f);
    }

    public void DismissLoading()
    {
        if(dialog != null)
        {
            BSKUtil.WindowUtil.CloseWindow(dialog);            
        }
        if (rootCanvasGroup != null)
        {
            rootCanvasGroup.blocksRaycasts = true;
        }
    }
}
