// Stand-in for CmlLib.Core, the Minecraft install-and-launch library, and for the game itself.
// Plain: it keeps the version JSON and builds the game's java process from it; no libraries or
// assets are fetched.
using System.Diagnostics;
using System.Text.Json.Nodes;
using CmlLib.Core.VersionMetadata;

namespace CmlLib.Core;

public class MinecraftPath(string basePath)
{
    public string BasePath { get; } = basePath;
    public string Versions { get; } = Path.Combine(basePath, "versions");
}

public static class MojangServer
{
    /// <summary>The version manifest; CMLLIB_VERSION_MANIFEST names another address.</summary>
    public static string VersionV2 =>
        Environment.GetEnvironmentVariable("CMLLIB_VERSION_MANIFEST") ?? "https://piston-meta.mojang.com/mc/game/version_manifest_v2.json";
}

public class MSession(string username, string accessToken, string uuid)
{
    public string Username { get; } = username;
    public string AccessToken { get; } = accessToken;
    public string UUID { get; } = uuid;
}

public class MLaunchOption
{
    public MSession Session { get; set; } = null!;
    public int MaximumRamMb { get; set; }
    public IEnumerable<string> ExtraJvmArguments { get; set; } = [];
    public IEnumerable<string> ExtraGameArguments { get; set; } = [];
}

public class MinecraftLauncher(MinecraftPath path)
{
    /// <summary>
    /// Saves the version's JSON into the versions folder, reporting progress from 0 to 1, and
    /// builds the game's java process from it.
    /// </summary>
    public async Task<Process> InstallAndBuildProcessAsync(IVersionMetadata version, MLaunchOption option, IProgress<double>? progress = null)
    {
        progress?.Report(0);
        var json = await version.GetJsonAsync();
        var dir = Path.Combine(path.Versions, version.Name);
        Directory.CreateDirectory(dir);
        var jsonPath = Path.Combine(dir, version.Name + ".json");
        await File.WriteAllTextAsync(jsonPath, json);
        progress?.Report(1);

        var model = JsonNode.Parse(json)!;
        var start = new ProcessStartInfo("java") { WorkingDirectory = path.BasePath };
        if (option.MaximumRamMb > 0) start.ArgumentList.Add($"-Xmx{option.MaximumRamMb}m");
        foreach (var arg in option.ExtraJvmArguments) start.ArgumentList.Add(arg);
        start.ArgumentList.Add("-cp");
        start.ArgumentList.Add(Path.Combine(dir, version.Name + ".jar"));
        start.ArgumentList.Add((string)model["mainClass"]!);
        foreach (var arg in new[]
        {
            "--username", option.Session.Username, "--version", version.Name, "--gameDir", path.BasePath,
            "--assetIndex", (string?)model["assets"] ?? version.Name, "--uuid", option.Session.UUID,
            "--accessToken", option.Session.AccessToken, "--versionType", version.Type,
        }) start.ArgumentList.Add(arg);
        foreach (var arg in option.ExtraGameArguments) start.ArgumentList.Add(arg);
        return new Process { StartInfo = start };
    }
}
