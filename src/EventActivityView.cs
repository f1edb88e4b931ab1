/*
 * Every value comes from EventManager.Instance: CurrentEvent gives the text and the best score,
 * and CurrentLeaderboard gives the rows. Refresh rebuilds the whole panel. It runs at Start and
 * again on each OnEventLeaderboardLoaded, and that handler is attached in OnEnable and detached in
 * OnDisable, so a hidden or destroyed panel is not called.
 */
using System;
using System.Text;
using BSKUtil;
using RenveVel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The open event: its title and description, the top of its leaderboard, the player's row and
/// best score, and the button that starts an event round. A leaderboard fetched while it is open
/// is shown at once.
/// </summary>
public class EventActivityView : MonoBehaviour
{
    [SerializeField]
    private Text _Title;
    [SerializeField]
    private Text _Desc;
    [SerializeField]
    private Text _TopList;
    [SerializeField]
    private Text _MyRank;
    [SerializeField]
    private Text _BestScore;

    void OnEnable()
    {
        EventManager.Instance.OnEventLeaderboardLoaded += OnLeaderboardLoaded;
    }

    void OnDisable()
    {
        EventManager.Instance.OnEventLeaderboardLoaded -= OnLeaderboardLoaded;
    }

    void Start()
    {
        Refresh();
    }

    private void OnLeaderboardLoaded(object sender, EventArgs args)
    {
        Refresh();
    }

    private void Refresh()
    {
        EventInfoModel eventInfo = EventManager.Instance.CurrentEvent;
        _Title.text = eventInfo.title;
        _Desc.text = eventInfo.desc;
        _BestScore.text = EventManager.Instance.MaxScoreInEvent(eventInfo.event_id).ToString();

        StringBuilder top = new StringBuilder();
        // This stays "-" when no leaderboard has loaded or the player is not in nearby_list.
        _MyRank.text = "-";
        EventLeaderboard leaderboard = EventManager.Instance.CurrentLeaderboard;
        if (leaderboard != null && leaderboard.top_list != null)
        {
            foreach (EventLeaderboardItem item in leaderboard.top_list)
            {
                top.AppendLine(Row(item));
            }
        }
        if (leaderboard != null && leaderboard.nearby_list != null)
        {
            foreach (EventLeaderboardItem item in leaderboard.nearby_list)
            {
                // The player's row is found by matching user_id with the saved UserId. If there
                // are several matches, the last one wins.
                if (item.user_id == CommonDataManager.Instance.UserId)
                {
                    _MyRank.text = Row(item);
                }
            }
        }
        // TrimEnd drops the line break AppendLine leaves after the last row. An empty top list
        // gives empty text.
        _TopList.text = top.ToString().TrimEnd();
    }

    private static string Row(EventLeaderboardItem item)
    {
        // For example, rank 3, user_name "A" and score 120 give "3. A 120".
        return string.Format("{0}. {1} {2}", item.rank, item.user_name, item.score);
    }

    public void OnClickPlay()
    {
        SoundController.Instance.PlayButtonPress();
        // This must be set before EventView opens, so that GameController's EndRound opens
        // EventScoreView for this round.
        UserDataManager.Instance.CurrentPattern = BSKGameModel.Event;
        WindowUtil.CloseWindow(gameObject);
        WindowUtil.ShowNormalWindow("EventView");
    }

    public void OnClickClose()
    {
        SoundController.Instance.PlayButtonPress();
        WindowUtil.CloseWindow(gameObject);
    }
}
