/*
 * Holds one game server's settings as a plain data object implementing IDefaultServer, with only
 * auto-properties and no logic: identity and version fields, display text and image, boolean
 * switches, and lists of assembly names and extra arguments.
 */
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Enums;
using ZENRITIA.ECore.Entities.Installers;

namespace ZendeTor.Entities;

public class ClientServer : IDefaultServer
{
    public string Id { get; set; }
    public int MinPermissionId { get; set; }
    public string Name { get; set; }
    public string VMinecraft { get; set; }
    public string ImageUri { get; set; }
    public string Description { get; set; }
    public VersionType Type { get; set; }
    public string VType { get; set; }

    public bool ErrorAnalyst { get; set; }
    public bool EnableClientsMods { get; set; }
    public bool DisableVerificationMods { get; set; }
    public bool DisableNetworkTest { get; set; }
    public List<string> AssemblyNames { get; set; }
    public List<string> AdditionalJvmArguments { get; set; }
    public List<string> AdditionalArguments { get; set; }

    /// <summary>
    /// The list has no initializer, so it stays null until assigned.
    /// </summary>
    public List<ClientSubserver> Servers { get; set; }
    public ClientPassiveCheckerConfig ClientPassiveCheckerConfig { get; set; }
}
