/// <summary>
/// A row of CSVTable/AILevel.
/// </summary>
public class TAILevelModel
{
    public int aiLevel;
    public double aiShootDetectProb;
    public double aiBarrierDetectProb;
    public double aiSmartProb;
}
