// Stands in for the UNet.Core network library, which is not to be had: a plain TCP client.
// Frames both ways are [int32 length = 2 + body][int16 code][body], integers big-endian.
// Received frames and the connect/send/receive events are queued by code and handed to the
// registered handlers by MsgCenter.HandleMsgs on the caller's thread, in arrival order.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UNet.Core
{
    public delegate void DebugDelegate(string msg);

    public delegate void MsgHandler(byte[] data);

    public enum MsgInfo
    {
        MsgServerMessage = 110,
        MsgLogin = 201,
        MsgServer = 203,
        MsgRespone = 204,
        MsgIng = 205,
        MsgWar = 207,
        MsgWarRespone = 208,
        ConnectSuccess = 402,
        ConnectError = 403,
        SendError = 404,
        RevError = 405
    }

    public static class Extension
    {
        public static byte[] IntToByteArray(int value)
        {
            var b = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(b, value);
            return b;
        }

        public static byte[] ShortToByteArray(short value)
        {
            var b = new byte[2];
            BinaryPrimitives.WriteInt16BigEndian(b, value);
            return b;
        }
    }

    public static class MsgCenter
    {
        static readonly object sync = new object();
        static readonly Dictionary<short, MsgHandler> handlers = new Dictionary<short, MsgHandler>();
        static readonly Queue<KeyValuePair<short, byte[]>> msgs = new Queue<KeyValuePair<short, byte[]>>();

        public static void RegHandler(short code, MsgHandler handler)
        {
            lock (sync)
                handlers[code] = handler;
        }

        public static void HandleMsgs()
        {
            while (true)
            {
                MsgHandler handler;
                KeyValuePair<short, byte[]> msg;
                lock (sync)
                {
                    if (msgs.Count == 0)
                        return;
                    msg = msgs.Dequeue();
                    handlers.TryGetValue(msg.Key, out handler);
                }
                if (handler != null)
                    handler(msg.Value);
            }
        }

        internal static void Push(short code, byte[] data)
        {
            lock (sync)
                msgs.Enqueue(new KeyValuePair<short, byte[]>(code, data));
        }

        internal static void Clear()
        {
            lock (sync)
            {
                msgs.Clear();
                handlers.Clear();
            }
        }
    }

    public static class UNetClient
    {
        static readonly object sync = new object();
        static TcpClient client;

        // Test surface, not part of UNet.Core: bytes written to / read from the socket (and queued) so far, the
        // connects still under way, and Reset(); the test harness uses them to wait until the
        // network is quiet.
        public static long BytesSent;
        public static long BytesReceived;
        public static int Connecting;

        public static bool Connected
        {
            get
            {
                lock (sync)
                    return client != null && client.Connected;
            }
        }

        public static void Connect(string host, int port)
        {
            string envHost = Environment.GetEnvironmentVariable("GAME_SERVER_HOST");
            string envPort = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!string.IsNullOrEmpty(envHost))
                host = envHost;
            if (!string.IsNullOrEmpty(envPort))
                port = int.Parse(envPort);
            var c = new TcpClient();
            lock (sync)
            {
                if (client != null)
                    client.Close();
                client = c;
            }
            Interlocked.Increment(ref Connecting);
            var thread = new Thread(() => Run(c, host, port));
            thread.IsBackground = true;
            thread.Start();
        }

        public static void Send(byte[] data)
        {
            lock (sync)
            {
                try
                {
                    client.GetStream().Write(data, 0, data.Length);
                    Interlocked.Add(ref BytesSent, data.Length);
                }
                catch (Exception)
                {
                    MsgCenter.Push((short)MsgInfo.SendError, new byte[0]);
                }
            }
        }

        public static void Close()
        {
            lock (sync)
            {
                if (client != null)
                    client.Close();
                client = null;
            }
        }

        public static void Reset()
        {
            Close();
            MsgCenter.Clear();
            Interlocked.Exchange(ref BytesSent, 0);
            Interlocked.Exchange(ref BytesReceived, 0);
            Interlocked.Exchange(ref Connecting, 0);
        }

        // Connects, then reads frames until the socket fails or is closed. A socket that has been
        // replaced or closed in the meantime reports nothing.
        static void Run(TcpClient c, string host, int port)
        {
            try
            {
                c.Connect(host, port);
            }
            catch (Exception)
            {
                PushIfCurrent(c, (short)MsgInfo.ConnectError, new byte[0]);
                Interlocked.Decrement(ref Connecting);
                return;
            }
            PushIfCurrent(c, (short)MsgInfo.ConnectSuccess, new byte[0]);
            Interlocked.Decrement(ref Connecting);
            try
            {
                var stream = c.GetStream();
                var head = new byte[4];
                while (true)
                {
                    ReadFull(stream, head);
                    var frame = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
                    ReadFull(stream, frame);
                    var code = BinaryPrimitives.ReadInt16BigEndian(frame);
                    var body = new byte[frame.Length - 2];
                    Array.Copy(frame, 2, body, 0, body.Length);
                    PushIfCurrent(c, code, body);
                    Interlocked.Add(ref BytesReceived, head.Length + frame.Length);
                }
            }
            catch (Exception)
            {
                lock (sync)
                {
                    if (client == c)
                    {
                        // the connection is broken: later sends fail and report SendError
                        c.Close();
                        MsgCenter.Push((short)MsgInfo.RevError, new byte[0]);
                    }
                }
            }
        }

        static void PushIfCurrent(TcpClient c, short code, byte[] data)
        {
            lock (sync)
                if (client == c)
                    MsgCenter.Push(code, data);
        }

        static void ReadFull(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
        }
    }
}
