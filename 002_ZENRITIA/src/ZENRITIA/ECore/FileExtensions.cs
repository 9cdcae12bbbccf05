using System.Security.Cryptography;

namespace ZENRITIA.ECore;

public static class FileExtensions
{
    /// <summary>
    /// True when the file at this path exists and its SHA-1 equals the given hex digest.
    /// </summary>
    public static bool IOCompareSHA1(this string path, string sha1)
    {
        if (!File.Exists(path) || string.IsNullOrEmpty(sha1)) return false;
        using var stream = File.OpenRead(path);
        return Convert.ToHexString(SHA1.HashData(stream)).Equals(sha1, StringComparison.OrdinalIgnoreCase);
    }
}
