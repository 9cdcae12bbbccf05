/*
 * Static process-wide loading flag; ToggleLoading stores it, then notifies every OnChanged
 * subscriber.
 */
namespace BriraDex.Components.Scoped;

public class LoadingService
{
    public static bool IsLoading { get; set; }
    public static event Action? OnChanged;

    public static void ToggleLoading(bool loading)
    {
        IsLoading = loading;
        OnChanged?.Invoke();
    }
}
