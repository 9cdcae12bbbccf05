/*
 * Hosts the Blazor Server interface inside an Electron window and hands it to the core launcher.
 * The web host is bound to a free local TCP port, and the same address is passed to the launcher
 * as BindUrl so the window loads this app. The app is started before Core.Init, so the address is
 * already listening, and Main then blocks until shutdown.
 */
using System.Reflection.PortableExecutable;
using ElectronSharp.API;
using ElectronSharp.API.Entities;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Utilities;
using ZendeTor.Components;

namespace ZendeTor;

internal class Program
{
    private static async Task Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        
        builder.Services.AddRazorComponents().AddInteractiveServerComponents();
        builder.Services.AddControllers();
        
        builder.Services.AddServerSideBlazor(e => { e.DetailedErrors = true; });
        
        builder.WebHost.UseElectron(args);
        // The port is chosen at run time rather than hard-coded, and BindUrl below must reuse this
        // same value.
        var webPort = Electron.Experimental.FreeTcpPort();
        builder.WebHost.UseUrls($"http://localhost:{webPort}");
        
        var app = builder.Build();
        
        // Outside Development, unhandled errors are routed to the /Error page.
        if (!app.Environment.IsDevelopment())
        {
            app.UseExceptionHandler("/Error", createScopeForErrors: true);
        }

        app.UseRouting();
        app.UseStaticFiles();
        
        app.MapControllerRoute(
            name: "default",
            pattern: "{controller=Home}/{action=Get}/{id?}");
        
        app.UseAntiforgery();

        app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

        // Describes a fixed-size, frameless, transparent window. The title bar is hidden, using
        // the inset style on macOS.
        var options = new BrowserWindowOptions()
        {
            Fullscreenable = false,
            Maximizable = false,
            Center = true,
            Fullscreen = false,
            Resizable = false,
            WebPreferences = new WebPreferences
            {
                DevTools = false,
            },
            AutoHideMenuBar = true,
            Height = (int)(944 * 1.0),
            Width = (int) (1580 * 1.0),
            Transparent = true,
            Frame = false,
            Title = "ZendeTor",
            TitleBarStyle = OperatingSystem.IsMacOS() ? TitleBarStyle.Hiddeninset : TitleBarStyle.Hidden,
        };

        await app.StartAsync();

        var launcherOptions = new LauncherOptions()
        {
            Domains = new List<ApiDomain>() { new ("launcher.example", ProviderType.GitHub, false, false, false)},
            Lang = Lang.English,
            Name = "ZendeTor",
            Protocol = Protocol.Http,
            UniversalUrl = "/umf",
            Height = (int)(630 * 1.0),
            Width = (int) (1325 * 1.0),
            AutoRedirect = true,
            PositionEvent = async () =>
            {
                var window = ElectronHelper.GetWindow();
                var pos = await window.GetPositionAsync();
                // Shifts the window 200 pixels right and 140 pixels down from where it currently
                // sits, for example from (100, 50) to (300, 190).
                window.SetPosition(pos[0] + 200, pos[1] + 140);
            },
            BindUrl = $"http://localhost:{webPort}",
        };

        await Core.Init(app, options, launcherOptions);
        
        await app.WaitForShutdownAsync();
    }
    
    
}
