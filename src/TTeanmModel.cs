/// <summary>
/// A row of CSVTable/TeamName.
/// </summary>
public class TTeanmModel
{
    public int ID;
    public string Name;
}
