/*
 * CSVLoader fills both lists: headers in column order, then one record per data row.
 */
using System.Collections.Generic;

public class CSVTable
{
    public List<string> Headers { get; } = new List<string>();
    public List<CSVRecord> Records { get; } = new List<CSVRecord>();
}
