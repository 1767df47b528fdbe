// Stand-in for Easy Save 2 (global class ES2): saves values by identifier. A relative identifier is
// a key kept in its own file "<key>.es2" in the save folder (UnityEngine.Application.persistentDataPath);
// an absolute path is used as the file itself. Values are stored as JSON (System.Text.Json), which
// round-trips DateTime with its kind.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public class ES2
{
    static string PathOf(string identifier)
    {
        if (Path.IsPathRooted(identifier))
            return identifier;
        return Path.Combine(UnityEngine.Application.persistentDataPath, identifier + ".es2");
    }

    static void Write(string identifier, string json)
    {
        string path = PathOf(identifier);
        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder))
            Directory.CreateDirectory(folder);
        File.WriteAllText(path, json);
    }

    public static void Save<T>(T param, string identifier)
    {
        Write(identifier, JsonSerializer.Serialize(param));
    }

    public static void Save<T>(List<T> param, string identifier)
    {
        Write(identifier, JsonSerializer.Serialize(param));
    }

    public static T Load<T>(string identifier)
    {
        return JsonSerializer.Deserialize<T>(File.ReadAllText(PathOf(identifier)));
    }

    public static List<T> LoadList<T>(string identifier)
    {
        return JsonSerializer.Deserialize<List<T>>(File.ReadAllText(PathOf(identifier)));
    }

    public static bool Exists(string identifier)
    {
        return File.Exists(PathOf(identifier));
    }

    public static void Delete(string identifier)
    {
        File.Delete(PathOf(identifier));
    }
}
