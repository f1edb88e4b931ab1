using BSKUtil;
using RenveVel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pop-up of one adventure level: its name, its rule and the best result so far, with a play
/// button.
/// </summary>
public class AdventureDialog : MonoBehaviour
{
    public Text levelNameText;
    public Text levelDescText;
    public Text bestRecordText;

    private AdventureLevel level;

    public void ShowDialog(AdventureLevel level)
    {
        this.level = level;
        levelNameText.text = level.LevelName;
        levelDescText.text = level.LevelDesc;
        AdventureGameRecord best = GameRecordManager.Instance.TopAdventureGameRecord(level.AdventureSetting.ID);
        bestRecordText.text = best != null ? best.AdventurePoint.ToString("0") : "-";
    }

    /// <summary>
    /// Play button: counts the play, makes this level the current one in adventure mode, and
    /// opens the game view in place of every window.
    /// </summary>
    public void OnClickPlay()
    {
        Singleton<SoundController>.Instance.PlayButtonPress();
        int levelIndex = level.AdventureSetting.ID;
        if (CommonDataManager.Instance.IsFirstPlayAdventureLevel(levelIndex))
        {
            EventLogger.Instance.LogEvent("adventure_first_play", "level", levelIndex.ToString());
        }
        CommonDataManager.Instance.AdventurePlayCount++;
        CommonDataManager.Instance.DailyAdventureCount++;
        AdventureManager.Instance.CurrentLevel = level;
        UserDataManager.Instance.CurrentPattern = BSKGameModel.Adventure;
        WindowUtil.CloseAllWindow();
        WindowUtil.ShowNormalWindow("ClassicView");
    }

    /// <summary>
    /// Close button.
    /// </summary>
    public void OnClickClose()
    {
        Singleton<SoundController>.Instance.PlayButtonPress();
        WindowUtil.CloseWindow(gameObject);
    }
}
