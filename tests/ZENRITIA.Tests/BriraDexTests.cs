extern alias brira;
using brira::BriraDex.Components.Layout;
using brira::BriraDex.Components.Pages;
using brira::BriraDex.Components.Scoped;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Services;

namespace ZENRITIA.Tests;

public class BriraDexTests : TestBase
{
    private string Uri => Services.GetRequiredService<NavigationManager>().Uri;

    /// <summary>The settings page once it has read the stored choices.</summary>
    private IRenderedComponent<Settings> RenderSettings()
    {
        var settings = Render<Settings>();
        settings.WaitForAssertion(() => Assert.False(LoadingService.IsLoading));
        Settle(settings);
        return settings;
    }

    [Fact]
    public async Task TheLayoutShowsTheBalanceAndTheMaskedEmailAndMinimizes()
    {
        await SignInAsync("demo@example.com");
        var layout = Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(_ => { })));

        layout.WaitForAssertion(() => Assert.Equal("150", layout.Find("img[src='img/money.svg'] + p").TextContent));
        Assert.Contains("d***@example.com", layout.Markup);

        await layout.Find("div.h-\\[30px\\]").ClickAsync(new());
        Assert.Contains("minimized", Output);
    }

    [Fact]
    public async Task TheLoadingOverlayShowsWhileAnyCircuitLoadsAndGoesAfter()
    {
        var overlay = Render<LoadingComponent>();

        await Task.Run(() => LoadingService.ToggleLoading(true));
        overlay.WaitForAssertion(() => Assert.DoesNotContain("opacity-0", overlay.Find("div").ClassList));
        await Task.Run(() => LoadingService.ToggleLoading(false));
        await Task.Run(() => LoadingService.ToggleLoading(true));
        await Task.Delay(700);
        Assert.NotEmpty(overlay.Markup.Trim());
        await Task.Run(() => LoadingService.ToggleLoading(false));
        overlay.WaitForAssertion(() => Assert.Empty(overlay.Markup.Trim()));
    }

    [Fact]
    public async Task PlayAsksForACharacterAndTheFolderOnceThenDownloadsPresetsAndStartsTheGame()
    {
        await SignInAsync();
        var home = Render<Home>();
        home.WaitForAssertion(() => Assert.Equal(2, home.FindComponents<Dropdown>().Count));
        Settle(home);
        Assert.Equal("Сезон открыт", home.Find("h2").TextContent);
        Assert.Equal("Лаунчер стал быстрее загружать игру", home.FindAll("#page-content p")[0].TextContent);

        var play = () => home.Find("h1.text-2xl").ParentElement!.ClickAsync(new());
        await play();
        Assert.Equal(["❌ Выберите профиль"], Messages);

        var characters = home.FindComponents<Dropdown>()[1];
        await characters.Find("button").ClickAsync(new());
        await characters.FindAll("li button").Single(b => b.TextContent == "Steve").ClickAsync(new());
        Assert.Equal("Steve", File.ReadAllText("profile.zenritia"));

        await play();
        Assert.True(File.Exists("show_dir.zenritia"));
        Assert.NotNull(home.Find("img[src='/img/folder.svg']"));

        var args = RunFakeGame(async () =>
        {
            await play();
            await home.WaitForAssertionAsync(() => Assert.Equal("http://app/", Page), TimeSpan.FromSeconds(20));
        });
        var game = Path.Combine(Dir, "ZENRITIA.ECore", "minecraft");
        Assert.Contains("antialiasingLevel=2", File.ReadAllText(Path.Combine(game, "optionsshaders.txt")));
        Assert.Equal("SHADOWS=false\n", File.ReadAllText(Path.Combine(game, "shaderpacks", "Sildurs.zip.txt")));
        Assert.Equal("Steve", args[Array.IndexOf(args, "--username") + 1]);
        await Task.Delay(300);
        var renders = home.RenderCount;
        await Task.Delay(300);
        Assert.Equal(renders, home.RenderCount);
    }

    [Fact]
    public async Task PlayRefusesWhenNoServerAnswers()
    {
        await File.WriteAllTextAsync("profile.zenritia", "Steve");
        await File.WriteAllTextAsync("show_dir.zenritia", "");
        var home = Render<Home>();
        home.WaitForAssertion(() => Assert.NotEmpty(home.FindAll("h2")));

        await Dispatch(() => home.Find("h1.text-2xl").ParentElement!.ClickAsync(new()));

        Assert.Equal(["❌ Попробуйте позже. Нет активных серверов"], Messages);
    }

    [Fact]
    public async Task CharactersAreCreatedListedAndDeletedAfterConfirmation()
    {
        await NewAccountAsync();
        var create = Render<CreateProfile>();
        var name = create.Find("input");
        async Task Create(string value)
        {
            name.Change(value);
            await create.Find("button").ClickAsync(new());
        }

        await Create(" ");
        await Create("a");
        await Create("Steve");
        await Create("Hero_1");
        Assert.Equal(["❌ Заполните все поля", "❌ Имя: от 3 до 16 латинских букв, цифр или _", "❌ Персонаж с таким именем уже существует"], Messages);
        Assert.EndsWith("/profiles", Uri);

        var profiles = Render<Profiles>();
        profiles.WaitForAssertion(() => Assert.False(LoadingService.IsLoading));
        Settle(profiles);
        Assert.Equal("Hero_1", profiles.Find("p.text-md").TextContent);
        await profiles.Find("button.w-full").ClickAsync(new());
        Assert.Equal("Hero_1", profiles.Find("div.absolute.z-10 p").TextContent);
        await profiles.Find("button.z-15").ClickAsync(new());

        profiles.WaitForAssertion(() => Assert.Empty(profiles.FindAll("p.text-md")));
        Assert.Equal("✅ Профиль удален", Messages.Last());
    }

    [Fact]
    public async Task SettingsKeepEachChoiceAcrossAReopen()
    {
        var settings = RenderSettings();
        foreach (var option in new[] { "ВЫСОКИЕ", "Только LISv2", "Beta релизы", "Только Cloudflare", "Детальные (>RAM)" })
            await settings.FindAll("a p").Single(p => p.TextContent == option).ClickAsync(new());
        await settings.Find("#input").ChangeAsync(new ChangeEventArgs { Value = "9" });

        var reopened = RenderSettings();
        Assert.Equal(
            ["ВЫСОКИЕ", "Только LISv2", "Beta релизы", "Только Cloudflare", "Детальные (>RAM)"],
            reopened.FindAll("a p.opacity-50").Select(p => p.TextContent));
        Assert.Equal("3", File.ReadAllText("preset.txt"));
        Assert.Equal(StarterMode.OnlyLisV2, StarterModeService.GetStarterMode());
        Assert.Equal(NetworkMode.OnlyCloudflare, SecureLocalPrefs.Get("NetworkMode", NetworkMode.Auto));
        Assert.EndsWith("MB", reopened.Find("div.text-sm.text-white").TextContent);
    }

    [Fact]
    public async Task PasswordAndEmailChangesSignOut()
    {
        var nickname = await NewAccountAsync();
        var settings = RenderSettings();
        settings.Find("input[type=password]").Change("another1");
        await settings.FindAll("a").Single(a => a.TextContent == "СМЕНИТЬ ПАРОЛЬ").ClickAsync(new());

        Assert.False(Core.User.IsAuth());
        Assert.False(File.Exists("authorization.zenritia"));
        Assert.Equal("http://app/login", Page);

        await SignInAsync(nickname, "another1");
        settings = RenderSettings();
        settings.Find("input[placeholder='НОВАЯ ПОЧТА...']").Change("moved@example.com");
        await settings.FindAll("a").Single(a => a.TextContent == "СМЕНИТЬ ЭЛ. ПОЧТУ").ClickAsync(new());

        Assert.Equal("✅ Проверьте старую почту", Messages.Last());
        Assert.False(Core.User.IsAuth());
        Assert.Equal(System.Net.HttpStatusCode.OK, (await ApiClient.PostAsync("api/login", new { login = "moved@example.com", password = "another1" })).StatusCode);
    }

    [Fact]
    public async Task TheDropdownAnswersArrowsEnterSpaceAndEscape()
    {
        var chosen = new List<string>();
        var dropdown = Render<Dropdown>(p => p
            .Add(d => d.Items, ["a", "b", "c"])
            .Add(d => d.SelectedValue, "a")
            .Add(d => d.SelectedValueChanged, (string v) => chosen.Add(v)));
        var menu = () => dropdown.Find("ul");

        // A browser follows Space or Enter on a focused button with a click; the list takes focus.
        await dropdown.Find("button").KeyDownAsync(new KeyboardEventArgs { Key = " " });
        await dropdown.Find("button").ClickAsync(new());
        Assert.DoesNotContain("hidden", menu().ClassList);
        var focused = () => ((ElementReference)JSInterop.Invocations["Blazor._internal.domWrapper.focus"].Last().Arguments[0]).Id;
        var list = focused();
        await menu().KeyDownAsync(new KeyboardEventArgs { Key = "ArrowDown" });
        await menu().KeyDownAsync(new KeyboardEventArgs { Key = "ArrowDown" });
        await menu().KeyDownAsync(new KeyboardEventArgs { Key = "ArrowDown" });
        await menu().KeyDownAsync(new KeyboardEventArgs { Key = "ArrowUp" });
        await menu().KeyDownAsync(new KeyboardEventArgs { Key = "Enter" });
        Assert.Equal(["b"], chosen);
        Assert.Contains("hidden", menu().ClassList);
        Assert.NotEqual(list, focused());

        await dropdown.Find("button").KeyDownAsync(new KeyboardEventArgs { Key = "ArrowDown" });
        await menu().KeyDownAsync(new KeyboardEventArgs { Key = "ArrowDown" });
        await menu().KeyDownAsync(new KeyboardEventArgs { Key = "ArrowDown" });
        dropdown.Render(p => p.Add(d => d.Items, ["x", "y"]));
        await menu().KeyDownAsync(new KeyboardEventArgs { Key = "Enter" });
        Assert.Equal(["b", "y"], chosen);

        await dropdown.Find("button").KeyDownAsync(new KeyboardEventArgs { Key = "ArrowDown" });
        Assert.DoesNotContain("hidden", menu().ClassList);
        await menu().KeyDownAsync(new KeyboardEventArgs { Key = "Escape" });
        Assert.Contains("hidden", menu().ClassList);
    }
}
