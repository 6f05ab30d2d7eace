// Stands in for UnityEngine.Resources: loads from the folder StandIn.ResourcesPath, by path without
// extension and case-insensitively, as Unity does. Assets: "<path>.prefab" (the text layout of
// shared/DESIGN.md, read below), images as Sprite, sounds as AudioClip, text files as TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, List<string>> index;                  // lower-case path without extension -> files
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(); // file -> asset
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            List<string> files;
            if (path == null || !Index().TryGetValue(Key(path), out files)) return null;
            foreach (string file in files)
            {
                if (!systemTypeInstance.IsAssignableFrom(AssetType(file))) continue;
                return LoadFile(file);
            }
            return null;
        }

        /// <summary>The assets of type T in the folder at path, in name order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            // Only files directly in that folder match, so a path that names a file gives an empty
            // array, whereas Unity's LoadAll returns the assets in that file.
            string folder = Key(path);
            var found = new List<KeyValuePair<string, string>>();
            foreach (var entry in Index())
            {
                int slash = entry.Key.LastIndexOf('/');
                string dir = slash < 0 ? "" : entry.Key.Substring(0, slash);
                if (dir != folder) continue;
                foreach (string file in entry.Value)
                    if (typeof(T).IsAssignableFrom(AssetType(file))) found.Add(new KeyValuePair<string, string>(Path.GetFileName(file), file));
            }
            return found.OrderBy(f => f.Key, StringComparer.OrdinalIgnoreCase).Select(f => (T)LoadFile(f.Value)).ToArray();
        }

        /// <summary>
        /// Returns at once and unloads nothing: every asset LoadFile cached stays in loaded until
        /// Reset clears it, whereas Unity frees assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void Reset()
        {
            index = null;
            loaded.Clear();
        }

        static string Key(string path) { return path.Replace('\\', '/').Trim('/').ToLowerInvariant(); }

        static Dictionary<string, List<string>> Index()
        {
            if (index != null) return index;
            index = new Dictionary<string, List<string>>();
            string root = StandIn.ResourcesPath;
            if (root == null || !Directory.Exists(root)) return index;
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (AssetType(file) == null) continue;
                string relative = Path.GetRelativePath(root, file);
                string key = Key(Path.ChangeExtension(relative, null));
                List<string> files;
                if (!index.TryGetValue(key, out files)) index[key] = files = new List<string>();
                files.Add(file);
            }
            return index;
        }

        static Type AssetType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab": return typeof(GameObject);
                // Images load only as Sprite, so Load with no type returns the Sprite here, while
                // Unity returns the image's Texture2D main asset for such a call.
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": return typeof(Sprite);
                case ".wav": case ".mp3": case ".ogg": return typeof(AudioClip);
                case ".txt": case ".json": case ".bytes": case ".xml": case ".csv": return typeof(TextAsset);
                // An extension missing from these lists, such as .bmp, .aiff or .html, or one such
                // as .mat, .asset or .ttf, is never indexed, so Load returns null for it, though
                // Unity imports these files as textures, audio, text, materials, ScriptableObjects
                // or fonts.
                default: return null;
            }
        }

        static Object LoadFile(string file)
        {
            Object asset;
            if (loaded.TryGetValue(file, out asset)) return asset;
            string name = Path.GetFileNameWithoutExtension(file);
            Type type = AssetType(file);
            if (type == typeof(Sprite)) asset = new Sprite(name);
            else if (type == typeof(AudioClip)) asset = new AudioClip(name);
            else if (type == typeof(TextAsset)) asset = new TextAsset(name, File.ReadAllBytes(file));
            else asset = new PrefabReader(file, name).Read();
            loaded[file] = asset;
            return asset;
        }

        /// <summary>A component type by name (or full name) in the loaded assemblies.</summary>
        internal static Type ComponentType(string name)
        {
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            var matches = new List<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in all)
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) matches.Add(t);
            }
            if (matches.Count > 1) matches = matches.Where(t => t.FullName == name).DefaultIfEmpty(matches[0]).ToList();
            if (matches.Count == 0) return null;
            return types[name] = matches[0];
        }

        /// <summary>
        /// Reads a prefab layout. Each line: a path below the root ("." is the root; parents are made
        /// as needed, children keep the order of their lines), then either component names, or
        /// "Component.member = value". A value is a path in the same layout for a GameObject,
        /// Transform or component, a resource path for an asset (Sprite, AudioClip, TextAsset, or a
        /// prefab when no object of the layout has that path), numbers for vectors and colours, or a
        /// plain int/float/bool/enum/string; several, separated by spaces, for an array or List.
        /// "GameObject.active = false" makes the object inactive. '#' starts a comment line; a path
        /// or value with spaces goes in double quotes.
        /// </summary>
        sealed class PrefabReader
        {
            readonly string file;
            readonly GameObject root;
            readonly List<KeyValuePair<int, string[]>> assignments = new List<KeyValuePair<int, string[]>>();
            readonly List<string> rawValues = new List<string>();

            public PrefabReader(string file, string name)
            {
                this.file = file;
                root = new GameObject(name, true, false);
            }

            public GameObject Read()
            {
                string[] lines = File.ReadAllLines(file);
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i].Trim();
                    if (line.Length == 0 || line[0] == '#') continue;
                    int eq = line.IndexOf('=');
                    string head = eq < 0 ? line : line.Substring(0, eq);
                    List<string> tokens = Tokens(head);
                    if (tokens.Count < 2) Fail(i, "expected a path and components, or a path and Component.member = value");
                    Transform t = Make(tokens[0]);
                    if (eq < 0)
                    {
                        foreach (string componentName in tokens.Skip(1)) AddComponent(i, t.owner, componentName);
                    }
                    else
                    {
                        if (tokens.Count != 2) Fail(i, "expected one Component.member before '='");
                        assignments.Add(new KeyValuePair<int, string[]>(i, new[] { tokens[0], tokens[1] }));
                        rawValues.Add(line.Substring(eq + 1).Trim());
                    }
                }
                for (int k = 0; k < assignments.Count; k++) Assign(assignments[k].Key, assignments[k].Value[0], assignments[k].Value[1], rawValues[k]);
                foreach (UI.Selectable s in root.GetComponentsInChildren<UI.Selectable>(true))
                    if (s.targetGraphic == null) s.targetGraphic = s.GetComponent<UI.Graphic>(); // as the editor does when the component is added
                return root;
            }

            void Fail(int line, string message) { throw new FormatException(file + ":" + (line + 1) + ": " + message); }

            static List<string> Tokens(string text)
            {
                var tokens = new List<string>();
                int i = 0;
                while (i < text.Length)
                {
                    if (char.IsWhiteSpace(text[i])) { i++; continue; }
                    if (text[i] == '"')
                    {
                        int end = text.IndexOf('"', i + 1);
                        if (end < 0) end = text.Length;
                        tokens.Add(text.Substring(i + 1, end - i - 1));
                        i = end + 1;
                        continue;
                    }
                    int start = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i])) i++;
                    tokens.Add(text.Substring(start, i - start));
                }
                return tokens;
            }

            Transform Make(string path)
            {
                Transform t = root.transform;
                if (path == ".") return t;
                foreach (string part in path.Split('/'))
                {
                    if (part.Length == 0 || part == ".") continue;
                    Transform child = t.children.FirstOrDefault(c => c.owner.name == part);
                    if (child == null)
                    {
                        var go = new GameObject(part, true, false);
                        child = go.rectTransform;
                        child.parentTransform = t;
                        t.children.Add(child);
                    }
                    t = child;
                }
                return t;
            }

            Transform Lookup(string path) { return path == "." ? root.transform : root.transform.Find(path); }

            void AddComponent(int line, GameObject go, string name)
            {
                Type type = ComponentType(name);
                if (type == null) Fail(line, "no component type named " + name + " in the loaded assemblies");
                if (typeof(Transform).IsAssignableFrom(type)) return;
                Component c = (Component)Activator.CreateInstance(type, true);
                c.owner = go;
                go.components.Add(c);
            }

            void Assign(int line, string path, string target, string raw)
            {
                GameObject go = Lookup(path).owner;
                int dot = target.LastIndexOf('.');
                if (dot <= 0) Fail(line, "expected Component.member before '='");
                string typeName = target.Substring(0, dot), member = target.Substring(dot + 1);
                if (typeName == "GameObject" && member == "active") { go.m_IsActive = bool.Parse(raw); return; }
                Type type = ComponentType(typeName);
                if (type == null) Fail(line, "no component type named " + typeName);
                object component = go.GetComponent(type);
                if (component == null) Fail(line, typeName + " is not on " + path);
                FieldInfo field = null;
                PropertyInfo property = null;
                for (Type t = type; field == null && property == null && t != null; t = t.BaseType)
                {
                    field = t.GetField(member, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (field == null) property = t.GetProperty(member, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
                }
                if (field == null && (property == null || !property.CanWrite)) Fail(line, typeName + " has no field or settable property " + member);
                Type valueType = field != null ? field.FieldType : property.PropertyType;
                object value;
                try { value = Value(valueType, raw); }
                catch (Exception e) when (!(e is FormatException)) { throw new FormatException(file + ":" + (line + 1) + ": " + e.Message, e); }
                catch (FormatException e) { throw new FormatException(file + ":" + (line + 1) + ": " + e.Message, e); }
                if (field != null) field.SetValue(component, value);
                else property.SetValue(component, value);
            }

            object Value(Type type, string raw)
            {
                if (type == typeof(string)) return raw.Length >= 2 && raw[0] == '"' && raw[raw.Length - 1] == '"' ? raw.Substring(1, raw.Length - 2) : raw;
                List<string> tokens = Tokens(raw);
                if (type == typeof(Vector2)) return new Vector2(Float(tokens, 0), Float(tokens, 1));
                if (type == typeof(Vector3)) return new Vector3(Float(tokens, 0), Float(tokens, 1), tokens.Count > 2 ? Float(tokens, 2) : 0);
                if (type == typeof(Color)) return new Color(Float(tokens, 0), Float(tokens, 1), Float(tokens, 2), tokens.Count > 3 ? Float(tokens, 3) : 1);
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(type.GetElementType(), tokens.Count);
                    for (int i = 0; i < tokens.Count; i++) array.SetValue(Single(type.GetElementType(), tokens[i]), i);
                    return array;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (System.Collections.IList)Activator.CreateInstance(type);
                    foreach (string token in tokens) list.Add(Single(type.GetGenericArguments()[0], token));
                    return list;
                }
                if (tokens.Count != 1) throw new FormatException("expected one value for " + type.Name);
                return Single(type, tokens[0]);
            }

            static float Float(List<string> tokens, int i)
            {
                if (i >= tokens.Count) throw new FormatException("too few numbers");
                return float.Parse(tokens[i], CultureInfo.InvariantCulture);
            }

            object Single(Type type, string token)
            {
                if (token == "null") return null;
                if (type == typeof(string)) return token;
                if (type == typeof(bool)) return bool.Parse(token);
                if (type.IsEnum) return Enum.Parse(type, token);
                if (type.IsPrimitive) return Convert.ChangeType(token, type, CultureInfo.InvariantCulture);
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    Transform t = Lookup(token);
                    GameObject go = t != null ? t.owner : Load<GameObject>(token);
                    if (go == null) throw new FormatException("no object " + token + " in the layout and no prefab of that path");
                    if (type == typeof(GameObject)) return go;
                    Component c = go.GetComponent(type);
                    if (c == null) throw new FormatException(token + " has no " + type.Name);
                    return c;
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    Object asset = Load(token, type);
                    if (asset == null) throw new FormatException("no " + type.Name + " at Resources path " + token);
                    return asset;
                }
                throw new FormatException("cannot set a value of type " + type.Name + " from a layout");
            }
        }
    }
}
