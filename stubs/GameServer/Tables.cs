// Stand-in for the game's server: the config tables it serves and reads its rules from. They are
// the client's own files in src/Assets/Resources/Config (never copied); a table's version and
// content can be replaced on the running server, as when a table is updated.
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace GameServer
{
    public class Tables
    {
        public readonly string Dir;

        private readonly object sync = new object();
        private readonly Dictionary<string, string> versions = new Dictionary<string, string>();
        private readonly Dictionary<string, string> contents = new Dictionary<string, string>();
        private readonly Dictionary<string, JsonData> parsed = new Dictionary<string, JsonData>();

        public Tables(string dir)
        {
            Dir = dir;
        }

        public void Set(string table, string version, string content)
        {
            lock (sync)
            {
                versions[table] = version;
                if (content != null)
                {
                    contents[table] = content;
                    parsed.Remove(table);
                }
            }
        }

        /// <summary>
        /// The table's JSON as the server has it (null for an unknown table).
        /// </summary>
        public JsonData Parse(string table)
        {
            lock (sync)
            {
                JsonData data;
                if (!parsed.TryGetValue(table, out data))
                {
                    string text;
                    if (!contents.TryGetValue(table, out text))
                    {
                        if (!File.Exists(FilePath(table))) return null;
                        text = File.ReadAllText(FilePath(table));
                    }
                    data = JsonMapper.ToObject(text);
                    parsed[table] = data;
                }
                return data;
            }
        }

        /// <summary>
        /// The table's rows: data.list, list, or the top-level array.
        /// </summary>
        public JsonData Rows(string table)
        {
            JsonData root = Parse(table);
            if (root.IsArray) return root;
            if (root.ContainsKey("data")) return root["data"]["list"];
            return root["list"];
        }

        public JsonData Row(string table, string key, int value)
        {
            JsonData rows = Rows(table);
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].ContainsKey(key) && rows[i][key].IsInt && (int)rows[i][key] == value) return rows[i];
            }
            return null;
        }

        /// <summary>
        /// Each table with its version: the bundled configversion file, with the versions set on
        /// the server in its place.
        /// </summary>
        public List<KeyValuePair<string, string>> Versions()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            JsonData bundled = JsonMapper.ToObject(File.ReadAllText(FilePath("configversion")))["configversion"];
            lock (sync)
            {
                for (int i = 0; i < bundled.Count; i++)
                {
                    string table = (string)bundled[i]["table"];
                    string value;
                    if (!versions.TryGetValue(table, out value)) value = (string)bundled[i]["value"];
                    list.Add(new KeyValuePair<string, string>(table, value));
                }
                foreach (KeyValuePair<string, string> v in versions)
                {
                    if (!list.Exists(x => x.Key == v.Key)) list.Add(v);
                }
            }
            return list;
        }

        /// <summary>
        /// The error table's text for a code.
        /// </summary>
        public string ErrorText(int code)
        {
            JsonData rows = Rows("error");
            for (int i = 0; i < rows.Count; i++)
            {
                if ((string)rows[i]["code"] == code.ToString()) return (string)rows[i]["msg"];
            }
            return "未知错误:" + code;
        }

        private string FilePath(string table)
        {
            return Path.Combine(Dir, table + ".txt");
        }
    }
}
