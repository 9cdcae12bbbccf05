using ElectronSharp.API;
using ElectronSharp.API.Entities;
using Microsoft.AspNetCore.Builder;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Services;

namespace ZENRITIA.ECore;

/// <summary>
/// The launcher core's shared state: options, service domains and the signed-in user.
/// </summary>
public static class Core
{
    public static LauncherOptions LauncherOptions { get; private set; }
    public static UserCore User { get; set; } = new();
    public static List<ApiDomain> Domains { get; private set; } = new();
    public static List<ApiDomain> ReserveProxyDomains { get; private set; } = new();

    /// <summary>
    /// Keeps the options, loads the stored user and opens the main window on the start page.
    /// </summary>
    public static async Task Init(WebApplication app, BrowserWindowOptions options, LauncherOptions launcherOptions)
    {
        LauncherOptions = launcherOptions;

        var protocol = launcherOptions.Protocol.ToString().ToLowerInvariant();
        var mode = SecureLocalPrefs.Get("NetworkMode", NetworkMode.Auto);
        var domains = launcherOptions.Domains
            .Select(d => new ApiDomain($"{protocol}://{d.Domain.TrimEnd('/')}/", d.Provider, d.Russia, d.Cloudflare, d.ReserveProxy))
            .ToList();
        ReserveProxyDomains = domains.Where(d => d.ReserveProxy).ToList();
        Domains = domains.Where(d => !d.ReserveProxy && mode switch
        {
            NetworkMode.OnlyRussia => d.Russia,
            NetworkMode.OnlyForeign => !d.Russia,
            NetworkMode.OnlyCloudflare => d.Cloudflare,
            NetworkMode.OnlyOfficial => !d.Cloudflare,
            _ => true,
        }).ToList();

        User = UserCore.Load();

        var page = launcherOptions.AutoRedirect && !User.IsAuth() ? "/login" : "/";
        var window = await Electron.WindowManager.CreateWindowAsync(options, launcherOptions.BindUrl + page);
        window.SetSize(launcherOptions.Width, launcherOptions.Height);

        await launcherOptions.PositionEvent();
    }
}
