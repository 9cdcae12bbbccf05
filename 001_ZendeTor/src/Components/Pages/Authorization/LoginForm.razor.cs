/*
 * Shows a login screen with nickname and password inputs and a submit button that sends the
 * entered credentials to the server. Each input writes into the shared form object through
 * change-event binding, and LoginAsync reads that object. LoginAsync turns on the button's loading
 * state, rejects blank fields and posts to the login endpoint. It then either stores the session
 * and redirects home or shows a message for the returned status. Messages and the loading state
 * are driven through JavaScript functions called by name, with the button addressed by its element
 * id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Utilities;
using ZendeTor.Components.Layout;

namespace ZendeTor.Components.Pages.Authorization;

public class LoginForm : ComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; }

    /// <summary>
    /// Holds the bound input values; both start as null and change only when an input fires its
    /// change event.
    /// </summary>
    private SubmitForm form = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"flex flex-col gap-1 items-center justify-center\"><img src=\"img/logo.svg\" alt>\n    <h1 class=\"text-2xl\">Авторизация</h1>\n    <p class=\"text-center\">Авторизуйтесь в аккаунте чтобы продолжить<br> увлекательное приключение</p></div>\n    \n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "flex flex-col gap-2");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "bg-[#404040] rounded-[14px] px-3.5 flex gap-3 w-[323px] h-[43px]");
        builder.AddMarkupContent(5, "<img src=\"img/user.svg\" alt=\"user\" class=\"w-[20px]\">\n        ");
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "type", "email");
        builder.AddAttribute(8, "placeholder", "Ваш ник");
        builder.AddAttribute(9, "class", "text-[12px] w-full outline-0");
        builder.AddAttribute(10, "value", BindConverter.FormatValue(form.username));
        // The binder assigns the input's text to the form when the change event fires.
        // SetUpdatesAttributeName marks value as the attribute this handler keeps in sync, so the
        // renderer does not overwrite what the user typed.
        builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, value => form.username = value, form.username));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(12, "\n    ");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "bg-[#404040] rounded-[14px] px-3.5 flex gap-3 w-[323px] h-[43px]");
        builder.AddMarkupContent(15, "<img src=\"img/password.svg\" alt=\"user\" class=\"w-[20px]\">\n        ");
        builder.OpenElement(16, "input");
        builder.AddAttribute(17, "type", "password");
        builder.AddAttribute(18, "placeholder", "Ваш пароль");
        builder.AddAttribute(19, "class", "text-[12px] w-full outline-0");
        builder.AddAttribute(20, "value", BindConverter.FormatValue(form.password));
        builder.AddAttribute(21, "onchange", EventCallback.Factory.CreateBinder(this, value => form.password = value, form.password));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(22, "\n");
        builder.OpenElement(23, "button");
        // This id is what the Loading and Unloading calls pass to locate the button.
        builder.AddAttribute(24, "id", "button");
        builder.AddAttribute(25, "class", "rounded-[14px] bg-[#B164E7] w-[323px] h-[44px] hover:opacity-75 cursor-pointer flex items-center justify-center gap-3 text-[12px] font-bold");
        builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoginAsync));
        builder.AddMarkupContent(27, "<div class=\"button-text flex gap-1\"><img alt=\"play\" src=\"img/play.svg\" class=\"w-[12px]\">\n        Продолжить приключения!\n    </div>");
        builder.CloseElement();
    }

    private async Task LoginAsync()
    {
        await JSRuntime.InvokeVoidAsync("Loading", "button");
        
        // Null, empty and whitespace-only values all count as missing; for example, a password of
        // three spaces stops here before any request is sent.
        if (string.IsNullOrWhiteSpace(form.username) || string.IsNullOrWhiteSpace(form.password))
        {
            await Log("❌ Заполните все поля");
            await JSRuntime.InvokeVoidAsync("Unloading", "button");
            return;
        }
        
        var response = await ApiClient.PostAsync("api/login", new { login = form.username, password = form.password });
        switch (response.StatusCode)
        {
            case System.Net.HttpStatusCode.OK:
                // On success the response content is passed to the user session together with the
                // credentials. The method returns before Unloading, leaving the button in its
                // loading state while the app navigates away.
                Core.User.Auth(form.username, form.password, response.Content, null);
                ElectronHelper.Redirect("/");
                return;
            case System.Net.HttpStatusCode.BadRequest:
                await Log("❌ Неверный запрос.");
                break;
            case System.Net.HttpStatusCode.NotFound:
                await Log("❌ Пользователь с таким никнеймом не найден.");
                break;
            case System.Net.HttpStatusCode.TooManyRequests:
                await Log("❌ Аккаунт временно заблокирован. Попробуйте снова через 1 час.");
                break;
            case System.Net.HttpStatusCode.Unauthorized:
                await Log("❌ Неверный пароль.");
                break;
            default:
                await Log("❌ Произошла ошибка. Попробуйте позже.");
                break;
        }
        // Every non-success status lands here after its message, so the button is re-enabled for
        // another attempt.
        await JSRuntime.InvokeVoidAsync("Unloading", "button");
    }
    
    /// <summary>
    /// Shows the given text through the FadeAnimation JavaScript function.
    /// </summary>
    private async Task Log(string title)
    {
        await JSRuntime.InvokeVoidAsync("FadeAnimation", title);
    }

    public class SubmitForm
    {
        public string username { get; set; }
        public string password { get; set; }
    }

}
