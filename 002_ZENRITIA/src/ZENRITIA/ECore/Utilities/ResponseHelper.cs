using ZENRITIA.ECore.Entities.Models;

namespace ZENRITIA.ECore.Utilities;

public static class ResponseHelper
{
    private static readonly HttpClient Client = new();

    /// <summary>
    /// The first successful answer, trying the mirrors in order; the last failure when none answers.
    /// </summary>
    public static async Task<HttpResponseMessage> GetResponseAsync(List<DownloadUriInfo> urls)
    {
        Exception failure = new HttpRequestException("No url to download from");
        foreach (var info in urls.OrderBy(u => u.Order))
        {
            try
            {
                var response = await Client.GetAsync(info.Url);
                if (response.IsSuccessStatusCode) return response;
                failure = new HttpRequestException($"{info.Url}: {(int)response.StatusCode}");
            }
            catch (HttpRequestException e)
            {
                failure = e;
            }
        }
        throw failure;
    }
}
