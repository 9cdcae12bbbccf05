/*
 * Holds an injected JavaScript runtime and a parameterless Execute method with an empty body.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;

namespace ZendeTor.Components;

public class _Imports 
{
    protected void Execute()
    {
    }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }
}
