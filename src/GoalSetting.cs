/*
 * Scores each made basket and tracks streak counters for a game. OnGoal copies the ball's
 * collision count and converted peak height into goalState. CaculateGoalStatus then builds an
 * ascending list of bonus ranks, adds their scores from environmentConfig to currentScore and logs
 * the shot in GoalTimeModel. OnGoal finally moves the ball between the normal, bonus and ultimate
 * effects according to the clean-streak count. GoalPoupText and isGoalBeyondNormal read the
 * highest rank of the last shot, and Initialize must run before OnGoal because it creates
 * goalState and goalTimeModel.
 */
using System;
using System.Collections.Generic;
using Controller;
using UnityEngine;

/// <summary>
/// 进球结算
/// </summary>
[CreateAssetMenu(menuName = "Config/Goal Config")]
public class GoalSetting : ScriptableObject
{
    private const float Height_Convert_Coefficient = 0.002118644f;
    public EnvironmentConfig environmentConfig;
    public int currentScore = 0;
    /// <summary>
    /// Run of consecutive clean goals; it drops to zero on the first goal whose collisions exceed
    /// MaxCollideCount.
    /// </summary>
    public int CleanCount = 0;
    public int MaxCleanCount { get; private set; }
    public int HighDropCount { get; private set; }
    public int TotalGoalCount { get; private set; }
    public int SingleShotScore { get; private set; }
    public bool isOnFire { get; private set; }
    /// <summary>
    /// When true, or when goalBounsState is null, the next rank read recomputes the shot through
    /// CaculateGoalStatus.
    /// </summary>
    private bool isDirty = false;
    List<int> goalBounsState = null;
    public GoalState goalState;
    private GoalTimeModel goalTimeModel;
    public GoalTimeModel GoalTimeSequence { get { return goalTimeModel; } }

    //进球状态
    private const int STATE_NORMAL = 1;
    private const int STATE_CLEAN = 2;
    private const int STATE_LONG = 3;
    private const int STATE_COMBO = 4;
    private const int STATE_BUZZER = 5;

    public virtual void Initialize()
    {
        goalState = new GoalState();
        goalTimeModel = new GoalTimeModel();
        ReSetData();
    }

    /// <summary>
    /// Unity editor callback for resetting the asset; it only replaces goalState and leaves the
    /// counters and score as they were.
    /// </summary>
    void Reset()
    {
        goalState = new GoalState();
    }

    public void OnGoal(Ball ball)
    {
        // These fields must be set before CaculateGoalStatus, which reads them to choose the
        // ranks.
        goalState.collideCount = ball.collideCount;
        goalState.maxHeight = RealBallHeight(ball.maxHeight);
        // The streak is seeded from ScoreController, then raised or cleared by CaculateGoalStatus.
        goalState.CleanCount = Singleton<ScoreController>.Instance.CleanCount;
        CaculateGoalStatus();

        // goalState.ballEffect is the effect the ball had going into this shot. Example: from
        // Normal, two clean goals in a row raise StateCleanCount to 2 and switch to Bonus. One
        // more clean goal while in Bonus switches to Ultimate. A goal that is not clean resets the
        // count to 0, which returns Bonus or Ultimate to normal.
        switch (goalState.ballEffect)
        {
            case BallEffectState.Normal:
                if (goalState.StateCleanCount >= 2)
                {
                    ball.EnterBonusStatus();
                }

                isOnFire = false;
                break;
            case BallEffectState.Bonus:
                if (goalState.StateCleanCount >= 1)
                {
                    ball.EnterUtilmateStatus();
                    isOnFire = true;
                }
                else
                {
                    ball.EnterNormalStatus();
                    isOnFire = false;
                }

                break;
            case BallEffectState.Utilmate:
                if (goalState.StateCleanCount == 0)
                {
                    ball.EnterNormalStatus();
                }

                isOnFire = true;
                break;
        }
    }

    /// <summary>
    /// 实际球高
    /// </summary>
    /// <param name="localHeight"></param>
    /// <returns></returns>
    private float RealBallHeight(float localHeight)
    {
        // Shifts and scales the local height before it is compared with HeightLimit; for example,
        // a localHeight of -541 gives 0, and 0 gives about 1.146.
        return (localHeight + 541f) * Height_Convert_Coefficient;
    }

    /// <summary>
    /// 计算进球档次，返回状态列表
    /// </summary>
    /// <param name="state"></param>
    List<int> GoalBounsState(GoalState state)
    {
        // This fallback runs a full scoring pass, so reading the rank after ResetGoalBonusState
        // also adds to the counters, the score and the time log.
        if (isDirty || goalBounsState == null)
        {
            CaculateGoalStatus();
        }

        return goalBounsState;
    }

    void CaculateGoalStatus()
    {
        // Ranks are appended in ascending order starting with STATE_NORMAL, so the list is never
        // empty and its last item is the highest rank reached.
        var rank = new List<int>(1);
        rank.Add(STATE_NORMAL);

        // A goal is clean when its collisions do not exceed MaxCollideCount; a count equal to the
        // limit still counts as clean.
        if (goalState.collideCount <= environmentConfig.MaxCollideCount)
        {
            rank.Add(STATE_CLEAN);
            CleanCount++;
            goalState.CleanCount++;
            goalState.StateCleanCount++;

            MaxCleanCount = Math.Max(MaxCleanCount, CleanCount);
        }
        else
        {
            CleanCount = 0;
            goalState.CleanCount = 0;
            goalState.StateCleanCount = 0;
        }

        if (goalState.maxHeight >= environmentConfig.HeightLimit)
        {
            rank.Add(STATE_LONG);
            HighDropCount++;
        }

        // Tested after the clean step, so the current goal already counts toward ComboLimit.
        if (goalState.CleanCount >= environmentConfig.ComboLimit)
        {
            rank.Add(STATE_COMBO);
        }

        if (GameController.Instance.IsCompelete())
        {
            rank.Add(STATE_BUZZER);
        }

        TotalGoalCount++;
        // Clearing isDirty here lets later rank reads reuse this list instead of scoring the shot
        // again.
        goalBounsState = rank;
        SingleShotScore = GoalScore(rank);
        currentScore += SingleShotScore;
        goalTimeModel.AddRecord(SingleShotScore);
        isDirty = false;
    }

    public int LastBonusState(GoalState state)
    {
        var states = GoalBounsState(state);
        // Returns the top rank of the last computed shot; for example, a clean long goal gives
        // STATE_LONG.
        return states[states.Count - 1];
    }

    public void ResetGoalBonusState()
    {
        isDirty = true;
        goalBounsState = null;
        isOnFire = false;
    }

    /// <summary>
    /// 根据状态列表，计算进球分数
    /// </summary>
    /// <param name="statuStack"></param>
    /// <returns></returns>
    int GoalScore(List<int> statuStack)
    {
        int goalScore = 0;
        if (statuStack == null)
        {
            return goalScore;
        }

        // The order does not change the sum. Example: ranks [NORMAL, CLEAN, LONG] add NormalScore
        // + ClearScore + LongScore, plus EffectScore when the ball is in the ultimate effect.
        for (int i = statuStack.Count - 1; i >= 0; i--)
        {
            switch (statuStack[i])
            {
                case STATE_NORMAL:
                    goalScore += environmentConfig.NormalScore;
                    break;
                case STATE_CLEAN:
                    goalScore += environmentConfig.ClearScore;
                    break;
                case STATE_LONG:
                    goalScore += environmentConfig.LongScore;
                    break;
                case STATE_COMBO:
                    goalScore += environmentConfig.ComboScore;
                    break;
                case STATE_BUZZER:
                    goalScore += environmentConfig.BuzzerScore;
                    break;
            }
        }

        if (goalState.ballEffect == BallEffectState.Utilmate)
        {
            goalScore += environmentConfig.EffectScore;
        }

        return goalScore;
    }

    /// <summary>
    /// 进球弹窗内容
    /// </summary>
    /// <returns></returns>
    public string GoalPoupText()
    {
        // The default branch is reached only for a rank outside the five constants.
        switch (LastBonusState(goalState))
        {
            case STATE_NORMAL:
                return environmentConfig.NormalString;
            case STATE_CLEAN:
                return environmentConfig.ClearString;
            case STATE_LONG:
                return environmentConfig.LongString;
            case STATE_COMBO:
                return environmentConfig.ComboString;
            case STATE_BUZZER:
                return environmentConfig.BuzzerString;
            default:
                throw new Exception("不确定的进球状态");
        }
    }

    public void ReSetData()
    {
        ResetGoalBonusState();
        currentScore = 0;
        CleanCount = 0;
        HighDropCount = 0;
        MaxCleanCount = 0;
        TotalGoalCount = 0;
        // Guards calls made before Initialize has created the time model.
        if (goalTimeModel != null)
        {
            goalTimeModel.Reset();
        }
    }

    /// <summary>
    /// True when the last shot earned any rank above normal.
    /// </summary>
    public bool isGoalBeyondNormal()
    {
        return LastBonusState(goalState) >= STATE_CLEAN;
    }
}

/// <summary>
/// 进球状态
/// </summary>
[System.Serializable]
public class GoalState
{
    public float maxHeight = 0.0f;
    public int collideCount = 0;
    public int CleanCount = 0;
    public int StateCleanCount = 0;
    public BallEffectState ballEffect;


    public override string ToString()
    {
        return string.Format("goal state: height-> {0} collideCount -> {1} ballEffect -> {2}", maxHeight, collideCount, ballEffect);
    }

    /// <summary>
    /// Copies all five value fields, so the copy can be changed without touching the original.
    /// </summary>
    public GoalState Clone()
    {
        return new GoalState()
        {
            maxHeight = maxHeight,
            collideCount = collideCount,
            CleanCount = CleanCount,
            StateCleanCount = StateCleanCount,
            ballEffect = ballEffect
        };
    }
}

/// <summary>
/// Logs each goal's score with a millisecond timestamp measured from the model's start time.
/// </summary>
public class GoalTimeModel
{
    int startTime = 0;

    int CurrentTimeMilliSecond
    {
        get
        {
            // Unity time in seconds scaled to whole milliseconds; for example, 12.5 s gives 12500.
            return (int)(Time.time * 1000.0f);
        }
    }
    public List<GoalTimeRecord> recordList;
    public double gameTime;
    public GoalTimeModel()
    {
        recordList = new List<GoalTimeRecord>();
        startTime = CurrentTimeMilliSecond;
    }

    public void AddRecord(int score)
    {
        GoalTimeRecord GTRecord = new GoalTimeRecord();
        // Measured from startTime, so after Reset the timestamps start again near zero.
        GTRecord.timestamp = CurrentTimeMilliSecond - startTime;
        GTRecord.score = score;
        recordList.Add(GTRecord);
    }

    public override string ToString()
    {
        // Updates gameTime as a side effect, then LitJson serializes the records to a JSON array.
        gameTime = Time.time - startTime;
        return LitJson.JsonMapper.ToJson(recordList);
    }

    internal void Reset()
    {
        startTime = CurrentTimeMilliSecond;
        recordList.Clear();
    }
}

public class GoalTimeRecord
{
    public int timestamp;
    public int score;
}
