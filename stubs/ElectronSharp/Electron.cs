// Stand-in for the Electron host (ElectronSharp.API): no Electron runs here. A window is the
// browser tab that a person opens at the address it prints; loading a URL into the window
// navigates every tab connected to this app's Blazor circuits.
using System.Net;
using System.Net.Sockets;
using ElectronSharp.API.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Server.Circuits;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace ElectronSharp.API;

public static class Electron
{
    public static Experimental Experimental { get; } = new();
    public static Shell Shell { get; } = new();
    public static Dialog Dialog { get; } = new();
    public static Notification Notification { get; } = new();
    public static ElectronApp App { get; } = new();
    public static WindowManager WindowManager { get; } = new();
}

public static class WebHostBuilderExtensions
{
    public static IWebHostBuilder UseElectron(this IWebHostBuilder builder, string[] args) =>
        builder.ConfigureServices(services => services.TryAddEnumerable(ServiceDescriptor.Scoped<CircuitHandler, WindowCircuitHandler>()));
}

public class Experimental
{
    public int FreeTcpPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

public class Shell
{
    public Task OpenExternalAsync(string url)
    {
        Console.WriteLine($"[electron] open external: {url}");
        return Task.CompletedTask;
    }
}

public class Dialog
{
    /// <summary>Answers with the paths in ELECTRON_OPEN_DIALOG_PATHS (split by the path separator); unset is a cancel.</summary>
    public Task<string[]> ShowOpenDialogAsync(BrowserWindow window, OpenDialogOptions options)
    {
        var paths = Environment.GetEnvironmentVariable("ELECTRON_OPEN_DIALOG_PATHS") ?? string.Empty;
        return Task.FromResult(paths.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries));
    }
}

public class Notification
{
    public void Show(NotificationOptions options) => Console.WriteLine($"[electron] notification: {options.Title}: {options.Body}");
}

public class ElectronApp
{
    public void Exit(int exitCode = 0) => Environment.Exit(exitCode);
}

public class WindowManager
{
    public List<BrowserWindow> BrowserWindows { get; } = new();

    public Task<BrowserWindow> CreateWindowAsync(BrowserWindowOptions options, string loadUrl)
    {
        var window = new BrowserWindow(options);
        BrowserWindows.Add(window);
        window.LoadURL(loadUrl);
        return Task.FromResult(window);
    }
}

public class BrowserWindow(BrowserWindowOptions options)
{
    private int x, y;

    public void LoadURL(string url)
    {
        Console.WriteLine($"[electron] window {options.Title} loads {url}");
        WindowCircuitHandler.NavigateAll(url);
    }

    public void SetSize(int width, int height) => Console.WriteLine($"[electron] window {options.Title} size {width}x{height}");

    public Task<int[]> GetPositionAsync() => Task.FromResult(new[] { x, y });

    public void SetPosition(int x, int y)
    {
        (this.x, this.y) = (x, y);
        Console.WriteLine($"[electron] window {options.Title} position {x},{y}");
    }

    public void Minimize() => Console.WriteLine($"[electron] window {options.Title} minimized");
}

/// <summary>Keeps the browser tabs (Blazor circuits) that stand for the window.</summary>
internal class WindowCircuitHandler(NavigationManager navigation) : CircuitHandler
{
    private static readonly List<NavigationManager> Open = new();

    public static void NavigateAll(string url)
    {
        lock (Open) Open.ForEach(n => n.NavigateTo(url, forceLoad: true));
    }

    public override Task OnCircuitOpenedAsync(Circuit circuit, CancellationToken cancellationToken)
    {
        lock (Open) Open.Add(navigation);
        return Task.CompletedTask;
    }

    public override Task OnCircuitClosedAsync(Circuit circuit, CancellationToken cancellationToken)
    {
        lock (Open) Open.Remove(navigation);
        return Task.CompletedTask;
    }
}
