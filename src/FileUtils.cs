using System.IO;
using UnityEngine;

/// <summary>
/// Reads and writes the config tables. A table downloaded by getconfig is written under
/// persistentDataPath and read from there first; otherwise the copy shipped in Resources/Config is
/// read.
/// </summary>
public class FileUtils : MySingleton<FileUtils>
{
    /// <summary>
    /// name is the table name without extension, e.g. "equipment". Returns string.Empty when the
    /// table is neither downloaded nor shipped.
    /// </summary>
    public string ReadFile(string name)
    {
        string path = Path.Combine(Application.persistentDataPath, name + ".txt");
        if (File.Exists(path))
        {
            return File.ReadAllText(path);
        }
        TextAsset asset = Resources.Load<TextAsset>("Config/" + name);
        if (asset != null)
        {
            return asset.text;
        }
        return string.Empty;
    }

    /// <summary>
    /// name carries its extension, e.g. "equipment.txt".
    /// </summary>
    public void WriteFile(string name, string content)
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, name), content);
    }
}
