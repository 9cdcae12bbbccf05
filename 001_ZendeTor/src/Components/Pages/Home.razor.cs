/*
 * Loads the news and server lists from the API when the page initializes, then fetches each
 * server's player count in the background. The two loads run one after the other, and GetOnline
 * must start only after GetServersAsync has finished, because it walks the Servers list that call
 * fills. Each count is stored in Online under the server's Id, and the page re-renders after each
 * one.
 */
using System.Collections.Generic;
using ElectronSharp.API;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Installers.Helpers;
using ZENRITIA.ECore.Utilities;
using ZendeTor.Entities;

namespace ZendeTor.Components.Pages;

public partial class Home
{
    [Inject]
    private IJSRuntime JSRuntime { get; set; }
    
    List<News> News { get; set; } = new List<News>();
    List<ZendeTor.Entities.ClientServer> Servers { get; set; } = new();
    
    /// <summary>
    /// Keyed by server Id. A server whose query failed, or whose first entry has no ip, has no key
    /// here.
    /// </summary>
    Dictionary<string, (int Online, int Max)> Online { get; set; } = new();
    
    protected override async Task OnInitializedAsync()
    {
        await GetNewsAsync();
        await GetServersAsync();
        
        GetOnline();
    }


    async Task GetServersAsync()
    {
        var response = await ApiClient.GetWithAuthAsync("api/servers");
        // On any non-OK status the list keeps its previous value, which is empty at first.
        if (response.StatusCode != System.Net.HttpStatusCode.OK) return;
        
        Servers = Utils.toObject<List<ZendeTor.Entities.ClientServer>>(response.Content);
    }
    
    async Task GetNewsAsync()
    {
        var response = await ApiClient.GetAsync("api/news", false, true);
        if (response.StatusCode != System.Net.HttpStatusCode.OK) return;
        
        News = Utils.toObject<List<News>>(response.Content);
    }

    void GetOnline()
    {
        Runs.InThread(async () =>
        {
            foreach (var server in Servers)
            {
                // One server's failure is printed and the others are still queried.
                try
                {
                    var ip = server.Servers.FirstOrDefault()?.ip;
                    var port = server.Servers.FirstOrDefault()?.port;

                    if (ip != null)
                    {
                        // Only the first entry in each server's list is queried; a missing port
                        // falls back to 25565.
                        var info = await MGameUtils.GetServerOnlineAsync(ip, (ushort)(port ?? 25565));
                    
                        Online[server.Id] = (info.Online ?? 0, info.Max ?? 0);
                        await InvokeAsync(StateHasChanged);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        });
    }
}
