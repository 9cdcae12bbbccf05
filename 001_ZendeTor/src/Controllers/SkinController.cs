/*
 * Serves GET api/my/skin and api/my/cape by fetching the signed-in user's skin or cape image from
 * the first configured domain with the user's bearer token, returning it as a PNG file. Any
 * upstream status other than 200 becomes a 404 here.
 */
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Mvc;
using ZENRITIA.ECore;

namespace ZendeTor.Controllers;

[Route("api/my")]
public class SkinController : Controller
{
    [HttpGet("skin")]
    public async Task<IActionResult> GetSkin()
    {
        using var httpClient = new HttpClient();
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Core.User.Bearer);
        httpClient.Timeout = TimeSpan.FromSeconds(200);
        
        // The URL is the domain string with the relative path appended directly, so the domain
        // value has to end with a slash to form a valid address.
        using var response = await httpClient.GetAsync(Core.Domains.FirstOrDefault()?.Domain + "api/services/yggdrasil/skin/my");
        if (response.StatusCode != System.Net.HttpStatusCode.OK)
        {
           return NotFound(); 
        }
        
        byte[] imageBytes = await response.Content.ReadAsByteArrayAsync();

        // The bytes are read in full before the upstream response is disposed, so the returned
        // stream does not depend on it.
        var stream = new MemoryStream(imageBytes);
        return File(stream, "image/png", Core.User.Username + ".png");
    }
    
    [HttpGet("cape")]
    public async Task<IActionResult> GetCape()
    {
        using var httpClient = new HttpClient();
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Core.User.Bearer);
        httpClient.Timeout = TimeSpan.FromSeconds(200);
        
        using var response = await httpClient.GetAsync(Core.Domains.FirstOrDefault()?.Domain + "api/services/yggdrasil/cape/my");
        if (response.StatusCode != System.Net.HttpStatusCode.OK)
        {
            return NotFound(); 
        }
        
        byte[] imageBytes = await response.Content.ReadAsByteArrayAsync();

        var stream = new MemoryStream(imageBytes);
        return File(stream, "image/png", Core.User.Username + ".png");
    }
}
