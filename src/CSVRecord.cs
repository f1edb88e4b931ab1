using System.Collections.Generic;

public class CSVRecord
{
    private readonly Dictionary<string, string> fields = new Dictionary<string, string>();

    public CSVRecord(List<string> headers, List<string> values)
    {
        for (int i = 0; i < headers.Count; i++)
        {
            if (!fields.ContainsKey(headers[i]))
            {
                fields[headers[i]] = i < values.Count ? values[i] : "";
            }
        }
    }

    /// <summary>
    /// The cell under that header (exact, case-sensitive); "" when the table has no such column.
    /// </summary>
    public string GetField(string header)
    {
        string value;
        return fields.TryGetValue(header, out value) ? value : "";
    }
}
