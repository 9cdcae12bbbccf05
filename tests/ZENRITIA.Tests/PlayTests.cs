/*
 * Drives game launches end to end through UniversalStarter. Server descriptions and a version
 * manifest come from the account service, the install goes into the temporary folder, and
 * RunFakeGame puts a java script first on PATH that records the arguments it gets. Successful
 * launches are checked through those recorded arguments, and failures through StartResult. Other
 * tests cover the version loader's merging of local and manifest versions, moving an install
 * folder with a Cyrillic name, and the server ping.
 */
using System.Security.Cryptography;
using CmlLib.Core;
using CmlLib.Core.VersionMetadata;
using ZENRITIA.ECore;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Entities.Settings;
using ZENRITIA.ECore.Installers.Helpers;
using ZENRITIA.ECore.Installers.Starters;
using ZENRITIA.ECore.Services;
using ZENRITIA.ECore.Utilities;
using ZendeTor.Entities;

namespace ZENRITIA.Tests;

public class PlayTests : TestBase
{
    /// <summary>
    /// The request sends the token, so callers sign in first. The JSON body becomes a ClientServer.
    /// </summary>
    private static async Task<ClientServer> ServerAsync(string id) =>
        (await ApiClient.GetWithAuthAsync($"api/server/{id}")).Content.toObject<ClientServer>();

    [Fact]
    public async Task StartInstallsTheVersionAndStartsTheGameWithMemorySessionAndArguments()
    {
        await SignInAsync();
        var server = await ServerAsync("1");
        var stages = new List<MDownloadProgress>();
        var result = StartResult.Error;

        // The start runs inside RunFakeGame so that its java launch hits the recording script.
        // Result is set by the closure because RunFakeGame returns only the arguments.
        var args = RunFakeGame(async () => result = await new UniversalStarter
        {
            Settings = new InstallerSettings
            {
                Authenticator = MGameUtils.GetYggdrasilAuthenticator(),
                Memory = 3072,
                Progress = new Progress<MDownloadProgress>(stages.Add),
                Server = server,
            },
        }.StartAsync());

        Assert.Equal(StartResult.Success, result);
        // Memory 3072 turns into -Xmx3072m. The class path at index 3 is skipped, and the main
        // class follows it.
        Assert.Equal(["-Xmx3072m", "-Dfile.encoding=UTF-8", "-cp"], args[..3]);
        Assert.Equal("net.minecraft.client.main.Main", args[4]);
        Assert.Equal("demo", args[Array.IndexOf(args, "--username") + 1]);
        // A session made by the Yggdrasil authenticator yields an access token of 32 lowercase hex
        // digits.
        Assert.Matches("^[0-9a-f]{32}$", args[Array.IndexOf(args, "--accessToken") + 1]);
        // The server's address and port end the argument list, so the game connects straight to
        // it.
        Assert.Equal(["--server", "127.0.0.1", "--port", "25565"], args[^4..]);
        Assert.True(File.Exists(Path.Combine(Dir, "ZENRITIA.ECore", "minecraft", "versions", "1.20.1", "1.20.1.json")));
        // Progress is reported by stage, and a stage 4 report with a total of 100 must be among
        // them.
        Assert.Contains(stages, s => s.Stage == 4 && s.TotalProgress == 100);
    }

    [Fact]
    public async Task ACharacterSignsInWithItsHashedPasswordAndTheCustomTokenIsTheSession()
    {
        await SignInAsync();
        // No character named Ghost exists yet, so sign-in fails and java never starts. RunFakeGame
        // then polls 100 times every 100 ms, about ten seconds, and returns an empty array.
        var args = RunFakeGame(async () => await new UniversalStarter
        {
            Settings = new InstallerSettings
            {
                Authenticator = MGameUtils.GetYggdrasilAuthenticator("Ghost.mc@players.example", "x".SHA256()),
                Server = await ServerAsync("1"),
            },
        }.StartAsync());
        Assert.Empty(args);

        // Creating the character returns its password and token. The password is hashed with
        // SHA256 in the same way as the first attempt.
        var character = (await ApiClient.PostWithAuthAsync("profiles/my", new { profile = "Steve" })).Content.toObject<Dictionary<string, string>>();
        args = RunFakeGame(async () => await new UniversalStarter
        {
            Settings = new InstallerSettings
            {
                Authenticator = MGameUtils.GetYggdrasilAuthenticator("Steve.mc@players.example", character["password"].SHA256()),
                Server = await ServerAsync("1"),
                CustomBearerToken = character["token"],
            },
        }.StartAsync());

        // No Memory is set here, so no -Xmx flag is passed.
        Assert.DoesNotContain(args, a => a.StartsWith("-Xmx"));
        Assert.Equal("Steve", args[Array.IndexOf(args, "--username") + 1]);
        // With CustomBearerToken set, the game gets that token instead of a generated one.
        Assert.Equal(character["token"], args[Array.IndexOf(args, "--accessToken") + 1]);
    }

    [Theory]
    [InlineData("demo1234", "9.99")]
    [InlineData("wrong", "1.20.1")]
    public async Task AFailedSignInOrAnUnknownVersionIsAnError(string password, string version)
    {
        await SignInAsync();
        var server = await ServerAsync("1");
        // Changing VMinecraft on the fetched description is enough to change which version is
        // installed.
        server.VMinecraft = version;

        var result = await new UniversalStarter
        {
            Settings = new InstallerSettings { Authenticator = MGameUtils.GetYggdrasilAuthenticator("demo", password), Server = server },
        }.StartAsync();

        Assert.Equal(StartResult.Error, result);
    }

    [Fact]
    public async Task TheLoaderListsLocalOnlyVersionsFirstAndKeepsALocalCopyWhoseSha1Matches()
    {
        var path = new MinecraftPath(Dir);
        void Local(string name, string json)
        {
            Directory.CreateDirectory(Path.Combine(path.Versions, name));
            File.WriteAllText(Path.Combine(path.Versions, name, name + ".json"), json);
        }
        // custom exists only on disk. same holds exactly the bytes whose hash the manifest lists.
        // changed differs from the manifest's hash.
        Local("custom", "{}");
        Local("same", "{\"id\":\"same\"}");
        Local("changed", "{\"id\":\"old\"}");
        // The hash is taken over the exact bytes written for same, so the loader's comparison with
        // the manifest can match.
        var sha1 = Convert.ToHexString(SHA1.HashData("{\"id\":\"same\"}"u8.ToArray()));
        // The manifest is placed in the versions folder under that file name. Its last entry has
        // no id.
        File.WriteAllText(Path.Combine(path.Versions, "JsonVersionManifestModel.json"),
            $"{{\"latest\":{{\"release\":\"same\"}},\"versions\":[{{\"id\":\"same\",\"type\":\"release\",\"sha1\":\"{sha1}\"}},{{\"id\":\"changed\",\"type\":\"release\",\"sha1\":\"00\"}},{{\"id\":\"remote\",\"type\":\"snapshot\"}},{{\"type\":\"release\"}}]}}");

        // Going by the asserts, local-only versions come first, followed by manifest entries in
        // manifest order. same keeps its local metadata because the hashes agree. changed and
        // remote are taken from the manifest. The entry without an id is left out.
        var versions = (await new AdvancedMojangJsonVersionLoaderV2(path, new HttpClient()).GetVersionMetadatasAsync()).Versions;

        Assert.Equal(["custom", "same", "changed", "remote"], versions.Select(v => v.Name));
        Assert.Equal([typeof(LocalVersionMetadata), typeof(LocalVersionMetadata), typeof(MojangVersionMetadata), typeof(MojangVersionMetadata)], versions.Select(v => v.GetType()));
        // A local-only version is given the type local.
        Assert.Equal("local", versions[0].Type);
    }

    [Theory]
    [InlineData(InstallerInfos.MofojangVersion, "Игры", true)]
    [InlineData(InstallerInfos.MofojangVersion, "Games", false)]
    [InlineData("1.20.1", "Игры", false)]
    public async Task ACyrillicInstallPathIsMovedForTheOneVersionThatNeedsIt(string version, string folder, bool moved)
    {
        var chosen = Path.Combine(Dir, folder);
        await DirectoryService.SetDirPath(chosen);

        await RussiaDirNameService.ShowInstallDirNoticeAsync(new InstallerSettings { Server = new ClientServer { VMinecraft = version } });

        // The new folder sits under the common application data folder and is named after the
        // launcher name that Options sets.
        var expected = moved ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZENRITIA.Tests") : chosen;
        Assert.Equal(expected, DirectoryService.GetDirPath());
        // The move is detected by the notification line it writes to the captured console output.
        Assert.Equal(moved, Output.Contains("notification: Install folder changed"));
    }

    [Fact]
    public async Task ThePingReadsPlayersOnlineAndMaximum()
    {
        // Reading Host starts the in-process service on first use. This test needs that before it
        // pings, since nothing else here touches Host.
        _ = Host;
        Assert.Equal((12, 100), await MGameUtils.GetServerOnlineAsync("127.0.0.1", 25565));
        // A closed port gives a pair of nulls rather than an exception.
        Assert.Equal((null, null), await MGameUtils.GetServerOnlineAsync("127.0.0.1", 1));
    }
}
