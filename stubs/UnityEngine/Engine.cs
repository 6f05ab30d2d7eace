// Stands in for the Unity engine's own work (no Unity API here): the scene's objects, the script
// lifecycle messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, found by name as Unity
// does), the frame loop, coroutines, Invoke, Destroy at the end of the frame, Instantiate's copy
// and scene loading. StandIn drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int suspended;   // > 0 while a scene is built: Awake/OnEnable wait for the whole scene
        static string pendingScene;
        static bool inFrame;
        internal static double now;
        internal static int frameCount;

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
        }

        internal static void Check(Object o)
        {
            if (o.destroyed)
                throw new MissingReferenceException("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it.");
        }

        // ---- scene objects

        internal static void AddRoot(GameObject go) { roots.Add(go); }
        internal static int RootIndex(GameObject go) { return roots.IndexOf(go); }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!roots.Remove(go)) return;
            roots.Insert(Mathf.Clamp(index, 0, roots.Count), go);
        }

        /// <summary>Scene objects in hierarchy order (roots in order, each followed by its children).</summary>
        internal static List<GameObject> AllObjects(bool includeInactive)
        {
            var all = new List<GameObject>();
            foreach (GameObject root in roots.ToArray()) Collect(root.transform, includeInactive, all);
            return all;
        }

        static void Collect(Transform t, bool includeInactive, List<GameObject> all)
        {
            if (!includeInactive && !t.owner.activeInHierarchy) return;
            all.Add(t.owner);
            for (int i = 0; i < t.children.Count; i++) Collect(t.children[i], includeInactive, all);
        }

        internal static GameObject FindActive(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in AllObjects(false))
                    if (go.name == name) return go;
                return null;
            }
            bool fromRoot = name[0] == '/';
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            IEnumerable<GameObject> starts = fromRoot ? roots.ToArray() : AllObjects(false);
            foreach (GameObject go in starts)
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                Transform found = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                if (found != null && found.owner.activeInHierarchy) return found.owner;
            }
            return null;
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            Check(t);
            if (parent == t.parentTransform) return;
            if (parent != null && parent.IsChildOf(t)) { Debug.LogError("SetParent: a transform cannot be moved below itself"); return; }
            Vector3 position = t.position, scale = t.lossyScale;
            Quaternion rotation = t.rotation;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            else roots.Remove(t.owner);
            t.parentTransform = parent;
            if (parent != null) parent.children.Add(t);
            else if (!t.owner.isAsset) roots.Add(t.owner);
            if (worldPositionStays)
            {
                t.position = position;
                t.rotation = rotation;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                t.localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            Refresh(t.owner);
        }

        // ---- lifecycle messages

        static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            methods[key] = m;
            return m;
        }

        /// <summary>Calls the message if the component's class declares it; an exception is logged, as Unity does.</summary>
        static void Call(Component c, string message)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null) return;
            object result = Run(() => m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null));
            if (result is IEnumerator routine && message == "Start") StartCoroutine((MonoBehaviour)c, routine);
        }

        internal static object Run(Func<object> code)
        {
            try { return code(); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        internal static void Run(Action code)
        {
            try { code(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>
        /// After go or something above it changed (active, parent, components): Awake and OnEnable for
        /// the behaviours that are now active, OnDisable (and the end of coroutines) for the others.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (suspended > 0 || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.destroyed || b.destroyCalled) continue;
                if (go.activeInHierarchy && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
                bool on = go.activeInHierarchy && b.enabled && !b.destroyed;
                if (on && !b.enableCalled) { b.enableCalled = true; Call(b, "OnEnable"); }
                else if (!on && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
            }
            bool active = go.activeInHierarchy;
            if (!active) coroutines.RemoveAll(co => co.owner.owner == go);
            foreach (Transform child in go.rectTransform.children.ToArray())
                if (child.parentTransform == go.rectTransform) Refresh(child.owner);
        }

        // ---- frame loop

        internal static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("StandIn.Frame() called inside a frame");
            inFrame = true;
            try
            {
                // Time advances by the fixed StandIn.FrameTime on every frame, whatever the wall
                // clock does. In Unity, the step between frames varies.
                now += StandIn.FrameTime;
                frameCount++;
                var behaviours = new List<Behaviour>();
                foreach (GameObject go in AllObjects(false))
                    foreach (Component c in go.components)
                        if (c is Behaviour b) behaviours.Add(b);
                foreach (Behaviour b in behaviours)
                    if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
                // Only Start and Update are sent here. Unity also sends FixedUpdate and LateUpdate
                // each frame, and this loop never calls them.
                foreach (Behaviour b in behaviours)
                    if (b.started && b.isActiveAndEnabled) Call(b, "Update");
                StepCoroutines();
                StepInvokes();
                if (StandIn.TweenUpdate != null) StandIn.TweenUpdate(StandIn.FrameTime);
                EndOfFrame();
            }
            finally { inFrame = false; Input.down.Clear(); }
        }

        static void EndOfFrame()
        {
            foreach (var entry in pendingDestroys.ToArray())
            {
                if (entry.Value > now + 1e-6) continue;
                pendingDestroys.Remove(entry);
                DestroyNow(entry.Key);
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject root in roots.ToArray())
                    if (!root.keepOnLoad) DestroyNow(root);
                if (StandIn.SceneLoader == null) throw new InvalidOperationException("Scene '" + scene + "' loaded but StandIn.SceneLoader is not set");
                suspended++;
                try { StandIn.SceneLoader(scene); }
                finally { suspended--; }
                foreach (GameObject root in roots.ToArray()) Refresh(root);
            }
        }

        internal static void LoadScene(string name) { pendingScene = name; }

        // ---- destroy

        internal static void Destroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed."); return; }
            GameObject go = obj as GameObject ?? (obj as Component)?.owner;
            if (go == null || go.isAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, now + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform) { Destroy(obj, 0); return; }
            if (obj is Component c) { DestroyComponent(c); return; }
            GameObject go = obj as GameObject;
            if (go == null) { obj.destroyed = true; return; }
            var subtree = new List<GameObject>();
            Collect(go.transform, true, subtree);
            foreach (GameObject g in subtree)
                foreach (Component x in g.components.ToArray())
                    if (x is Behaviour b && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
            foreach (GameObject g in subtree)
                foreach (Component x in g.components.ToArray())
                    if (x is Behaviour b && b.awoken && !b.destroyCalled) { b.destroyCalled = true; Call(b, "OnDestroy"); }
            foreach (GameObject g in subtree)
            {
                foreach (Component x in g.components) x.destroyed = true;
                g.destroyed = true;
            }
            Transform t = go.rectTransform;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            else roots.Remove(go);
            coroutines.RemoveAll(co => co.owner.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
                if (b.awoken && !b.destroyCalled) { b.destroyCalled = true; Call(b, "OnDestroy"); }
            }
            c.destroyed = true;
            c.owner.components.Remove(c);
            coroutines.RemoveAll(co => co.owner == c);
            invokes.RemoveAll(i => i.owner == c);
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine, Coroutine handle)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner != owner) continue;
                if ((routine == null && handle == null) || co.root == routine || co == handle)
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object current = top.Current;
                co.waitTime = -1;
                co.waitFor = null;
                co.waitFrame = frameCount + 1;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                // Only WaitForSeconds, a Coroutine and a nested IEnumerator are told apart. Any
                // other yielded value, WaitForEndOfFrame included, resumes on the next frame,
                // whereas Unity resumes after WaitForEndOfFrame near the end of the same frame.
                if (current is WaitForSeconds w) co.waitTime = now + w.seconds;
                else if (current is Coroutine other) co.waitFor = other;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.owner.activeInHierarchy) { Finish(co); continue; }
                if (co.waitFor != null) { if (!co.waitFor.done) continue; }
                else if (co.waitTime >= 0) { if (now + 1e-6 < co.waitTime) continue; }
                else if (frameCount < co.waitFrame) continue;
                Step(co);
            }
        }

        // ---- Invoke

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = now + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(i => i.owner == owner && (method == null || i.method == method));
        }

        static void StepInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.due > now + 1e-6) continue;
                if (i.repeat > 0) i.due += i.repeat;
                else invokes.Remove(i);
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                MethodInfo m = FindMethod(i.owner.GetType(), i.method);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                Run(() => m.Invoke(i.owner, BindingFlags.DoNotWrapExceptions, null, null, null));
            }
        }

        // ---- SendMessage

        internal static bool SendMessage(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo found = null;
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (m.Name != methodName) continue;
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { found = m; break; }
                        if (ps.Length == 0) found = m;
                    }
                    if (found == null) continue;
                    object[] args = found.GetParameters().Length == 1 ? new[] { value } : null;
                    Run(() => found.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null));
                    received = true;
                    break;
                }
            }
            return received;
        }

        // ---- Instantiate: copies the tree, its components and their serialized fields

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.owner;
            if (source == null) throw new NotSupportedException("Instantiate: only GameObjects and components can be copied here");
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(source, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map, 0);
            Transform t = copy.rectTransform;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
                if (worldPositionStays) t.position = source.rectTransform.position;
            }
            else roots.Add(copy);
            Refresh(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(source.name, false, false);
            go.m_IsActive = source.activeSelf;
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? go.rectTransform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) { copy.owner = go; go.components.Add(copy); }
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.rectTransform.children)
            {
                GameObject childCopy = CopyTree(child.owner, map, pairs);
                childCopy.rectTransform.parentTransform = go.rectTransform;
                go.rectTransform.children.Add(childCopy.rectTransform);
            }
            return go;
        }

        /// <summary>Copies what Unity serializes: public and [SerializeField] fields of serializable types.</summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Serialized(f.FieldType)) continue;
                    object value = CopyValue(f.GetValue(source), map, depth);
                    if (value != null || !f.FieldType.IsValueType) f.SetValue(target, value);
                }
            }
        }

        internal static bool Serialized(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type) || typeof(Events.UnityEventBase).IsAssignableFrom(type)) return true;
            if (type.IsArray) return type.GetArrayRank() == 1 && Serialized(type.GetElementType());
            // A list of lists passes here. Unity does not serialize a collection nested directly
            // in another.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(type.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type == typeof(object)) return false;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            // Any struct outside the System namespaces passes here even without [Serializable].
            // Unity needs that attribute on a user-defined struct, apart from its own built-in
            // types such as Vector3.
            return type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            // A fresh, empty event is made, so listeners set in the inspector are lost as well.
            // Unity's Instantiate keeps those persistent listeners and drops only the ones added
            // at runtime.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType()); // runtime listeners are not copied
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth > 7) return null;
            object clone = Activator.CreateInstance(type, true);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }

        // ---- reset

        internal static void Reset()
        {
            // objects made while destroying (a singleton asked for in an OnDisable) go too
            for (int pass = 0; pass < 10 && roots.Count > 0; pass++)
                foreach (GameObject root in roots.ToArray()) Run(() => DestroyNow(root));
            roots.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingScene = null;
            Input.down.Clear();
            suspended = 0;
            now = 0;
            frameCount = 0;
        }
    }
}
