/*
 * Exercises the core's startup, its HTTP client and its stored settings against the in-process
 * account service that TestBase starts. Each test relies on TestBase having already run Start once
 * in a fresh temporary working directory, so the window first loads the login page. Calling Start
 * again re-runs Core.Init in the same directory, which is how persistence across a restart is
 * checked. Page is read from the last "loads" line in the captured console output, so assertions
 * on it see only the most recent navigation.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Services;
using ZENRITIA.ECore.Utilities;
using ZendeTor.Components.Pages;

namespace ZENRITIA.Tests;

public class CoreTests : TestBase
{
    [Fact]
    public async Task SignInIsKeptAcrossARestartAndForgottenByExit()
    {
        // Before any sign-in, the constructor's Start has opened the login page.
        Assert.Equal("http://app/login", Page);
        await SignInAsync();

        // The restart runs Core.Init again in the same directory. The user can only come back
        // authenticated, and the window only opens the root address instead of login, if the
        // sign-in was written to disk and is read back here.
        Start();
        Assert.True(Core.User.IsAuth());
        Assert.Equal("demo", Core.User.Username);
        Assert.Equal("http://app/", Page);

        // Exit has to clear what was stored; otherwise the second restart would still find a
        // signed-in user.
        Core.User.Exit();
        Start();
        Assert.False(Core.User.IsAuth());
        Assert.Equal("http://app/login", Page);
    }

    [Fact]
    public async Task ApiClientHandsBackStatusAndBodyAndSendsTheTokenOnlyWhenAsked()
    {
        var news = await ApiClient.GetAsync("api/news", false, true);
        Assert.Equal(HttpStatusCode.OK, news.StatusCode);
        Assert.Contains("Сезон открыт", news.Content);

        // A wrong password is not thrown as an error. It comes back as a response whose status is
        // Unauthorized.
        var login = await ApiClient.PostAsync("/api/login", new { login = "demo", password = "wrong" });
        Assert.Equal(HttpStatusCode.Unauthorized, login.StatusCode);

        await SignInAsync();
        Assert.Equal(HttpStatusCode.OK, (await ApiClient.GetWithAuthAsync("api/servers")).StatusCode);
        // Without a second argument the token is sent. The next call passes false, sends no token
        // and is refused.
        Assert.Equal("[\"Steve\"]", (await ApiClient.GetAsync("/profiles")).Content);
        Assert.Equal(HttpStatusCode.Unauthorized, (await ApiClient.GetAsync("/profiles", false)).StatusCode);

        var png = Path.Combine(Dir, "cape.png");
        await File.WriteAllBytesAsync(png, [0x89, (byte)'P', (byte)'N', (byte)'G', 1, 2, 3]);
        Assert.Equal(HttpStatusCode.OK, (await ApiClient.UploadWithAuthAsync("api/services/yggdrasil/cape/update", "cape", png)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await ApiClient.GetWithAuthAsync("api/services/yggdrasil/cape/my")).StatusCode);
    }

    [Fact]
    public async Task AnUnreachableDomainAnswersUnavailableUnlessAnotherDomainIsTried()
    {
        // Port 1 on loopback accepts no connection, so the first domain is unreachable. The second
        // domain is the live service.
        Start(Options(new ApiDomain("127.0.0.1:1", ProviderType.GitHub, false, false, false), new ApiDomain(Host, ProviderType.GitHub, false, false, false)));

        // Without the third argument the client stops at the first, unreachable domain and reports
        // ServiceUnavailable instead of throwing. Passing true moves it on to the second domain.
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await ApiClient.GetAsync("api/news", false)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await ApiClient.GetAsync("api/news", false, true)).StatusCode);
    }

    [Fact]
    public async Task DirectoryInstallerModeAndPreferencesAreKeptOnDisk()
    {
        // On a fresh core the folder defaults to the working directory, the mode to Standard and
        // any preference to its given default.
        Assert.Equal(Dir, DirectoryService.GetDirPath());
        Assert.Equal(StarterMode.Standard, StarterModeService.GetStarterMode());
        Assert.False(SecureLocalPrefs.Get("Beta", false));

        await DirectoryService.SetDirPath("/games");
        StarterModeService.SetStarterMode(StarterMode.TLauncher);
        SecureLocalPrefs.Set("Beta", true);

        // No restart happens between these reads. So moving prefs.zenritia aside brings back the
        // default folder, and copying it back restores the saved values, showing they are read
        // from that file at each call.
        File.Copy("prefs.zenritia", Path.Combine(Dir, "saved"));
        File.Delete("prefs.zenritia");
        Assert.Equal(Dir, DirectoryService.GetDirPath());
        File.Copy(Path.Combine(Dir, "saved"), "prefs.zenritia");
        Assert.Equal("/games", DirectoryService.GetDirPath());
        Assert.Equal(StarterMode.DisableLis, StarterModeService.GetStarterMode());
        Assert.True(SecureLocalPrefs.Get("Beta", false));
    }

    [Theory]
    [InlineData(NetworkMode.Auto, "http://ru/ http://foreign/ http://cf/")]
    [InlineData(NetworkMode.OnlyRussia, "http://ru/")]
    [InlineData(NetworkMode.OnlyForeign, "http://foreign/ http://cf/")]
    [InlineData(NetworkMode.OnlyCloudflare, "http://cf/")]
    [InlineData(NetworkMode.OnlyOfficial, "http://ru/ http://foreign/")]
    public void NetworkModeChoosesTheDomains(NetworkMode mode, string domains)
    {
        // The mode is stored before Start because Core.Init uses it when it builds the domain
        // list.
        SecureLocalPrefs.Set("NetworkMode", mode);
        Start(Options(
            new ApiDomain("ru", ProviderType.GitHub, true, false, false),
            new ApiDomain("foreign", ProviderType.GitHub, false, false, false),
            new ApiDomain("cf", ProviderType.GitHub, false, true, false),
            new ApiDomain("mirror/", ProviderType.GitHub, false, false, true)));

        Assert.Equal(domains, string.Join(' ', Core.Domains.Select(d => d.Domain)));
        Assert.Equal("http://mirror/", Core.ReserveProxyDomains.Single().Domain);
    }

    [Fact]
    public async Task UniversalPageOpensTheAddressThatTheMessagePageReads()
    {
        // The ampersand in the text checks that the message survives the query string unchanged.
        await ElectronHelper.UniversalPageAsync("Произошла ошибка", "Не удалось & снова", true);
        Assert.StartsWith("http://app/umf?", Page);

        // Cutting off the bind address leaves the relative /umf?… path. UMF then renders from the
        // same parameters the window was given.
        Services.GetRequiredService<NavigationManager>().NavigateTo(Page[("http://app".Length)..]);
        var page = Render<UMF>();

        Assert.Equal("Произошла ошибка", page.Find("h1").TextContent);
        Assert.Equal("Не удалось & снова", page.Find("p").TextContent);
        Assert.NotNull(page.Find(".btn-process"));
    }
}
