using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BriraDex.Components.Scoped;
using ZENRITIA.ECore;

namespace BriraDex.Components.Pages;

/// <summary>
/// Creates a character on the account: a name, sent to the service, then back to the list.
/// </summary>
[Route("/profiles/create")]
[Layout(typeof(Layout.MainLayout))]
public class CreateProfile : ComponentBase
{
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IJSRuntime Js { get; set; }

    private string Name { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "relative w-[1051px] h-full bg-[#00000025] p-8 backdrop-blur-[4px] flex flex-col items-center justify-center gap-4");
        builder.AddMarkupContent(2, "<p class=\"text-white text-center text-md\">ИМЯ ПЕРСОНАЖА</p>\n    ");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "w-[370px] bg-[#00000035] drop-shadow-[0_4px_6px_rgba(0,0,0,0.15)]");
        builder.OpenElement(5, "input");
        builder.AddAttribute(6, "class", "w-full text-white outline-0 p-3");
        builder.AddAttribute(7, "placeholder", "ИМЯ...");
        builder.AddAttribute(8, "value", BindConverter.FormatValue(Name));
        builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Name = value, Name));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(10, "button");
        builder.AddAttribute(11, "class", "bg-[#74747435] px-10 py-3 cursor-pointer hover:opacity-50 text-white");
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
        builder.AddMarkupContent(13, "СОЗДАТЬ ПЕРСОНАЖА");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "w-full flex justify-end px-6 py-3 bottom-[1px] absolute left-0 gap-2 pointer-events-none z-50");
        builder.OpenElement(16, "button");
        builder.AddAttribute(17, "class", "bg-[#74747435] px-10 py-3 cursor-pointer hover:opacity-50 h-[64px] pointer-events-auto");
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo("/profiles")));
        builder.AddMarkupContent(19, "<h1 class=\"text-center text-2xl text-white\">НАЗАД</h1>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(20, "<div id=\"error-logger\" class=\"logger alert-dismissible fade\" role=\"alert\">\n    ❌\n</div>");
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender) return;
        await Js.InvokeVoidAsync("setPageTitle", "НОВЫЙ ПЕРСОНАЖ");
        LoadingService.ToggleLoading(false);
    }

    private async Task CreateAsync()
    {
        if (string.IsNullOrWhiteSpace(Name))
        {
            await Log("❌ Заполните все поля");
            return;
        }

        var response = await ApiClient.PostWithAuthAsync("/profile/create", new { name = Name });
        switch (response.StatusCode)
        {
            case HttpStatusCode.OK:
                NavigationManager.NavigateTo("/profiles");
                return;
            case HttpStatusCode.BadRequest:
                await Log("❌ " + response.Content);
                break;
            case HttpStatusCode.NotAcceptable:
                await Log("❌ Персонаж с таким именем уже существует");
                break;
            default:
                await Log("❌ Произошла ошибка. Попробуйте позже");
                break;
        }
    }

    private async Task Log(string title) => await Js.InvokeVoidAsync("FadeAnimation", title);
}
