/*
 * Exposes read-only score views by caching the player and AI goal settings from the GameController
 * when the singleton is constructed. IsWin requires the player's score to be strictly greater, so
 * a tie counts as not winning.
 */
using UnityEngine;
using System.Collections.Generic;
using BSKCore;

public class ScoreController : Singleton<ScoreController>
{

    private EnvironmentConfig environmentConfig;
    private GoalSetting playerGoalSetting;
    private GoalSetting aiGoalSetting;

    private bool isDirty;

    private List<int> goalBounsState;

    public int CleanCount
    {
        get {  return playerGoalSetting.CleanCount; }
    }

    public int CurrentScore
    {
        get {  return playerGoalSetting.currentScore; }
    }

    public int OpponentScore
    {
        get { return aiGoalSetting.currentScore; }
    }

    public bool IsWin
    {
        get { return CurrentScore > OpponentScore; }
    }

    public ScoreController()
    {
        environmentConfig = GameController.Instance.EnvironmentConfig;
        playerGoalSetting = GameController.Instance.playerGoalSetting;
        aiGoalSetting = GameController.Instance.aiGoalSetting;
    }
}
