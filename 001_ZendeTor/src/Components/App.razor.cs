/*
 * Code-behind for the root App component; its only member is an injected JavaScript runtime.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace ZendeTor.Components;

public partial class App : ComponentBase
{
    [Inject]
    private IJSRuntime JSRuntime { get; set; }
}
