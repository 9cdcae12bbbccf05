using ElectronSharp.API;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENRITIA.ECore.Utilities;

namespace ZendeTor.Components.Layout;

/// <summary>
/// The frameless window's own buttons: minimize the window, close the launcher.
/// </summary>
public class ButtonsComponent : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex justify-end gap-3 w-full");
        builder.OpenElement(2, "a");
        builder.AddAttribute(3, "class", "hover:opacity-75 cursor-pointer");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ElectronHelper.GetWindow().Minimize()));
        builder.AddMarkupContent(5, "<img src=\"img/hide.svg\" alt=\"minimize\" class=\"w-[15px]\">");
        builder.CloseElement();
        builder.OpenElement(6, "a");
        builder.AddAttribute(7, "class", "hover:opacity-75 cursor-pointer");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Electron.App.Exit(0)));
        builder.AddMarkupContent(9, "<img src=\"img/close.svg\" alt=\"close\" class=\"w-[15px]\">");
        builder.CloseElement();
        builder.CloseElement();
    }
}
