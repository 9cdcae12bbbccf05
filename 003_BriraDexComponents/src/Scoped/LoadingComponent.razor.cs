using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENRITIA.ECore.Utilities;

namespace BriraDex.Components.Scoped;

/// <summary>
/// Full-screen overlay driven by LoadingService; it fades out when loading ends and is removed
/// after the fade.
/// </summary>
public class LoadingComponent: ComponentBase, IDisposable
{
    [Inject] private IJSRuntime Js { get; set; }
    
    private bool IsLoading { get; set; }
    private bool Hide { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Once hidden, nothing is rendered, so the overlay cannot block clicks.
        if (Hide) return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class",
            "absolute w-full h-full z-90 bg-[#00000099] backdrop-blur-md top-0 flex flex-col text-white items-center justify-center opacity-100 "
            + (IsLoading ? string.Empty : "opacity-0"));
        builder.AddMarkupContent(2, "<img alt src=\"img/splash.gif\" class=\"max-w-[245px]\">\n        ");
        builder.AddMarkupContent(3, "<p>Подождите идёт загрузка...</p>");
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        LoadingService.OnChanged += Changed;
    }

    /// <summary>
    /// async void because it is an event handler; the event is raised on whichever circuit's thread
    /// toggles loading, so each render goes through InvokeAsync onto this component's own.
    /// </summary>
    private async void Changed()
    {
        if (!LoadingService.IsLoading)
        {
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
            
            // Gives the opacity transition time to play before the element is removed, unless
            // loading started again meanwhile.
            await Task.Delay(500);
            Hide = !LoadingService.IsLoading;
            await InvokeAsync(StateHasChanged);
            
        }
        else
        {
            // Re-shows the overlay by clearing Hide after one render with it hidden.
            IsLoading = true;
            await InvokeAsync(StateHasChanged);
            
            Hide = true;
            await InvokeAsync(StateHasChanged);
            
            Hide = false;
            await InvokeAsync(StateHasChanged);
        }
        
    }
    
    /// <summary>
    /// Unsubscribes from the static event, which would otherwise keep this instance alive and keep
    /// calling StateHasChanged after disposal.
    /// </summary>
    public void Dispose()
    {
        LoadingService.OnChanged -= Changed;
    }
}
