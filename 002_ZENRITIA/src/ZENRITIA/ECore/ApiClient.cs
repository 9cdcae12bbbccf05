using System.Net;
using System.Net.Http.Headers;
using System.Text;
using ZENRITIA.ECore.Utilities;

namespace ZENRITIA.ECore;

/// <summary>
/// An answer of the account service: its status and its body as text.
/// </summary>
public class Response
{
    public HttpStatusCode StatusCode { get; set; }
    public string Content { get; set; }
}

/// <summary>
/// Calls the account service at the first of Core.Domains; urls are relative to it.
/// </summary>
public static class ApiClient
{
    private static readonly HttpClient Client = new();

    /// <param name="withAuth">sends the signed-in user's token</param>
    /// <param name="allDomains">tries the next domain when one can't be reached</param>
    public static Task<Response> GetAsync(string url, bool withAuth = true, bool allDomains = false) =>
        SendAsync(() => new HttpRequestMessage(HttpMethod.Get, url), withAuth, allDomains);

    public static Task<Response> GetWithAuthAsync(string url) => GetAsync(url);

    public static Task<Response> PostAsync(string url, object body) =>
        SendAsync(() => new HttpRequestMessage(HttpMethod.Post, url) { Content = Json(body) }, false, false);

    public static Task<Response> PostWithAuthAsync(string url, object body) =>
        SendAsync(() => new HttpRequestMessage(HttpMethod.Post, url) { Content = Json(body) }, true, false);

    public static Task<Response> UploadWithAuthAsync(string url, string formField, string filePath) =>
        SendAsync(() => new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = new MultipartFormDataContent { { new ByteArrayContent(File.ReadAllBytes(filePath)), formField, Path.GetFileName(filePath) } }
        }, true, false);

    private static StringContent Json(object body) => new(body.toJson(), Encoding.UTF8, "application/json");

    private static async Task<Response> SendAsync(Func<HttpRequestMessage> create, bool withAuth, bool allDomains)
    {
        var domains = allDomains ? Core.Domains : Core.Domains.Take(1).ToList();
        var failure = new Response { StatusCode = HttpStatusCode.ServiceUnavailable, Content = string.Empty };
        foreach (var domain in domains)
        {
            var request = create();
            request.RequestUri = new Uri(new Uri(domain.Domain), request.RequestUri!.OriginalString.TrimStart('/'));
            if (withAuth) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Core.User.Bearer);
            try
            {
                using var response = await Client.SendAsync(request);
                return new Response { StatusCode = response.StatusCode, Content = await response.Content.ReadAsStringAsync() };
            }
            catch (HttpRequestException e)
            {
                failure.Content = e.Message;
            }
        }
        return failure;
    }
}
