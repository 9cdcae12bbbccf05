/*
 * Shows a registration screen with email, nickname and password inputs, binds them into one form
 * object and submits it from RegisterAsync when the button is clicked. RegisterAsync switches the
 * button into its loading state, rejects a blank email or password and posts all three values to
 * the register endpoint. It then either stores the new session and redirects home or shows a
 * message for the returned status. All feedback and the loading state go through JavaScript
 * functions called by name, with the button found by its element id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Utilities;

namespace ZendeTor.Components.Pages.Authorization;

public class RegisterForm : ComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; }

    /// <summary>
    /// Bound values start as null and are filled in only by the inputs' change events.
    /// </summary>
    private SubmitForm form = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"flex flex-col gap-1 items-center justify-center\"><img src=\"img/logo.svg\" alt>\n    <h1 class=\"text-2xl\">Регистрация</h1>\n    <p class=\"text-center\">Зарегистрируйте аккаунт чтобы начать<br> увлекательное приключение</p></div>\n    \n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "flex flex-col gap-2");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "bg-[#404040] rounded-[14px] px-3.5 flex gap-3 w-[323px] h-[43px]");
        builder.AddMarkupContent(5, "<img src=\"img/email.svg\" alt=\"user\" class=\"w-[20px]\">\n        ");
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "type", "email");
        builder.AddAttribute(8, "placeholder", "Ваша почта");
        builder.AddAttribute(9, "class", "text-[12px] w-full outline-0");
        builder.AddAttribute(10, "value", BindConverter.FormatValue(form.email));
        // Each input pairs a change-event binder that writes into the form with
        // SetUpdatesAttributeName, so the renderer treats value as updated by the event and keeps
        // the typed text.
        builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, value => form.email = value, form.email));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(12, "    \n    ");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "bg-[#404040] rounded-[14px] px-3.5 flex gap-3 w-[323px] h-[43px]");
        builder.AddMarkupContent(15, "<img src=\"img/user.svg\" alt=\"user\" class=\"w-[20px]\">\n        ");
        builder.OpenElement(16, "input");
        builder.AddAttribute(17, "type", "email");
        builder.AddAttribute(18, "placeholder", "Ваш ник");
        builder.AddAttribute(19, "class", "text-[12px] w-full outline-0");
        builder.AddAttribute(20, "value", BindConverter.FormatValue(form.username));
        builder.AddAttribute(21, "onchange", EventCallback.Factory.CreateBinder(this, value => form.username = value, form.username));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(22, "\n    ");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "bg-[#404040] rounded-[14px] px-3.5 flex gap-3 w-[323px] h-[43px]");
        builder.AddMarkupContent(25, "<img src=\"img/password.svg\" alt=\"user\" class=\"w-[20px]\">\n        ");
        builder.OpenElement(26, "input");
        builder.AddAttribute(27, "type", "password");
        builder.AddAttribute(28, "placeholder", "Ваш пароль");
        builder.AddAttribute(29, "class", "text-[12px] w-full outline-0");
        builder.AddAttribute(30, "value", BindConverter.FormatValue(form.password));
        builder.AddAttribute(31, "onchange", EventCallback.Factory.CreateBinder(this, value => form.password = value, form.password));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        // Closes the inputs column; the button below is a sibling of it, not inside it.
        builder.CloseElement();
        builder.AddMarkupContent(32, "\n");
        builder.OpenElement(33, "button");
        builder.AddAttribute(34, "id", "button");
        builder.AddAttribute(35, "class", "rounded-[14px] bg-[#B164E7] w-[323px] h-[44px] hover:opacity-75 cursor-pointer flex items-center justify-center gap-3 text-[12px] font-bold");
        builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RegisterAsync));
        builder.AddMarkupContent(37, "<div class=\"button-text flex gap-1\"><img alt=\"play\" src=\"img/play.svg\" class=\"w-[12px]\">\n        Начать приключения!\n    </div>");
        builder.CloseElement();
    }

    private async Task RegisterAsync()
    {
        await JSRuntime.InvokeVoidAsync("Loading", "button");
        
        // Only email and password are tested here, so an empty nickname is sent to the server as
        // entered; whitespace-only values count as blank.
        if (string.IsNullOrWhiteSpace(form.email) || string.IsNullOrWhiteSpace(form.password))
        {
            await Log("❌ Заполните все поля");
            await JSRuntime.InvokeVoidAsync("Unloading", "button");
            return;
        }
        
        var response = await ApiClient.PostAsync("api/register", new {Email = form.email, Username = form.username, password = form.password});
        switch (response.StatusCode)
        {
            case System.Net.HttpStatusCode.OK:
                // On success the email, not the nickname, is handed to the session with the
                // password and the response content. The method returns without Unloading while
                // the redirect takes over.
                Core.User.Auth(form.email, form.password, response.Content, null);
                ElectronHelper.Redirect("/");
                return;
            case System.Net.HttpStatusCode.BadRequest:
                // For a bad request the server's own response content is shown after the cross
                // mark, so the wording of this message comes from the server rather than from this
                // form.
                await Log("❌ " + response.Content);
                break;
            case System.Net.HttpStatusCode.NotAcceptable:
                // Status 406 is read here as the nickname already being taken.
                await Log("❌ Пользователь с таким никнеймом уже существует");
                break;
            default:
                await Log("❌ Произошла ошибка. Попробуйте позже");
                break;
        }
        // Reached after every failure message, returning the button to its normal state.
        await JSRuntime.InvokeVoidAsync("Unloading", "button");
    }
    /// <summary>
    /// Displays the given text through the FadeAnimation JavaScript function.
    /// </summary>
    private async Task Log(string title)
    {
        await JSRuntime.InvokeVoidAsync("FadeAnimation", title);
    }

    public class SubmitForm
    {
        public string email { get; set; }
        public string username { get; set; }
        public string password { get; set; }
    }
}
