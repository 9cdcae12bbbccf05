namespace ZENRITIA.ECore.Installers.Helpers;

public static class InstallerInfos
{
    /// <summary>
    /// The game version that fails to start from a path holding Cyrillic letters.
    /// </summary>
    public const string MofojangVersion = "1.7.10";
}
