/*
 * Each header is the key for the cell in the same column, so a row is read by header name rather
 * than by position.
 */
using System.Collections.Generic;

public class CSVRecord
{
    private readonly Dictionary<string, string> fields = new Dictionary<string, string>();

    public CSVRecord(List<string> headers, string[] values)
    {
        for (int i = 0; i < headers.Count; i++)
        {
            // Values past the last header are dropped, a row shorter than the headers throws, and
            // a repeated header keeps the later cell.
            fields[headers[i]] = values[i];
        }
    }

    /// <summary>
    /// The cell under that header (exact, case-sensitive).
    /// </summary>
    public string GetField(string header)
    {
        // A header not in the row throws KeyNotFoundException.
        return fields[header];
    }
}
