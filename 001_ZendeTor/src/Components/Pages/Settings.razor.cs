/*
 * Settings page where the user sets game memory, uploads a skin or cape, picks the install
 * directory, toggles the starter mode, changes the password and signs out. OnInitializedAsync
 * works out the total memory in MB and turns the megabytes saved in memory.data back into a slider
 * position. OnChangeMemory writes that position back as megabytes. Both conversions use the same
 * Total / 18 slice. Uploads and the password change go through the authenticated ApiClient, and
 * their results are shown through the JavaScript function FadeAnimation. The password change and
 * the sign-out both end with User.Exit and a redirect to /login.
 */
using System.Net;
using ElectronSharp.API.Entities;
using ElectronSharp.API;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENRITIA.ECore;
using static ZENRITIA.ECore.Core;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Services;
using ZENRITIA.ECore.Utilities;

namespace ZendeTor.Components.Pages;

[Route("/settings")]
public partial class Settings : ComponentBase
{
    [Inject] private IJSRuntime Js { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    
    /// <summary>
    /// Slider position from 0 to 18, not megabytes. 0 means AUTO, and any other value means Memory
    /// × (Total / 18) MB.
    /// </summary>
    private long Memory { get; set; }
    /// <summary>
    /// Memory available to the garbage collector, in MB, filled in by OnInitializedAsync.
    /// </summary>
    private long Total { get; set; }
    /// <summary>
    /// Bound to the first password box. It is written on the input's change event, so it updates
    /// when the box loses focus, not on each keystroke.
    /// </summary>
    private string NewPassword { get; set; }
    private string RepeatNewPassword { get; set; }
    /// <summary>
    /// Loaded from StarterModeService at init and updated together with the service by
    /// ChangeStarterMode.
    /// </summary>
    private StarterMode Mode { get; set; }

    private const string ButtonClass = "rounded-[10px] bg-[#B164E7] border-1 border-[#D27FF6] w-full h-[40px] hover:opacity-75 cursor-pointer flex items-center justify-center gap-3 text-[10px] font-bold";
    private const string SmallButtonClass = "rounded-[10px] bg-[#B164E7] border-1 border-[#D27FF6] w-full h-[30px] hover:opacity-75 cursor-pointer flex items-center justify-center gap-3 text-[10px] font-bold";
    private const string FieldClass = "flex justify-between py-1.5 px-2 bg-[#3E3E3E] border-1 border-[#4A4C51] rounded-[10px] items-center";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col gap-5");
        builder.AddMarkupContent(2, "<h1 class=\"text-xl\">Настройки</h1>\n    ");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "w-[700px] bg-[#24202B] border-1 border-[#404747] rounded-[21px] p-4 flex flex-col gap-1");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "w-full flex justify-between items-center");
        builder.AddMarkupContent(7, "<h6 class=\"text-bold text-[12px]\">Настройки ОЗУ</h6>");
        // Position 0 shows AUTO instead of a megabyte figure.
        if (Memory == 0)
        {
            builder.AddMarkupContent(8, "<div class=\"text-[12px] text-white\">AUTO</div>");
        }
        else
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "text-[12px] text-white");
            // Integer division truncates the slice first. For example, Total 16384 gives 16384 /
            // 18 = 910, so position 6 shows 5460 MB.
            builder.AddContent(11, Memory * (Total / 18));
            builder.AddContent(12, "MB");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n        ");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "range-container");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "range-item");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "range-input d-flex position-relative");
        builder.OpenElement(20, "input");
        builder.AddAttribute(21, "id", "input");
        builder.AddAttribute(22, "type", "range");
        builder.AddAttribute(23, "min", "0");
        // The 0–18 range matches the 18 slices used in every megabyte conversion on this page.
        builder.AddAttribute(24, "max", "18");
        builder.AddAttribute(25, "class", "form-range");
        builder.AddAttribute(26, "name", "dataShared");
        builder.AddAttribute(27, "value", Memory);
        // A range input raises change when the user lets go of the thumb, so memory.data is
        // written once per move, not while dragging.
        builder.AddAttribute(28, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeMemory));
        builder.CloseElement();
        builder.AddMarkupContent(29, "\n                    ");
        builder.AddMarkupContent(30, "<div class=\"range-line\"><span class=\"active-line\"></span></div>\n                    ");
        builder.AddMarkupContent(31, "<div class=\"dot-line\"><span class=\"active-dot\"></span></div>");
        builder.CloseElement();
        builder.AddMarkupContent(32, "\n                ");
        builder.OpenElement(33, "ul");
        builder.AddAttribute(34, "class", "list-inline list-unstyled");
        builder.AddMarkupContent(35, "<li class=\"list-inline-item\"><span>AUTO</span></li>");
        // Five labels, at positions 3, 6, 9, 12 and 15. The expression runs left to right as
        // (Total / 18) × step × 3; with Total 16384, step 1 shows 2730. The loop reuses sequence
        // numbers 36–39 on each pass, which is how Blazor expects repeated content.
        for (var step = 1; step <= 5; step++)
        {
            builder.OpenElement(36, "li");
            builder.AddAttribute(37, "class", "list-inline-item");
            builder.OpenElement(38, "span");
            builder.AddContent(39, Total / 18 * step * 3);
            builder.CloseElement();
            builder.CloseElement();
        }
        // The last label shows Total itself, which can be a little more than 18 truncated slices:
        // 16384 against 910 × 18 = 16380.
        builder.OpenElement(40, "li");
        builder.AddAttribute(41, "class", "list-inline-item");
        builder.OpenElement(42, "span");
        builder.AddContent(43, Total);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(44, "\n    \n    ");

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "flex gap-5");

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "w-[255px] h-[355px] bg-[#24202B] border-1 border-[#404747] rounded-[21px] p-4 flex flex-col gap-2");
        builder.AddMarkupContent(49, "<h6 class=\"text-bold text-[12px]\">Мой профиль</h6>\n\n            ");
        builder.AddMarkupContent(50, "<div class=\"h-[80%]\"><canvas id=\"skin_container\" class=\"play-wrapper\"></canvas>\n                <script src=\"/js/settings-skin.js\"></script></div>\n            ");
        builder.OpenElement(51, "button");
        builder.AddAttribute(52, "id", "button");
        builder.AddAttribute(53, "class", ButtonClass);
        builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UploadCape));
        builder.AddMarkupContent(55, "<div class=\"button-text flex gap-1\"><img alt=\"play\" src=\"img/upload.svg\" class=\"w-[11px]\">\n                    Обновить плащ\n                </div>");
        builder.CloseElement();
        builder.AddMarkupContent(56, "\n            ");
        builder.OpenElement(57, "button");
        builder.AddAttribute(58, "id", "button");
        builder.AddAttribute(59, "class", ButtonClass);
        builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UploadSkin));
        builder.AddMarkupContent(61, "<div class=\"button-text flex gap-1\"><img alt=\"play\" src=\"img/upload.svg\" class=\"w-[11px]\">\n                    Обновить скин\n                </div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(62, "\n        \n        ");

        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "flex flex-col gap-5");
        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "w-[278px] h-[168px] bg-[#24202B] border-1 border-[#404747] rounded-[21px] p-4 flex flex-col gap-2");
        builder.AddMarkupContent(67, "<h6 class=\"text-bold text-[12px]\">Дополнительно</h6>\n                ");
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "flex flex-col h-full justify-between");
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "flex flex-col gap-1");
        builder.AddMarkupContent(72, "<p class=\"text-[11px] opacity-45\">Путь установки</p>\n                        ");
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", FieldClass);
        builder.OpenElement(75, "p");
        builder.AddAttribute(76, "class", "text-[12px] opacity-55 overflow-clip w-[90%]");
        // Read again on every render, so after SetDefaultDir finishes, the re-render that follows
        // the click shows the new path.
        builder.AddContent(77, DirectoryService.GetDirPath());
        builder.CloseElement();
        builder.AddMarkupContent(78, "\n                            ");
        builder.OpenElement(79, "a");
        builder.AddAttribute(80, "class", "hover:opacity-75 cursor-pointer");
        builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetDefaultDir));
        builder.AddMarkupContent(82, "<img src=\"img/folder.svg\" class=\"w-[15px]\" alt>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(83, "\n                    ");
        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "flex flex-col gap-1");
        builder.AddMarkupContent(86, "<p class=\"text-[11px] opacity-45\">Режим установщика</p>\n                        ");
        builder.OpenElement(87, "div");
        builder.AddAttribute(88, "class", FieldClass);
        // The whole field is the click target; each click flips the mode.
        builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeStarterMode));
        builder.OpenElement(90, "p");
        builder.AddAttribute(91, "class", "text-[12px] opacity-55 overflow-clip w-[90%]");
        // Any mode other than TLauncher shows the standard-system text.
        builder.AddContent(92, Mode == StarterMode.TLauncher ? "Откл. LIS" : "Стандартная система");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(93, "\n            \n            ");

        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "w-[278px] h-[168px] bg-[#24202B] border-1 border-[#404747] rounded-[21px] p-4 flex flex-col gap-1.5");
        builder.AddMarkupContent(96, "<h6 class=\"text-bold text-[12px]\">Изменить пароль</h6>\n                ");
        builder.OpenElement(97, "div");
        builder.AddAttribute(98, "class", "flex flex-col justify-between h-full");
        builder.OpenElement(99, "div");
        builder.AddAttribute(100, "class", FieldClass + " gap-1.5");
        builder.AddMarkupContent(101, "<img src=\"img/password.svg\" alt=\"user\" class=\"w-[15px]\">\n                        ");
        builder.OpenElement(102, "input");
        builder.AddAttribute(103, "type", "password");
        builder.AddAttribute(104, "placeholder", "Новый пароль");
        builder.AddAttribute(105, "class", "text-[11px] w-full outline-0");
        // Two-way binding. The value attribute is filled from the field, the change binder writes
        // the typed text back, and SetUpdatesAttributeName tells the renderer that this event
        // changes "value", so the DOM and the render tree stay in step.
        builder.AddAttribute(106, "value", BindConverter.FormatValue(NewPassword));
        builder.AddAttribute(107, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => { NewPassword = value; }, NewPassword));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(108, "\n                    ");
        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "class", FieldClass + " gap-1.5");
        builder.AddMarkupContent(111, "<img src=\"img/password.svg\" alt=\"user\" class=\"w-[15px]\">\n                        ");
        builder.OpenElement(112, "input");
        builder.AddAttribute(113, "type", "password");
        builder.AddAttribute(114, "placeholder", "Повторно нового пароля");
        builder.AddAttribute(115, "class", "text-[11px] w-full outline-0");
        builder.AddAttribute(116, "value", BindConverter.FormatValue(RepeatNewPassword));
        builder.AddAttribute(117, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => { RepeatNewPassword = value; }, RepeatNewPassword));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(118, "\n                    ");
        builder.OpenElement(119, "div");
        builder.AddAttribute(120, "id", "button");
        builder.AddAttribute(121, "class", SmallButtonClass);
        // The handler runs the validations in UpdatePasswordAsync before anything is sent.
        builder.AddAttribute(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdatePasswordAsync));
        builder.AddMarkupContent(123, "<div class=\"button-text flex gap-1\"><img alt=\"play\" src=\"img/upload.svg\" class=\"w-[11px]\">\n                            Обновить пароль\n                        </div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(124, "\n        \n        ");

        builder.OpenElement(125, "div");
        builder.AddAttribute(126, "class", "w-[227px] h-[93px] bg-[#24202B] border-1 border-[#404747] rounded-[21px] p-4 flex flex-col gap-1.5");
        builder.AddMarkupContent(127, "<h6 class=\"text-bold text-[12px]\">Мой аккаунт</h6>\n            ");
        builder.OpenElement(128, "div");
        builder.AddAttribute(129, "id", "button");
        builder.AddAttribute(130, "class", SmallButtonClass);
        builder.AddAttribute(131, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Exit));
        builder.AddMarkupContent(132, "<div class=\"button-text flex gap-1\"><img alt=\"play\" src=\"img/exit.svg\" class=\"w-[11px]\">\n                    Выйти из аккаунта\n                </div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(133, "\n    ");
        builder.AddMarkupContent(134, "<div id=\"error-logger\" class=\"logger alert-dismissible fade\" role=\"alert\">\n        ❌\n    </div>");
        builder.CloseElement();
    }
    
    protected override async Task OnInitializedAsync()
    {
        // TotalAvailableMemoryBytes is divided by 1024 twice to give megabytes, for example
        // 17179869184 bytes → 16384 MB.
        var info = GC.GetGCMemoryInfo();
        Total = info.TotalAvailableMemoryBytes / 1024 / 1024;

        // A missing file, or text that is not an int (including numbers outside the int range),
        // leaves Memory at 0, which shows AUTO.
        if (File.Exists("memory.data") && int.TryParse(await File.ReadAllTextAsync("memory.data"), out var memory))
        {
            // Converts the saved megabytes back to a position: 5460 / 910 = 6. This round-trips
            // exactly only while Total gives the same slice size as when the file was written.
            Memory = memory / (Total / 18);
        }

        Mode = StarterModeService.GetStarterMode();
        
        // Asks for a render with the loaded memory and mode values.
        StateHasChanged();
    }
    
    private async Task UploadSkin()
    {
        // Single-file picker limited to .png, opened over the window returned by
        // ElectronHelper.GetWindow.
        var file = await Electron.Dialog.ShowOpenDialogAsync(ElectronHelper.GetWindow(), new OpenDialogOptions
        {
            Properties = [OpenDialogProperty.openFile],
            Filters =
            [
                new FileFilter
                {
                    Name = "PNG",
                    Extensions = ["png"]
                }
            ]
        });
        
        // A cancelled dialog gives null or an empty result; either way nothing is uploaded.
        if (file is null || !file.Any())
        {
            return;
        }

        // Only the first selected path is sent.
        var response = await ApiClient.UploadWithAuthAsync("api/services/yggdrasil/skin/update", "skin", file.First());
        // Any status other than 200, including other 2xx codes, is treated as failure and shown as
        // a generic error.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            await JSRuntime.InvokeVoidAsync("FadeAnimation", "❌ Произошла ошибка");
            return;
        }
        
        await JSRuntime.InvokeVoidAsync("FadeAnimation", "✅ Скин успешно обновлен");
        StateHasChanged();
        // Calls the page's "reload" JavaScript function with a new random 8-character string on
        // each success.
        await JSRuntime.InvokeVoidAsync("reload", StringUtils.RandomString(8));

    }

    /// <summary>
    /// Same flow as UploadSkin, but with the cape endpoint, the "cape" name and the cape success
    /// message.
    /// </summary>
    private async Task UploadCape()
    {
        var file = await Electron.Dialog.ShowOpenDialogAsync(ElectronHelper.GetWindow(), new OpenDialogOptions
        {
            Properties = [OpenDialogProperty.openFile],
            Filters = [
                new FileFilter
                {
                    Name = "PNG",
                    Extensions = ["png"]
                }
            ]
        });

        if (file is null || !file.Any())
        {
            return;
        }

        var response = await ApiClient.UploadWithAuthAsync("api/services/yggdrasil/cape/update", "cape", file.First());
        if (response.StatusCode != HttpStatusCode.OK)
        {
            await JSRuntime.InvokeVoidAsync("FadeAnimation", "❌ Произошла ошибка");
            return;
        }
        
        await JSRuntime.InvokeVoidAsync("FadeAnimation", "✅ Плащ успешно обновлен");
        StateHasChanged();
        await JSRuntime.InvokeVoidAsync("reload", StringUtils.RandomString(8));
    }

        private void ChangeStarterMode()
        {
            // Vanilla becomes TLauncher, and any other value becomes Vanilla, so the two members
            // alternate.
            var mode = Mode == StarterMode.Vanilla ? StarterMode.TLauncher : StarterMode.Vanilla;
            // Saved through the service before the field changes, so the label shown after the
            // re-render matches what was stored.
            StarterModeService.SetStarterMode(mode);
            this.Mode = mode;
        }

        private async Task SetDefaultDir()
        {
            // Directory picker; it shares the parent window with the upload dialogs.
            var dir = await Electron.Dialog.ShowOpenDialogAsync(ElectronHelper.GetWindow(), new OpenDialogOptions
            {
                Properties = [OpenDialogProperty.openDirectory]
            });
            // Returns without changes when the dialog is cancelled.
            if (dir is null || !dir.Any()) return;
            await DirectoryService.SetDirPath(dir.First());
        }
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The slider's DOM elements exist only after a render, and "runSlider" must run only once,
        // so later renders skip it.
        if (!firstRender) return;
        await Js.InvokeVoidAsync("runSlider");
    }
    
    private async Task OnChangeMemory(ChangeEventArgs args)
    {
        // A missing value is treated as "1". Any value that int.Parse cannot read throws, and
        // nothing is written.
        if (args.Value == null) args.Value = "1";
        Memory = int.Parse(args.Value.ToString());
        // Stores megabytes, not the position: position 6 with a 910 slice writes "5460", and
        // position 0 writes "0", which reads back as AUTO.
        await File.WriteAllTextAsync("memory.data", ((Total / 18) * Memory).ToString());
    }

    private async Task UpdatePasswordAsync()
    {
        // Empty or whitespace-only passwords are rejected. The repeat box needs no separate check,
        // because the equality test below catches any difference.
        if (string.IsNullOrWhiteSpace(NewPassword))
        {
            await Js.InvokeVoidAsync("FadeAnimation", "❌ Заполните все поля");
            return;
        }

        // Uses ordinal string comparison, so a difference in case or in trailing spaces counts as
        // a mismatch.
        if (NewPassword != RepeatNewPassword)
        {
            await Js.InvokeVoidAsync("FadeAnimation", "❌ Пароли не совпадают");
            return;
        }

        // Sends the new password as the Password property of an anonymous object.
        var response = await ApiClient.PostWithAuthAsync("api/password/update", new { Password = NewPassword });
        // Any non-200 response keeps the user signed in and both fields filled, so they can try
        // again.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            await Js.InvokeVoidAsync("FadeAnimation", "❌ Произошла ошибка. Попробуйте позже");
            return;
        }
        
        // After a successful change the session is ended and the user must sign in again with the
        // new password.
        User.Exit();
        ElectronHelper.Redirect("/login");
    }

    /// <summary>
    /// Same sign-out as the end of UpdatePasswordAsync, without any server call.
    /// </summary>
    private void Exit()
    {
        User.Exit();
        ElectronHelper.Redirect("/login");
    }
}
