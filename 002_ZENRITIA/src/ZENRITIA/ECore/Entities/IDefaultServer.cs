namespace ZENRITIA.ECore.Entities;

/// <summary>
/// What the core reads of a game server to install and start it.
/// </summary>
public interface IDefaultServer
{
    string VMinecraft { get; }
    List<string> AdditionalJvmArguments { get; }
    List<string> AdditionalArguments { get; }
}
