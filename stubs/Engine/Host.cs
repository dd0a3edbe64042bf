// Stand-in for the Unity engine (UnityEngine): the player loop, messages, coroutines, time, input,
// scenes and logging. The class Host is the stand-in's own: the host program (example/, tests/)
// registers scene builders, presses keys and runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The stand-in's own host-facing API: frames, keys, scenes and data assets.</summary>
    public static class Host
    {
        public const float FrameTime = 1f / 60f, FixedTime = 0.02f;
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int assetDepth;
        internal static bool loading, inFrame, endOfFramePhase;
        internal static int frame, fixedSteps;
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pendingScene;
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();

        /// <summary>Set by Application.Quit; the host's loop ends on it.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>Called after the frame's updates (Mirror's stand-in checks its SyncVars here).</summary>
        public static event Action AfterUpdate;

        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        /// <summary>Builds a prefab: objects made inside are assets, not in any scene, and get no messages.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            assetDepth++;
            try { return build(); } finally { assetDepth--; }
        }

        /// <summary>A data asset built in code, loaded as Unity loads one: no null lists, then Awake and OnEnable.</summary>
        public static T LoadAsset<T>(T asset) where T : ScriptableObject
        {
            Serialized.FillLists(asset);
            Send(asset, "Awake");
            Send(asset, "OnEnable");
            return asset;
        }

        /// <summary>Destroys every object and forgets the scene: a fresh start for the next test.</summary>
        public static void Reset()
        {
            foreach (GameObject go in live.ToList()) if (go.transform.parent == null) DestroyNow(go);
            live.Clear();
            destroyQueue.Clear();
            builders.Clear();
            pendingScene = null;
            held.Clear(); pressed.Clear(); down.Clear(); releaseAfterFrame.Clear();
            QuitRequested = false;
            frame = fixedSteps = 0;
            SceneManager.activeScene = default;
            Time.time = 0;
        }

        public static void Press(KeyCode key)
        {
            pressed.Add(key);
            releaseAfterFrame.Add(key);
        }
        public static void Hold(KeyCode key) { pressed.Add(key); releaseAfterFrame.Remove(key); }
        public static void Release(KeyCode key) => held.Remove(key);

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            inFrame = true;
            frame++;
            down.Clear();
            foreach (KeyCode k in pressed) { down.Add(k); held.Add(k); }
            pressed.Clear();
            Time.unscaledDeltaTime = FrameTime;
            Time.time = frame * FrameTime;

            foreach (Component c in Behaviours()) if (!c.started && Runs(c)) { c.started = true; StartOf(c); }

            // Each frame adds exactly 1/60 s however long it really took, unlike Unity, which
            // measures deltaTime from real time. With 0.02 s fixed steps, this runs five
            // FixedUpdate passes every six frames: none on frame 1 (6 > 5), one on frame 2 (6 <=
            // 10, then 12 > 10), and the sixth step on frame 6 (30 <= 30).
            while (6 * (fixedSteps + 1) <= 5 * frame)
            {
                fixedSteps++;
                // Time.time keeps the frame's value during FixedUpdate here, while Unity returns
                // fixedTime there.
                Time.deltaTime = FixedTime;
                foreach (Component c in Behaviours()) if (Runs(c)) Send(c, "FixedUpdate");
                Physics.Step(FixedTime);
            }
            Time.deltaTime = FrameTime;
            foreach (Component c in Behaviours()) if (Runs(c)) Send(c, "Update");
            foreach (MonoBehaviour m in Behaviours().OfType<MonoBehaviour>())
                foreach (Coroutine co in m.coroutines.ToList()) if (!co.done && co.Ready(false)) co.Step();
            foreach (Component c in Behaviours()) if (Runs(c)) Send(c, "LateUpdate");
            AfterUpdate?.Invoke();
            endOfFramePhase = true;
            foreach (MonoBehaviour m in Behaviours().OfType<MonoBehaviour>())
                foreach (Coroutine co in m.coroutines.ToList()) if (!co.done && co.Ready(true)) co.Step();
            endOfFramePhase = false;
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            foreach (KeyCode k in releaseAfterFrame) held.Remove(k);
            releaseAfterFrame.Clear();
            inFrame = false;
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
        }

        internal static bool GetKey(KeyCode k) => held.Contains(k);

        /// <summary>Components of a type on every live object, active or not.</summary>
        public static List<T> AllLive<T>() => live.Where(go => !go.destroyed).SelectMany(go => go.components.OfType<T>()).ToList();

        static List<Component> Behaviours()
        {
            var list = new List<Component>();
            foreach (GameObject go in live.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToList()) if (c is Behaviour && c.awoken) list.Add(c);
            return list;
        }

        static bool Runs(Component c) => !c.destroyed && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy;

        static void StartOf(Component c)
        {
            MethodInfo m = Method(c.GetType(), "Start");
            if (m == null) return;
            object result = Call(c, m);
            if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
        }

        internal static void LoadScene(string name)
        {
            // Outside a frame the scene is built at once, unlike Unity, where
            // SceneManager.LoadScene never completes before the next frame.
            if (inFrame) pendingScene = name; else LoadNow(name);
        }

        static void LoadNow(string name)
        {
            if (!builders.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            foreach (GameObject go in live.ToList()) if (!go.destroyed && go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
            SceneManager.activeScene = new Scene { name = name };
            int first = live.Count;
            loading = true;
            try { build(); } finally { loading = false; }
            foreach (GameObject go in live.Skip(first).ToList())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToList()) WakeOne(c);
            SceneManager.RaiseLoaded(SceneManager.activeScene);
        }

        /// <summary>Awake and OnEnable for the active components of a newly active hierarchy.</summary>
        internal static void Wake(GameObject go)
        {
            if (go.isAsset || loading || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList()) WakeOne(c);
            foreach (Transform child in go.transform) Wake(child.gameObject);
        }

        internal static void WakeOne(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (!(c is Behaviour b) || b.enabled) Enable(c);
        }

        internal static void Enable(Component c)
        {
            if (c.enabledCalled) return;
            c.enabledCalled = true;
            Send(c, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Send(c, "OnDisable");
        }

        /// <summary>A deactivated object's behaviours are disabled and their coroutines end, as in Unity.</summary>
        internal static void Sleep(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                Disable(c);
                if (c is MonoBehaviour m) m.StopAllCoroutines();
            }
            foreach (Transform child in go.transform) Sleep(child.gameObject);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) if (!(c is Transform)) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                live.Remove(go);
                go.destroyed = go.transform.destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                Disable(c);
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        /// <summary>OnApplicationQuit for every live component, as Unity sends it when the player quits.</summary>
        public static void Quit()
        {
            foreach (GameObject go in live.ToList()) foreach (Component c in go.components.ToList()) Send(c, "OnApplicationQuit");
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        internal static void Send(Object target, string message)
        {
            MethodInfo m = Method(target.GetType(), message);
            if (m != null && m.GetParameters().Length == 0) Call(target, m);
        }

        static object Call(Object target, MethodInfo m)
        {
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly string methodName;
        internal bool done;
        object waitingOn;
        float resumeAt;
        int readyFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (owner.destroyed) { Stop(); return false; }
            if (waitingOn is WaitForEndOfFrame) return endOfFrame && readyFrame <= Host.frame;
            if (endOfFrame) return false;
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeAt - 1e-4f;
                case WaitUntil w: return w.predicate();
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.done;
                default: return readyFrame <= Host.frame;
            }
        }

        internal void Step()
        {
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator e = stack.Peek();
                    if (!e.MoveNext()) { stack.Pop(); continue; }
                    object y = e.Current;
                    if (y is IEnumerator nested) { stack.Push(nested); continue; }
                    waitingOn = y;
                    if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                    readyFrame = Host.frame + (y is WaitForEndOfFrame && !Host.endOfFramePhase ? 0 : 1);
                    return;
                }
            }
            catch (Exception ex) { Debug.LogException(ex); }
            Stop();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = Host.FrameTime;
        public static float unscaledDeltaTime { get; internal set; } = Host.FrameTime;
        public static float fixedDeltaTime => Host.FixedTime;
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Space, Escape, Return, LeftShift, UpArrow, DownArrow, LeftArrow, RightArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.down.Contains(key);
        /// <summary>
        /// A name with no KeyCode member here throws from Enum.Parse, and a digit name such as "1"
        /// parses as the member with that number (A), while Unity reads "1" as the top-row 1 key.
        /// </summary>
        public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
        public static bool GetKey(KeyCode key) => Host.GetKey(key);
        public static bool GetKey(string name) => GetKey(Key(name));

        /// <summary>Key names as Unity writes them: "t", "space", "left shift", "escape", "f12".</summary>
        public static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name.Replace(" ", ""), true);

        /// <summary>
        /// Any axis name other than "Horizontal" reads the vertical keys here, while Unity throws
        /// ArgumentException for an axis that is not set up; mouse axes give no input.
        /// </summary>
        public static float GetAxisRaw(string axis)
        {
            bool h = axis == "Horizontal";
            float v = 0;
            if (GetKey(h ? KeyCode.D : KeyCode.W) || GetKey(h ? KeyCode.RightArrow : KeyCode.UpArrow)) v += 1;
            if (GetKey(h ? KeyCode.A : KeyCode.S) || GetKey(h ? KeyCode.LeftArrow : KeyCode.DownArrow)) v -= 1;
            return v;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// Setting these only stores the value; unlike Unity, no cursor is hidden or locked.
        /// </summary>
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Error: " + e);
    }

    public static class Application
    {
        static string dataPath;
        /// <summary>The host may set it; by default a folder in the user's local data.</summary>
        public static string persistentDataPath
        {
            get => dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PartyGame");
            set { dataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Reload(); }
        }
        /// <summary>
        /// Only raises the flag: OnApplicationQuit is sent when the host calls Host.Quit, whereas
        /// in a Unity player quitting sends it.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        /// <summary>
        /// The upper bound is never returned here, while Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static Scene activeScene;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => activeScene;
        /// <summary>As in Unity, a load asked for during a frame happens when the frame ends.</summary>
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
    }
}

namespace UnityEngine.Rendering { internal static class Placeholder { } }
namespace UnityEngine.PlayerLoop { internal static class Placeholder { } }
