/*
 * Renders the login page in an empty layout and shows one of three forms, picked by the integer
 * State: 0 shows RegisterForm, 1 shows LoginForm, and any other value shows ResetForm. Two links
 * under the form change State, and Blazor re-renders after each click.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZendeTor.Components.Layout;

namespace ZendeTor.Components.Pages.Authorization;

[Layout(typeof(EmptyLayout))]
[Route("/login")]
public partial class Login : ComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; }
    
    /// <summary>
    /// Starts at 0, so the registration form is shown first; only the two click handlers below
    /// change it.
    /// </summary>
    private int State { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-full h-full flex items-center flex-col gap-10");
        switch (State)
        {
            case 0:
                builder.OpenComponent<RegisterForm>(2);
                builder.CloseComponent();
                break;
            case 1:
                builder.OpenComponent<LoginForm>(3);
                builder.CloseComponent();
                break;
            default:
                builder.OpenComponent<ResetForm>(4);
                builder.CloseComponent();
                break;
        }

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex gap-1 text-[12px]");
        builder.OpenElement(7, "p");
        builder.AddAttribute(8, "class", "opacity-70 hover:opacity-100 cursor-pointer");
        // Switches between register and login. From any state other than 0, including the reset
        // state 2, a click goes to 0. For example, State 2 shows the "no account yet" text, and
        // clicking it opens RegisterForm, not LoginForm.
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { State = State == 0 ? 1 : 0; }));
        builder.AddContent(10, State == 0 ? "Уже есть аккаунт?" : "Еще нет аккаунта?");
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n        ");
        builder.AddMarkupContent(12, "<p class=\"opacity-70\">|</p>\n        ");
        builder.OpenElement(13, "p");
        builder.AddAttribute(14, "class", "opacity-70 hover:opacity-100 cursor-pointer");
        // Any value other than 0 or 1 selects ResetForm in the switch above, so 2 is enough.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { State = 2; }));
        builder.AddMarkupContent(16, "Забыли пароль?");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\n    ");
        builder.AddMarkupContent(18, "<div id=\"error-logger\" class=\"logger alert-dismissible fade\" role=\"alert\">\n        ❌\n    </div>");
        builder.CloseElement();
    }
}
