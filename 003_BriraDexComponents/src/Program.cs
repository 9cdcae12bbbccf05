using ElectronSharp.API;
using ElectronSharp.API.Entities;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Utilities;
using BriraDex.Components;

namespace BriraDex;

internal class Program
{
    private static async Task Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddRazorComponents().AddInteractiveServerComponents();
        builder.WebHost.UseElectron(args);
        var webPort = Electron.Experimental.FreeTcpPort();
        builder.WebHost.UseUrls($"http://localhost:{webPort}");

        var app = builder.Build();
        app.UseStaticFiles();
        app.UseAntiforgery();
        app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
        await app.StartAsync();

        var options = new BrowserWindowOptions
        {
            Resizable = false,
            Maximizable = false,
            Fullscreenable = false,
            Center = true,
            Frame = false,
            Transparent = true,
            AutoHideMenuBar = true,
            Width = 1300,
            Height = 800,
            Title = "BriraDex",
            WebPreferences = new WebPreferences { DevTools = false },
            TitleBarStyle = OperatingSystem.IsMacOS() ? TitleBarStyle.Hiddeninset : TitleBarStyle.Hidden,
        };

        await Core.Init(app, options, new LauncherOptions
        {
            Domains = [new("launcher.example", ProviderType.GitHub, false, false, false)],
            Lang = Lang.English,
            Name = "BriraDex",
            Protocol = Protocol.Http,
            UniversalUrl = "/umf",
            Width = 1300,
            Height = 800,
            AutoRedirect = true,
            PositionEvent = () => Task.CompletedTask,
            BindUrl = $"http://localhost:{webPort}",
        });

        await app.WaitForShutdownAsync();
    }
}
