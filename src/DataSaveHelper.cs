using System.IO;
using UnityEngine;

/// <summary>
/// Text files under Application.persistentDataPath/&lt;folder&gt;/&lt;fileName&gt; (the name is used as
/// given, no extension added).
/// </summary>
public static class DataSaveHelper
{
    /// <summary>
    /// The file's text, or null when the file does not exist.
    /// </summary>
    public static string ReadDataFromFile(string folder, string fileName)
    {
        string path = GetPath(folder, fileName);
        if (!File.Exists(path))
        {
            return null;
        }
        return File.ReadAllText(path);
    }

    /// <summary>
    /// Creates the folder if needed and replaces the file's content.
    /// </summary>
    public static void WriteDataToFile(string folder, string fileName, string content)
    {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, folder));
        File.WriteAllText(GetPath(folder, fileName), content);
    }

    private static string GetPath(string folder, string fileName)
    {
        return Path.Combine(Application.persistentDataPath, folder, fileName);
    }
}
