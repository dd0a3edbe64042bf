// Stands in for the Discord desktop client's local IPC socket, for the rich presence that
// DiscordScript sends through the DiscordRichPresence package: it accepts the package's
// connection, answers its handshake, SET_ACTIVITY commands and pings, and prints each activity.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class DiscordClient
{
    public static void Main()
    {
        string path = Path.Combine(SocketDirectory(), "discord-ipc-0");
        if (File.Exists(path))
            File.Delete(path);
        using Socket listener = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
        listener.Bind(new UnixDomainSocketEndPoint(path));
        listener.Listen(4);
        Console.WriteLine("listening on " + path);
        // Connections are served one at a time, since Serve blocks until its client leaves, while
        // the Discord client can hold several at once.
        while (true)
        {
            using Socket socket = listener.Accept();
            using NetworkStream stream = new NetworkStream(socket);
            try
            {
                Serve(stream);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is JsonException)
            {
                Console.WriteLine("connection dropped: " + e.Message);
            }
            Console.WriteLine("connection closed");
        }
    }

    // The first directory the package tries on Unix (its PipeLocation): XDG_RUNTIME_DIR, TMPDIR,
    // TMP, TEMP, then /temp.
    static string SocketDirectory()
    {
        foreach (string name in new[] { "XDG_RUNTIME_DIR", "TMPDIR", "TMP", "TEMP" })
        {
            string dir = Environment.GetEnvironmentVariable(name);
            if (dir != null)
                return dir;
        }
        return "/temp";
    }

    static void Serve(Stream stream)
    {
        byte[] header = new byte[8];
        while (ReadFully(stream, header))
        {
            int opcode = BinaryPrimitives.ReadInt32LittleEndian(header);
            byte[] payload = new byte[BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(4))];
            if (!ReadFully(stream, payload))
                return;
            JsonNode message = JsonNode.Parse(payload);
            // Any handshake gets READY: the client_id in the payload is not checked, unlike the
            // Discord client, which closes the connection on an invalid client ID.
            if (opcode == 0)
            {
                // The package reads config.cdn_host on READY and drops the event if config is missing.
                Write(stream, 1, "{\"cmd\":\"DISPATCH\",\"evt\":\"READY\",\"data\":{\"v\":1,"
                    + "\"config\":{\"cdn_host\":\"cdn.discordapp.com\",\"api_endpoint\":\"//discord.com/api\","
                    + "\"environment\":\"production\"},"
                    + "\"user\":{\"id\":\"1\",\"username\":\"standin\",\"discriminator\":\"0001\"}}}");
            }
            else if (opcode == 1 && (string)message["cmd"] == "SET_ACTIVITY")
            {
                JsonNode activity = message["args"]?["activity"];
                Console.WriteLine("activity: details=" + activity?["details"] + " state=" + activity?["state"]
                    + " start=" + activity?["timestamps"]?["start"]);
                JsonObject reply = new JsonObject
                {
                    ["cmd"] = "SET_ACTIVITY",
                    ["nonce"] = message["nonce"]?.DeepClone(),
                    ["data"] = activity?.DeepClone(),
                    ["evt"] = null
                };
                // Only SET_ACTIVITY gets an answer here; any other command is read and left
                // unanswered, while the Discord client replies to each command, with an ERROR
                // event when it fails.
                Write(stream, 1, reply.ToJsonString());
            }
            else if (opcode == 2)
            {
                return;
            }
            else if (opcode == 3)
            {
                Write(stream, 4, Encoding.UTF8.GetString(payload));
            }
        }
    }

    static bool ReadFully(Stream stream, byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0)
                return false;
            read += n;
        }
        return true;
    }

    static void Write(Stream stream, int opcode, string json)
    {
        byte[] data = Encoding.UTF8.GetBytes(json);
        byte[] frame = new byte[8 + data.Length];
        BinaryPrimitives.WriteInt32LittleEndian(frame, opcode);
        BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(4), data.Length);
        data.CopyTo(frame, 8);
        stream.Write(frame, 0, frame.Length);
    }
}
