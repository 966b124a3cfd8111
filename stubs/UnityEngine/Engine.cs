// Stand-in for the Unity engine's runtime: the frame loop (pending Starts, fixed steps with their
// collision messages, Update, coroutines, animators, then destroys and scene loads), the messages
// sent by name to behaviours, Instantiate's deep copy, and scene loading. No engine runs here, so
// the player (and the tests) drive it: Engine.Start, Engine.Step, Engine.Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static List<Action> later = new List<Action>();
        private static List<Component> deferred;
        private static string sceneToLoad;
        private static float fixedAccumulator;

        /// <summary>Raised when the engine is reset, so the stand-ins clear their static state.</summary>
        internal static event Action Resetting;

        public static int frameCount { get; private set; }
        public static bool quitRequested { get; internal set; }
        public static string currentScene { get; private set; }

        /// <summary>Registers the builder of a scene: it creates the scene's objects.</summary>
        public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }

        /// <summary>Ends every object and clears the engine's and the stand-ins' state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            later = new List<Action>();
            deferred = null;
            sceneToLoad = null;
            currentScene = null;
            frameCount = 0;
            fixedAccumulator = 0;
            quitRequested = false;
            Debug.exceptionCount = 0;
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            if (Resetting != null) Resetting();
        }

        /// <summary>Starts the game as the engine would: runtime-initialize methods, then the first scene.</summary>
        public static void Start(string firstScene)
        {
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            LoadSceneNow(firstScene);
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        private static void RunInitializers(RuntimeInitializeLoadType type)
        {
            string stubs = typeof(Engine).Assembly.GetName().Name;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || !asm.GetReferencedAssemblies().Any(r => r.Name == stubs)) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && attr.loadType == type) m.Invoke(null, null);
                    }
                }
            }
        }

        /// <summary>Runs the action at the start of the next frame (the outside services' callbacks).</summary>
        public static void Later(Action action) { later.Add(action); }

        /// <summary>Runs frames of 1/60 s for that many seconds of real time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !quitRequested; i++) Step();
        }

        /// <summary>One frame.</summary>
        public static void Step()
        {
            frameCount++;
            Time.BeginFrame(FrameTime);

            List<Action> now = later;
            later = new List<Action>();
            foreach (Action a in now) a();

            RunStarts();

            if (Time.timeScale > 0)
            {
                fixedAccumulator += FrameTime * Time.timeScale;
                while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    foreach (MonoBehaviour b in Running()) Send(b, "FixedUpdate");
                    Physics2D.Simulate();
                    Time.inFixedStep = false;
                    RunStarts();
                }
            }

            foreach (MonoBehaviour b in Running()) Send(b, "Update");
            StepCoroutines();
            foreach (Animator a in LiveComponents<Animator>().ToList())
            {
                if (a.isActiveAndEnabled) a.Advance(Time.deltaTime);
            }
            EndOfFrame();
            Input.EndFrame();
        }

        private static IEnumerable<MonoBehaviour> Running()
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled) yield return b;
            }
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in behaviours.ToList())
                {
                    if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        any = true;
                        Send(b, "Start");
                    }
                }
            }
        }

        // ---- messages ----

        private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        /// <summary>The most derived method of that name on the behaviour's class, private ones too.</summary>
        private static MethodInfo FindMessage(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (messageCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            messageCache[key] = found;
            return found;
        }

        internal static void Send(MonoBehaviour b, string message, object arg = null)
        {
            MethodInfo m = FindMessage(b.GetType(), message);
            if (m == null) return;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                object result = m.Invoke(b, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Sends a message to every active behaviour on the object, as SendMessage does.</summary>
        public static void SendMessage(GameObject go, string message, object arg = null)
        {
            // Disabled behaviours are skipped, and a message no method takes is dropped silently;
            // Unity's SendMessage also calls disabled behaviours on an active object and, by
            // default, logs an error when there is no receiver.
            foreach (Component c in go.components.ToList())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.destroyed && b.isActiveAndEnabled) Send(b, message, arg);
            }
        }

        // ---- objects ----

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(o => !o.destroyed).ToList();
        }

        internal static IEnumerable<T> LiveComponents<T>() where T : Component
        {
            foreach (GameObject go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList())
                {
                    if (c is T && !c.destroyed) yield return (T)c;
                }
            }
        }

        /// <summary>Every live object, for the player's and the tests' look at a scene.</summary>
        public static IEnumerable<GameObject> AllObjects() { return LiveObjects(); }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null) return;
            behaviours.Add(b);
            if (deferred != null) { deferred.Add(b); return; }
            if (c.gameObject.activeInHierarchy) Wake(b);
        }

        private static void Wake(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                b.gameObject.activated = true;
                Send(b, "Awake");
            }
            if (!b.enableSent && b.enabled && b.gameObject.activeInHierarchy)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Enabled(Behaviour c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.gameObject.activeInHierarchy && deferred == null) { b.enableSent = false; Wake(b); }
        }

        /// <summary>Awake and OnEnable for every behaviour under an object that has just become active.</summary>
        internal static void Activate(GameObject go)
        {
            if (deferred != null || !go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>()) Wake(b);
        }

        /// <summary>An object that goes inactive gets OnEnable again when it comes back.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true)) b.enableSent = false;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> previous = deferred;
            deferred = new List<Component>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            List<Component> toWake = deferred;
            deferred = previous;
            if (previous != null) previous.AddRange(toWake);
            else if (copy.activeInHierarchy)
            {
                foreach (Component c in toWake)
                {
                    MonoBehaviour b = (MonoBehaviour)c;
                    if (b.gameObject.activeInHierarchy) Wake(b);
                }
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (!source.activeSelf) copy.SetActive(false);
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
                if (c is MonoBehaviour)
                {
                    ((Behaviour)n).enabled = ((Behaviour)c).enabled;
                    ComponentAdded(n);
                }
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(ct, false);
            }
            return copy;
        }

        private static readonly Type[] baseTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        /// <summary>The engine's components copy all their data; the game's copy their public and [SerializeField] fields.</summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != null && !baseTypes.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || (!engineType && !serialized)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
            Behaviour bf = from as Behaviour;
            if (bf != null) ((Behaviour)to).enabled = bf.enabled;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // Any other value, such as a Dictionary or an instance of a [Serializable] class, ends
            // up shared by reference between original and clone; Unity's Instantiate gives the
            // clone its own copy of a serializable class, and leaves fields of types it does not
            // serialize, such as Dictionary, at the clone's initial values.
            return value;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        private static void Advance(Coroutine c)
        {
            c.steppedFrame = frameCount;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                object current = top.Current;
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null) { c.waitSeconds = wait.seconds; return; }
                IEnumerator nested = current as IEnumerator;
                if (nested != null) { c.stack.Push(nested); continue; }
                Coroutine other = current as Coroutine;
                if (other != null) { c.waitFor = other; return; }
                // Any other yielded value, null included, resumes on the next frame's coroutine
                // step after Update; a WaitForFixedUpdate or WaitForEndOfFrame is treated the same
                // way here, whereas Unity resumes those after the next fixed step and at the end
                // of the frame.
                return;
            }
            c.done = true;
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.steppedFrame == frameCount) continue;
                if (c.waitFor != null)
                {
                    if (!c.waitFor.done) continue;
                    c.waitFor = null;
                }
                if (c.waitSeconds > 0)
                {
                    c.waitSeconds -= Time.deltaTime;
                    if (c.waitSeconds > 1e-5f) continue;
                    c.waitSeconds = 0;
                }
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, t));
        }

        private static void EndOfFrame()
        {
            List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                KeyValuePair<Object, float> p = pendingDestroys[i];
                float left = p.Value - Time.deltaTime;
                if (p.Value <= 0 || left <= 1e-5f) due.Add(p);
                else pendingDestroys[i] = new KeyValuePair<Object, float>(p.Key, left);
            }
            pendingDestroys.RemoveAll(p => due.Contains(p));
            foreach (KeyValuePair<Object, float> p in due)
            {
                GameObject go = p.Key as GameObject;
                if (go != null) DestroyNow(go);
                else if (!p.Key.destroyed) DestroyComponent((Component)p.Key);
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);

            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadSceneNow(name);
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            // As in DestroyNow, only OnDestroy is sent; Unity sends OnDisable first when the
            // behaviour is enabled on an active object.
            if (b != null && b.awoken) Send(b, "OnDestroy");
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            // Only OnDestroy is sent, children first, before everything is marked destroyed; Unity
            // also sends OnDisable beforehand to each behaviour that is enabled on an active
            // object.
            foreach (Component c in go.components.ToList())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.awoken && !b.destroyed) Send(b, "OnDestroy");
            }
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
            go.transform.Detach();
        }

        // ---- scenes ----

        internal static void RequestScene(string name) { sceneToLoad = name; }

        private static void LoadSceneNow(string name)
        {
            Action builder;
            if (!sceneBuilders.TryGetValue(name, out builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToList())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null) && !go.keepOnLoad) DestroyNow(go);
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            currentScene = name;
            List<Component> list = new List<Component>();
            deferred = list;
            try { builder(); }
            finally { deferred = null; }
            foreach (Component c in list)
            {
                MonoBehaviour b = (MonoBehaviour)c;
                if (!b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
            }
            Debug.Log("[Engine] scene '" + name + "' loaded");
        }
    }
}
