// Stands in for Unity's runtime services and small components: Application, Time, Input, Screen,
// SystemInfo, Debug, PlayerPrefs, SceneManager, coroutine yield types, Camera, CanvasGroup,
// AudioSource, and the asset types Sprite, AudioClip and TextAsset. Settings come from StandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11, IPhonePlayer = 8 }

    public static class Application
    {
        public static string version { get { return StandIn.Version; } }
        public static string persistentDataPath { get { return StandIn.PersistentDataPath; } }

        /// <summary>The stand-in plays the Android build (the one with the Java bridge).</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>Saves PlayerPrefs and marks the player as quit (StandIn.HasQuit).</summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            StandIn.HasQuit = true;
        }

        /// <summary>Old name of SceneManager.LoadScene.</summary>
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
    }

    public enum KeyCode { Escape = 27 }

    /// <summary>Keys only: a key given to StandIn.Key is down for the next frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.now; } }
        /// <summary>
        /// Always the fixed StandIn.FrameTime step, whereas Unity reports the measured duration of
        /// the previous frame.
        /// </summary>
        public static float deltaTime { get { return StandIn.FrameTime; } }
    }

    /// <summary>A portrait phone screen (the game lays its pages out 1080 wide).</summary>
    public static class Screen
    {
        /// <summary>
        /// Both sizes are fixed here, whereas Unity reports the size of the current window or
        /// display.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return StandIn.DeviceId; } }
    }

    /// <summary>Writes to standard error; errors and exceptions also go to StandIn.Errors.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
            lock (StandIn.Errors) StandIn.Errors.Add(Convert.ToString(message));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
            lock (StandIn.Errors) StandIn.Errors.Add(exception.ToString());
        }
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> values;   // key -> [type, value]

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string[]> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string[]>();
                }
                return values;
            }
        }

        internal static void DropCache() { values = null; }

        static string Get(string key, string type)
        {
            string[] v;
            return Values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
        }

        static void Set(string key, string type, string value)
        {
            Values[key] = new[] { type, value };
            // Every Set writes the whole file at once, whereas Unity keeps changes in memory until
            // Save is called or the application quits.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, "float"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "string") ?? defaultValue; }
        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void Save()
        {
            if (values == null || Application.persistentDataPath == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal double waitTime = -1;
        internal int waitFrame;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true in this stub, so a coroutine that waits on the operation never waits;
        /// Unity's isDone stays false until the operation finishes.
        /// </summary>
        public bool isDone { get { return true; } }
    }

    public sealed class Camera : Behaviour { }

    public struct AnimatorStateInfo { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    /// <summary>Plays nothing: keeps the clip and the playing state the code sets and reads.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        bool playing;
        bool paused;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        /// <summary>True from Play until Stop or Pause (the placeholder clips have no length).</summary>
        public bool isPlaying { get { return playing && !paused && m_Clip != null; } }

        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }

        void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        void OnDisable() { Stop(); }
    }

    /// <summary>A placeholder image (any png/jpg under Resources), named after its file.</summary>
    public sealed class Sprite : Object
    {
        internal Sprite(string name) { this.name = name; }
    }

    /// <summary>A placeholder sound (any wav/mp3/ogg under Resources), named after its file.</summary>
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name) { this.name = name; }
    }

    public sealed class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public string text { get { return new StreamReader(new MemoryStream(data), true).ReadToEnd(); } }
        public override string ToString() { return text; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame: destroys every object not kept by DontDestroyOnLoad, then StandIn.SceneLoader(sceneName) builds the scene.</summary>
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}
