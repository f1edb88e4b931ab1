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
        if (levelNameText != null)
        {
            levelNameText.text = level.LevelName;
        }
        if (levelDescText != null)
        {
            levelDescText.text = level.LevelDesc;
        }
        if (bestRecordText != null)
        {
            AdventureGameRecord best = GameRecordManager.Instance.TopAdventureGameRecord(level.AdventureSetting.ID);
            bestRecordText.text = best != null ? best.AdventurePoint.ToString("0") : "-";
        }
    }

    /// <summary>
    /// Play button: makes this level the current one in adventure mode and closes the dialog.
    /// </summary>
    public void OnClickPlay()
    {
        Singleton<SoundController>.Instance.PlayButtonPress();
        AdventureManager.Instance.CurrentLevel = level;
        UserDataManager.Instance.CurrentPattern = BSKGameModel.Adventure;
        WindowUtil.CloseWindow(gameObject);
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
