using ZENRITIA.ECore.Utilities;

namespace ZENRITIA.ECore.Entities.Settings;

public class InstallerSettings
{
    public YggdrasilAuthenticator Authenticator { get; set; }
    /// <summary>Megabytes for the game; null lets the game choose.</summary>
    public uint? Memory { get; set; }
    public IProgress<MDownloadProgress> Progress { get; set; }
    public IDefaultServer Server { get; set; }
    /// <summary>Used as the game session's access token when set.</summary>
    public string CustomBearerToken { get; set; }
    public bool TestNewDownloader { get; set; }
    public bool ForceDisableLowInternetModule { get; set; }
}
