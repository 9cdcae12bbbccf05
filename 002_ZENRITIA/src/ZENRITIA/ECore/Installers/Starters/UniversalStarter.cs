using CmlLib.Core;
using NLog;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Entities.Settings;
using ZENRITIA.ECore.Installers.Helpers;
using ZENRITIA.ECore.Services;

namespace ZENRITIA.ECore.Installers.Starters;

/// <summary>
/// Installs the server's game version and starts the game: sign-in, version manifest, install,
/// start, each reported as one stage.
/// </summary>
public class UniversalStarter
{
    private const int TotalStages = 4;
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    private static readonly HttpClient Client = new();

    public InstallerSettings Settings { get; set; }

    public async Task<StartResult> StartAsync()
    {
        try
        {
            await RussiaDirNameService.ShowInstallDirNoticeAsync(Settings);

            Report(1, "Sign-in", 0);
            var session = await Settings.Authenticator.AuthenticateAsync();
            if (session == null)
            {
                logger.Error("The account service refused the game sign-in");
                return StartResult.Error;
            }
            if (!string.IsNullOrEmpty(Settings.CustomBearerToken)) session = new MSession(session.Username, Settings.CustomBearerToken, session.UUID);

            Report(2, "Version manifest", 0);
            var path = new MinecraftPath(Path.Combine(DirectoryService.GetDirPath(), "ZENRITIA.ECore", "minecraft"));
            await RefreshManifestAsync(path);
            var versions = await new AdvancedMojangJsonVersionLoaderV2(path, Client).GetVersionMetadatasAsync();
            var version = versions.GetVersionMetadata(Settings.Server.VMinecraft);
            if (version == null)
            {
                logger.Error($"Version {Settings.Server.VMinecraft} is not in the manifest");
                return StartResult.Error;
            }

            Report(3, "Install", 0);
            var process = await new MinecraftLauncher(path).InstallAndBuildProcessAsync(version, new MLaunchOption
            {
                Session = session,
                MaximumRamMb = (int)(Settings.Memory ?? 0),
                ExtraJvmArguments = Settings.Server.AdditionalJvmArguments ?? [],
                ExtraGameArguments = Settings.Server.AdditionalArguments ?? [],
            }, new Progress<double>(p => Report(3, "Install", p * 100)));

            Report(4, "Start", 0);
            process.Start();
            Report(4, "Start", 100);
            return StartResult.Success;
        }
        catch (Exception e)
        {
            logger.Error(e);
            return StartResult.Error;
        }
    }

    /// <summary>
    /// Caches the manifest where the loader reads it; a failed download keeps the cached copy.
    /// </summary>
    private static async Task RefreshManifestAsync(MinecraftPath path)
    {
        Directory.CreateDirectory(path.Versions);
        var cached = Path.Combine(path.Versions, $"{nameof(CmlLib.Core.VersionMetadata.JsonVersionManifestModel)}.json");
        try
        {
            await File.WriteAllTextAsync(cached, await Client.GetStringAsync(MojangServer.VersionV2));
        }
        catch (HttpRequestException e)
        {
            logger.Warn(e, "Version manifest not refreshed");
        }
    }

    private void Report(int stage, string status, double progress) => Settings.Progress?.Report(new MDownloadProgress
    {
        Stage = stage,
        TotalStages = TotalStages,
        Status = status,
        Progress = progress,
        TotalProgress = ((stage - 1) * 100 + progress) / TotalStages,
        Speed = string.Empty,
    });
}
