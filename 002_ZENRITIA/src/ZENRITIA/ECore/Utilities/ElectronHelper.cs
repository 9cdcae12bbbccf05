using ElectronSharp.API;
using Microsoft.AspNetCore.WebUtilities;

namespace ZENRITIA.ECore.Utilities;

public static class ElectronHelper
{
    public static BrowserWindow GetWindow() => Electron.WindowManager.BrowserWindows.First();

    /// <summary>
    /// Loads one of the launcher's pages into the main window.
    /// </summary>
    public static void Redirect(string url = "/") => GetWindow().LoadURL(Core.LauncherOptions.BindUrl + url);

    /// <summary>
    /// Shows the launcher's message page with a header, a description and, if asked, a spinner.
    /// </summary>
    public static Task UniversalPageAsync(string header, string description, bool loadingAnim = false)
    {
        Redirect(QueryHelpers.AddQueryString(Core.LauncherOptions.UniversalUrl, new Dictionary<string, string>
        {
            ["header"] = header,
            ["description"] = description,
            ["loadingAnim"] = loadingAnim.ToString().ToLowerInvariant(),
        }));
        return Task.CompletedTask;
    }
}
