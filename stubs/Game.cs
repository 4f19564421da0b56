// A plain stand-in for the game's own classes that the plug-in calls, in the global namespace as in the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class MonoSingleton<T> where T : class, new()
{
    private static T instance;

    public static T Instance => instance ??= new T();
}

// Keeps the values in a text file beside the running program, a "key=value" line each, so that the next
// start reads what the last one saved.
public class PrefsManager : MonoSingleton<PrefsManager>
{
    private static readonly string file = Path.Combine(AppContext.BaseDirectory, "prefs.txt");
    private readonly Dictionary<string, int> values = File.Exists(file)
        ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
        : new Dictionary<string, int>();

    public int GetInt(string key, int fallback) => values.TryGetValue(key, out int value) ? value : fallback;

    public void SetInt(string key, int value)
    {
        values[key] = value;
        File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
    }
}
