/// <summary>
/// A row of CSVTable/AdventureSetting.
/// </summary>
public class TAdventureSetting
{
    public int ID;
    public double TargetValue;
    public double TimeLimit;
    public int Type;
    public string Name;
    public string Desc;
    public string ActiveColor;
    public string IdleColor;
}
