using Newtonsoft.Json.Linq;

namespace ZENRITIA.ECore.Services;

/// <summary>
/// The launcher's preferences, kept in prefs.zenritia in the working directory.
/// </summary>
public static class SecureLocalPrefs
{
    private const string FileName = "prefs.zenritia";
    private static readonly object Sync = new();

    public static T Get<T>(string key, T defaultValue)
    {
        lock (Sync)
        {
            var value = Load()[key];
            return value == null ? defaultValue : value.ToObject<T>();
        }
    }

    public static void Set<T>(string key, T value)
    {
        lock (Sync)
        {
            var prefs = Load();
            prefs[key] = JToken.FromObject(value);
            File.WriteAllText(FileName, prefs.ToString());
        }
    }

    private static JObject Load() => File.Exists(FileName) ? JObject.Parse(File.ReadAllText(FileName)) : new JObject();
}
