using System.Net.Http.Json;
using CmlLib.Core;
using Newtonsoft.Json.Linq;

namespace ZENRITIA.ECore.Utilities;

/// <summary>
/// Signs a player in at the account service's Yggdrasil endpoint and gives the game's session.
/// </summary>
public class YggdrasilAuthenticator(string login, string password)
{
    private static readonly HttpClient Client = new();

    /// <returns>the session, or null when the service refuses the login and password</returns>
    public async Task<MSession> AuthenticateAsync()
    {
        var url = new Uri(new Uri(Core.Domains.First().Domain), "api/yggdrasil/authserver/authenticate");
        using var response = await Client.PostAsJsonAsync(url, new
        {
            agent = new { name = "Minecraft", version = 1 },
            username = login,
            password,
        });
        if (!response.IsSuccessStatusCode) return null;

        var answer = JObject.Parse(await response.Content.ReadAsStringAsync());
        return new MSession((string)answer["selectedProfile"]!["name"], (string)answer["accessToken"], (string)answer["selectedProfile"]!["id"]);
    }
}
