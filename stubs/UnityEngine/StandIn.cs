// NOT a Unity API: the control surface of this Unity stand-in, for the host (host/) and the tests.
// Settings (what Unity's player would know), the frame loop, the scene's roots, input as Unity's
// EventSystem delivers it, keys, the screen as text, and the Android bridge's side.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>The Resources folder (src/Assets/Resources).</summary>
        public static string ResourcesPath;

        /// <summary>Application.persistentDataPath (PlayerPrefs.json is kept there).</summary>
        public static string PersistentDataPath;

        /// <summary>Application.version.</summary>
        public static string Version = "1.0";

        /// <summary>SystemInfo.deviceUniqueIdentifier.</summary>
        public static string DeviceId = "standin-device";

        /// <summary>The fixed time step of Frame() (Time.deltaTime).</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Reset() seeds UnityEngine.Random with it.</summary>
        public static int RandomSeed = 1;

        /// <summary>
        /// Called when the code loads a scene (SceneManager.LoadScene / Application.LoadLevel), at the
        /// end of that frame, after the objects not kept by DontDestroyOnLoad are destroyed: creates
        /// the scene's root objects. Their Awake/OnEnable run when it returns.
        /// </summary>
        public static Action<string> SceneLoader;

        /// <summary>Set by the DOTween replacement: runs its tweens by the given time each frame.</summary>
        public static Action<float> TweenUpdate;

        /// <summary>Set by the DOTween replacement: Reset() calls it to drop every tween.</summary>
        public static Action TweenReset;

        /// <summary>Every Call made on the Android bridge, as "method(arg, ...)".</summary>
        public static readonly List<string> AndroidCalls = new List<string>();

        /// <summary>Debug.LogError messages and the exceptions that game code threw into the engine (logged, as Unity does).</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Application.Quit() was called.</summary>
        public static bool HasQuit;

        /// <summary>
        /// Destroys every object (DontDestroyOnLoad ones too, with OnDisable/OnDestroy), drops pending
        /// destroys, coroutines, invokes, tweens and a pending scene load, sets time to 0, reseeds
        /// Random, and forgets the loaded resources, the PlayerPrefs cache, AndroidCalls and Errors.
        /// Settings stay.
        /// </summary>
        public static void Reset()
        {
            Engine.Reset();
            if (TweenReset != null) TweenReset();
            Resources.Reset();
            PlayerPrefs.DropCache();
            Random.InitState(RandomSeed);
            lock (AndroidCalls) AndroidCalls.Clear();
            lock (Errors) Errors.Clear();
            HasQuit = false;
        }

        /// <summary>
        /// One frame: Time advances by FrameTime; Start for behaviours not started yet, Update on every
        /// enabled behaviour of an active object, coroutines, Invoke/InvokeRepeating, tweens; then the
        /// destroys that are due and a pending scene load. No real time passes.
        /// </summary>
        public static void Frame() { Engine.Frame(); }

        /// <summary>The scene's root objects (DontDestroyOnLoad ones included), in order.</summary>
        public static IReadOnlyList<GameObject> Roots { get { return Engine.roots.ToArray(); } }

        /// <summary>The active object at a full path from a root ("Canvas/container/btn"), or null.</summary>
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in Engine.roots.ToArray())
            {
                if (root.name != parts[0] || !root.activeInHierarchy) continue;
                Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        static GameObject Require(string what, string path)
        {
            GameObject go = Find(path);
            if (go == null) throw new InvalidOperationException(what + ": no active object at " + path);
            return go;
        }

        /// <summary>
        /// A tap (press and release) on the active object at path, delivered as Unity's EventSystem
        /// does: pointer enter/down/up/click handlers of it or its nearest ancestor that has them
        /// (Button.onClick, Toggle, EventTrigger...). Throws if there is no active object at path.
        /// Returns whether a handler took it. What the handlers destroy goes at the end of the next Frame().
        /// </summary>
        public static bool Tap(string path) { return Tap(Require("Tap", path)); }

        public static bool Tap(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) throw new InvalidOperationException("Tap: the object is not active");
            if (!Pointer.Reachable(go)) return false;
            return Pointer.Tap(go);
        }

        /// <summary>A key pressed for one frame: Input.GetKeyDown(key) holds during the next Frame().</summary>
        public static void Key(KeyCode key) { Input.down.Add(key); }

        /// <summary>
        /// A drag from the object at path by (dx, dy) in one move: begin drag, drag and end drag
        /// handlers (of it or its nearest ancestor with a drag handler) with PointerEventData delta
        /// and position; released over the object at dropPath (its drop handler), or over nothing.
        /// </summary>
        public static bool Drag(string path, float dx, float dy, string dropPath = null)
        {
            GameObject go = Require("Drag", path);
            GameObject drop = dropPath == null ? null : Require("Drag", dropPath);
            if (!Pointer.Reachable(go)) return false;
            return Pointer.Drag(go, dx, dy, drop);
        }

        /// <summary>Types text into the InputField at path: its text (raising onValueChanged), then onEndEdit.</summary>
        public static void Type(string path, string text)
        {
            InputField field = Require("Type", path).GetComponent<InputField>();
            if (field == null || !field.isActiveAndEnabled) throw new InvalidOperationException("Type: no enabled InputField at " + path);
            if (!field.IsInteractable()) throw new InvalidOperationException("Type: the InputField at " + path + " is not interactable");
            field.Type(text);
        }

        /// <summary>
        /// The active screen as text, in hierarchy order: "path: text" for each active Text that shows
        /// something, "[tap] path" for each object a tap would reach (an interactable Button or Toggle,
        /// or a script's pointer handler), "[drag] path" for a script's drag handler, and
        /// "[input] path = text" for each InputField.
        /// </summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject go in Engine.AllObjects(false))
            {
                string path = PathOf(go);
                InputField input = go.GetComponent<InputField>();
                if (input != null && input.isActiveAndEnabled) { sb.Append("[input] ").Append(path).Append(" = ").Append(input.text).Append('\n'); continue; }
                Text text = go.GetComponent<Text>();
                if (text != null && text.isActiveAndEnabled && text.text.Length > 0) sb.Append(path).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
                if (Tappable(go)) sb.Append("[tap] ").Append(path).Append('\n');
                if (Pointer.Draggable(go)) sb.Append("[drag] ").Append(path).Append('\n');
            }
            return sb.ToString();
        }

        static bool Tappable(GameObject go)
        {
            if (!Pointer.Reachable(go)) return false;
            foreach (Component c in go.components)
            {
                if (!(c is Behaviour b) || !b.isActiveAndEnabled) continue;
                if (c is Button || c is Toggle) { if (((Selectable)c).IsInteractable()) return true; }
                else if (!(c is Selectable) && (c is IPointerClickHandler || c is IPointerDownHandler || c is IPointerUpHandler)) return true;
            }
            return false;
        }

        /// <summary>The full path of an object from its root.</summary>
        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.rectTransform.parentTransform; t != null; t = t.parentTransform) path = t.owner.name + "/" + path;
            return path;
        }

        /// <summary>
        /// What UnitySendMessage does (an Android plugin calling back into the game): calls method
        /// with arg on the scripts of the active object named objectName. Throws if there is none.
        /// </summary>
        public static void SendMessage(string objectName, string method, string arg)
        {
            GameObject go = GameObject.Find(objectName);
            if (go == null) throw new InvalidOperationException("SendMessage: object " + objectName + " not found");
            go.SendMessage(method, arg);
        }
    }
}
