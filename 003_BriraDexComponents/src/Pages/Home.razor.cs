/*
 * Renders the launcher home page: news tiles from the API, server and profile pickers, a directory
 * prompt, and a progress bar while the game is prepared and started. OnInitializedAsync loads the
 * saved profile, then news, profile names and servers, stopping at the first failed request after
 * the news call. The State property picks the bottom bar: 0 shows pickers, 1 shows the directory
 * choice, 2 shows progress behind an input-blocking overlay. StartAsync walks through those
 * states, downloads preset files for the chosen server, then runs the starter on an unawaited task
 * while a loop redraws the page every 100 ms.
 */
using ElectronSharp.API;
using ElectronSharp.API.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using NLog;
using BriraDex.Components.Layout;
using BriraDex.Components.Scoped;
using ZendeTor.Entities;
using System.Net;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Entities.Installers;
using ZENRITIA.ECore.Entities.Models;
using ZENRITIA.ECore.Entities.Settings;
using ZENRITIA.ECore.Installers.Helpers;
using ZENRITIA.ECore.Installers.Starters;
using ZENRITIA.ECore.Services;
using ZENRITIA.ECore.Utilities;

namespace BriraDex.Components.Pages;

[LayoutAttribute(typeof(MainLayout))]
[Route("/")]
public class Home : ComponentBase, IDisposable
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IJSRuntime Js { get; set; }
    private List<News> News { get; set; } = [];
    private List<string> GameProfiles { get; set; } = [];
    private List<ClientServer> Servers { get; set; } = [];
    private string StartProfile { get; set; }

    /// <summary>
    /// 0 shows the pickers, 1 the one-time directory prompt, 2 a running start; BuildRenderTree
    /// branches on these exact values, so any other value renders only the news and the play
    /// button.
    /// </summary>
    private int State { get; set; } = 0;
    private string Message { get; set; }
    /// <summary>
    /// Whole percent used both as a CSS variable and in text; it is set by casting TotalProgress,
    /// so 57.9 becomes 57.
    /// </summary>
    private int Progress { get; set; }
    private string? Speed { get; set; }

    private ClientServer? SelectedServer { get; set; }
    /// <summary>
    /// Cancelled in Dispose; the refresh loop's token in StartAsync is linked to it, so leaving the
    /// page also stops that loop.
    /// </summary>
    private CancellationTokenSource Disposed { get; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Drawn first and with z-50 so it covers the whole page and absorbs clicks while a start
        // is running.
        if (State == 2)
        {
            builder.AddMarkupContent(0, "<div class=\"absolute top-0 left-0 h-full w-full z-50\"></div>");
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "w-full h-full flex flex-wrap justify-end");

        // The first item becomes the large banner with its full content; items two to four become
        // small tiles showing five words each, so with one item the row is empty and with ten only
        // four are shown.
        if (News.Count >= 1)
        {
            var main = News.First();
            // RenderNews numbers its frames from 0, and the region gives it its own sequence space
            // so those numbers do not clash with this method's.
            builder.OpenRegion(3);
            RenderNews(builder, main, "w-[836px] h-[320px]", "text-sm mt-1", main.Content);
            builder.CloseRegion();
        }

        builder.OpenElement(4, "div");
        // This id is the selector OnAfterRenderAsync passes to waitImagesLoaded.
        builder.AddAttribute(5, "id", "page-content");
        builder.AddAttribute(6, "class", "flex w-[836px] gap-[21px]");
        foreach (var news in News.Skip(1).Take(3))
        {
            builder.OpenRegion(7);
            RenderNews(builder, news, "w-[265px] h-[200px]", "text-xs text-gray-300", StringUtils.GetWords(news.Content, 5));
            builder.CloseRegion();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "w-full flex justify-end px-6 py-3 h-[90px] bottom-[1px] absolute left-0 gap-2 items-center");

        if (State == 0)
        {
            // The server picker appears only with two or more servers; a single server is already
            // preselected in OnInitializedAsync.
            if (Servers.Count > 1)
            {
                builder.OpenComponent<Dropdown>(10);
                builder.AddComponentParameter(11, "Items", Servers.Select(e => e.Name).ToList());
                builder.AddComponentParameter(12, "SelectedValue", SelectedServer?.Name);
                builder.AddComponentParameter(13, "AdditionalButton", false);
                builder.AddComponentParameter(14, "Placeholder", "Выберите сервер");
                builder.AddComponentParameter(15, "Icon", "/img/profile.svg");
                builder.AddComponentParameter(16, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, name =>
                {
                    // Matches by name, so with duplicate names the first wins; an unknown name
                    // sets null, which StartAsync later reports as no active servers.
                    SelectedServer = Servers.FirstOrDefault(s => s.Name == name);
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<Dropdown>(17);
            builder.AddComponentParameter(18, "Items", GameProfiles);
            builder.AddComponentParameter(19, "SelectedValue", StartProfile);
            builder.AddComponentParameter(20, "OnOpenSettings", EventCallback.Factory.Create(this, () =>
            {
                NavigationManager.NavigateTo("/profiles");
            }));
            builder.AddComponentParameter(21, "Placeholder", "Выберите персонажа");
            builder.AddComponentParameter(22, "Icon", "/img/profile.svg");
            // SaveAsync writes the choice to disk so OnInitializedAsync restores it on the next
            // launch.
            builder.AddComponentParameter(23, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, SaveAsync));
            builder.CloseComponent();
        }
        else if (State == 1)
        {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "flex gap-3 items-center");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "h-[48px] bg-[#00000035] drop-shadow-[0_4px_6px_rgba(0,0,0,0.15)]");
            builder.OpenElement(28, "p");
            builder.AddAttribute(29, "class", "w-full text-white outline-0 p-3");
            // Shows the current directory; after picking one with the folder icon the user presses
            // play again, and because the marker file now exists StartAsync goes on to start.
            builder.AddContent(30, DirectoryService.GetDirPath());
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(31, "img");
            builder.AddAttribute(32, "src", "/img/folder.svg");
            builder.AddAttribute(33, "alt", "user");
            builder.AddAttribute(34, "class", "h-[45px] w-[45px] cursor-pointer hover:opacity-50");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetDefaultDir));
            builder.CloseElement();

            builder.CloseElement();
        }
        else if (State == 2)
        {
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "relative w-full max-w-[900px]");

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "h-8 border border-black/70 bg-black/40 shadow-[inset_0_0_0_2px_rgba(0,0,0,.35)] overflow-hidden");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "h-full bg-white [min-width:var(--cut)] [clip-path:polygon(0_0,100%_0,calc(100%-var(--cut))_100%,0_100%)]");
            // --p sets the width as a percent, while --cut gives a minimum width and a slanted
            // right edge through clip-path, so even at 0 a 22px sliver shows.
            builder.AddAttribute(42, "style", $"--p: {Progress}; --cut:22px; width: calc(var(--p) * 1%);");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "right-0 text-white/90 text-sm");
            // The speed part, with its leading dash, is appended only when Speed is not null.
            builder.AddContent(45, $"{Progress}% - {Message} {(Speed == null ? string.Empty : "- " + Speed)}");
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.OpenElement(46, "button");
        builder.AddAttribute(47, "class", "bg-[#74747435] px-10 h-full cursor-pointer hover:opacity-50");
        // While running the button gets no click handler and is disabled, so StartAsync cannot be
        // entered a second time.
        if (State != 2)
        {
            builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartAsync));
        }
        else
        {
            builder.AddAttribute(49, "disabled", true);
        }
        builder.AddMarkupContent(50, "<h1 class=\"text-center text-2xl text-white\">ИГРАТЬ</h1>");
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(51, "<div id=\"error-logger\" class=\"logger alert-dismissible fade\" role=\"alert\">\n    ❌\n</div>");
    }

    /// <summary>
    /// Numbers start at 0 and rely on the caller's OpenRegion; the click lambda captures this
    /// particular news item and opens its link through the Electron shell.
    /// </summary>
    private void RenderNews(RenderTreeBuilder builder, News news, string sizeClass, string textClass, string text)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", $"background: url(\"{news.ImageUri}\")");
        builder.AddAttribute(2, "class", $"{sizeClass} flex items-end relative hover:scale-[1.02] cursor-pointer");
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Electron.Shell.OpenExternalAsync(news.Link)));
        builder.AddMarkupContent(4, "<div class=\"absolute top-full z-1 -translate-y-full inset-0 bg-gradient-to-t from-black/100 via-black/70 to-transparent h-[90px]\"></div>");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "p-4 text-white z-10");
        builder.OpenElement(7, "h2");
        builder.AddAttribute(8, "class", "text-md font-bold");
        builder.AddContent(9, news.Title);
        builder.CloseElement();
        builder.OpenElement(10, "p");
        builder.AddAttribute(11, "class", textClass);
        builder.AddContent(12, text);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once: clears the title, waits for images under #page-content, then hides the
        // loading indicator that OnInitializedAsync turned on; the returned bool is ignored.
        if (!firstRender) return;
        await Js.InvokeVoidAsync("setPageTitle", string.Empty);

        await Js.InvokeAsync<bool>("waitImagesLoaded", "#page-content");
        
        LoadingService.ToggleLoading(false);
    }

    protected override async Task OnInitializedAsync()
    {
        // Subscribing before toggling lets this component redraw for its own toggle; StateChanged
        // goes through InvokeAsync because the event may be raised off the renderer's context.
        LoadingService.OnChanged += StateChanged;
        LoadingService.ToggleLoading(true);
        
        // This file holds the last profile chosen through SaveAsync; its text is used as-is,
        // without trimming.
        var profilePath = Path.Combine(Directory.GetCurrentDirectory(), "profile.zenritia");
        if (File.Exists(profilePath))
        {
            var profile = await File.ReadAllTextAsync(profilePath);
            StartProfile = profile;
        }

        var body = await ApiClient.GetAsync("api/news");
        // A failed news call leaves the list empty; StateHasChanged then shows news before the
        // slower calls finish.
        if (body.StatusCode == HttpStatusCode.OK) News = body.Content.toObject<List<News>>();
        this.StateHasChanged();
        
        body = await ApiClient.GetAsync("/profiles");
        // An early return here leaves Servers empty and SelectedServer null, so StartAsync will
        // stop with its no-servers message.
        if (body.StatusCode != HttpStatusCode.OK) return;
        
        GameProfiles = body.Content.toObject<List<string>>();
        
        body = await ApiClient.GetWithAuthAsync("api/servers");
        if (body.StatusCode != HttpStatusCode.OK) return;
        
        Servers = body.Content.toObject<List<ClientServer>>();
        // Preselects the first server, or null when the list is empty.
        SelectedServer = Servers.FirstOrDefault();
    }

    private void StateChanged() => InvokeAsync(StateHasChanged);

    public void Dispose()
    {
        LoadingService.OnChanged -= StateChanged;
        Disposed.Cancel();
    }

    private async Task StartAsync()
    {
        // Reset first so every early return leaves the pickers visible.
        State = 0;
        
        if (string.IsNullOrWhiteSpace(StartProfile))
        {
            await Log("❌ Выберите профиль");
            return;
        }

        // The profile check comes first, so the marker is only created once a profile is set; the
        // very first press just creates it and shows the directory prompt without starting.
        if (!File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "show_dir.zenritia")))
        {
            await File.WriteAllTextAsync(Path.Combine(Directory.GetCurrentDirectory(), "show_dir.zenritia"), string.Empty);
            State = 1;
            return;
        }
        
        // Set before the server check, which is why that branch resets it to 0.
        State = 2;

        if (SelectedServer == null)
        {
            State = 0;
            await Log("❌ Попробуйте позже. Нет активных серверов");
            return;
        }
        
        // Sends the profile name; the JSON reply is read for password and token, and either is
        // null when its field is absent.
        var body = await ApiClient.PostWithAuthAsync("profiles/my", new { profile = StartProfile });
        if (body.StatusCode != HttpStatusCode.OK)
        {
            State = 0;
            await Log("❌ Попробуйте позже"); 
            return;
        }

        var j = JObject.Parse(body.Content);
        var password = j["password"]?.Value<string>();
        var token = j["token"]?.Value<string>();

        // Cancelled either by refresh.Cancel after the start finishes or through Disposed when the
        // page goes away.
        var refresh = CancellationTokenSource.CreateLinkedTokenSource(Disposed.Token);
        // Created but not started until the presets are downloaded; it polls StateHasChanged
        // because the progress callback changes fields without triggering a render.
        var task = new Task(async () =>
        {
            while (!refresh.IsCancellationRequested)
            {
                await InvokeAsync(StateHasChanged);
                await Task.Delay(100);
            }
        });

        // Both downloads are awaited before the start, and each logs and swallows its own errors,
        // so the start goes ahead even if they fail.
        await DownloadPresetFileAsync(SelectedServer.Id);
        await DownloadPresetShadersFileAsync(SelectedServer.Id);

        Logger.Info(SelectedServer.toJson());
        task.Start();

        // Not awaited: StartAsync returns at once while State stays 2, and this task alone resets
        // it; if the user is not authenticated, only the tail below runs.
        new Task(async () =>
        {
            try
            {
                if (Core.User.IsAuth())
                {
                    Message = "Loading version...";

                    Progress<MDownloadProgress> progress = new(p =>
                    {
                        // Example: stage 2 of 5, status Downloading, progress 33.456 gives "[2/5]:
                        // Downloading 33.5%" after rounding to one decimal.
                        Message = $"[{p.Stage}/{p.TotalStages}]: {p.Status} {Math.Round(p.Progress, 1)}%";
                        Progress = (int)p.TotalProgress;
                        Speed = p.Speed;
                    });

                    // Read from the working directory; a missing file, unparsable text or 0 leaves
                    // memory null.
                    uint? memory = null;
                    if (File.Exists("memory.data"))
                    {
                        var memoryString = await File.ReadAllTextAsync("memory.data");
                        if (int.TryParse(memoryString, out var result))
                        {
                            if (result != 0) memory = (uint)result;
                        }
                    }

                    // The starter mode NoneLowInternet turns on TestNewDownloader, LowInternet
                    // turns on ForceDisableLowInternetModule, and any other mode leaves both
                    // false.
                    var starter = new UniversalStarter()
                    {
                        Settings = new InstallerSettings()
                        {
                            Authenticator = MGameUtils.GetYggdrasilAuthenticator($"{StartProfile}.mc@players.example", password.SHA256()),
                            Memory = memory,
                            Progress = progress,
                            Server = SelectedServer,
                            CustomBearerToken = token,
                            TestNewDownloader = StarterModeService.GetStarterMode() == StarterMode.NoneLowInternet,
                            ForceDisableLowInternetModule = StarterModeService.GetStarterMode() == StarterMode.LowInternet
                        }
                    };

                    var testMode = await starter.StartAsync();
                    task.Dispose();

                    // Success redirects and Error shows an error page; any other result falls
                    // through to the reset below.
                    if (testMode == StartResult.Successfully) ElectronHelper.Redirect();
                    else if (testMode == StartResult.Error) await ElectronHelper.UniversalPageAsync("Произошла ошибка", "Не удалось запустить систему исправления ошибок. Попробуйте ещё раз.");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                task.Dispose();
                
                Logger.Error(e);
            }
            // Reached after success, an error result or an exception, stopping the refresh loop
            // and bringing back the pickers.
            refresh.Cancel();
            State = 0;
            await InvokeAsync(StateHasChanged);
        }).Start();
    }

    private async Task Log(string title) => await Js.InvokeVoidAsync("FadeAnimation", title);

    /// <summary>
    /// The dialog only allows directories; cancelling yields null or an empty array and leaves the
    /// stored directory as it was, otherwise the first path is saved.
    /// </summary>
    private async Task SetDefaultDir()
    {
        var path = await Electron.Dialog.ShowOpenDialogAsync(ElectronHelper.GetWindow(), new OpenDialogOptions()
        {
            Properties = [OpenDialogProperty.openDirectory]
        });

        if (path is null || !path.Any()) return;
        
        await DirectoryService.SetDirPath(path.First());
    }
    
    /// <summary>
    /// Overwrites profile.zenritia on every change.
    /// </summary>
    private async Task SaveAsync(string e)
    {
        StartProfile = e;

        await File.WriteAllTextAsync(Path.Combine(Directory.GetCurrentDirectory(), "profile.zenritia"), StartProfile);
    }
    
    /// <summary>
    /// preset.txt is created with 2 when missing, and unreadable content also falls back to 2; the
    /// response body replaces optionsshaders.txt under the game directory, and any exception is
    /// only logged.
    /// </summary>
    private async Task DownloadPresetFileAsync(string uniqueId)
    {
        try
        {
            var presetPath = Path.Combine(Directory.GetCurrentDirectory(), "preset.txt");
            if (!File.Exists(presetPath))
            {
                await File.WriteAllTextAsync(presetPath, "2");
            }

            var presetText = await File.ReadAllTextAsync(presetPath);
            var presetId = int.TryParse(presetText, out var parsed) ? parsed : 2;

            // Builds one URL per entry in Core.Domains, tagged with its index; domains are joined
            // without a separator, so a domain D, server s1 and preset 2 give
            // "Dapi/server/s1/preset/2".
            List<DownloadUriInfo> urls = Core.Domains.Select((e, id) => new DownloadUriInfo($"{e.Domain}api/server/{uniqueId}/preset/{presetId}", id)).ToList();

            var response = await ResponseHelper.GetResponseAsync(urls);
            Directory.CreateDirectory(Path.Combine(DirectoryService.GetDirPath(), "ZENRITIA.ECore", "minecraft"));
            await using var fs = new FileStream(Path.Combine(DirectoryService.GetDirPath(), "ZENRITIA.ECore", "minecraft", "optionsshaders.txt"), FileMode.Create);
            await response.Content.CopyToAsync(fs);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    private async Task DownloadPresetShadersFileAsync(string uniqueId)
    {
        try
        {
            var presetPath = Path.Combine(Directory.GetCurrentDirectory(), "preset.txt");
            if (!File.Exists(presetPath))
            {
                await File.WriteAllTextAsync(presetPath, "2");
            }

            var presetText = await File.ReadAllTextAsync(presetPath);
            var presetId = int.TryParse(presetText, out var parsed) ? parsed : 2;

            // Asks for the list of shader file names for this server; a non-OK status logs a
            // warning and skips all shader downloads.
            var body = await ApiClient.GetAsync("api/server/" + uniqueId + "/presets-shaders/all");
            if (body.StatusCode != HttpStatusCode.OK)
            {
                Logger.Warn("Error getting al presets shaders!");
                return;
            }

            var dir = Path.Combine(DirectoryService.GetDirPath(), "ZENRITIA.ECore", "minecraft", "shaderpacks");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            
            var array = body.Content.toObject<List<string>>();

            foreach (var file in array)
            {
                // Each URL is tagged with its domain index plus one, so the first domain carries 1
                // here rather than 0 as in DownloadPresetFileAsync.
                List<DownloadUriInfo> urls = Core.Domains.Select((e, id) => new DownloadUriInfo($"{e.Domain}api/server/{uniqueId}/preset-shaders/{file}/id/{presetId}", id + 1)).ToList();

                var response = await ResponseHelper.GetResponseAsync(urls);
                // The local name comes from passing the returned name through
                // StringUtils.ConvertHexToString, and FileMode.Create overwrites an existing file;
                // an exception on one file ends the loop, since the try wraps all of it.
                await using var fs = new FileStream(Path.Combine(dir, StringUtils.ConvertHexToString(file)), FileMode.Create);
                await response.Content.CopyToAsync(fs);
            }
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }
}
