namespace ZENRITIA.ECore.Entities;

public class MDownloadProgress
{
    public int Stage { get; set; }
    public int TotalStages { get; set; }
    public string Status { get; set; }
    public double Progress { get; set; }
    public double TotalProgress { get; set; }
    public string Speed { get; set; }
}
