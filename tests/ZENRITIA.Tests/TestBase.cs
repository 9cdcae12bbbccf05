using System.Text.RegularExpressions;
using Bunit;
using ElectronSharp.API.Entities;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Enums;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENRITIA.Tests;

/// <summary>
/// Each test runs in a fresh working directory, against the account service stand-in started once
/// in-process, with the core started as a launcher's Program starts it.
/// </summary>
public abstract class TestBase : BunitContext
{
    private static readonly Lazy<string> ServiceHost = new(() =>
    {
        var app = AccountService.App.Build(["--urls", "http://127.0.0.1:0"]);
        app.StartAsync().GetAwaiter().GetResult();
        return new Uri(app.Urls.First()).Authority;
    });

    private static readonly TextWriter StandardOutput = Console.Out;
    private readonly string previousDirectory = Directory.GetCurrentDirectory();
    private readonly string previousPath = Environment.GetEnvironmentVariable("PATH");
    private readonly StringWriter output = new();
    protected readonly string Dir = Directory.CreateTempSubdirectory("zenritia-").FullName;

    protected static string Host => ServiceHost.Value;

    protected TestBase()
    {
        Directory.SetCurrentDirectory(Dir);
        Console.SetOut(output);
        JSInterop.Mode = JSRuntimeMode.Loose;
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        Environment.SetEnvironmentVariable("ELECTRON_OPEN_DIALOG_PATHS", null);
        Environment.SetEnvironmentVariable("CMLLIB_VERSION_MANIFEST", $"http://{Host}/mojang/version_manifest_v2.json");
        Start();
    }

    protected static LauncherOptions Options(params ApiDomain[] domains) => new()
    {
        Domains = domains.Length > 0 ? [.. domains] : [new(Host, ProviderType.GitHub, false, false, false)],
        Lang = Lang.English,
        Name = "ZENRITIA.Tests",
        Protocol = Protocol.Http,
        UniversalUrl = "/umf",
        AutoRedirect = true,
        PositionEvent = () => Task.CompletedTask,
        BindUrl = "http://app",
    };

    /// <summary>Starts the core again, as a restart of the launcher does.</summary>
    protected static void Start(LauncherOptions options = null) =>
        Core.Init(null, new BrowserWindowOptions { Title = "test" }, options ?? Options()).GetAwaiter().GetResult();

    /// <summary>The last address the window loaded.</summary>
    protected string Page => Regex.Matches(output.ToString(), @"loads (\S+)").LastOrDefault()?.Groups[1].Value;

    protected string Output => output.ToString();

    protected IEnumerable<string> Messages => JSInterop.Invocations["FadeAnimation"].Select(i => (string)i.Arguments[0]);

    /// <summary>Waits out the render that follows a page's own initialization.</summary>
    protected static void Settle<T>(IRenderedComponent<T> page) where T : Microsoft.AspNetCore.Components.IComponent =>
        page.InvokeAsync(() => { }).GetAwaiter().GetResult();

    /// <summary>Dispatches again when a render replaced the element's handler in between.</summary>
    protected static async Task Dispatch(Func<Task> dispatch)
    {
        try
        {
            await dispatch();
        }
        catch (Bunit.Rendering.UnknownEventHandlerIdException)
        {
            await dispatch();
        }
    }

    protected static async Task SignInAsync(string login = "demo", string password = "demo1234")
    {
        var response = await ApiClient.PostAsync("api/login", new { login, password });
        Core.User.Auth(login, password, response.Content, null);
    }

    /// <summary>Registers a fresh account and signs in with it; its nickname is returned.</summary>
    protected static async Task<string> NewAccountAsync()
    {
        var nickname = "u" + Guid.NewGuid().ToString("N")[..12];
        await ApiClient.PostAsync("api/register", new { Email = nickname + "@example.com", Username = nickname, password = "secret12" });
        await SignInAsync(nickname, "secret12");
        return nickname;
    }

    /// <summary>
    /// Puts a "java" first on PATH that writes its arguments to java.args, standing for the game.
    /// </summary>
    protected string[] RunFakeGame(Func<Task> start)
    {
        var bin = Directory.CreateDirectory(Path.Combine(Dir, "bin")).FullName;
        var java = Path.Combine(bin, "java");
        var args = Path.Combine(Dir, "java.args");
        File.WriteAllText(java, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > '{args}.tmp' && mv '{args}.tmp' '{args}'\n");
        File.SetUnixFileMode(java, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + previousPath);
        start().GetAwaiter().GetResult();
        for (var i = 0; i < 100 && !File.Exists(args); i++) Thread.Sleep(100);
        return File.Exists(args) ? File.ReadAllLines(args) : [];
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Directory.SetCurrentDirectory(previousDirectory);
        Environment.SetEnvironmentVariable("PATH", previousPath);
        Console.SetOut(StandardOutput);
    }
}
