namespace ZENRITIA.ECore.Entities;

public class ClientSubserver
{
    public string ip { get; set; }
    public int port { get; set; }
}
