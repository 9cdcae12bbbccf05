/*
 * Renders the application shell as a fixed-size frame: a background image container holds an
 * offset column with the button bar on top. Below the bar is a row with a logo-and-navigation
 * column beside the area where the routed page is drawn. The tree is built by hand with
 * RenderTreeBuilder, so every Open call must be paired with a Close in nesting order. Sequence
 * numbers must also stay fixed for each position, so Blazor's diffing can match nodes between
 * renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;

namespace ZendeTor.Components.Layout;

public class MainLayout : LayoutComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "bg-[url('img/background.png')] w-[1300px] h-[630px]");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "w-[1047px] h-[630px] left-[91px] relative flex flex-col");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "w-full p-9");
        // The button bar is a child component given no parameters, so it takes nothing from the
        // layout.
        builder.OpenComponent<ButtonsComponent>(6);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(7, "\n        ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "px-9 h-full");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "flex gap-6 w-full");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "h-full flex flex-col items-center gap-2");
        builder.AddMarkupContent(14, "<img src=\"img/logo.svg\" alt>\n                    ");

        builder.OpenComponent<NavLink>(15);
        // Match All makes the link active only when the whole current URL equals its Href; without
        // it the "/" link would also be marked active on "/settings".
        builder.AddComponentParameter(16, "Match", NavLinkMatch.All);
        builder.AddComponentParameter(17, "Href", "/");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(child =>
            child.AddMarkupContent(19, "<div class=\"rounded-[10px]  border-1 bg-[#24202B] border-[#404747] w-[151px] h-[30px] hover:opacity-75 cursor-pointer flex items-center justify-center gap-2\"><img alt=\"home\" src=\"img/home.svg\" class=\"w-[13px]\">\n                            <p class=\"text-[11px] font-bold text-center\">Главная</p></div>")));
        builder.CloseComponent();

        builder.AddMarkupContent(20, "\n                    ");
        builder.OpenComponent<NavLink>(21);
        builder.AddComponentParameter(22, "Match", NavLinkMatch.All);
        builder.AddComponentParameter(23, "Href", "/settings");
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(child =>
            child.AddMarkupContent(25, "<div class=\"rounded-[10px] border-1 bg-[#24202B] border-[#404747] w-[151px] h-[30px] hover:opacity-75 cursor-pointer flex items-center justify-center gap-2\"><img alt=\"home\" src=\"img/settings.svg\" class=\"w-[13px]\">\n                            <p class=\"text-[11px] font-bold text-center\">Настройки</p></div>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(26, "\n                ");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "h-full w-full");
        // Body is the content of the page currently routed into this layout.
        builder.AddContent(29, Body);
        builder.CloseElement();

        // These four closes end, in order, the flex row, the padded wrapper, the offset column and
        // the outer background frame.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
