namespace ZENRITIA.ECore.Entities.Installers;

/// <summary>
/// A server's passive client checker settings, as the service sends them; the core reads none.
/// </summary>
public class ClientPassiveCheckerConfig
{
}
