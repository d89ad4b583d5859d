// Stand-in for the Unity player itself: it hosts the game's objects and runs the frames, with simulated time
// (1/60 s a frame) and no drawing. It calls the lifecycle messages as Unity does (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause), runs coroutines and Invoke,
// destroys at the end of the frame, loads the scenes that the start registers, and hands blank placeholders
// to the serialized engine references that a scene would fill.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityPlayer
{
    public static class Player
    {
        const int FramesPerSecond = 60;
        internal const float FrameTime = 1f / FramesPerSecond;
        const float FixedStep = 0.02f;

        static List<GameObject> objects = new List<GameObject>();
        static List<Component> behaviours = new List<Component>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Object> toDestroy = new List<Object>();
        static List<GameObject> built;
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<string> sceneOrder = new List<string>();
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingAsync;
        static float fixedAccumulator;

        // time is counted in frames, so that long waits stay exact
        internal static int frame;
        static long realFrames;
        internal static float time { get { return (float)((double)frame / FramesPerSecond); } }
        internal static double realSeconds { get { return (double)realFrames / FramesPerSecond; } }
        internal static float realTime { get { return (float)realSeconds; } }
        internal static bool away;
        internal static float fixedTime;
        internal static bool escapeDown;

        /// <summary>The device clock when the program started (the device's clock then runs with simulated time).</summary>
        public static DateTime clockAtStart { get; private set; } = DateTime.Now;

        /// <summary>The name of the scene that is loaded now.</summary>
        public static string activeScene { get; private set; }

        /// <summary>Set by Application.Quit: the run ends.</summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>A fresh start of the program: every object is destroyed, and scenes, prefabs, timers and the
        /// listeners that the game gave the stand-ins are forgotten.</summary>
        public static void reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.tr.parentTr == null) destroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            timers.Clear();
            scenes.Clear();
            sceneOrder.Clear();
            prefabs.Clear();
            built = null;
            pendingScene = null;
            pendingAsync = null;
            activeScene = null;
            frame = 0;
            realFrames = 0;
            away = false;
            clockAtStart = DateTime.Now;
            fixedTime = 0;
            fixedAccumulator = 0;
            quitRequested = false;
            escapeDown = false;
            DG.Tweening.DOTween.clearAll();
            HedgehogTeam.EasyTouch.EasyTouch.reset();
            Commands.fingerDown = false;
            Application.online = true;
            AndroidInAppPurchaseManager.reset();
            foreach (Type t in typeof(Player).Assembly.GetTypes())
            {
                if (t.ContainsGenericParameters) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
                }
            }
        }

        // ---------------------------------------------------------------- scenes and prefabs

        /// <summary>Registers a scene: its build index is the order of registration.</summary>
        public static void addScene(string name, Action build)
        {
            scenes[name] = build;
            if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
        }

        internal static string sceneName(int buildIndex) { return sceneOrder[buildIndex]; }
        internal static int sceneIndex(string name) { return sceneOrder.IndexOf(name); }

        /// <summary>Registers a prefab for Resources.Load: the object leaves the scene and becomes an asset.</summary>
        public static GameObject addPrefab(string name, GameObject prefab)
        {
            makeAsset(prefab);
            prefabs[name] = prefab;
            return prefab;
        }

        /// <summary>Takes an object tree out of the scene: an asset gets no lifecycle and survives scene loads.</summary>
        public static GameObject makeAsset(GameObject root)
        {
            forTree(root, g => { g.asset = true; objects.Remove(g); });
            if (built != null) built.RemoveAll(g => g.asset);
            fillPlaceholders(root);
            return root;
        }

        internal static GameObject prefab(string name)
        {
            GameObject p;
            return prefabs.TryGetValue(name, out p) ? p : null;
        }

        /// <summary>Builds a scene now, as the first scene of the program.</summary>
        public static void loadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.keepOnLoad && go.tr.parentTr == null) destroyNow(go);
            }
            activeScene = name;
            built = new List<GameObject>();
            build();
            List<GameObject> created = built;
            built = null;
            foreach (GameObject go in created) fillComponents(go);
            foreach (GameObject go in created)
            {
                if (go.activeInHierarchy) awaken(go, false);
            }
        }

        internal static void requestScene(string name) { pendingScene = name; }

        internal static void requestAsync(AsyncOperation op) { pendingAsync = op; }

        // ---------------------------------------------------------------- the frame

        /// <summary>Runs one frame; the action, if given, runs where a touch or a button would (before the Updates).</summary>
        internal static void runFrame(Action during = null)
        {
            realFrames++;
            if (away) return;
            frame++;
            fixedAccumulator += FrameTime;
            while (fixedAccumulator >= FixedStep - 1e-6f)
            {
                fixedAccumulator -= FixedStep;
                fixedTime += FixedStep;
                forBehaviours(b => b.started, "FixedUpdate");
            }

            runStarts();
            HedgehogTeam.EasyTouch.EasyTouch.feed(Commands.fingerDown, Commands.fingerPos);
            if (during != null) guard(during);
            forBehaviours(b => b.started, "Update");
            resumeCoroutines(false);
            runTimers();
            DG.Tweening.DOTween.update(FrameTime);
            foreach (Animator a in behaviours.OfType<Animator>().ToArray()) a.tick(FrameTime);
            forBehaviours(b => b.started, "LateUpdate");
            resumeCoroutines(true);
            escapeDown = false;
            endOfFrame();
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        internal static void runSeconds(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !quitRequested; i++) runFrame();
        }

        /// <summary>Another app comes to the front (a link or a share opens): the game pauses, only real time runs on.</summary>
        internal static void leaveApp()
        {
            if (away) return;
            forBehaviours(b => b.awoken, "OnApplicationPause", true);
            away = true;
            Console.WriteLine("(the game goes to the background)");
        }

        /// <summary>The player touches the game again: it comes back to the front.</summary>
        internal static void returnToApp()
        {
            if (!away) return;
            away = false;
            Console.WriteLine("(the game is back in front)");
            forBehaviours(b => b.awoken, "OnApplicationPause", false);
        }

        /// <summary>What the player does when the program ends: OnApplicationPause(true) to every live behaviour.</summary>
        public static void applicationEnds()
        {
            forBehaviours(b => b.awoken, "OnApplicationPause", true);
        }

        static void endOfFrame()
        {
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in batch) destroyNow(o);
            }
            // An asynchronous load finishes at the end of the same frame in which activation is
            // allowed, and the scene is then built whole. Unity spreads an asynchronous load over
            // later frames.
            if (pendingAsync != null && pendingAsync.allowSceneActivation)
            {
                pendingScene = pendingAsync.sceneName;
                pendingAsync.isDone = true;
                pendingAsync = null;
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                loadScene(name);
            }
        }

        static void runStarts()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i] as MonoBehaviour;
                if (b == null || !b.awoken || b.started || !b.enabled || b.isDestroyed || !b.go.activeInHierarchy) continue;
                b.started = true;
                object result = send(b, "Start");
                IEnumerator routine = result as IEnumerator;
                if (routine != null) startCoroutine(b, routine);
            }
        }

        static void forBehaviours(Func<MonoBehaviour, bool> ready, string message, params object[] args)
        {
            foreach (Component c in behaviours.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || !ready(b) || !b.enabled || b.isDestroyed || !b.go.activeInHierarchy) continue;
                send(b, message, args);
            }
        }

        // ---------------------------------------------------------------- messages

        /// <summary>Calls a message by name at any access level, as Unity does; an exception is logged as Unity logs it.</summary>
        internal static object send(Component target, string message, params object[] args)
        {
            MethodInfo m = findMessage(target.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                logException(e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a message to every behaviour of the object that has it.</summary>
        internal static void sendMessage(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.isDestroyed) send(c, message, args);
            }
        }

        static MethodInfo findMessage(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (messages.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && (m.GetParameters().Length == argCount || m.GetParameters().Length == 0))
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            messages[key] = found;
            return found;
        }

        /// <summary>Prints an exception as the Unity console shows it, and the frame goes on.</summary>
        internal static void logException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string[] lines = (e.StackTrace ?? string.Empty).Split('\n')
                .Where(l => !l.Contains("System.Reflection") && !l.Contains("System.RuntimeMethodHandle") && !l.Contains("UnityPlayer.Player"))
                .Take(6).Select(l => l.TrimEnd()).ToArray();
            Console.WriteLine(e.GetType().Name + ": " + e.Message + (lines.Length > 0 ? "\n" + string.Join("\n", lines) : string.Empty));
        }

        internal static void guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                logException(e);
            }
        }

        // ---------------------------------------------------------------- objects

        internal static void register(GameObject go)
        {
            objects.Add(go);
            if (built != null) built.Add(go);
        }

        internal static Component addComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is Behaviour) behaviours.Add(c);
            if (!go.asset && built == null && go.activeInHierarchy && c is MonoBehaviour) wake((MonoBehaviour)c);
            return c;
        }

        static void awaken(GameObject go, bool recursive)
        {
            if (go.asset || go.isDestroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.isDestroyed && go.activeInHierarchy) wake(b);
            }
            if (!recursive) return;
            foreach (Transform child in go.tr.children.ToArray())
            {
                if (child.go.activeFlag) awaken(child.go, true);
            }
        }

        static void wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                send(b, "Awake");
            }
            if (!b.isDestroyed && b.go.activeInHierarchy) enable(b);
        }

        static void enable(MonoBehaviour b)
        {
            if (!b.enabled || b.onEnableCalled) return;
            b.onEnableCalled = true;
            send(b, "OnEnable");
        }

        static void disable(MonoBehaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            send(b, "OnDisable");
        }

        static void sleep(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Animator) ((Animator)c).rewind();
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null) continue;
                disable(b);
                stopAllCoroutines(b);
            }
            foreach (Transform child in go.tr.children.ToArray())
            {
                if (child.go.activeFlag) sleep(child.go);
            }
        }

        internal static void setActive(GameObject go, bool value)
        {
            if (go.activeFlag == value) return;
            bool was = go.activeInHierarchy;
            go.activeFlag = value;
            activityChanged(go, was);
        }

        internal static void activityChanged(GameObject go, bool was)
        {
            if (go.asset || built != null) return;
            bool now = go.activeInHierarchy;
            if (!was && now) awaken(go, true);
            else if (was && !now) sleep(go);
        }

        internal static void enabledChanged(Behaviour b)
        {
            MonoBehaviour m = b as MonoBehaviour;
            if (m == null)
            {
                if (b is Animator && !b.enabled) ((Animator)b).rewind();
                return;
            }
            if (!m.awoken || m.isDestroyed || !m.go.activeInHierarchy) return;
            if (m.enabled) enable(m);
            else disable(m);
        }

        internal static void destroy(Object obj)
        {
            if (Object.isNull(obj)) return;
            // Destroying an asset does nothing here and logs nothing. Unity also refuses to
            // destroy an asset with Destroy, but it logs an error saying that destroying assets is
            // not permitted.
            if (obj is GameObject && ((GameObject)obj).asset) return;
            if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        static void destroyNow(Object obj)
        {
            if (obj.isDestroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) sleep(go);
                if (go.tr.parentTr != null) go.tr.parentTr.children.Remove(go.tr);
                forTree(go, g =>
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) send(c, "OnDestroy");
                    }
                });
                forTree(go, markDestroyed);
                return;
            }
            Component comp = obj as Component;
            if (comp == null)
            {
                obj.isDestroyed = true;
                return;
            }
            MonoBehaviour b = comp as MonoBehaviour;
            if (b != null)
            {
                disable(b);
                stopAllCoroutines(b);
                if (b.awoken) send(b, "OnDestroy");
            }
            comp.isDestroyed = true;
            comp.go.components.Remove(comp);
            behaviours.Remove(comp);
        }

        static void markDestroyed(GameObject g)
        {
            g.isDestroyed = true;
            objects.Remove(g);
            foreach (Component c in g.components)
            {
                c.isDestroyed = true;
                behaviours.Remove(c);
            }
        }

        internal static void forTree(GameObject root, Action<GameObject> action)
        {
            action(root);
            foreach (Transform child in root.tr.children.ToArray()) forTree(child.go, action);
        }

        internal static void dontDestroyOnLoad(Object target)
        {
            root(target is Component ? ((Component)target).gameObject : (GameObject)target).keepOnLoad = true;
        }

        static GameObject root(GameObject go)
        {
            while (go.tr.parentTr != null) go = go.tr.parentTr.go;
            return go;
        }

        internal static GameObject find(string name)
        {
            // The name is matched whole. Unity's GameObject.Find also reads a name containing '/'
            // as a path down the hierarchy, which this stub does not.
            return objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal static GameObject[] findWithTag(string tag)
        {
            // A tag that was never defined gives an empty array here. Unity's
            // GameObject.FindGameObjectsWithTag throws a UnityException for an undefined tag.
            return objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        /// <summary>Every live object of the scenes, in the order they were made.</summary>
        public static IEnumerable<GameObject> allObjects() { return objects.ToArray(); }

        /// <summary>The active component of a type whose name is given, on an object of the scene (not kept across
        /// scenes): what a scene's button can be wired to.</summary>
        internal static Component findActive(string typeName)
        {
            return behaviours.FirstOrDefault(c => c.GetType().Name == typeName && !c.isDestroyed && c.go.activeInHierarchy
                && (!(c is Behaviour) || ((Behaviour)c).enabled) && !root(c.go).keepOnLoad);
        }

        // ---------------------------------------------------------------- instantiate

        internal static Object instantiate(Object original, bool place = false, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
        {
            if (Object.isNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (source == null) return original.shallowCopy();
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = cloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform)) copyFields(from, (Component)pair.Value, map);
            }
            if (place)
            {
                copy.tr.localPos = position;
                copy.tr.localEuler = rotation.euler;
            }
            if (built == null && copy.activeInHierarchy) awaken(copy, true);
            return original is Component ? (Object)map[original] : copy;
        }

        static GameObject cloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeFlag = source.activeFlag;
            Transform t = copy.tr;
            map[source.tr] = t;
            t.localPos = source.tr.localPos;
            t.localEuler = source.tr.localEuler;
            t.localScl = source.tr.localScl;
            ((RectTransform)t).size = ((RectTransform)source.tr).size;
            ((RectTransform)t).anchors = ((RectTransform)source.tr).anchors;
            ((RectTransform)t).pivot = ((RectTransform)source.tr).pivot;
            if (parent != null)
            {
                t.parentTr = parent;
                parent.children.Add(t);
            }
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                copy.components.Add(cc);
                if (cc is Behaviour) behaviours.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.tr.children) cloneTree(child.go, t, map);
            return copy;
        }

        static void copyFields(Component from, Component to, Dictionary<object, object> map)
        {
            bool engine = isEngineType(from.GetType());
            foreach (FieldInfo f in fields(from.GetType()))
            {
                if (f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(MonoBehaviour)) continue;
                if (!engine && !serialized(f)) continue;
                f.SetValue(to, copyValue(f.GetValue(from), map));
            }
            if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
        }

        /// <summary>
        /// The clone gets copies of a game behaviour's serialized delegate, dictionary and plain
        /// class fields, even where the class lacks [Serializable]. Unity's Instantiate serializes
        /// none of these, so in Unity the clone keeps whatever its own field initializers made.
        /// </summary>
        static object copyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate) return value;
            object mapped;
            if (map.TryGetValue(value, out mapped)) return mapped;
            if (value is Object) return value;
            Type type = value.GetType();
            if (type.IsValueType) return value;
            if (value is Array)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(copyValue(src.GetValue(i), map), i);
                return dst;
            }
            if (value is IList)
            {
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) dst.Add(copyValue(item, map));
                return dst;
            }
            if (value is IDictionary) return Activator.CreateInstance(type, value);
            object copy = ((Func<object>)Delegate.CreateDelegate(typeof(Func<object>), value, typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)))();
            map[value] = copy;
            foreach (FieldInfo f in fields(type)) f.SetValue(copy, copyValue(f.GetValue(value), map));
            return copy;
        }

        // ---------------------------------------------------------------- placeholders for serialized references

        static bool isEngineType(Type t) { return t.Assembly == typeof(Player).Assembly; }

        static bool serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        static IEnumerable<FieldInfo> fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
            }
        }

        /// <summary>Hands a blank placeholder to every null serialized engine reference of the game's behaviours in the tree.</summary>
        internal static void fillPlaceholders(GameObject root)
        {
            forTree(root, fillComponents);
        }

        static void fillComponents(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (!isEngineType(c.GetType())) fillObject(c, c, new HashSet<object>());
            }
        }

        static void fillObject(object owner, Component host, HashSet<object> seen)
        {
            if (!seen.Add(owner)) return;
            foreach (FieldInfo f in fields(owner.GetType()))
            {
                if (!serialized(f) || isEngineType(f.DeclaringType)) continue;
                object value = f.GetValue(owner);
                if (typeof(Object).IsAssignableFrom(f.FieldType) && isEngineType(f.FieldType))
                {
                    // A null serialized reference to an engine type gets a blank object here, or a
                    // new child object holding the component. In Unity such an unassigned
                    // reference stays null, and using it throws UnassignedReferenceException.
                    if (Object.isNull((Object)value)) f.SetValue(owner, placeholder(f.FieldType, f.Name, host));
                }
                else if (value is IList && !(value is Array && ((Array)value).Rank > 1))
                {
                    foreach (object item in (IList)value)
                    {
                        if (item != null && isSerializable(item.GetType())) fillObject(item, host, seen);
                    }
                }
                else if (value != null && isSerializable(value.GetType()))
                {
                    fillObject(value, host, seen);
                }
            }
        }

        static bool isSerializable(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !isEngineType(t) && t.Assembly != typeof(object).Assembly;
        }

        static Object placeholder(Type type, string name, Component host)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                Object blank = (Object)Activator.CreateInstance(type, true);
                blank.name = name;
                return blank;
            }
            bool asset = host.go.asset;
            GameObject child = new GameObject(name);
            child.tr.parentTr = host.transform;
            host.transform.children.Add(child.tr);
            if (asset) makeAsset(child);
            if (type == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(type)) return child.tr;
            return addComponent(child, type);
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            step(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        static void step(Coroutine co)
        {
            co.waitingFor = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    logException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    co.stack.Push((IEnumerator)y);
                    continue;
                }
                co.waitingFor = y;
                co.resumeFrame = frame + 1;
                if (y is WaitForSeconds) co.resumeTime = time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        static bool ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return time >= co.resumeTime - 1e-5f;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return frame >= co.resumeFrame;
        }

        static void resumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.isDestroyed || !co.owner.go.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (ready(co, endOfFrame)) step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void stopCoroutine(Coroutine co)
        {
            if (co != null) co.done = true;
        }

        internal static void stopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner) co.done = true;
            }
        }

        static List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();

        /// <summary>Runs an action after some seconds of game time (the stand-ins' replies come this way).</summary>
        internal static void after(float seconds, Action action)
        {
            timers.Add(new KeyValuePair<float, Action>(time + seconds, action));
        }

        internal static void invoke(MonoBehaviour owner, string method, float delay)
        {
            after(delay, () => { if (!owner.isDestroyed) send(owner, method); });
        }

        static void runTimers()
        {
            foreach (var timer in timers.ToArray())
            {
                if (timer.Key > time + 1e-5f) continue;
                timers.Remove(timer);
                guard(timer.Value);
            }
        }
    }
}
