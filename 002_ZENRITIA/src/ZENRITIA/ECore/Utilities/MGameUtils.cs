using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ZENRITIA.ECore.Utilities;

public static class MGameUtils
{
    /// <summary>
    /// Players online and the maximum by Minecraft's Server List Ping; nulls when the server
    /// doesn't answer.
    /// </summary>
    public static async Task<(int? Online, int? Max)> GetServerOnlineAsync(string ip, ushort port)
    {
        try
        {
            using var client = new TcpClient();
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            await client.ConnectAsync(ip, port, timeout.Token);
            var stream = client.GetStream();

            var handshake = new List<byte>();
            WriteVarInt(handshake, 0x00);
            WriteVarInt(handshake, -1);
            var host = Encoding.UTF8.GetBytes(ip);
            WriteVarInt(handshake, host.Length);
            handshake.AddRange(host);
            handshake.Add((byte)(port >> 8));
            handshake.Add((byte)port);
            WriteVarInt(handshake, 1);

            var packets = new List<byte>();
            WriteVarInt(packets, handshake.Count);
            packets.AddRange(handshake);
            packets.AddRange(new byte[] { 1, 0x00 });
            await stream.WriteAsync(packets.ToArray(), timeout.Token);

            await ReadVarIntAsync(stream, timeout.Token);
            await ReadVarIntAsync(stream, timeout.Token);
            var json = new byte[await ReadVarIntAsync(stream, timeout.Token)];
            await stream.ReadExactlyAsync(json, timeout.Token);

            var players = JObject.Parse(Encoding.UTF8.GetString(json))["players"];
            return (players?["online"]?.Value<int>(), players?["max"]?.Value<int>());
        }
        catch (Exception e) when (e is SocketException or IOException or OperationCanceledException or Newtonsoft.Json.JsonException)
        {
            return (null, null);
        }
    }

    /// <summary>
    /// Signs the game in with the signed-in user's login and password.
    /// </summary>
    public static YggdrasilAuthenticator GetYggdrasilAuthenticator() => new(Core.User.Username, Core.User.Password);

    public static YggdrasilAuthenticator GetYggdrasilAuthenticator(string login, string password) => new(login, password);

    private static void WriteVarInt(List<byte> buffer, int value)
    {
        var rest = (uint)value;
        do
        {
            var part = (byte)(rest & 0x7F);
            rest >>= 7;
            buffer.Add(rest != 0 ? (byte)(part | 0x80) : part);
        } while (rest != 0);
    }

    private static async Task<int> ReadVarIntAsync(NetworkStream stream, CancellationToken token)
    {
        var value = 0;
        var one = new byte[1];
        for (var shift = 0; shift < 35; shift += 7)
        {
            await stream.ReadExactlyAsync(one, token);
            value |= (one[0] & 0x7F) << shift;
            if ((one[0] & 0x80) == 0) return value;
        }
        throw new IOException("VarInt is too long");
    }
}
