// Stand-in for the engine's player loop (not the engine): the host part that the start and the tests drive,
// plus Time, Debug and the coroutine yield types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Each Frame advances time by exactly this step, unlike Unity, where deltaTime is the
        /// measured length of the last frame.
        /// </summary>
        public const float FrameStep = 1f / 60f;

        public static RuntimePlatform Platform;
        public static NetworkReachability Reachability;
        public static int ScreenWidth;
        public static int ScreenHeight;
        public static string ResourcesFolder;
        public static bool LogToConsole = true;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<int> LoadedScenes = new List<int>();
        public static readonly List<string> Errors = new List<string>();

        internal static readonly List<Transform> s_Roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeTimer> s_Invokes = new List<InvokeTimer>();
        internal static double s_Time, s_UnscaledTime, s_Realtime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime, s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        private static double s_FixedAccumulator;
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal sealed record InvokeTimer(MonoBehaviour Owner, string Method, double Due);

        static EngineHost() => ApplySettings();

        private static void ApplySettings()
        {
            Platform = Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
            Reachability = string.Equals(Environment.GetEnvironmentVariable("UNITY_INTERNET"), "none", StringComparison.OrdinalIgnoreCase)
                ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            string[] size = (Environment.GetEnvironmentVariable("UNITY_SCREEN") ?? string.Empty).Split('x');
            if (!(size.Length == 2 && int.TryParse(size[0], out ScreenWidth) && int.TryParse(size[1], out ScreenHeight)))
            {
                (ScreenWidth, ScreenHeight) = (1080, 1920);
            }
            string resources = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
            ResourcesFolder = string.IsNullOrEmpty(resources) ? "Resources" : resources;
        }

        // Every live GameObject: each root in order, followed by its descendants depth-first.
        public static IEnumerable<GameObject> AllObjects
        {
            get
            {
                var list = new List<GameObject>();
                s_Roots.ForEach(root => AddTree(root, list));
                return list;
            }
        }

        private static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            t.m_Children.ForEach(child => AddTree(child, list));
        }

        public static void Reset()
        {
            foreach (GameObject go in AllObjects)
            {
                MarkDestroyed(go);
            }
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.ForEach(co => co.m_Done = true);
            s_Coroutines.Clear();
            s_Invokes.Clear();
            PlayerPrefs.DeleteAll();
            s_Time = s_UnscaledTime = s_Realtime = s_FixedAccumulator = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_FrameCount = 0;
            ApplySettings();
            OpenedUrls.Clear();
            LoadedScenes.Clear();
            Errors.Clear();
            Random.InitState(0);
            DG.Tweening.DOTween.ResetState();
            Archon.SwissArmyLib.Coroutines.BetterCoroutines.ResetState();
            NativeToolkit.ResetState();
            LocalNotification.ResetState();
            Facebook.Unity.FB.ResetState();
            StoreServices.IapStore.ResetState();
            StoreServices.RemoteConfig.ResetState();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            s_FrameCount++;
            // (1) Awake then OnEnable, in creation order, for behaviours in an active hierarchy (the list may grow meanwhile).
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                // Awake and OnEnable of a new behaviour wait for this step of the next Frame,
                // unlike Unity, which calls them as soon as the component is created on an active
                // object.
                MonoBehaviour mb = s_Behaviours[i];
                mb.m_Seen = true;
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    Awaken(mb);
                }
            }
            // (2) Start.
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (!mb.m_Destroyed && mb.m_EnableSent && !mb.m_Started)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            }
            // (3) Time, then the fixed steps.
            s_UnscaledDeltaTime = FrameStep;
            s_DeltaTime = FrameStep * s_TimeScale;
            s_Time += s_DeltaTime;
            s_UnscaledTime += FrameStep;
            // Real time also moves by the fixed step each frame, not by the wall clock, unlike
            // Unity's realtimeSinceStartup.
            s_Realtime += FrameStep;
            s_FixedAccumulator += s_DeltaTime;
            while (s_FixedDeltaTime > 0f && s_FixedAccumulator >= s_FixedDeltaTime)
            {
                s_FixedAccumulator -= s_FixedDeltaTime;
                s_InFixedStep = true;
                SendToRunning("FixedUpdate");
                s_InFixedStep = false;
            }
            // (4) Update.
            SendToRunning("Update");
            // (5) Coroutines started before this frame's pass.
            int count = s_Coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                if (!s_Coroutines[i].m_Done && IsReady(s_Coroutines[i]))
                {
                    Step(s_Coroutines[i]);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
            // (6) Invoke timers on scaled time.
            List<InvokeTimer> due = s_Invokes.FindAll(t => t.Due <= s_Time);
            s_Invokes.RemoveAll(due.Contains);
            foreach (InvokeTimer t in due.FindAll(t => !t.Owner.m_Destroyed))
            {
                Guard(() => Call(t.Owner, FindMessage(t.Owner.GetType(), t.Method, Type.EmptyTypes) ?? throw new MissingMethodException(t.Owner.GetType().Name, t.Method), null));
            }
            // (7) Tweens.
            Guard(() => DG.Tweening.DOTween.Update(s_DeltaTime, s_UnscaledDeltaTime));
            // (8) LateUpdate.
            SendToRunning("LateUpdate");
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        // Runs frames while a coroutine waits on a CustomYieldInstruction (a WWW in flight), then 2 more,
        // and again if those started new waits.
        public static bool Settle(int timeoutMs = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            static bool Waiting() => s_Coroutines.Exists(co => !co.m_Done && co.m_Wait is CustomYieldInstruction c && c.keepWaiting);
            do
            {
                while (Waiting())
                {
                    if (watch.ElapsedMilliseconds > timeoutMs)
                    {
                        return false;
                    }
                    Frame();
                    Thread.Sleep(1);
                }
                Frames(2);
            }
            while (Waiting());
            return true;
        }

        public static void ApplicationPause(bool pause)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_EnableSent)
                {
                    Send(mb, "OnApplicationPause", pause);
                }
            }
        }

        // Like a tap: only an interactable button on an active, enabled object reacts; listener exceptions are logged.
        public static void Click(Button button)
        {
            if (Object.IsAlive(button) && button.interactable && button.isActiveAndEnabled)
            {
                Guard(button.onClick.Invoke);
            }
        }

        public static void EndEdit(InputField field, string text)
        {
            field.text = text;
            field.m_Focused = false;
            Guard(() => field.onEndEdit.Invoke(field.text));
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- lifecycle ----

        private static void Awaken(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (!mb.m_Destroyed && !mb.m_EnableSent && mb.enabled && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableSent = true;
                Send(mb, "OnEnable");
            }
        }

        private static void SendDisable(MonoBehaviour mb)
        {
            if (mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        private static void SendToRunning(string message)
        {
            int count = s_Behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (!mb.m_Destroyed && mb.m_Started && mb.m_EnableSent)
                {
                    Send(mb, message);
                }
            }
        }

        private static List<MonoBehaviour> BehavioursIn(GameObject root, bool skipInactive, List<MonoBehaviour> list)
        {
            GameObject.Collect(root, list);
            foreach (Transform child in root.m_Transform.m_Children)
            {
                if (!skipInactive || child.m_GameObject.m_ActiveSelf)
                {
                    BehavioursIn(child.m_GameObject, skipInactive, list);
                }
            }
            return list;
        }

        // Behaviours that a frame has already seen wake at once when their object becomes active; newer ones wait for step (1).
        internal static void ActivationChanged(GameObject root, bool nowActive)
        {
            foreach (MonoBehaviour mb in BehavioursIn(root, true, new List<MonoBehaviour>()))
            {
                if (nowActive && mb.m_Seen && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    Awaken(mb);
                }
                else if (!nowActive && !mb.m_GameObject.activeInHierarchy)
                {
                    SendDisable(mb);
                }
            }
            StopDeadCoroutines();
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && !b.enabled)
            {
                SendDisable(mb);
            }
            else if (b is MonoBehaviour awake && awake.m_Awoken)
            {
                Awaken(awake);
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            List<MonoBehaviour> all = BehavioursIn(go, false, new List<MonoBehaviour>());
            all.ForEach(SendDisable);
            foreach (MonoBehaviour mb in all)
            {
                if (mb.m_Awoken && !mb.m_Destroyed)
                {
                    Send(mb, "OnDestroy");
                }
            }
            if (!go.m_Destroyed)
            {
                go.m_Transform.Siblings.Remove(go.m_Transform);
                MarkDestroyed(go);
                StopDeadCoroutines();
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            go.m_Components.ForEach(c => c.m_Destroyed = true);
            go.m_Transform.m_Children.ForEach(child => MarkDestroyed(child.m_GameObject));
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                SendDisable(mb);
                if (mb.m_Awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
            StopDeadCoroutines();
        }

        // ---- messages: found by name on the type or its bases, any visibility ----

        private static MethodInfo FindMessage(Type type, string name, Type[] parameters)
        {
            if (!s_Messages.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, parameters, null);
                }
                s_Messages[(type, name)] = found;
            }
            return found;
        }

        internal static void Send(Object target, string message, params object[] args)
        {
            MethodInfo m = FindMessage(target.GetType(), message, args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) });
            if (m is not null)
            {
                Call(target, m, args.Length == 0 ? null : args);
            }
        }

        // An exception is logged and the frame goes on; a message returning IEnumerator (e.g. Start) runs as a coroutine.
        private static void Call(Object target, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine && target is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine is null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        // Nothing resumes in the frame it yielded in.
        private static bool IsReady(Coroutine co)
        {
            if (co.m_WaitFrame >= s_FrameCount)
            {
                return false;
            }
            switch (co.m_Wait)
            {
                case WaitForSeconds _:
                    return s_Time >= co.m_WaitUntil;
                case WaitForSecondsRealtime _:
                    return s_Realtime >= co.m_WaitUntil;
                case Coroutine other:
                    return other.m_Done;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                default:
                    return true;
            }
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs inline.
        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    co.m_Done |= co.m_Stack.Count == 0;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = current;
                co.m_WaitFrame = s_FrameCount;
                co.m_WaitUntil = current is WaitForSeconds seconds ? s_Time + seconds.m_Seconds
                    : current is WaitForSecondsRealtime realtime ? s_Realtime + realtime.waitTime : 0;
                return;
            }
        }

        // Coroutines stop when their object is deactivated or destroyed.
        private static void StopDeadCoroutines()
        {
            foreach (Coroutine co in s_Coroutines)
            {
                co.m_Done |= co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime => EngineHost.s_InFixedStep ? EngineHost.s_FixedDeltaTime : EngineHost.s_DeltaTime;
        public static float unscaledDeltaTime => EngineHost.s_UnscaledDeltaTime;
        public static float time => (float)EngineHost.s_Time;
        public static float unscaledTime => (float)EngineHost.s_UnscaledTime;
        public static float realtimeSinceStartup => (float)EngineHost.s_Realtime;
        public static int frameCount => EngineHost.s_FrameCount;
        public static float fixedDeltaTime { get => EngineHost.s_FixedDeltaTime; set => EngineHost.s_FixedDeltaTime = value; }
        public static float timeScale { get => EngineHost.s_TimeScale; set => EngineHost.s_TimeScale = Math.Max(0f, value); }
    }

    // Writes "[Log] msg", "[Warning] msg" or "[Error] msg" to Console.Out when EngineHost.LogToConsole; errors also go to EngineHost.Errors.
    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);
        /// <summary>
        /// The context object is ignored, unlike Unity, which links the console entry to it.
        /// </summary>
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        /// <summary>
        /// Exceptions are logged at Error level here, unlike Unity, which gives them their own
        /// Exception log type.
        /// </summary>
        public static void LogException(Exception exception) => Write("Error", exception);

        private static void Write(string level, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (level == "Error")
            {
                EngineHost.Errors.Add(text);
            }
            if (EngineHost.LogToConsole)
            {
                Console.Out.WriteLine("[" + level + "] " + text);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal bool m_Done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        public WaitForSecondsRealtime(float time) => waitTime = time;

        public float waitTime { get; set; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
}
