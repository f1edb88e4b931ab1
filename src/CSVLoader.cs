using UnityEngine;

/// <summary>
/// Reads a CSV TextAsset: the first line holds the headers, fields are comma separated, blank
/// lines are skipped.
/// </summary>
public class CSVLoader
{
    public CSVTable LoadCSV(string path)
    {
        CSVTable table = new CSVTable();
        string[] lines = Resources.Load<TextAsset>(path).text.Split('\n');
        bool headerRead = false;
        foreach (string line in lines)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            string[] fields = line.Split(',');
            if (!headerRead)
            {
                table.Headers.AddRange(fields);
                headerRead = true;
            }
            else
            {
                table.Records.Add(new CSVRecord(table.Headers, fields));
            }
        }
        return table;
    }
}
