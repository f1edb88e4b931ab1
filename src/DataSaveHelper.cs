using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Text files under Application.persistentDataPath/&lt;folder&gt;/&lt;fileName&gt; (the name is used as
/// given, no extension added).
/// </summary>
public static class DataSaveHelper
{
    /// <summary>
    /// The file's text, or null when the file does not exist or cannot be read.
    /// </summary>
    public static string ReadDataFromFile(string folder, string fileName)
    {
        string path = GetPath(folder, fileName);
        if (!File.Exists(path))
        {
            return null;
        }
        try
        {
            return File.ReadAllText(path);
        }
        catch (Exception e)
        {
            Logger.E("read failed: " + path, e, "DataSaveHelper");
            return null;
        }
    }

    /// <summary>
    /// Creates the folder if needed and replaces the file's content.
    /// </summary>
    public static void WriteDataToFile(string folder, string fileName, string content)
    {
        string dir = Path.Combine(Application.persistentDataPath, folder);
        try
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, fileName), content ?? "");
        }
        catch (Exception e)
        {
            Logger.E("write failed: " + Path.Combine(dir, fileName), e, "DataSaveHelper");
        }
    }

    private static string GetPath(string folder, string fileName)
    {
        return Path.Combine(Application.persistentDataPath, folder, fileName);
    }
}
