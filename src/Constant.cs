/// <summary>
/// Indices 0, 1 and 2 for the left, middle and right figure.
/// </summary>
public static class Constant
{
    public const int FIGURE_LEFT_INDEX = 0;
    public const int FIGURE_MIDDLE_INDEX = 1;
    public const int FIGURE_RIGHT_INDEX = 2;
}
