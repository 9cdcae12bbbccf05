using ZENRITIA.ECore.Entities.Enums;

namespace ZENRITIA.ECore.Entities;

/// <summary>
/// One address of the account service and where it is hosted, which NetworkMode filters on.
/// </summary>
public class ApiDomain(string domain, ProviderType provider, bool russia, bool cloudflare, bool reserveProxy)
{
    public string Domain { get; } = domain;
    public ProviderType Provider { get; } = provider;
    public bool Russia { get; } = russia;
    public bool Cloudflare { get; } = cloudflare;
    public bool ReserveProxy { get; } = reserveProxy;
}
