namespace ZENRITIA.ECore.Entities;

public class News
{
    public string ImageUri { get; set; }
    public string Title { get; set; }
    public string Link { get; set; }
    public string Content { get; set; }
}
