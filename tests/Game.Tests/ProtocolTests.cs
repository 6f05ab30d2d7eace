/*
 * Checks the client's wire format against a raw TcpListener acting as the server. The environment
 * variables point UNetClient at the listener. A request sent through BaseRQ is read back as one
 * length-prefixed frame with a MessagePack body. A reply built by hand must reach the handler
 * registered in MsgCenter as a MessageRP. Pump calls MsgCenter.HandleMsgs on the test thread until
 * a condition holds, and ReadFull keeps reading until a whole frame part has arrived.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets;
using MessagePack;
using UNet.Core;
using Xunit;

[Collection("Game")]
public class ProtocolTests
{
    [Fact]
    public void RequestGoesOutAsOneFrameAndReplyReachesItsHandler()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        UNetClient.Reset();
        // Replaces the serializer's debug output with a handler that does nothing.
        SerializerHelper.Debug = msg => { };
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
        try
        {
            bool connected = false;
            MessageRP reply = null;
            MsgCenter.RegHandler((short)MsgInfo.ConnectSuccess, data => connected = true);
            MsgCenter.RegHandler((short)MsgInfo.MsgRespone, data => reply = data.Deserialize<MessageRP>());
            // The listener accepts this connection even though a different host and port are
            // passed here, which shows that the environment variables decide where the client
            // connects.
            UNetClient.Connect("gameserver.example", 6666);
            // Poll takes microseconds, so this waits up to 5 seconds for a pending connection.
            Assert.True(listener.Server.Poll(5000000, SelectMode.SelectRead));
            using var server = listener.AcceptTcpClient();
            var stream = server.GetStream();
            stream.ReadTimeout = 5000;
            Pump(() => connected);

            var rq = new BaseRQ();
            rq._code = (ushort)MsgInfo.MsgServer;
            rq.rpcode = (ushort)MsgInfo.MsgRespone;
            rq.action = "getPlayerInfo";
            rq.json = "{\"id\":7}";
            rq.Send();

            // The header is 6 bytes: a 4-byte big-endian length, then a 2-byte big-endian message
            // code. The length counts the code's 2 bytes plus the body, so the body is length - 2
            // bytes.
            var head = ReadFull(stream, 6);
            int length = BinaryPrimitives.ReadInt32BigEndian(head);
            Assert.Equal(203, BinaryPrimitives.ReadInt16BigEndian(head.AsSpan(4)));
            var reader = new MessagePackReader(ReadFull(stream, length - 2));
            // The body is a three-element array of action, rpcode and json. The reply below is
            // sent with that same code, 204, in its header.
            Assert.Equal(3, reader.ReadArrayHeader());
            Assert.Equal("getPlayerInfo", reader.ReadString());
            Assert.Equal(204, reader.ReadInt32());
            Assert.Equal("{\"id\":7}", reader.ReadString());
            // End confirms that nothing follows the array within the frame.
            Assert.True(reader.End);

            var buffer = new ArrayBufferWriter<byte>();
            var writer = new MessagePackWriter(buffer);
            // A reply array has four elements (action, msgcode, msg, json), which the asserts
            // below map onto MessageRP's fields in that order.
            writer.WriteArrayHeader(4);
            writer.Write("getPlayerInfo");
            writer.Write(10025);
            writer.Write("failed");
            writer.Write("{\"lv\":3}");
            writer.Flush();
            var body = buffer.WrittenSpan.ToArray();
            var frame = new byte[6 + body.Length];
            // Mirrors the request header: the length covers the 2-byte code plus the body.
            BinaryPrimitives.WriteInt32BigEndian(frame, body.Length + 2);
            BinaryPrimitives.WriteInt16BigEndian(frame.AsSpan(4), 204);
            body.CopyTo(frame, 6);
            stream.Write(frame, 0, frame.Length);

            Pump(() => reply != null);
            Assert.Equal("getPlayerInfo", reply.action);
            Assert.Equal(10025, reply.msgcode);
            Assert.Equal("failed", reply.msg);
            Assert.Equal("{\"lv\":3}", reply.json);
        }
        finally
        {
            // Resets the client, stops the listener and clears both variables so later tests in
            // the collection start from a clean state.
            UNetClient.Reset();
            listener.Stop();
            Environment.SetEnvironmentVariable("GAME_SERVER_HOST", null);
            Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
        }
    }

    static void Pump(Func<bool> done)
    {
        var watch = Stopwatch.StartNew();
        // Polls every 10 ms for at most 5 seconds. The assert afterwards re-checks the condition,
        // so a timeout fails the test.
        while (!done() && watch.ElapsedMilliseconds < 5000)
        {
            MsgCenter.HandleMsgs();
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    static byte[] ReadFull(Stream stream, int count)
    {
        var buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            // A read may return fewer bytes than asked for. Zero means the connection closed,
            // which fails the test instead of looping forever.
            int n = stream.Read(buffer, read, count - read);
            Assert.True(n > 0);
            read += n;
        }
        return buffer;
    }
}
