/*
 * Code-behind for the MineCraft Razor component, declared partial so it merges with the page
 * markup, and here holding only a logger.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc;
using Microsoft.JSInterop;
using NLog;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Settings;
using ZENRITIA.ECore.Installers.Helpers;
using ZENRITIA.ECore.Installers.Starters;
using ZENRITIA.ECore.Utilities;
using ZendeTor.Components.Layout;
using ZendeTor.Entities;

namespace ZendeTor.Components.Pages;

public partial class MineCraft : ComponentBase
{
    /// <summary>
    /// Static, so every component instance shares one NLog logger named after this class.
    /// </summary>
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
}
