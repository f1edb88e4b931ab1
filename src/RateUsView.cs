/*
 * Rate-us dialog. Showing it logs an event and states the coin reward; confirming opens the
 * platform rating, marks the app as rated, and adds RateReward coins before closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsView : BaseDialog {


    [Header("RateUsView")]
    [SerializeField]
    private Text message;

    protected override void Start() {
        base.Start();
        Singleton<EventLogger>.Instance.LogEvent("rate_us", "action", "show");
        message.text = string.Format("Rate us 5 stars for {0}", Singleton<RenveVel.CommonDataManager>.Instance.RateReward);
    }

    protected override void OnClickConfirm() {
        base.OnClickConfirm();
        //事件统计
        Singleton<EventLogger>.Instance.LogEvent("rate_us", "action", "rate");
        PlatfromHelper.Instance.rateUs();
        Singleton<RenveVel.CommonDataManager>.Instance.hasRateApp = true;
        // The amount credited here is the same RateReward value shown in the message at Start.
        Singleton<CoinManager>.Instance.CoinCount += Singleton<RenveVel.CommonDataManager>.Instance.RateReward;
        CloseDialog();
    }
}
