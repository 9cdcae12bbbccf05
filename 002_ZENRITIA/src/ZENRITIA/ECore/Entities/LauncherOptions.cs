using ZENRITIA.ECore.Entities.Enums;

namespace ZENRITIA.ECore.Entities;

/// <summary>
/// What a launcher hands the core at start: its service domains, name, window size and pages.
/// </summary>
public class LauncherOptions
{
    public List<ApiDomain> Domains { get; set; }
    public Lang Lang { get; set; }
    public string Name { get; set; }
    public Protocol Protocol { get; set; }
    public string UniversalUrl { get; set; }
    public int Height { get; set; }
    public int Width { get; set; }
    public bool AutoRedirect { get; set; }
    public Func<Task> PositionEvent { get; set; }
    public string BindUrl { get; set; }
}
