// Stand-in for the game servers: answers Minecraft's Server List Ping on the addresses that the
// data's servers name, with players online and maximum from the data.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AccountService;

public static class StatusPing
{
    public static void Start(JsonArray servers, CancellationToken stopping)
    {
        foreach (var address in servers.SelectMany(s => s!["Servers"]!.AsArray()))
        {
            var listener = new TcpListener(IPAddress.Parse((string)address!["ip"]!), (int)address["port"]!);
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                Console.WriteLine($"Status ping not served on {address["ip"]}:{address["port"]}: {e.Message}");
                continue;
            }
            stopping.Register(listener.Stop);
            _ = AcceptAsync(listener, (int)address["online"]!, (int)address["max"]!, stopping);
        }
    }

    private static async Task AcceptAsync(TcpListener listener, int online, int max, CancellationToken stopping)
    {
        while (!stopping.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync(stopping);
            }
            catch (Exception e) when (e is OperationCanceledException or SocketException or ObjectDisposedException)
            {
                return;
            }
            _ = AnswerAsync(client, online, max);
        }
    }

    /// <summary>Reads the handshake and the status request, then writes the status JSON.</summary>
    private static async Task AnswerAsync(TcpClient client, int online, int max)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                await stream.ReadExactlyAsync(new byte[await ReadVarIntAsync(stream)]);
                await stream.ReadExactlyAsync(new byte[await ReadVarIntAsync(stream)]);
                var status = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new
                {
                    version = new { name = "1.20.1", protocol = 763 },
                    players = new { online, max },
                    description = new { text = "ZENRITIA" },
                }));
                var body = new List<byte> { 0x00 };
                WriteVarInt(body, status.Length);
                body.AddRange(status);
                var packet = new List<byte>();
                WriteVarInt(packet, body.Count);
                packet.AddRange(body);
                await stream.WriteAsync(packet.ToArray());
            }
            catch (IOException)
            {
            }
        }
    }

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

    private static async Task<int> ReadVarIntAsync(NetworkStream stream)
    {
        var value = 0;
        var one = new byte[1];
        for (var shift = 0; shift < 35; shift += 7)
        {
            await stream.ReadExactlyAsync(one);
            value |= (one[0] & 0x7F) << shift;
            if ((one[0] & 0x80) == 0) return value;
        }
        throw new IOException("VarInt is too long");
    }
}
