/*
 * Shows a full-screen message page with a logo, a heading, a description and an optional spinner.
 * All three values come from the query string (header, description, loadingAnim) and are read
 * once, in OnInitialized.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using ZendeTor.Components.Layout;

namespace ZendeTor.Components.Pages;

[Layout(typeof(EmptyLayout))]
[Route("/UMF")]
public partial class UMF : ComponentBase
{
    /// <summary>
    /// Supplies the current URL, whose query string is parsed on init.
    /// </summary>
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }

    private string Header { get; set; }
    private string Description { get; set; }
    private bool LoadingAnim { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col items-center justify-center gap-2 py-5 h-[330px]");
        builder.AddMarkupContent(2, "<img src=\"img/logo.svg\" class=\"w-[250px]\" alt=\"logo\">\n    ");
        builder.OpenElement(3, "h1");
        builder.AddAttribute(4, "class", "text-3xl text-center");
        builder.AddContent(5, Header);
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n    ");
        builder.OpenElement(7, "p");
        builder.AddAttribute(8, "class", "text-center");
        builder.AddContent(9, Description);
        builder.CloseElement();
        if (LoadingAnim)
        {
            builder.AddMarkupContent(10, "<span class=\"btn-ring btn-process\"></span>");
        }
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {

        // Makes the current URI absolute so its Query property can be read.
        var url = NavManager.ToAbsoluteUri(NavManager.Uri);

        // Keys that are missing leave Header or Description null, which renders as empty text. A
        // repeated key such as header=a&header=b turns into "a,b" when converted to a string.
        if (Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(url.Query).TryGetValue("header", out var header))
        {
            Header = header;
        }
        
        if (Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(url.Query).TryGetValue("description", out var description))
        {
            Description = description;
        }

        // Because the query is read only here, a navigation that reuses this instance with a new
        // query string does not update the page.
        if (Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(url.Query).TryGetValue("loadingAnim", out var loadingAnim))
        {
            // bool.Parse accepts only true or false, ignoring case and surrounding spaces; any
            // other value throws FormatException.
            LoadingAnim = bool.Parse(loadingAnim);
        }
    }
}
