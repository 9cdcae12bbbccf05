/*
 * Shows an account-recovery screen with a single nickname input and a button that asks the server
 * to start a reset for that login. ResetAsync puts the button into its loading state, stops on a
 * blank nickname and posts the nickname to the reset endpoint. It reports one of three outcomes
 * (not found, success or any other status) through the FadeAnimation JavaScript function.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENRITIA.ECore;

namespace ZendeTor.Components.Pages.Authorization;

public class ResetForm : ComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; }

    /// <summary>
    /// The only bound value, null until the input's change event first fires.
    /// </summary>
    private SubmitForm form = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"flex flex-col gap-1 items-center justify-center\"><img src=\"img/logo.svg\" alt>\n    <h1 class=\"text-2xl\">Восстановление аккаунта</h1>\n    <p class=\"text-center\">Восстановите аккаунт чтобы продолжить<br>увлекательное приключение</p></div>\n    \n");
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
        builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, value => form.username = value, form.username));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        // Closes the inputs column so the button renders beside it at the top level.
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n");
        builder.OpenElement(13, "button");
        builder.AddAttribute(14, "id", "button");
        builder.AddAttribute(15, "class", "rounded-[14px] bg-[#B164E7] w-[323px] h-[44px] hover:opacity-75 cursor-pointer flex items-center justify-center gap-3 text-[12px] font-bold");
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetAsync));
        builder.AddMarkupContent(17, "<div class=\"button-text flex gap-1\"><img alt=\"play\" src=\"img/play.svg\" class=\"w-[12px]\">\n        Продолжить приключения!\n    </div>");
        builder.CloseElement();
    }

    private async Task ResetAsync()
    {
        await JSRuntime.InvokeVoidAsync("Loading", "button");

        // Null, empty and whitespace-only nicknames are all rejected before a request is made.
        if (string.IsNullOrWhiteSpace(form.username))
        {
            await Log("❌ Заполните все поля");
            await JSRuntime.InvokeVoidAsync("Unloading", "button");
            return;
        }

        var response = await ApiClient.PostAsync("api/reset", new {login = form.username});
        // Each outcome branch re-enables the button itself before returning, so every path after
        // the request ends with Unloading.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            await JSRuntime.InvokeVoidAsync("FadeAnimation", "❌ Пользователь не найден");
            await JSRuntime.InvokeVoidAsync("Unloading", "button");
            return;
        }

        // Success only reports that mail should be checked; unlike login, no session is stored and
        // no redirect happens.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            await JSRuntime.InvokeVoidAsync("FadeAnimation", "✅ Проверьте вашу почту");
            await JSRuntime.InvokeVoidAsync("Unloading", "button");
            return;
        }

        // Any status other than 404 and 200, such as 500, falls through to this generic message.
        await JSRuntime.InvokeVoidAsync("FadeAnimation", "❌ Произошла ошибка. Возможно, сервис не настроен");
        await JSRuntime.InvokeVoidAsync("Unloading", "button");
    }

    /// <summary>
    /// Wraps FadeAnimation; the status branches above call that function directly with the same
    /// effect.
    /// </summary>
    private async Task Log(string title)
    {
        await JSRuntime.InvokeVoidAsync("FadeAnimation", title);
    }

    public class SubmitForm
    {
        public string username { get; set; }
    }
}
