/*
 * Writes the AI challenge level typed into a text field to the assigned AIMode asset, then starts
 * a classic-mode game in the main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using BSKCore;
using RenveVel;
using BSKUtil;

public class SettingView : MonoBehaviour {

    public AIMode aIMode;
    public InputField idleIntervalInput;
    public InputField idleHeightInput;
    public InputField attackIntervalInput;
    public InputField attackRangeInput;
    public InputField attackPercentInput;
    public InputField attackAngleInput;
    public InputField blockIntervalInput;
    public InputField blockPercentInput;

    public InputField blockChallengeLevel;

    void Start () {
        // The "0" format prints the level with no decimal places.
        blockChallengeLevel.text = aIMode.AIChallengeLevel.ToString("0");
    }

    /// <summary>
    /// Null or unparsable text gives 0, so "abc" becomes 0f and "2.5" becomes 2.5f. Parsing follows
    /// the current culture.
    /// </summary>
    private float StrToFloat(string FloatString)
    {
        if (FloatString != null)
        {
            float _Float;

            if (float.TryParse(FloatString, out _Float))
            {
                return _Float;
            }
            else
            {
                return 0f;
            }
        }
        else
        {
            return 0f;
        }
    }


    void SaveSetting()
    {
        // The int cast truncates toward zero, so "2.9" saves level 2 and empty text saves 0.
        aIMode.AIChallengeLevel = (int)StrToFloat(blockChallengeLevel.text);
    }

    public void EnterShootScene()
    {
        SaveSetting();
        WindowUtil.CloseWindow(gameObject);
        UserDataManager.Instance.CurrentPattern = BSKGameModel.Classic;
        BSKSceneManager.LoadMainScene();
    }
}
