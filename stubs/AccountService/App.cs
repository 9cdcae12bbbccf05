// Stand-in for the launchers' account service: the HTTP endpoints the launchers call.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace AccountService;

public static class App
{
    private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");
    private const string EmailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
    /// <summary>Nicknames and character names alike.</summary>
    private const string NamePattern = "^[A-Za-z0-9_]{3,16}$";

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:80");
        var app = builder.Build();
        var store = new Store(Path.Combine(Data, "accounts.json"));
        var servers = JsonNode.Parse(File.ReadAllText(Path.Combine(Data, "servers.json")))!.AsArray();
        StatusPing.Start(servers, app.Lifetime.ApplicationStopping);

        Account? Caller(HttpRequest request) => store.ByToken(request.Headers.Authorization.ToString().Replace("Bearer ", string.Empty));
        IResult Guarded(HttpRequest request, Func<Account, IResult> answer) => Caller(request) is { } account ? answer(account) : Results.Unauthorized();

        app.MapPost("/api/register", (JsonObject body) =>
        {
            string email = Field(body, "email"), nickname = Field(body, "username"), password = Field(body, "password");
            if (!Regex.IsMatch(email, EmailPattern)) return Refuse("Некорректная почта");
            if (!Regex.IsMatch(nickname, NamePattern)) return Refuse("Ник: от 3 до 16 латинских букв, цифр или _");
            if (password.Length < 6) return Refuse("Пароль должен быть не короче 6 символов");
            lock (store)
            {
                if (store.Find(nickname) != null) return Results.StatusCode(StatusCodes.Status406NotAcceptable);
                if (store.Find(email) != null) return Refuse("Почта уже занята");
                return Results.Text(store.Issue(store.Add(nickname, email, password)));
            }
        });

        app.MapPost("/api/login", (JsonObject body) =>
        {
            string login = Field(body, "login"), password = Field(body, "password");
            if (login == string.Empty || password == string.Empty) return Results.BadRequest();
            lock (store)
            {
                var account = store.Find(login);
                if (account == null) return Results.NotFound();
                if (account.LockedUntil > DateTime.UtcNow) return Results.StatusCode(StatusCodes.Status429TooManyRequests);
                if (account.Password != password)
                {
                    if (++account.FailedLogins >= 5) (account.LockedUntil, account.FailedLogins) = (DateTime.UtcNow.AddHours(1), 0);
                    return Results.Unauthorized();
                }
                account.FailedLogins = 0;
                return Results.Text(store.Issue(account));
            }
        });

        app.MapPost("/api/reset", (JsonObject body) =>
        {
            var account = store.Find(Field(body, "login"));
            if (account == null) return Results.NotFound();
            app.Logger.LogInformation("Password reset mail for {Nickname} to {Email}", account.Nickname, account.Email);
            return Results.Ok();
        });

        app.MapGet("/api/news", (HttpRequest request) => Results.Json(WithImages(JsonNode.Parse(File.ReadAllText(Path.Combine(Data, "news.json")))!, request)));

        app.MapGet("/img/{file}", (string file) => DataFile("img", Path.GetFileName(file)));

        app.MapGet("/api/servers", (HttpRequest request) => Guarded(request, _ => Results.Json(WithImages(servers.DeepClone(), request))));

        app.MapGet("/api/server/{id}", (HttpRequest request, string id) => Guarded(request, _ =>
            servers.FirstOrDefault(s => (string?)s!["Id"] == id) is { } server ? Results.Json(WithImages(server.DeepClone(), request)) : Results.NotFound()));

        app.MapPost("/api/password/update", (HttpRequest request, JsonObject body) => Guarded(request, account =>
        {
            var password = Field(body, "password") is { Length: > 0 } given ? given : Field(body, "newpassword");
            if (password.Length < 6) return Refuse("Пароль должен быть не короче 6 символов");
            lock (store) store.ChangePassword(account, password);
            return Results.Ok();
        }));

        app.MapPost("/api/services/mail/edit", (HttpRequest request, JsonObject body) => Guarded(request, account =>
        {
            var email = Field(body, "newemail");
            if (!Regex.IsMatch(email, EmailPattern)) return Refuse("Некорректная почта");
            lock (store)
            {
                if (store.Find(email) != null) return Results.StatusCode(StatusCodes.Status406NotAcceptable);
                app.Logger.LogInformation("Mail change of {Nickname} confirmed through {Email}", account.Nickname, account.Email);
                account.Email = email;
            }
            return Results.Ok();
        }));

        app.MapGet("/api/services/yggdrasil/{kind:regex(^(skin|cape)$)}/my", (HttpRequest request, string kind) => Guarded(request, account =>
            account.Images.TryGetValue(kind, out var png) ? Results.File(png, "image/png") : Results.NotFound()));

        app.MapPost("/api/services/yggdrasil/{kind:regex(^(skin|cape)$)}/update", async (HttpRequest request, string kind) =>
        {
            var account = Caller(request);
            if (account == null) return Results.Unauthorized();
            if (!request.HasFormContentType || (await request.ReadFormAsync()).Files.GetFile(kind) is not { } file) return Results.BadRequest();
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            if (!bytes.ToArray().AsSpan().StartsWith(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' })) return Refuse("Только PNG");
            account.Images[kind] = bytes.ToArray();
            return Results.Ok();
        }).DisableAntiforgery();

        app.MapPost("/api/yggdrasil/authserver/authenticate", (JsonObject body) =>
        {
            string login = Field(body, "username"), password = Field(body, "password");
            string? name = null;
            lock (store)
            {
                if (login.EndsWith(".mc@players.example"))
                {
                    var character = store.Character(login[..^".mc@players.example".Length]);
                    if (character != null && Hex(SHA256.HashData(Encoding.UTF8.GetBytes(character.Password))) == password.ToLowerInvariant()) name = character.Name;
                }
                else if (store.Find(login) is { } account && account.Password == password) name = account.Nickname;
                if (name == null) return Results.Json(new { error = "ForbiddenOperationException", errorMessage = "Invalid credentials." }, statusCode: 403);
                var profile = new { id = Hex(MD5.HashData(Encoding.UTF8.GetBytes("OfflinePlayer:" + name))), name };
                return Results.Json(new { accessToken = Store.NewToken(), selectedProfile = profile, availableProfiles = new[] { profile } });
            }
        });

        app.MapGet("/profiles", (HttpRequest request) => Guarded(request, account => Results.Json(account.Characters.Select(c => c.Name))));

        app.MapPost("/profile/create", (HttpRequest request, JsonObject body) => Guarded(request, account =>
        {
            var name = Field(body, "name");
            if (!Regex.IsMatch(name, NamePattern)) return Refuse("Имя: от 3 до 16 латинских букв, цифр или _");
            lock (store)
            {
                if (store.Character(name) != null) return Results.StatusCode(StatusCodes.Status406NotAcceptable);
                account.Characters.Add(new Character(name));
            }
            return Results.Ok();
        }));

        app.MapPost("/profile/delete", (HttpRequest request, JsonObject body) => Guarded(request, account =>
        {
            lock (store) return account.Characters.RemoveAll(c => c.Name == Field(body, "name")) > 0 ? Results.Ok() : Results.NotFound();
        }));

        app.MapGet("/profile/balance", (HttpRequest request) => Guarded(request, account => Results.Text(account.Balance.ToString())));

        app.MapPost("/profiles/my", (HttpRequest request, JsonObject body) => Guarded(request, account =>
            account.Characters.FirstOrDefault(c => c.Name == Field(body, "profile")) is { } character
                ? Results.Json(new { password = character.Password, token = character.Token })
                : Results.NotFound()));

        app.MapGet("/api/server/{id}/preset/{presetId:int}", (string id, int presetId) =>
            DataFile("presets", Path.GetFileName(id), $"{presetId}.txt"));

        app.MapGet("/api/server/{id}/presets-shaders/all", (string id) =>
        {
            var dir = Path.Combine(Data, "shaders", Path.GetFileName(id));
            if (!Directory.Exists(dir)) return Results.NotFound();
            return Results.Json(Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => Hex(Encoding.UTF8.GetBytes(Path.GetFileName(f)))).Distinct());
        });

        app.MapGet("/api/server/{id}/preset-shaders/{hexName}/id/{presetId:int}", (string id, string hexName, int presetId) =>
            DataFile("shaders", Path.GetFileName(id), presetId.ToString(), Path.GetFileName(Encoding.UTF8.GetString(Convert.FromHexString(hexName)))));

        app.MapGet("/mojang/version_manifest_v2.json", (HttpRequest request) =>
        {
            var versions = Directory.GetFiles(Path.Combine(Data, "versions"), "*.json").Select(file =>
            {
                var json = JsonNode.Parse(File.ReadAllText(file))!;
                var id = Path.GetFileNameWithoutExtension(file);
                return new
                {
                    id,
                    type = (string?)json["type"],
                    url = $"{request.Scheme}://{request.Host}/mojang/versions/{id}.json",
                    time = (string?)json["time"],
                    releaseTime = (string?)json["releaseTime"],
                    sha1 = Hex(SHA1.HashData(File.ReadAllBytes(file))),
                };
            }).OrderByDescending(v => v.releaseTime).ToList();
            return Results.Json(new
            {
                latest = new { release = versions.FirstOrDefault(v => v.type == "release")?.id, snapshot = versions.FirstOrDefault(v => v.type == "snapshot")?.id },
                versions,
            });
        });

        app.MapGet("/mojang/versions/{id}.json", (string id) => DataFile("versions", Path.GetFileName(id) + ".json"));

        return app;
    }

    /// <summary>A 400 answer whose text the launchers show as it is.</summary>
    private static IResult Refuse(string text) => Results.Text(text, "text/plain; charset=utf-8", statusCode: StatusCodes.Status400BadRequest);

    /// <summary>A body field by name in any letter case; empty when absent.</summary>
    private static string Field(JsonObject body, string name) =>
        body.FirstOrDefault(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value?.ToString().Trim() ?? string.Empty;

    /// <summary>Points each item's ImageUri at this service's own address.</summary>
    private static JsonNode WithImages(JsonNode items, HttpRequest request)
    {
        foreach (var item in items is JsonArray array ? array.ToArray() : [items])
            item!["ImageUri"] = $"{request.Scheme}://{request.Host}/{item["ImageUri"]}";
        return items;
    }

    private static IResult DataFile(params string[] parts)
    {
        var path = Path.Combine([Data, .. parts]);
        return File.Exists(path) ? Results.File(File.ReadAllBytes(path), "application/octet-stream") : Results.NotFound();
    }

    private static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();
}
