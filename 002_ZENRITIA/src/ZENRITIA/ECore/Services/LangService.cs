using ZENRITIA.ECore.Entities.Enums;

namespace ZENRITIA.ECore.Services;

/// <summary>
/// The core's own texts in the launcher's language.
/// </summary>
public static class LangService
{
    private static readonly Dictionary<Lang, Dictionary<string, string>> Strings = new()
    {
        [Lang.English] = new()
        {
            ["notice.mc.diradjusted.title"] = "Install folder changed",
            ["notice.mc.diradjusted"] = "This game version can't run from a folder with Cyrillic letters in its path, so the launcher moved the install folder.",
        },
    };

    public static string GetString(string key) => Strings[Core.LauncherOptions.Lang].GetValueOrDefault(key, key);
}
