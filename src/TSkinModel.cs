/// <summary>
/// A row of CSVTable/SkinName.
/// </summary>
public class TSkinModel
{
    public int ID;
    public string SkinName;
    public string JPGName;
}
