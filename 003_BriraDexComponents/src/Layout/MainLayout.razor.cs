/*
 * Builds the application shell by hand in a render tree: a window header with minimize and exit
 * controls, a frame with the logo and three community buttons on the left, and a title row with
 * the balance and a masked user name on the right. The routed page Body goes under the title row,
 * and a loading overlay follows the frame. Balance is a static value shared by every instance.
 * OnInitializedAsync and UpdateBalanceAsync both fill it from the "/profile/balance" endpoint, and
 * rendering only reads it. Each OpenElement in the tree is closed by a matching CloseElement in
 * the same nesting order.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using BriraDex.Components.Scoped;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Utilities;
using ElectronSharp.API;
using ElectronSharp.API.Entities;

namespace BriraDex.Components.Layout;

public class MainLayout : LayoutComponentBase
{
    /// <summary>
    /// Scoped-CSS attribute added to every element so the component's isolated stylesheet matches
    /// it; the literal markup strings below embed the same attribute inline, so both must stay
    /// equal if either changes.
    /// </summary>
    private const string CssScope = "b-ze3bwuk02d";

    private const string SocialButtonClass =
        "p-1 bg-[#ffffff25] rounded-[10px] drop-shadow-[0_4px_6px_rgba(0,0,0,0.15)] cursor-pointer hover:opacity-50";

    /// <summary>
    /// Raw markup for a vertical white bar with a small rotated square at each end, reused after
    /// both the balance box and the profile box; being inserted as markup rather than built from
    /// frames, it carries the scope attribute inline.
    /// </summary>
    private const string Divider =
        "<div class=\"absolute left-0 top-1/2 -translate-y-1/2 h-[100%] w-[2px] bg-white z-10\" b-ze3bwuk02d><div class=\"absolute -top-1 left-1/2 -translate-x-1/2 w-2 h-2 bg-white rotate-45\" b-ze3bwuk02d></div>\n                                \n                                <div class=\"absolute -bottom-1 left-1/2 -translate-x-1/2 w-2 h-2 bg-white rotate-45\" b-ze3bwuk02d></div></div>";

    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IJSRuntime Js { get; set; }

    /// <summary>
    /// Static, so one value is shared by every MainLayout instance and by UpdateBalanceAsync; it
    /// stays null until a balance fetch succeeds.
    /// </summary>
    private static int? Balance { get; set; }

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can diff successive renders;
    /// renumbering or reordering them changes how updates are matched, and the element nesting
    /// depends on the exact order of Open and Close calls.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-[1300px] h-[800px] bg-[url(img/background.png)]");
        builder.AddAttribute(2, CssScope);

        // Window header: drag area, minimize and close
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "window-header");
        builder.AddAttribute(5, CssScope);
        builder.AddMarkupContent(6, "<div class=\"mover\" b-ze3bwuk02d></div>\n        ");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "flex gap-2 items-center");
        builder.AddAttribute(9, CssScope);

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "hover:opacity-50 cursor-pointer h-[30px] flex items-center justify-center");
        // Minimizes whatever window ElectronHelper.GetWindow returns.
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ElectronHelper.GetWindow().Minimize()));
        builder.AddAttribute(13, CssScope);
        builder.AddMarkupContent(14, "<div class=\"relative bg-[url(img/hide.svg)] h-[1px] w-[30px]\" b-ze3bwuk02d></div>");
        builder.CloseElement();
        builder.AddMarkupContent(15, "\n            ");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "hover:opacity-50 cursor-pointer");
        // Ends the whole Electron application with exit code 0, not just this window.
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Electron.App.Exit(0)));
        builder.AddAttribute(19, CssScope);
        builder.AddMarkupContent(20, "<div class=\"relative bg-[url(img/close.svg)] h-[30px] w-[30px]\" b-ze3bwuk02d></div>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n    ");

        // Main frame
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "w-[1300px] h-[800px] absolute top-0 p-1");
        builder.AddAttribute(24, CssScope);
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "w-full h-full border-[#ffffff25] border-2 flex flex-col");
        builder.AddAttribute(27, CssScope);
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "h-[90%] flex justify-between p-4 mx-2 border-[#ffffff25] border-b-2");
        builder.AddAttribute(30, CssScope);

        // Left column: logo and community links
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "flex flex-col justify-between");
        builder.AddAttribute(33, CssScope);

        builder.OpenElement(34, "img");
        builder.AddAttribute(35, "alt", "logo");
        builder.AddAttribute(36, "src", "img/logo.png");
        // Clicking the logo navigates to the root route, which replaces the page shown in Body.
        builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo("/")));
        builder.AddAttribute(38, CssScope);
        builder.CloseElement();
        builder.AddMarkupContent(39, "\n                    ");

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "flex gap-2");
        builder.AddAttribute(42, CssScope);

        // Each community button is an anchor without href; its onclick hands a fixed address to
        // the Electron shell, which opens it outside the app instead of navigating inside it.
        builder.OpenElement(43, "a");
        builder.AddAttribute(44, "class", SocialButtonClass);
        builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Electron.Shell.OpenExternalAsync("https://discord.gg/exampleinvite")));
        builder.AddAttribute(46, CssScope);
        builder.AddMarkupContent(47, "<img class=\"h-[30px] w-[30px]\" alt=\"social-network\" src=\"img/discord.svg\" b-ze3bwuk02d>");
        builder.CloseElement();
        builder.AddMarkupContent(48, "\n                        ");

        builder.OpenElement(49, "a");
        builder.AddAttribute(50, "class", SocialButtonClass);
        builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Electron.Shell.OpenExternalAsync("https://t.me/example_channel")));
        builder.AddAttribute(52, CssScope);
        builder.AddMarkupContent(53, "<img class=\"h-[30px] w-[30px]\" alt=\"social-network\" src=\"img/telegram.svg\" b-ze3bwuk02d>");
        builder.CloseElement();
        builder.AddMarkupContent(54, "\n                        ");

        builder.OpenElement(55, "a");
        builder.AddAttribute(56, "class", SocialButtonClass);
        builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Electron.Shell.OpenExternalAsync("https://vk.com/example.community")));
        builder.AddAttribute(58, CssScope);
        builder.AddMarkupContent(59, "<img class=\"h-[30px] w-[30px]\" alt=\"social-network\" src=\"img/vk.svg\" b-ze3bwuk02d>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(60, "\n            \n                ");

        // Right column: title, balance, profile and page body
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "flex flex-col mt-10 w-full");
        builder.AddAttribute(63, CssScope);
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "w-full flex gap-5 justify-between items-center");
        builder.AddAttribute(66, CssScope);
        // The title heading is left empty here and only carries the id page-title, so its text has
        // to be set elsewhere through that id.
        builder.AddMarkupContent(67, "<h5 class=\"text-white text-2xl\" id=\"page-title\" b-ze3bwuk02d></h5>\n                        \n                        ");
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "flex justify-end gap-5");
        builder.AddAttribute(70, CssScope);

        // Balance
        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "relative flex items-center justify-center");
        builder.AddAttribute(73, CssScope);
        builder.OpenElement(74, "div");
        builder.AddAttribute(75, "class", "bg-[#00000025] flex gap-4 p-2 items-center");
        builder.AddAttribute(76, CssScope);
        builder.OpenElement(77, "div");
        builder.AddAttribute(78, "class", "flex gap-1 items-center");
        builder.AddAttribute(79, CssScope);
        builder.AddMarkupContent(80, "<img class=\"h-[30px] w-[30px]\" src=\"img/money.svg\" b-ze3bwuk02d>\n                                    ");
        builder.OpenElement(81, "p");
        builder.AddAttribute(82, "class", "text-white");
        builder.AddAttribute(83, CssScope);
        // Shows the static Balance as read at render time; a value changed by UpdateBalanceAsync
        // appears once this layout renders again.
        builder.AddContent(84, Balance);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(85, "\n\n                            \n                            ");
        builder.AddMarkupContent(86, Divider);
        builder.CloseElement();
        builder.AddMarkupContent(87, "\n\n                        ");

        // Profile with masked e-mail and settings link
        builder.OpenElement(88, "div");
        builder.AddAttribute(89, "class", "relative flex items-center justify-center");
        builder.AddAttribute(90, CssScope);
        builder.OpenElement(91, "div");
        builder.AddAttribute(92, "class", "bg-[#00000025] flex gap-4 p-2");
        builder.AddAttribute(93, CssScope);
        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "flex gap-2 items-center");
        builder.AddAttribute(96, CssScope);
        builder.AddMarkupContent(97, "<img class=\"h-[25px] w-[25px]\" src=\"img/profile.png\" b-ze3bwuk02d>");
        // The user name row is emitted only when a username is set; otherwise the profile box
        // shows just its icon and the settings link.
        if (Core.User.Username != null)
        {
            // Splits on '@'; a value with no '@' gives fewer than two parts and is replaced by a
            // fixed placeholder pair, so parts[1] below always exists.
            string[] parts = Core.User.Username?.Split("@") ?? new[] { "n/a", "na.com" };
            if (parts.Length < 2)
            {
                parts = new[] { "n/a", "na.com" };
            }

            string firstLetter = parts[0][0].ToString();
            // Joining N null entries with '*' yields N-1 stars, so the first letter plus the stars
            // keeps the local part's length: a local part of 5 characters such as "alice" becomes
            // "a" followed by "****".
            string stars = string.Join('*', new string[parts[0].Length]);

            builder.OpenElement(98, "p");
            builder.AddAttribute(99, "class", "text-white");
            builder.AddAttribute(100, CssScope);
            builder.AddContent(101, firstLetter + stars + "@" + parts[1]);
            builder.CloseElement();
        }
        builder.CloseElement();
        // The settings link is a plain href, so the router handles it like any in-app navigation.
        builder.AddMarkupContent(102, "\n                                <a class=\"h-[25px] w-[25px] bg-[url(/img/settings.svg)] cursor-pointer hover:opacity-30\" href=\"/settings\" b-ze3bwuk02d></a>");
        builder.CloseElement();
        builder.AddMarkupContent(103, "\n\n                            \n                            ");
        builder.AddMarkupContent(104, Divider);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(105, "\n                    ");

        // Page body
        builder.OpenElement(106, "div");
        builder.AddAttribute(107, "class", "h-full w-full mt-4");
        builder.AddAttribute(108, CssScope);
        // Body is the content of the currently routed page, placed in the right column beneath the
        // title row.
        builder.AddContent(109, Body);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(110, "\n");

        // The loading overlay comes after the frame as its sibling; it subscribes to
        // LoadingService's static event on its own, so the layout passes it no parameters.
        builder.OpenComponent<LoadingComponent>(111);
        builder.CloseComponent();
    }

    /// <summary>
    /// Fetches the balance through ApiClient.GetWithAuthAsync on each layout initialization; a
    /// non-OK status returns early and leaves Balance unchanged, and any exception, including
    /// content that is not an integer, is swallowed with the same effect. Content "150" sets
    /// Balance to 150.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            Response response = await ApiClient.GetWithAuthAsync("/profile/balance");
            if (response.StatusCode != HttpStatusCode.OK) return;

            Balance = Int32.Parse(response.Content);
            
        }
        catch
        {
        }
    }

    /// <summary>
    /// Same fetch as OnInitializedAsync but static, so other code can refresh the shared value
    /// without a layout instance; it only assigns Balance and triggers no render itself.
    /// </summary>
    public static async Task UpdateBalanceAsync()
    {
        try
        {
            Response response = await ApiClient.GetWithAuthAsync("/profile/balance");
            if (response.StatusCode != HttpStatusCode.OK) return;

            Balance = Int32.Parse(response.Content);
        }
        catch
        {
        }
    }
}
