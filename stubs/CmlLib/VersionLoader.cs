// Stand-in for CmlLib.Core's version loaders: what the launcher core's loader calls.
using CmlLib.Core.VersionMetadata;

namespace CmlLib.Core.VersionLoader;

public interface IVersionLoader
{
    ValueTask<VersionMetadataCollection> GetVersionMetadatasAsync(CancellationToken cancellationToken = default);
}

public class LocalJsonVersionLoader(MinecraftPath path)
{
    /// <summary>Each folder under versions that holds its own &lt;name&gt;.json.</summary>
    public IEnumerable<(string Name, string Path)> GetVersionNameAndPaths() =>
        Directory.Exists(path.Versions)
            ? Directory.GetDirectories(path.Versions)
                .Select(dir => (Name: System.IO.Path.GetFileName(dir), Path: System.IO.Path.Combine(dir, System.IO.Path.GetFileName(dir) + ".json")))
                .Where(v => File.Exists(v.Path))
            : [];
}
