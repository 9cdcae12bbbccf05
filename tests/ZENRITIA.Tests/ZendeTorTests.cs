/*
 * Renders the launcher's Blazor pages with bUnit and drives them as a user would, by changing
 * inputs and clicking buttons. The toasts each page passes to the FadeAnimation JavaScript call
 * are collected by Messages, and the tests compare them in order. Navigation is checked through
 * Page, the last address the window loaded, and sign-in state through Core.User. Games are started
 * inside RunFakeGame. File dialogs are answered by setting ELECTRON_OPEN_DIALOG_PATHS, which
 * TestBase clears before each test.
 */
using Microsoft.AspNetCore.Mvc;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Services;
using ZendeTor.Components.Layout;
using ZendeTor.Components.Pages;
using ZendeTor.Components.Pages.Authorization;
using ZendeTor.Controllers;

namespace ZENRITIA.Tests;

public class ZendeTorTests : TestBase
{
    [Fact]
    public async Task RegisterRefusesBlankFieldsTakenNicknamesAndTheServicesRefusalsThenSignsIn()
    {
        var form = Render<RegisterForm>();
        // Each submit fills every field before clicking, so one call is one attempt and no earlier
        // value carries over.
        async Task Submit(string email, string nickname, string password)
        {
            form.Find("input[placeholder='Ваша почта']").Change(email);
            form.Find("input[placeholder='Ваш ник']").Change(nickname);
            form.Find("input[placeholder='Ваш пароль']").Change(password);
            await form.Find("#button").ClickAsync(new());
        }

        // Three refusals in order: blank fields, the nickname demo already taken, and a
        // three-character password under the six-character minimum.
        await Submit("", "", "");
        await Submit("new@example.com", "demo", "secret12");
        await Submit("new@example.com", "newcomer", "123");
        Assert.Equal(["❌ Заполните все поля", "❌ Пользователь с таким никнеймом уже существует", "❌ Пароль должен быть не короче 6 символов"], Messages);
        // Each refused attempt still triggers one Unloading call, giving 3 in all.
        Assert.Equal(3, JSInterop.Invocations["Unloading"].Count);
        Assert.False(Core.User.IsAuth());

        await Submit("newcomer@example.com", "newcomer", "secret12");
        Assert.True(Core.User.IsAuth());
        // After registering, the user is signed in under the email, which becomes Username, and
        // the window opens the root address.
        Assert.Equal("newcomer@example.com", Core.User.Username);
        Assert.Equal("http://app/", Page);
    }

    [Fact]
    public async Task LoginTellsUnknownUsersWrongPasswordsAndLockedAccountsApartThenSignsIn()
    {
        // A fresh account keeps the lock-out counter clear of other tests. Exit makes the form
        // start signed out.
        var nickname = await NewAccountAsync();
        Core.User.Exit();
        var form = Render<LoginForm>();
        async Task Submit(string login, string password)
        {
            form.Find("input[placeholder='Ваш ник']").Change(login);
            form.Find("input[placeholder='Ваш пароль']").Change(password);
            await form.Find("#button").ClickAsync(new());
        }

        await Submit("nobody", "secret12");
        // Five wrong passwords lock the account. The sixth attempt, with the right password, is
        // then refused with the one-hour lock message.
        for (var i = 0; i < 5; i++) await Submit(nickname, "wrong1");
        await Submit(nickname, "secret12");
        Assert.Equal(["❌ Пользователь с таким никнеймом не найден.", .. Enumerable.Repeat("❌ Неверный пароль.", 5), "❌ Аккаунт временно заблокирован. Попробуйте снова через 1 час."], Messages);

        // The demo account signs in by its email. The lock on the other account does not affect
        // it.
        await Submit("demo@example.com", "demo1234");
        Assert.True(Core.User.IsAuth());
        Assert.Equal("http://app/", Page);
    }

    [Fact]
    public async Task TheLoginPageSwitchesFormsAndResetFindsTheAccount()
    {
        var page = Render<Login>();
        // This link switches the page to the authorization form. The second cursor-pointer link on
        // that form then opens the reset form, which asks only for a nickname.
        await page.Find("p.opacity-70.cursor-pointer").ClickAsync(new());
        Assert.Equal("Авторизация", page.Find("h1").TextContent);
        await page.FindAll("p.cursor-pointer")[1].ClickAsync(new());

        var input = page.Find("input[placeholder='Ваш ник']");
        // The reset is clicked with the field empty, then with an unknown nickname, then with
        // demo, giving the three messages in that order.
        await page.Find("#button").ClickAsync(new());
        input.Change("nobody");
        await page.Find("#button").ClickAsync(new());
        input.Change("demo");
        await page.Find("#button").ClickAsync(new());

        Assert.Equal(["❌ Заполните все поля", "❌ Пользователь не найден", "✅ Проверьте вашу почту"], Messages);
    }

    [Fact]
    public async Task HomeShowsServersWithPlayersOnlineAndNewsWhoseLinkOpensInTheShell()
    {
        await SignInAsync();
        var home = Render<Home>();

        // The online count arrives later from the ping, so the test waits for 12/100 before
        // checking the servers and news.
        home.WaitForAssertion(() => Assert.Contains("12/100", home.Markup), TimeSpan.FromSeconds(10));
        Assert.Equal(["Classic", "Legacy"], home.FindAll("h2.text-\\[15px\\]").Select(h => h.TextContent));
        // News links have no href. The two servers give two server headings, and 4 news links are
        // expected.
        Assert.Equal(4, home.FindAll("a.cursor-pointer:not([href])").Count);
        Assert.Equal("/minecraft/1", home.Find("a[href^='/minecraft']").GetAttribute("href"));

        // Clicking a news link opens its address through the shell, which writes "open external"
        // and the address to the console.
        await home.FindAll("a.cursor-pointer:not([href])")[0].ClickAsync(new());
        Assert.Contains("open external: https://launcher.example/news/1", Output);
    }

    [Fact]
    public async Task PlayStartsTheGameWithTheChosenMemoryThenReturnsHomeOrShowsTheErrorPage()
    {
        await SignInAsync();
        // memory.data holds the memory in megabytes that the page uses at start, so 4096 becomes
        // -Xmx4096m.
        await File.WriteAllTextAsync("memory.data", "4096");
        var args = RunFakeGame(async () =>
        {
            var page = Render<MineCraft>(p => p.Add(m => m.UniqueId, "1"));
            // Returning to the root address marks a finished launch. Rendering and waiting both
            // happen inside RunFakeGame so the java call is recorded.
            await page.WaitForAssertionAsync(() => Assert.Equal("http://app/", Page), TimeSpan.FromSeconds(20));
        });
        Assert.Equal("-Xmx4096m", args[0]);

        // The bearer is kept but the password is replaced, so the game sign-in fails and the
        // window moves to the message page with a header parameter.
        Core.User.Auth("demo", "wrong", Core.User.Bearer, null);
        var failed = Render<MineCraft>(p => p.Add(m => m.UniqueId, "1"));
        await failed.WaitForAssertionAsync(() => Assert.StartsWith("http://app/umf?header=", Page), TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task SettingsKeepMemoryFolderAndInstallerModeAndUploadASkinThroughTheDialog()
    {
        await NewAccountAsync();
        var settings = Render<Settings>();
        // The slider value is stored as total memory in MB / 18 * 6 with integer division. For
        // 16384 MB total that is 16384 / 18 = 910, then 910 * 6 = 5460.
        await settings.Find("#input").ChangeAsync(new Microsoft.AspNetCore.Components.ChangeEventArgs { Value = "6" });
        var total = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / 1024 / 1024;
        Assert.Equal((total / 18 * 6).ToString(), File.ReadAllText("memory.data"));

        await settings.FindAll("div.py-1\\.5").First(d => d.TextContent == "Стандартная система").ClickAsync(new());
        // The first folder click has no dialog path set. The second click gets the games folder,
        // which is then kept as the install folder.
        await settings.Find("a.hover\\:opacity-75").ClickAsync(new());
        Environment.SetEnvironmentVariable("ELECTRON_OPEN_DIALOG_PATHS", Path.Combine(Dir, "games"));
        await settings.Find("a.hover\\:opacity-75").ClickAsync(new());

        var reopened = Render<Settings>();
        reopened.WaitForAssertion(() => Assert.Contains($"{total / 18 * 6}MB", reopened.Find("div.text-white").TextContent));
        // Settle waits out the render that follows initialization, so the installer-mode label is
        // present in the markup.
        Settle(reopened);
        Assert.Contains("Откл. LIS", reopened.Markup);
        Assert.Equal(Path.Combine(Dir, "games"), DirectoryService.GetDirPath());

        var controller = new SkinController();
        // Before any upload, the controller has no skin to serve.
        Assert.IsType<NotFoundResult>(await controller.GetSkin());
        await File.WriteAllBytesAsync("skin.png", [0x89, (byte)'P', (byte)'N', (byte)'G', 7]);
        Environment.SetEnvironmentVariable("ELECTRON_OPEN_DIALOG_PATHS", Path.Combine(Dir, "skin.png"));
        // The second button uploads the picture and succeeds. The file is then replaced with text,
        // and the first button's upload fails.
        await reopened.FindAll("button#button")[1].ClickAsync(new());
        await File.WriteAllTextAsync("skin.png", "not a picture");
        await reopened.FindAll("button#button")[0].ClickAsync(new());

        Assert.Equal(["✅ Скин успешно обновлен", "❌ Произошла ошибка"], Messages);
        // One reload follows the two uploads.
        Assert.Single(JSInterop.Invocations["reload"]);
        var skin = Assert.IsType<FileStreamResult>(await controller.GetSkin());
        // The served skin is the five bytes from the successful upload, not the later text. No
        // cape was uploaded, so there is none to serve.
        Assert.Equal(5, skin.FileStream.Length);
        Assert.IsType<NotFoundResult>(await controller.GetCape());
    }

    [Fact]
    public async Task PasswordChangeRefusesMismatchesThenSignsOutToLogin()
    {
        var nickname = await NewAccountAsync();
        var settings = Render<Settings>();
        var (password, repeat) = (settings.Find("input[placeholder='Новый пароль']"), settings.Find("input[placeholder='Повторно нового пароля']"));
        var update = settings.FindAll("div#button")[0];

        // The sequence is empty fields, then mismatched passwords, then matching ones. The third
        // click changes the password, signs out and opens login, after which the new password
        // signs in at the service.
        await update.ClickAsync(new());
        password.Change("another1");
        repeat.Change("another2");
        await update.ClickAsync(new());
        repeat.Change("another1");
        await update.ClickAsync(new());

        Assert.Equal(["❌ Заполните все поля", "❌ Пароли не совпадают"], Messages);
        Assert.False(Core.User.IsAuth());
        Assert.Equal("http://app/login", Page);
        Assert.Equal(System.Net.HttpStatusCode.OK, (await ApiClient.PostAsync("api/login", new { login = nickname, password = "another1" })).StatusCode);
    }

    [Fact]
    public async Task SignOutForgetsTheUserAndTheWindowButtonsReachTheWindow()
    {
        await SignInAsync();
        // The second div#button on the settings page signs out and returns the window to login.
        await Render<Settings>().FindAll("div#button")[1].ClickAsync(new());
        Assert.False(Core.User.IsAuth());
        Assert.Equal("http://app/login", Page);

        // The first link of the window buttons minimizes the window, which the shell reports on
        // the console.
        await Render<ButtonsComponent>().Find("a").ClickAsync(new());
        Assert.Contains("minimized", Output);
    }
}
