using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ZendeTor.Components.Layout;

/// <summary>
/// Bare window background for the pages that stand alone: sign-in, game start and messages.
/// </summary>
public class EmptyLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "bg-[url('img/background.png')] bg-cover w-screen h-screen p-9 flex flex-col justify-center");
        builder.AddContent(2, Body);
        builder.CloseElement();
    }
}
