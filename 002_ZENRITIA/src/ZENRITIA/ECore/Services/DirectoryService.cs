namespace ZENRITIA.ECore.Services;

/// <summary>
/// The folder the game is installed into; the working directory until one is chosen.
/// </summary>
public static class DirectoryService
{
    public static string GetDirPath() => SecureLocalPrefs.Get("DirPath", Directory.GetCurrentDirectory());

    public static Task SetDirPath(string path)
    {
        SecureLocalPrefs.Set("DirPath", path);
        return Task.CompletedTask;
    }
}
