/// <summary>
/// Shared string constant naming the goal message, whose value is "goal".
/// </summary>
public static class AIConst
{
    public const string MSG_GOAL = "goal";
}
