/*
 * Renders the launcher's settings page and keeps each choice in local storage as soon as it is
 * clicked. The RAM size and graphics preset go to plain files in the current directory. The log
 * mode, update channel and server choice go to SecureLocalPrefs, and the installer mode goes to
 * StarterModeService. OnInitializedAsync loads all of these before the page is used, and
 * BuildRenderTree draws every group from the loaded properties. The handlers that change a value
 * update the property and persist it in the same call. The email and password actions post to the
 * API and then send the user back to the login page.
 */
using ElectronSharp.API.Entities;
using BriraDex.Components.Scoped;
using ZENRITIA.ECore;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Services;
using ZENRITIA.ECore.Utilities;
using ElectronSharp.API;
using System;
using ZENRITIA.ECore.Entities.Enums;

namespace BriraDex.Components.Pages
{
    /// <summary>
    /// The page is reached at /settings. IDisposable is needed so Dispose can detach the
    /// LoadingService handler that OnInitializedAsync attaches.
    /// </summary>
    [Route("/settings")]
    public class Settings : ComponentBase, IDisposable
    {
        /// <summary>
        /// Shared CSS classes for every clickable option tile drawn by AddOption, so all option
        /// groups look the same.
        /// </summary>
        private const string OptionClass = "h-[48px] bg-[#00000035] drop-shadow-[0_4px_6px_rgba(0,0,0,0.15)] cursor-pointer hover:opacity-50";

        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IJSRuntime Js { get; set; }
        
        /// <summary>
        /// Slider position from 0 to 18, not megabytes. 0 means AUTO, and each step is worth Total
        /// / 18 MB.
        /// </summary>
        private long Memory { get; set; }
        /// <summary>
        /// Total memory available to the process in whole megabytes, read once in
        /// OnInitializedAsync. The RAM labels and stored values are all derived from it.
        /// </summary>
        private long Total { get; set; }
        private string Password { get; set; }
        private string Email { get; set; }
        /// <summary>
        /// Graphics preset index from 0 to 3, matching the four options in the graphics group. It
        /// is stored as text in preset.txt.
        /// </summary>
        private int PresetId { get; set; }
        private bool Beta { get; set; }
        /// <summary>
        /// True selects detailed logging. It is stored under the UseHar key.
        /// </summary>
        private bool Har { get; set; }
        private StarterMode StarterMode { get; set; }
        private NetworkMode NetworkMode { get; set; }

        /// <summary>
        /// The sequence numbers are fixed literals so Blazor's diffing can match elements between
        /// renders. The groups that use AddOption leave gaps of seven, because each option call
        /// takes one number for its region.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<script src=\"/js/slider.js\"></script>\n\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "w-[1051px] max-h-[570px] overflow-y-scroll h-full bg-[#00000025] p-6 backdrop-blur-[4px] overflow-x-auto overflow-y-hidden flex flex-col gap-6");

            #region Оперативная память
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "flex gap-3 items-center");
            builder.AddMarkupContent(5, "<img src=\"/img/vector.svg\" alt class=\"mr-4\">\n        <img src=\"/img/ram.svg\" alt=\"user\" class=\"h-[45px] w-[45px]\">\n        ");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "range-container w-[80%]");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "range-item");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "range-input d-flex position-relative");
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "id", "input");
            builder.AddAttribute(14, "type", "range");
            builder.AddAttribute(15, "min", "0");
            builder.AddAttribute(16, "max", "18");
            builder.AddAttribute(17, "class", "form-range");
            builder.AddAttribute(18, "name", "dataShared");
            // The slider shows the stored step position, not a megabyte value, so its 0..18 range
            // matches Memory.
            builder.AddAttribute(19, "value", Memory);
            // A plain onchange callback rather than a binder, so OnChangeMemory can both parse the
            // value and write memory.data.
            builder.AddAttribute(20, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeMemory));
            builder.CloseElement();
            builder.AddMarkupContent(22, "<div class=\"range-line\"><span class=\"active-line\"></span></div>\n                    ");
            builder.AddMarkupContent(23, "<div class=\"dot-line\"><span class=\"active-dot\"></span></div>");
            builder.CloseElement();
            builder.OpenElement(25, "ul");
            builder.AddAttribute(26, "class", "list-inline list-unstyled");
            builder.AddMarkupContent(27, "<li class=\"list-inline-item\"><span>AUTO</span></li>");
            // Draws five intermediate scale labels at every third step. With Total = 16384, Total
            // / 18 is 910 by integer division, giving 2730, 5460, 8190, 10920 and 13650. The exact
            // Total follows as the last label. The same sequence numbers repeat on each pass,
            // which Blazor accepts inside a loop.
            for (var step = 1; step <= 5; step++)
            {
                builder.OpenElement(28, "li");
                builder.AddAttribute(29, "class", "list-inline-item");
                builder.OpenElement(30, "span");
                builder.AddContent(31, Total / 18 * step * 3);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.OpenElement(32, "li");
            builder.AddAttribute(33, "class", "list-inline-item");
            builder.OpenElement(34, "span");
            builder.AddContent(35, Total);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // Position 0 is shown as AUTO instead of 0 MB.
            if (Memory == 0)
            {
                builder.AddMarkupContent(36, "<div class=\"text-sm text-white\">AUTO</div>");
            }
            else
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "text-sm text-white");
                // The same per-step size is used when saving in OnChangeMemory. For example, with
                // Total 16384 and Memory 4 this shows 3640MB.
                builder.AddContent(39, Memory * (Total / 18));
                builder.AddContent(40, "MB");
                builder.CloseElement();
            }
            builder.CloseElement();
            #endregion

            #region Директория
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "flex gap-3 items-center");
            builder.AddMarkupContent(44, "<img src=\"/img/vector.svg\" alt class=\"mr-4\">\n        <img src=\"/img/folder.svg\" alt=\"user\" class=\"h-[45px] w-[45px]\">\n        ");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "h-[48px] bg-[#00000035] drop-shadow-[0_4px_6px_rgba(0,0,0,0.15)]");
            builder.OpenElement(47, "p");
            builder.AddAttribute(48, "class", "w-full text-white outline-0 p-3");
            // Read from DirectoryService on every render, so a path chosen in SetDefaultDir
            // appears after the click handler's re-render.
            builder.AddContent(49, DirectoryService.GetDirPath());
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(51, "a");
            builder.AddAttribute(52, "class", "text-white cursor-pointer hover:opacity-50");
            builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetDefaultDir));
            builder.AddMarkupContent(54, "СМЕНИТЬ ДИРЕКТОРИЮ");
            builder.CloseElement();
            builder.CloseElement();
            #endregion

            #region Качество графики
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "flex gap-3 items-center mb-4");
            builder.AddMarkupContent(58, "<img src=\"/img/vector.svg\" alt class=\"mr-4\">\n        <img src=\"/img/videocard.png\" alt=\"user\" class=\"h-[45px] w-[45px]\">\n        ");
            // Each option is marked selected by comparing against the current PresetId. The
            // lambdas call the async SetPresetId, so they bind to the Func<Task> overload and the
            // re-render waits for the file write.
            AddOption(builder, 59, "МИНИМУМ", PresetId == 0, () => SetPresetId(0));
            AddOption(builder, 66, "НИЗКИЕ", PresetId == 1, () => SetPresetId(1));
            AddOption(builder, 73, "СРЕДНЕЕ", PresetId == 2, () => SetPresetId(2));
            AddOption(builder, 80, "ВЫСОКИЕ", PresetId == 3, () => SetPresetId(3));
            builder.AddMarkupContent(87, "<p class=\"text-white\">КАЧЕСТВО ГРАФИКИ</p>");
            builder.CloseElement();
            #endregion

            #region Почта
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "flex gap-3 items-center");
            builder.AddMarkupContent(91, "<img src=\"/img/vector.svg\" alt class=\"mr-4\">\n        <img src=\"/img/email.svg\" alt=\"user\" class=\"h-[45px] w-[45px]\">\n        ");
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "w-[370px] bg-[#00000035] drop-shadow-[0_4px_6px_rgba(0,0,0,0.15)]");
            builder.OpenElement(94, "input");
            builder.AddAttribute(95, "class", "w-full text-white outline-0 p-3");
            builder.AddAttribute(96, "placeholder", "НОВАЯ ПОЧТА...");
            // This binder pair with SetUpdatesAttributeName is the expanded form of @bind. Email
            // changes when the input fires change, on blur or Enter, not on each keystroke.
            builder.AddAttribute(97, "value", BindConverter.FormatValue(Email));
            builder.AddAttribute(98, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Email = value, Email));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(100, "a");
            builder.AddAttribute(101, "class", "text-white cursor-pointer hover:opacity-50");
            builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateEmail));
            builder.AddMarkupContent(103, "СМЕНИТЬ ЭЛ. ПОЧТУ");
            builder.CloseElement();
            builder.CloseElement();
            #endregion

            #region Пароль
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "flex gap-3 items-center");
            builder.AddMarkupContent(107, "<img src=\"/img/vector.svg\" alt class=\"mr-4\">\n        <img src=\"/img/password.svg\" alt=\"user\" class=\"h-[45px] w-[45px]\">\n        ");
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "w-[370px] bg-[#00000035] drop-shadow-[0_4px_6px_rgba(0,0,0,0.15)]");
            builder.OpenElement(110, "input");
            builder.AddAttribute(111, "class", "w-full text-white outline-0 p-3");
            builder.AddAttribute(112, "placeholder", "НОВЫЙ ПАРОЛЬ...");
            // The password field binds the same way as the email field; only its type differs.
            builder.AddAttribute(113, "type", "password");
            builder.AddAttribute(114, "value", BindConverter.FormatValue(Password));
            builder.AddAttribute(115, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Password = value, Password));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(117, "a");
            builder.AddAttribute(118, "class", "text-white cursor-pointer hover:opacity-50");
            builder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdatePassword));
            builder.AddMarkupContent(120, "СМЕНИТЬ ПАРОЛЬ");
            builder.CloseElement();
            builder.CloseElement();
            #endregion

            #region Выход
            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "flex gap-3 items-center");
            builder.AddMarkupContent(124, "<img src=\"/img/vector.svg\" alt class=\"mr-4\">\n        ");
            builder.OpenElement(125, "button");
            builder.AddAttribute(126, "class", "bg-[#00000025] w-fit px-10 py-2 cursor-pointer hover:opacity-50  pointer-events-auto");
            // Logging out does not use NavigationManager; ExitAsync redirects through
            // ElectronHelper.
            builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExitAsync));
            builder.AddMarkupContent(128, "<h1 class=\"text-center text-white\">ВЫЙТИ ИЗ АККАУНТА</h1>");
            builder.CloseElement();
            builder.CloseElement();
            #endregion

            #region Параметры установщика
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "flex gap-3 items-center mb-4");
            builder.AddMarkupContent(132, "<img src=\"/img/vector.svg\" alt class=\"mr-4\">\n        <img src=\"/img/settings.svg\" alt=\"user\" class=\"h-[45px] w-[45px]\">\n        ");
            // Installer mode options. Only the option whose enum value equals StarterMode is
            // dimmed as selected.
            AddOption(builder, 133, "СТАНДАРТ", StarterMode == StarterMode.Standard, () => SetStarterMode(StarterMode.Standard));
            AddOption(builder, 140, "Откл. LIS", StarterMode == StarterMode.DisableLis, () => SetStarterMode(StarterMode.DisableLis));
            AddOption(builder, 147, "Только LIS", StarterMode == StarterMode.OnlyLis, () => SetStarterMode(StarterMode.OnlyLis));
            AddOption(builder, 154, "Только LISv2", StarterMode == StarterMode.OnlyLisV2, () => SetStarterMode(StarterMode.OnlyLisV2));
            AddOption(builder, 161, "Только LISv1", StarterMode == StarterMode.OnlyLisV1, () => SetStarterMode(StarterMode.OnlyLisV1));
            builder.AddMarkupContent(168, "<p class=\"text-white\">ПАРАМЕТРЫ УСТАНОВЩИКА</p>");
            builder.CloseElement();
            #endregion

            #region Канал обновлений
            builder.OpenElement(170, "div");
            builder.AddAttribute(171, "class", "flex gap-3 items-center mb-4");
            builder.AddMarkupContent(172, "<img src=\"/img/vector.svg\" alt class=\"mr-4\">\n        <img src=\"/img/settings.svg\" alt=\"user\" class=\"h-[45px] w-[45px]\">\n        ");
            // The two channel options are exact opposites of the Beta flag, so exactly one of them
            // is always selected.
            AddOption(builder, 173, "Стабильные релизы", !Beta, () => SetReleaseChannel(false));
            AddOption(builder, 180, "Beta релизы", Beta, () => SetReleaseChannel(true));
            builder.AddMarkupContent(187, "<p class=\"text-white\">КАНАЛ ОБНОВЛЕНИЙ</p>");
            builder.CloseElement();
            #endregion

            #region Выбор серверов
            builder.OpenElement(189, "div");
            builder.AddAttribute(190, "class", "flex gap-3 items-center mb-4");
            builder.AddMarkupContent(191, "<img src=\"/img/vector.svg\" alt class=\"mr-4\">\n        <img src=\"/img/settings.svg\" alt=\"user\" class=\"h-[45px] w-[45px]\">\n        ");
            // Server selection options. Each option compares against the loaded NetworkMode and
            // persists through SetNetworkMode.
            AddOption(builder, 192, "Автовыбор", NetworkMode == NetworkMode.Auto, () => SetNetworkMode(NetworkMode.Auto));
            AddOption(builder, 199, "Только РФ", NetworkMode == NetworkMode.OnlyRussia, () => SetNetworkMode(NetworkMode.OnlyRussia));
            AddOption(builder, 206, "Только иностр.", NetworkMode == NetworkMode.OnlyForeign, () => SetNetworkMode(NetworkMode.OnlyForeign));
            AddOption(builder, 213, "Только Cloudflare", NetworkMode == NetworkMode.OnlyCloudflare, () => SetNetworkMode(NetworkMode.OnlyCloudflare));
            AddOption(builder, 220, "Только официальные", NetworkMode == NetworkMode.OnlyOfficial, () => SetNetworkMode(NetworkMode.OnlyOfficial));
            builder.AddMarkupContent(227, "<p class=\"text-white\">Выбор серверов</p>");
            builder.CloseElement();
            #endregion

            #region Логи
            builder.OpenElement(229, "div");
            builder.AddAttribute(230, "class", "flex gap-3 items-center mb-4");
            builder.AddMarkupContent(231, "<img src=\"/img/vector.svg\" alt class=\"mr-4\">\n        <img src=\"/img/settings.svg\" alt=\"user\" class=\"h-[45px] w-[45px]\">\n        ");
            AddOption(builder, 232, "Стандартные", !Har, () => SetHar(false));
            AddOption(builder, 239, "Детальные (>RAM)", Har, () => SetHar(true));
            builder.AddMarkupContent(246, "<p class=\"text-white\">ЛОГИ</p>");
            builder.CloseElement();
            #endregion

            // Closes the scrollable settings container opened at the top. The back button below
            // sits outside it so it does not scroll away.
            builder.CloseElement();

            builder.OpenElement(248, "div");
            builder.AddAttribute(249, "class", "w-full flex justify-end px-6 py-3 bottom-[1px] absolute left-0 gap-2 pointer-events-none z-50");
            builder.OpenElement(250, "button");
            builder.AddAttribute(251, "class", "bg-[#74747435] px-10 py-3 cursor-pointer hover:opacity-50 h-[64px] pointer-events-auto");
            // Back navigation goes to the root route inside the Blazor app.
            builder.AddAttribute(252, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo("/")));
            builder.AddMarkupContent(253, "<h1 class=\"text-center text-2xl text-white\">НАЗАД</h1>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(254, "\n");
            builder.AddMarkupContent(255, "<div id=\"error-logger\" class=\"logger alert-dismissible fade\" role=\"alert\">\n    ❌\n</div>");
        }

        /// <summary>
        /// Wraps a synchronous setter in an EventCallback tied to this component. Because the
        /// callback's receiver is the component, it re-renders after the click without an explicit
        /// StateHasChanged.
        /// </summary>
        private void AddOption(RenderTreeBuilder builder, int sequence, string text, bool selected, Action onClick)
        {
            AddOption(builder, sequence, text, selected, EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        }

        /// <summary>
        /// Async counterpart of the overload above. The callback awaits the returned task before
        /// the component re-renders.
        /// </summary>
        private void AddOption(RenderTreeBuilder builder, int sequence, string text, bool selected, Func<Task> onClick)
        {
            AddOption(builder, sequence, text, selected, EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        }

        /// <summary>
        /// Draws one clickable option tile. OpenRegion gives each call its own sequence space, so
        /// the inner numbers 0 to 5 can be reused by every option without clashing.
        /// </summary>
        private void AddOption(RenderTreeBuilder builder, int sequence, string text, bool selected, EventCallback<MouseEventArgs> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "class", OptionClass);
            builder.AddAttribute(2, "onclick", onClick);
            builder.OpenElement(3, "p");
            // The selected option is dimmed with opacity-50. Unselected options get a trailing
            // space and no extra class.
            builder.AddAttribute(4, "class", "w-full text-white outline-0 p-3 " + (selected ? "opacity-50" : string.Empty));
            // The label is inserted as raw markup, not escaped text.
            builder.AddMarkupContent(5, text);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// JavaScript interop is only available after the component has rendered, so the title is
        /// set here. It is set on the first render only, to avoid repeating the call on every
        /// re-render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender)
                return;

            await Js.InvokeVoidAsync("setPageTitle", "НАСТРОЙКИ");
        }

        protected override async Task OnInitializedAsync()
        {
            // Subscribing here pairs with the unsubscribe in Dispose. Loading changes raised by
            // this or other components then trigger a re-render of this page.
            LoadingService.OnChanged += StateChanged;
            LoadingService.ToggleLoading(true);

            #region Размер оперативной памяти
            var memoryInfo = GC.GetGCMemoryInfo();
            // Converts bytes to whole megabytes by two integer divisions, discarding any
            // remainder.
            Total = memoryInfo.TotalAvailableMemoryBytes / 1024 / 1024;
            
            // memory.data holds megabytes, so it is converted back to a slider step. For example,
            // 3640 with Total 16384 gives 3640 / 910 = 4. A missing or unparsable file leaves
            // Memory at 0, which is AUTO.
            if (File.Exists("memory.data") &&
                int.TryParse(await File.ReadAllTextAsync("memory.data"), out var Ram))
            {
                Memory = Ram / (Total / 18);
            }
            #endregion
            
            #region Загрузка preset.txt
            // Resolved against the current directory, the same file SetPresetId writes.
            string presetPath = Path.Combine(Directory.GetCurrentDirectory(), "preset.txt");

            // Проверяем на существование файла, если его нет, создаем и записываем 2.
            if (!File.Exists(presetPath))
            {
                await File.WriteAllTextAsync(presetPath, "2");
            }

            string presetText = await File.ReadAllTextAsync(presetPath);
            // Falls back to 2 when the file content is not an integer, matching the default
            // written just above.
            int parsedPreset = int.TryParse(presetText, out var existingPreset) ? existingPreset : 2;
            PresetId = parsedPreset;
            #endregion
            
            #region Загрузка данных из памяти
            // Each preference falls back to the default given here when it has not been saved yet,
            // so a first run shows standard logs, stable releases and automatic server choice.
            Har = SecureLocalPrefs.Get<bool>("UseHar", false);
            StarterMode = StarterModeService.GetStarterMode();
            Beta = SecureLocalPrefs.Get<bool>("Beta", false);
            NetworkMode = SecureLocalPrefs.Get<NetworkMode>("NetworkMode", NetworkMode.Auto);
            #endregion
            
            // Renders with the loaded values before the loading indicator is turned off.
            StateHasChanged();
            LoadingService.ToggleLoading(false);
        }

        /// <summary>
        /// LoadingService may raise its event outside the renderer's synchronization context.
        /// InvokeAsync moves StateHasChanged onto that context.
        /// </summary>
        private void StateChanged()
        {
            InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            // Without this the service would keep a reference to the disposed page and keep
            // calling StateChanged on it.
            LoadingService.OnChanged -= StateChanged;
        }

        private void SetNetworkMode(NetworkMode newMode)
        {
            NetworkMode = newMode;
            SecureLocalPrefs.Set("NetworkMode", NetworkMode);
        }

        private void SetStarterMode(StarterMode starterMode)
        {
            // Persists through the service first, then updates the field used by the
            // selected-option check.
            StarterModeService.SetStarterMode(starterMode);
            StarterMode = starterMode;
        }

        private void SetHar(bool har)
        {
            Har = har;
            SecureLocalPrefs.Set("UseHar", Har);
        }

        /// <summary>
        /// Called when the RAM slider is released. It stores the chosen size in megabytes, not the
        /// slider position.
        /// </summary>
        private async Task OnChangeMemory(ChangeEventArgs args)
        {
            // пустое значение заменяем на 1
            args.Value ??= "1";

            Memory = int.Parse(args.Value.ToString());
            
            // Saves the megabyte amount, for example (16384 / 18) * 4 = 3640. Position 0 saves 0,
            // which OnInitializedAsync reads back as AUTO.
            await File.WriteAllTextAsync("memory.data", ((Total / 18) * Memory).ToString());
        }

        private async Task SetDefaultDir()
        {
            // Asks the Electron dialog for folders only, attached to the app window.
            var options = new OpenDialogOptions { Properties = [OpenDialogProperty.openDirectory] };
            var result = await Electron.Dialog.ShowOpenDialogAsync(ElectronHelper.GetWindow(), options);
            
            // A cancelled dialog or empty selection leaves the stored directory unchanged.
            if (result == null || !result.Any())
                return;

            // Only the first selected path is used.
            await DirectoryService.SetDirPath(result.First());
        }

        /// <summary>
        /// Logs the current user out and returns to the login page. UpdateEmail also calls it after
        /// a successful change.
        /// </summary>
        private async Task ExitAsync()
        {
            try
            {
                // An InvalidOperationException whose message contains 1168 is ignored so the
                // redirect still happens. Any other exception propagates and skips the redirect.
                Core.User.Exit();
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("1168"))
            {
                
            }

            ElectronHelper.Redirect("/login");
        }

        private void SetReleaseChannel(bool isBeta)
        {
            Beta = isBeta;
            SecureLocalPrefs.Set("Beta", Beta);
        }
        
        /// <summary>
        /// Rejects a blank or whitespace-only password with a toast before any request is sent.
        /// </summary>
        private async Task UpdatePassword()
        {
            if (string.IsNullOrWhiteSpace(Password))
            {
                await Js.InvokeVoidAsync("FadeAnimation", "❌ Заполните все поля");
                return;
            }

            // The new password is sent as NewPassword on an authenticated request. Any status
            // other than 200 OK shows a generic error and keeps the user on the page.
            var response = await ApiClient.PostWithAuthAsync("api/password/update", new { NewPassword = Password });

            if (response.StatusCode != HttpStatusCode.OK)
            {
                await Js.InvokeVoidAsync("FadeAnimation", "❌ Произошла ошибка. Попробуйте позже");
                return;
            }

            // After a successful change the in-memory user is replaced and the saved authorization
            // file in the current directory is deleted. The next start then needs a fresh login
            // with the new password.
            Core.User = new UserCore();
            File.Delete(Path.Combine(Directory.GetCurrentDirectory(), "authorization.zenritia"));
            
            ElectronHelper.Redirect("/login");
        }

        /// <summary>
        /// Same validation and error handling as UpdatePassword, but a successful change logs the
        /// user out through ExitAsync.
        /// </summary>
        private async Task UpdateEmail()
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                await Js.InvokeVoidAsync("FadeAnimation", "❌ Заполните все поля");
                return;
            }

            var response = await ApiClient.PostWithAuthAsync("api/services/mail/edit", new { NewEmail = Email });
            
            if (response.StatusCode != HttpStatusCode.OK)
            {
                await Js.InvokeVoidAsync("FadeAnimation", "❌ Произошла ошибка. Попробуйте позже");
                return;
            }
            
            // Success tells the user to check their old mailbox. The four-second delay keeps that
            // message on screen before ExitAsync redirects.
            await Js.InvokeVoidAsync("FadeAnimation", "✅ Проверьте старую почту");

            await Task.Delay(4000);
            
            await ExitAsync();
        }

        /// <summary>
        /// Updates the selection and overwrites preset.txt with the index as plain text, the format
        /// OnInitializedAsync parses.
        /// </summary>
        private async Task SetPresetId(int id)
        {
            PresetId = id;
            await File.WriteAllTextAsync(
                (Path.Combine(Directory.GetCurrentDirectory(), "preset.txt")),
                          id.ToString());
        }
    }
}
