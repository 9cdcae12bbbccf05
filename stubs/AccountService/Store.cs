// Stand-in for the account service's database: accounts, characters and sessions in memory.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace AccountService;

public class Account(string nickname, string email, string password)
{
    public string Nickname { get; } = nickname;
    public string Email { get; set; } = email;
    public string Password { get; set; } = password;
    public int Balance { get; set; }
    public int FailedLogins { get; set; }
    public DateTime LockedUntil { get; set; }
    public List<Character> Characters { get; } = new();
    public Dictionary<string, byte[]> Images { get; } = new();
}

public class Character(string name)
{
    public string Name { get; } = name;
    public string Password { get; } = Store.NewToken();
    public string Token { get; } = Store.NewToken();
}

public class Store
{
    private readonly List<Account> accounts = new();
    private readonly Dictionary<string, Account> tokens = new();

    /// <summary>Seeds the accounts listed in the data folder.</summary>
    public Store(string seedFile)
    {
        foreach (var seed in JsonNode.Parse(File.ReadAllText(seedFile))!.AsArray())
        {
            var account = Add((string)seed!["nickname"]!, (string)seed["email"]!, (string)seed["password"]!);
            account.Balance = (int)seed["balance"]!;
            foreach (var name in seed["characters"]!.AsArray()) account.Characters.Add(new Character((string)name!));
        }
    }

    public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    public Account Add(string nickname, string email, string password)
    {
        var account = new Account(nickname, email, password);
        accounts.Add(account);
        return account;
    }

    /// <summary>The account with this nickname or e-mail, in any letter case.</summary>
    public Account? Find(string login) => accounts.FirstOrDefault(a =>
        a.Nickname.Equals(login, StringComparison.OrdinalIgnoreCase) || a.Email.Equals(login, StringComparison.OrdinalIgnoreCase));

    public Character? Character(string name) => accounts.SelectMany(a => a.Characters).FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

    public string Issue(Account account)
    {
        var token = NewToken();
        tokens[token] = account;
        return token;
    }

    public Account? ByToken(string token)
    {
        lock (this) return tokens.GetValueOrDefault(token);
    }

    /// <summary>Sets the password and ends every session of the account.</summary>
    public void ChangePassword(Account account, string password)
    {
        account.Password = password;
        foreach (var token in tokens.Where(t => t.Value == account).Select(t => t.Key).ToList()) tokens.Remove(token);
    }
}
