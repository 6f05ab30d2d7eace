// Stand-in for the game's server: listens on 127.0.0.1, reads the client's frames
// [int32 length = 2 + body][int16 code][body] (big-endian; body = MsgPack [action, rpcode, json]),
// hands each request to the handler of its action and answers on the frame code given by rpcode
// with MsgPack [action, msgcode, msg, json]. Pushes go out on MsgServerMessage (110).
// Handlers are static methods marked [Action("name")] in the area files (Session.cs, ...), found by
// reflection; each runs under the World lock and computes its reply from the request and the state.
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using LitJson;
using MessagePack;

namespace GameServer
{
    /// <summary>
    /// Marks a static method <c>JsonData M(Call call)</c> as the handler of an action.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public readonly string Name;

        public ActionAttribute(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Answers the request with this msgcode (a code of the error table) and json "{}".
    /// </summary>
    public class GameError : Exception
    {
        public readonly int Code;

        public GameError(int code) : base("error " + code)
        {
            Code = code;
        }
    }

    /// <summary>
    /// The error table's codes the server answers with.
    /// </summary>
    public static class Errors
    {
        public const int NoAccount = 10001;
        public const int WrongPassword = 10002;
        public const int AccountExists = 10003;
        public const int NicknameExists = 10004;
        public const int NotLoggedIn = 10005;
        public const int NoPlayer = 10006;
        public const int BadRequest = 10007;
        public const int UnknownAction = 10008;
        public const int PlayerExists = 10009;
        public const int NoSuchPlayer = 10010;
        public const int NoAcer = 10011;
    }

    /// <summary>
    /// The server's own data (Data/server.json): the version getversion answers and what new
    /// players start with.
    /// </summary>
    public partial class ServerData
    {
        public string version;
        public Player newplayer;
        public Member newmember;
        /// <summary>
        /// getInitGift gifts by request type, getGuideGift gifts by guide code.
        /// </summary>
        public List<Gift> initgift = new List<Gift>();
        public List<Gift> guidegift = new List<Gift>();
    }

    public class Gift
    {
        public int type;
        public int code;
        public int silver;
        public int acer;
        public List<Item> plist = new List<Item>();
    }

    /// <summary>
    /// One client connection; Account is the account it is bound to (login, reg, clientBind).
    /// </summary>
    public class Connection
    {
        public Account Account;

        internal readonly TcpClient Client;
        internal readonly NetworkStream Stream;
        private readonly object writeLock = new object();

        internal Connection(TcpClient client)
        {
            Client = client;
            Stream = client.GetStream();
        }

        internal void Write(byte[] frame)
        {
            lock (writeLock)
            {
                Stream.Write(frame, 0, frame.Length);
            }
        }
    }

    /// <summary>
    /// One request being handled.
    /// </summary>
    public class Call
    {
        public readonly Server Server;
        public readonly Connection Connection;
        public readonly string Action;
        /// <summary>
        /// The request json; an empty object when the request had none.
        /// </summary>
        public readonly JsonData Json;
        /// <summary>
        /// A non-zero msgcode sent together with the handler's json (the codes the client passes
        /// to its handlers: 10017, 10025, 10055, 10082).
        /// </summary>
        public int Code;

        public Call(Server server, Connection connection, string action, string json)
        {
            Server = server;
            Connection = connection;
            Action = action;
            Json = string.IsNullOrEmpty(json) ? J.Obj() : JsonMapper.ToObject(json);
            if (!Json.IsObject) throw new GameError(Errors.BadRequest);
        }

        public World World
        {
            get { return Server.World; }
        }

        public Account Account
        {
            get
            {
                if (Connection.Account == null) throw new GameError(Errors.NotLoggedIn);
                return Connection.Account;
            }
        }

        public Player Player
        {
            get
            {
                Player player = Account.player;
                if (player == null) throw new GameError(Errors.NoPlayer);
                return player;
            }
        }

        public bool Has(string key)
        {
            return Json.ContainsKey(key) && Json[key] != null;
        }

        public int Int(string key)
        {
            if (!Has(key) || !Json[key].IsInt) throw new GameError(Errors.BadRequest);
            return (int)Json[key];
        }

        public string Str(string key)
        {
            if (!Has(key) || !Json[key].IsString) throw new GameError(Errors.BadRequest);
            return (string)Json[key];
        }
    }

    /// <summary>
    /// Small helpers to build reply json.
    /// </summary>
    public static class J
    {
        public static JsonData Obj()
        {
            JsonData data = new JsonData();
            data.SetJsonType(JsonType.Object);
            return data;
        }

        public static JsonData Arr()
        {
            JsonData data = new JsonData();
            data.SetJsonType(JsonType.Array);
            return data;
        }

        public static JsonData Ints(IEnumerable<int> values)
        {
            JsonData data = Arr();
            foreach (int value in values) data.Add(value);
            return data;
        }

        /// <summary>
        /// An int field of a table row, 0 when absent.
        /// </summary>
        public static int Int(JsonData row, string key)
        {
            return row != null && row.ContainsKey(key) && row[key] != null && row[key].IsInt ? (int)row[key] : 0;
        }
    }

    public class Server
    {
        public const short MsgRespone = 204;
        public const short MsgServerMessage = 110;
        private const int MaxFrame = 1 << 20;

        private static readonly Dictionary<string, Func<Call, JsonData>> handlers = FindHandlers();

        /// <summary>
        /// The repository root: the folder above the binary that holds src/Assets/Resources/Config.
        /// </summary>
        public readonly string Root;
        public readonly Tables Tables;
        public readonly ServerData Data;
        public readonly World World;
        /// <summary>
        /// What getversion answers (the client goes on only when it equals Application.version).
        /// </summary>
        public string Version;
        /// <summary>
        /// Where each request is logged; null logs nothing.
        /// </summary>
        public TextWriter Log;

        private readonly List<Connection> connections = new List<Connection>();
        private TcpListener listener;
        private Thread acceptThread;
        private long bytesHandled;
        private long bytesWritten;

        public Server()
        {
            Root = FindRoot();
            Tables = new Tables(Path.Combine(Root, "src", "Assets", "Resources", "Config"));
            string dataDir = Path.Combine(Root, "stubs", "GameServer", "Data");
            Data = JsonMapper.ToObject<ServerData>(File.ReadAllText(Path.Combine(dataDir, "server.json")));
            World = JsonMapper.ToObject<World>(File.ReadAllText(Path.Combine(dataDir, "accounts.json")));
            World.CountIds();
            Version = Data.version;
        }

        public int Port { get; private set; }

        /// <summary>
        /// Bytes of request frames read in full and answered. With BytesWritten (all bytes sent:
        /// replies and pushes) the tests use it to tell that the network has gone quiet.
        /// </summary>
        public long BytesHandled
        {
            get { return Interlocked.Read(ref bytesHandled); }
        }

        public long BytesWritten
        {
            get { return Interlocked.Read(ref bytesWritten); }
        }

        /// <summary>
        /// Listens on 127.0.0.1; port 0 takes a free port (read it back from Port).
        /// </summary>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(Accept) { IsBackground = true, Name = "GameServer accept" };
            acceptThread.Start();
        }

        public void Stop()
        {
            listener.Stop();
            acceptThread.Join();
            foreach (Connection connection in Connections())
            {
                connection.Client.Close();
            }
        }

        /// <summary>
        /// Makes getconfigversion report this version for the table and, when content is given,
        /// getconfig serve that content instead of the file.
        /// </summary>
        public void SetTable(string table, string version, string content = null)
        {
            Tables.Set(table, version, content);
        }

        /// <summary>
        /// Sends a push (MsgServerMessage) to the player's live connections.
        /// </summary>
        public void Push(Player player, string action, JsonData json)
        {
            byte[] frame = Frame(MsgServerMessage, action, 0, string.Empty, json == null ? "{}" : json.ToJson());
            foreach (Connection connection in Connections())
            {
                if (connection.Account != null && connection.Account.player == player)
                {
                    Send(connection, frame);
                }
            }
        }

        /// <summary>
        /// Binds the connection to the account; another connection bound to it is told "otherload"
        /// and unbound.
        /// </summary>
        public void Bind(Connection connection, Account account)
        {
            foreach (Connection other in Connections())
            {
                if (other != connection && other.Account == account)
                {
                    other.Account = null;
                    Send(other, Frame(MsgServerMessage, "otherload", 0, string.Empty, "{}"));
                }
            }
            connection.Account = account;
        }

        public bool Online(Player player)
        {
            return Connections().Exists(c => c.Account != null && c.Account.player == player);
        }

        private List<Connection> Connections()
        {
            lock (connections)
            {
                return new List<Connection>(connections);
            }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                client.NoDelay = true;
                Connection connection = new Connection(client);
                lock (connections)
                {
                    connections.Add(connection);
                }
                new Thread(() => Serve(connection)) { IsBackground = true, Name = "GameServer connection" }.Start();
            }
        }

        private void Serve(Connection connection)
        {
            try
            {
                byte[] head = new byte[4];
                while (ReadFull(connection.Stream, head))
                {
                    int length = BinaryPrimitives.ReadInt32BigEndian(head);
                    if (length < 2 || length > MaxFrame) break;
                    byte[] frame = new byte[length];
                    if (!ReadFull(connection.Stream, frame)) break;
                    Send(connection, Handle(connection, new ReadOnlyMemory<byte>(frame, 2, length - 2)));
                    Interlocked.Add(ref bytesHandled, 4 + length);
                }
            }
            catch (Exception e)
            {
                if (Log != null && !(e is IOException) && !(e is ObjectDisposedException)) Log.WriteLine("connection closed: " + e.Message);
            }
            finally
            {
                lock (connections)
                {
                    connections.Remove(connection);
                }
                connection.Client.Close();
            }
        }

        private byte[] Handle(Connection connection, ReadOnlyMemory<byte> body)
        {
            MessagePackReader reader = new MessagePackReader(body);
            int count = reader.ReadArrayHeader();
            string action = reader.ReadString();
            int rpcode = count > 1 && !reader.TryReadNil() ? reader.ReadInt32() : MsgRespone;
            string json = count > 2 ? reader.ReadString() : null;

            JsonData reply = null;
            int code;
            string msg;
            lock (World)
            {
                try
                {
                    Func<Call, JsonData> handler;
                    if (action == null || !handlers.TryGetValue(action, out handler)) throw new GameError(Errors.UnknownAction);
                    Call call = new Call(this, connection, action, json);
                    reply = handler(call);
                    code = call.Code;
                }
                catch (GameError e)
                {
                    code = e.Code;
                }
                catch (Exception e)
                {
                    if (Log != null) Log.WriteLine(action + " failed: " + e);
                    code = Errors.BadRequest;
                }
                msg = code == 0 ? string.Empty : Tables.ErrorText(code);
            }
            if (Log != null) Log.WriteLine(action + " " + json + " -> " + code);
            return Frame((short)rpcode, action ?? string.Empty, code, msg, reply == null ? "{}" : reply.ToJson());
        }

        private void Send(Connection connection, byte[] frame)
        {
            try
            {
                connection.Write(frame);
                Interlocked.Add(ref bytesWritten, frame.Length);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static byte[] Frame(short code, string action, int msgcode, string msg, string json)
        {
            ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
            MessagePackWriter writer = new MessagePackWriter(buffer);
            writer.WriteArrayHeader(4);
            writer.Write(action);
            writer.Write(msgcode);
            writer.Write(msg);
            writer.Write(json);
            writer.Flush();
            byte[] frame = new byte[6 + buffer.WrittenCount];
            BinaryPrimitives.WriteInt32BigEndian(frame, 2 + buffer.WrittenCount);
            BinaryPrimitives.WriteInt16BigEndian(frame.AsSpan(4), code);
            buffer.WrittenSpan.CopyTo(frame.AsSpan(6));
            return frame;
        }

        private static bool ReadFull(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0) return false;
                read += n;
            }
            return true;
        }

        private static Dictionary<string, Func<Call, JsonData>> FindHandlers()
        {
            Dictionary<string, Func<Call, JsonData>> found = new Dictionary<string, Func<Call, JsonData>>();
            foreach (Type type in typeof(Server).Assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ActionAttribute action = method.GetCustomAttribute<ActionAttribute>();
                    if (action != null)
                    {
                        found.Add(action.Name, (Func<Call, JsonData>)Delegate.CreateDelegate(typeof(Func<Call, JsonData>), method));
                    }
                }
            }
            return found;
        }

        private static string FindRoot()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "src", "Assets", "Resources", "Config"))) return dir.FullName;
            }
            throw new DirectoryNotFoundException("no src/Assets/Resources/Config above " + AppContext.BaseDirectory);
        }
    }
}
