namespace ZENRITIA.ECore.Entities.Enums;

public enum ProviderType { GitHub }

public enum Lang { English }

public enum Protocol { Http }

public enum VersionType { Release, Snapshot }

/// <summary>
/// Installer mode. Two launchers name the same modes differently: Vanilla is the standard system,
/// TLauncher is "Откл. LIS".
/// </summary>
public enum StarterMode
{
    Standard,
    Vanilla = Standard,
    DisableLis,
    TLauncher = DisableLis,
    OnlyLis,
    OnlyLisV2,
    OnlyLisV1,
    NoneLowInternet,
    LowInternet,
}

public enum NetworkMode { Auto, OnlyRussia, OnlyForeign, OnlyCloudflare, OnlyOfficial }

public enum StartResult
{
    Success,
    Successfully = Success,
    Error,
}
