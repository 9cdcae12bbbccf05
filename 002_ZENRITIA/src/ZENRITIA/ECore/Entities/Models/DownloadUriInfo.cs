namespace ZENRITIA.ECore.Entities.Models;

/// <summary>
/// One mirror of a file; lower Order is tried first.
/// </summary>
public class DownloadUriInfo(string url, int order)
{
    public string Url { get; } = url;
    public int Order { get; } = order;
}
