using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads a CSV TextAsset: the first line holds the headers, fields are comma separated, a field in
/// double quotes may hold commas and doubled quotes (""), blank lines are skipped. A missing file
/// gives an empty table.
/// </summary>
public class CSVLoader
{
    public CSVTable LoadCSV(string path)
    {
        CSVTable table = new CSVTable();
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            Logger.E("CSV not found: " + path, "CSVLoader");
            return table;
        }

        string[] lines = asset.text.TrimStart('\uFEFF').Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        bool headerRead = false;
        foreach (string line in lines)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            List<string> fields = SplitLine(line);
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

    private static List<string> SplitLine(string line)
    {
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool inQuotes = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (inQuotes)
            {
                if (c == '"')
                {
                    if (i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                inQuotes = true;
            }
            else if (c == ',')
            {
                fields.Add(field.ToString());
                field.Clear();
            }
            else
            {
                field.Append(c);
            }
        }
        fields.Add(field.ToString());
        return fields;
    }
}
