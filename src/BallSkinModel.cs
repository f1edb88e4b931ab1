using System.Collections.Generic;
using LitJson;
using RenveVel;
using UnityEngine;

/// <summary>
/// A ball skin that has to be unlocked, built from its UnlockSkinCondition row.
/// </summary>
public class BallSkinModel
{
    private const int COIN_ONLY = 1;

    private readonly TUnlockSkinConditionModel condition;

    public BallSkinModel(TUnlockSkinConditionModel model)
    {
        condition = model;
    }

    public string Name
    {
        get { return condition.Name; }
    }

    public Sprite BallSprite { get; set; }

    public string Description
    {
        get { return condition.Description; }
    }

    /// <summary>
    /// The achievement, a SkinUnlockType value.
    /// </summary>
    public int UnlockType
    {
        get { return condition.Type; }
    }

    public int UnlockNum
    {
        get { return condition.UnlockNumber; }
    }

    /// <summary>
    /// -1 achievement only, 0 achievement or coins, 1 coins only.
    /// </summary>
    public int CoinUnlockType
    {
        get { return condition.CoinUnlockType; }
    }

    public int CoinUnlockNum
    {
        get { return condition.CoinCount; }
    }

    public bool InSpecialGroup
    {
        get { return condition.InSpecialGroup; }
    }

    public bool InRandomGroup
    {
        get { return condition.InRandomGroup; }
    }

    /// <summary>
    /// A skin that can be had for its achievement is unlocked once the achievement's progress
    /// reaches UnlockNum; a coins-only skin never is.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            if (CoinUnlockType == COIN_ONLY)
            {
                return false;
            }
            return CurrentProgress() >= UnlockNum;
        }
    }

    /// <summary>
    /// The progress of the skin's achievement, read as SkinDialog shows it.
    /// </summary>
    private int CurrentProgress()
    {
        CommonDataManager data = Singleton<CommonDataManager>.Instance;
        switch ((SkinUnlockType)UnlockType)
        {
            case SkinUnlockType.ContinuousDays:
                if (!string.IsNullOrEmpty(data.ContinuousGameDays))
                {
                    return JsonMapper.ToObject<LoginTimeModel>(data.ContinuousGameDays).ContinuousDay;
                }
                return 0;
            case SkinUnlockType.BestScore:
                return data.BestScore;
            case SkinUnlockType.PlaySessions:
                return data.PlaySessions;
            case SkinUnlockType.MaxCombo:
                return data.MaxCombo;
            case SkinUnlockType.Goals:
                return data.GoalsNum;
            case SkinUnlockType.DifferentSkinsUsed:
                return CountNames(data.UseDifferentSkinNames);
            case SkinUnlockType.DifferentSkinsTried:
                return CountNames(data.TryDifferentSkinNames);
            case SkinUnlockType.TrySkinTimes:
                return data.TrySkinTimes;
            default:
                return 0;
        }
    }

    private static int CountNames(string jsonNames)
    {
        if (string.IsNullOrEmpty(jsonNames))
        {
            return 0;
        }
        return JsonMapper.ToObject<List<string>>(jsonNames).Count;
    }
}
