/*
 * Renders a page that lists the user's game profile names as cards. Each card has a button that
 * opens a confirmation dialog, and there is also a card that navigates to the creation page and a
 * back button. OnInitializedAsync fetches the names from /profiles into GameProfiles while the
 * loading indicator is shown, and BuildRenderTree draws one card per name. DeleteProfileName is
 * the state the dialog shares: a card's button sets it, which unhides the overlay, and a click on
 * the overlay clears it. Confirming calls RemoveProfile, which posts the name, reports the outcome
 * through a JavaScript fade message and then reloads the list by rerunning OnInitializedAsync.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BriraDex.Components.Layout;
using BriraDex.Components.Scoped;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Utilities;

namespace BriraDex.Components.Pages;

[Route("/profiles")]
[Layout(typeof(Layout.MainLayout))]
public class Profiles : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "relative w-[1051px] h-full");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "relative w-[1051px] h-full bg-[#00000025] p-4 backdrop-blur-[4px] overflow-x-auto overflow-y-hidden");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "h-full border-[#ffffff25] border-b-2 py-6 gap-4 inline-flex flex-row");
        // Every iteration reuses sequence numbers 6 to 18, because they mark positions in the
        // render code rather than items.
        using (System.Collections.Generic.List<string>.Enumerator e = GameProfiles.GetEnumerator())
        {
            while (e.MoveNext())
            {
                // Each card's delete lambda captures the profile variable of its own iteration, so
                // each button stores its own card's name.
                var profile = e.Current;
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class", "h-full w-[275px] shrink-0 bg-[#00000020] border-[#000000] backdrop-blur border-2 pt-8 flex flex-col items-center justify-between");
                __builder.OpenElement(8, "p");
                __builder.AddAttribute(9, "class", "text-white text-center text-md");
                __builder.AddContent(10, profile);
                __builder.CloseElement();
                __builder.AddMarkupContent(11, "\n                    ");
                __builder.OpenElement(12, "div");
                __builder.AddAttribute(13, "class", "flex flex-col");
                __builder.AddMarkupContent(14, "<img src=\"/img/profile-art.svg\" alt=\"profile art\">\n                        ");
                __builder.OpenElement(15, "button");
                __builder.AddAttribute(16, "class", "w-full bg-[#FF000050] h-[32px] text-white cursor-pointer hover:bg-[#FF000075]");
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(17, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
                {
                    DeleteProfileName = profile;
                }));
                __builder.AddMarkupContent(18, "УДАЛИТЬ ПЕРСОНАЖА");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
        __builder.OpenElement(19, "div");
        __builder.AddAttribute(20, "class", "h-full w-[275px] shrink-0 bg-[#00000020] border-[#000000] backdrop-blur border-2 p-8 flex flex-col items-center");
        __builder.AddMarkupContent(21, "<p class=\"text-white text-center text-sm\">СОЗДАТЬ<br>ПЕРСОНАЖА</p>\n                ");
        __builder.OpenElement(22, "button");
        __builder.AddAttribute(23, "class", "relative top-[30%] cursor-pointer hover:scale-[1.03]");
        __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(24, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
        {
            // Navigates to the separate creation page, so this component builds no new profile
            // itself.
            NavigationManager.NavigateTo("/profiles/create");
        }));
        __builder.AddMarkupContent(25, "<img src=\"img/add.svg\" alt=\"add\">");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(26, "\n\n    ");
        __builder.OpenElement(27, "div");
        // The dialog stays in the DOM and is hidden only by this CSS class. A null
        // DeleteProfileName adds "hidden", and any non-null name shows the dialog.
        __builder.AddAttribute(28, "class", "absolute top-0 left-0 h-full w-full flex items-center justify-center z-10 " + (DeleteProfileName == null ? "hidden" : string.Empty));
        // A click anywhere in the overlay, including the backdrop around the panel, sets the name
        // back to null, and the next render hides the dialog.
        __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(29, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
        {
            DeleteProfileName = null;
        }));
        __builder.OpenElement(30, "div");
        __builder.AddAttribute(31, "class", "bg-[#00000045] w-[550px] py-4 px-10 backdrop-blur-[50px] border-[#ffffff55] border-2 flex items-center justify-center gap-2 text-white flex-col");
        __builder.AddMarkupContent(32, "<h2 class=\"text-center text-2xl font-bold\">УДАЛИТЬ<br>ПЕРСОНАЖА?</h2>\n            ");
        __builder.OpenElement(33, "p");
        // Shows which profile is about to be deleted, so the user can check the name before
        // confirming.
        __builder.AddContent(34, DeleteProfileName);
        __builder.CloseElement();
        __builder.AddMarkupContent(35, "\n            ");
        __builder.OpenElement(36, "button");
        __builder.AddAttribute(37, "class", " z-15 bg-[#FF000050] h-[50px] text-white cursor-pointer hover:bg-[#FF000075] px-8");
        // The cast selects the Task-returning overload, so the callback awaits RemoveProfile and
        // the component renders again once the reload has finished.
        __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(38, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, (Func<global::System.Threading.Tasks.Task>) (() => RemoveProfile())));
        __builder.AddMarkupContent(39, "ПОДВЕРДИТЬ");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(40, "\n\n\n\n");
        __builder.OpenElement(41, "div");
        // pointer-events-none lets clicks pass through this full-width bar to the cards
        // underneath, while the button turns them back on with pointer-events-auto.
        __builder.AddAttribute(42, "class", "w-full flex justify-end px-6 py-3 bottom-[1px] absolute left-0 gap-2 pointer-events-none z-50");
        __builder.OpenElement(43, "button");
        __builder.AddAttribute(44, "class", "bg-[#74747435] px-10 py-3 cursor-pointer hover:opacity-50 h-[64px] pointer-events-auto");
        __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(45, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
        {
            NavigationManager.NavigateTo("/");
        }));
        __builder.AddMarkupContent(46, "<h1 class=\"text-center text-2xl text-white\">НАЗАД</h1>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(47, "\n");
        __builder.AddMarkupContent(48, "<div id=\"error-logger\" class=\"logger alert-dismissible fade\" role=\"alert\">\n    ❌\n</div>");
    }


    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IJSRuntime Js { get; set; }
    /// <summary>
    /// Starts empty, so the first render, before the fetch completes, shows only the create card.
    /// </summary>
    private List<string> GameProfiles { get; set; } = [];
    /// <summary>
    /// Null means no deletion is pending. A non-null value names the profile the dialog will
    /// delete.
    /// </summary>
    private string DeleteProfileName { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Sets the title only once. JavaScript interop is called after rendering, where the
        // browser side is available.
        if (!firstRender) return;
        await Js.InvokeVoidAsync("setPageTitle", "МОИ ПЕРСОНАЖИ");
    }

    protected override async Task OnInitializedAsync()
    {
        LoadingService.ToggleLoading(true);

        var response = await ApiClient.GetAsync("/profiles");

        // On any status other than 200, the loading indicator is still turned off and GameProfiles
        // keeps its current value. That is the empty list on the first load, or the previous list
        // on a reload after a deletion.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            LoadingService.ToggleLoading(false);
            return;
        }
        
        GameProfiles = Utils.toObject<List<string>>(response.Content);
        
        LoadingService.ToggleLoading(false);
    }

    private async Task RemoveProfile()
    {
        // The name is read while the payload is built, before the first await.
        var response = await ApiClient.PostWithAuthAsync($"/profile/delete", new{name=DeleteProfileName});

        if (response.StatusCode != HttpStatusCode.OK)
        {
            // A failed delete leaves both the list and DeleteProfileName unchanged.
            await Log("❌ Произошла ошибка. Попробуйте позже");
            return;
        }
        
        await Log("✅ Профиль удален");
        
        // Reuses the initial load to fetch the list again, so the deleted name disappears only if
        // the server no longer returns it.
        await OnInitializedAsync();
    }
    
    private async Task Log(string title)
    {
        // Passes the message text to a page-level script function named FadeAnimation.
        await Js.InvokeVoidAsync("FadeAnimation", title);
    }

}
