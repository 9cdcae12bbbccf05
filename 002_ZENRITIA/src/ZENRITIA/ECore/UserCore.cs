using ZENRITIA.ECore.Utilities;

namespace ZENRITIA.ECore;

/// <summary>
/// The signed-in account, kept in authorization.zenritia in the working directory across restarts.
/// </summary>
public class UserCore
{
    private const string FileName = "authorization.zenritia";

    public string Username { get; set; }
    public string Password { get; set; }
    public string Bearer { get; set; }
    public string Uuid { get; set; }

    public void Auth(string login, string password, string token, string uuid)
    {
        Username = login;
        Password = password;
        Bearer = token;
        Uuid = uuid;
        File.WriteAllText(FileName, this.toJson());
    }

    public void Exit()
    {
        Username = Password = Bearer = Uuid = null;
        File.Delete(FileName);
    }

    public bool IsAuth() => !string.IsNullOrEmpty(Bearer);

    internal static UserCore Load() => File.Exists(FileName) ? File.ReadAllText(FileName).toObject<UserCore>() : new UserCore();
}
