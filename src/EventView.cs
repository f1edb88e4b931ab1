/*
 * Awake readies the round's record, zeroes the shared star counter and wires EventUIHelper to the
 * player's GoalSetting. Update polls that GoalSetting and the clock rather than listening for
 * goals. Any change in the shown score becomes a difference that is recorded, animated and passed
 * to EventManager. The rank handler is attached in Awake and detached in OnDestroy.
 */
using System;
using BSKCore;
using BSKUtil;
using RenveVel;
using UnityEngine;

/// <summary>
/// The event round's screen. It keeps EventManager.CurrentGameRecord (the score and its times) and
/// shows time, score, combo and rank-ups through EventUIHelper. In star eater the score is the
/// stars collected and every goal puts out a new star; in the other modes it is the goal score.
/// </summary>
public class EventView : MonoBehaviour
{
    [SerializeField]
    private IntVariable collectStarNum;

    private EventUIHelper uiHelper;
    private EventGameRecord record;
    private GoalSetting playerGoalSetting;
    private int eventType;
    private int goalCount;

    void Awake()
    {
        // The record is created on the first event round and reused after that. Reset clears
        // whatever the previous round left in it.
        if (EventManager.Instance.CurrentGameRecord == null)
        {
            EventManager.Instance.CurrentGameRecord = new EventGameRecord();
        }
        record = EventManager.Instance.CurrentGameRecord;
        record.Reset();
        collectStarNum.Value = 0;
        playerGoalSetting = GameController.Instance.playerGoalSetting;
        eventType = EventManager.Instance.CurrentEvent.config.eventType;

        uiHelper = new EventUIHelper(GameUIUtils.CollectAllGameObjects(gameObject));
        uiHelper.playerGoalSetting = playerGoalSetting;
        uiHelper.Init(eventType);
        EventManager.Instance.OnEventRankUpdate += OnRankUpdate;
    }

    void OnDestroy()
    {
        EventManager.Instance.OnEventRankUpdate -= OnRankUpdate;
    }

    private void OnRankUpdate(object sender, EventArgs args)
    {
        uiHelper.NotifyRankChange();
    }

    void Update()
    {
        // Negative time is clamped to zero and partial seconds round up, so 2.1 seconds left shows
        // 3 and 0 shows only when the clock has run out.
        uiHelper.ShowTimeText((int)Math.Ceiling(Mathf.Max(0f, GameController.Instance.TimeLeft)));

        // Any change in the goal total since the last frame asks for a new star. goalCount is
        // updated every frame, so one goal sends one notification.
        if (eventType == (int)ModeType.StarEater && playerGoalSetting.TotalGoalCount != goalCount)
        {
            NotificationController.Instance.SendNotification((uint)NOTIFICATION_ENUM.CARDS_READY);
        }
        goalCount = playerGoalSetting.TotalGoalCount;

        int score = eventType == (int)ModeType.StarEater ? collectStarNum.Value : playerGoalSetting.currentScore;
        if (score == record.PlayScore)
        {
            return;
        }
        // Only the difference is recorded. For example, a score of 12 after 9 adds 3 to
        // GoalTimeSequence and to the UI, and then PlayScore becomes 12.
        record.GoalTimeSequence.AddRecord(score - record.PlayScore);
        uiHelper.AddScore(score - record.PlayScore);
        record.PlayScore = score;
        switch (eventType)
        {
            case (int)ModeType.StarEater:
                uiHelper.RefreshStarScore(score);
                break;
            case (int)ModeType.CrazyHoops:
                uiHelper.RefreshCraryHoopsScore(score);
                break;
            case (int)ModeType.Combo:
                uiHelper.RefreshComboScore(score);
                break;
            default:
                uiHelper.RefreshClassicScore(score);
                break;
        }
        EventManager.Instance.RefreshPLayScore(score);
    }
}
