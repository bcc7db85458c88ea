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
        public static event Action Resetting;

        internal static readonly List<Transform> s_Roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeTimer> s_Invokes = new List<InvokeTimer>();
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_Realtime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_TimeScale = 1f;
        internal static float s_FixedDeltaTime = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        private static double s_FixedAccumulator;
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal sealed class InvokeTimer
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
        }

        static EngineHost()
        {
            ApplySettings();
        }

        private static void ApplySettings()
        {
            string platform = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
            Platform = Enum.TryParse(platform, true, out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
            Reachability = string.Equals(Environment.GetEnvironmentVariable("UNITY_INTERNET"), "none", StringComparison.OrdinalIgnoreCase)
                ? NetworkReachability.NotReachable
                : NetworkReachability.ReachableViaLocalAreaNetwork;
            ScreenWidth = 1080;
            ScreenHeight = 1920;
            string[] size = (Environment.GetEnvironmentVariable("UNITY_SCREEN") ?? string.Empty).Split('x');
            if (size.Length == 2 && int.TryParse(size[0], out int w) && int.TryParse(size[1], out int h))
            {
                ScreenWidth = w;
                ScreenHeight = h;
            }
            string resources = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
            ResourcesFolder = string.IsNullOrEmpty(resources) ? "Resources" : resources;
        }

        public static IEnumerable<GameObject> AllObjects
        {
            get
            {
                var list = new List<GameObject>();
                foreach (Transform root in s_Roots)
                {
                    AddTree(root, list);
                }
                return list;
            }
        }

        private static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children)
            {
                AddTree(child, list);
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in AllObjects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            s_Roots.Clear();
            s_Behaviours.Clear();
            foreach (Coroutine co in s_Coroutines)
            {
                co.m_Done = true;
            }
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
            Resetting?.Invoke();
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
            // (1) Awake then OnEnable for behaviours that are active and not yet awoken, in creation order.
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (mb.m_Destroyed)
                {
                    continue;
                }
                mb.m_Seen = true;
                if (mb.m_GameObject.activeInHierarchy)
                {
                    if (!mb.m_Awoken)
                    {
                        Awaken(mb);
                    }
                    else
                    {
                        SendEnable(mb);
                    }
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
            // (3) Time, then fixed steps.
            s_UnscaledDeltaTime = FrameStep;
            s_DeltaTime = FrameStep * s_TimeScale;
            s_Time += s_DeltaTime;
            s_UnscaledTime += FrameStep;
            s_Realtime += FrameStep;
            s_FixedAccumulator += s_DeltaTime;
            while (s_FixedDeltaTime > 0f && s_FixedAccumulator >= s_FixedDeltaTime)
            {
                s_FixedAccumulator -= s_FixedDeltaTime;
                s_InFixedStep = true;
                try
                {
                    SendToRunning("FixedUpdate");
                }
                finally
                {
                    s_InFixedStep = false;
                }
            }
            // (4) Update.
            SendToRunning("Update");
            // (5) Coroutines.
            int count = s_Coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine co = s_Coroutines[i];
                if (!co.m_Done && IsReady(co))
                {
                    Step(co);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
            // (6) Invoke timers on scaled time.
            List<InvokeTimer> due = s_Invokes.FindAll(t => t.Due <= s_Time);
            s_Invokes.RemoveAll(t => t.Due <= s_Time);
            foreach (InvokeTimer timer in due)
            {
                if (!timer.Owner.m_Destroyed)
                {
                    MethodInfo m = FindMessage(timer.Owner.GetType(), timer.Method, Type.EmptyTypes);
                    if (m is null)
                    {
                        Debug.LogError("Trying to Invoke method: " + timer.Owner.GetType().Name + "." + timer.Method + " couldn't be called.");
                    }
                    else
                    {
                        Call(timer.Owner, m, null);
                    }
                }
            }
            // (7) Tweens.
            try
            {
                DG.Tweening.DOTween.Update(s_DeltaTime, s_UnscaledDeltaTime);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            // (8) LateUpdate.
            SendToRunning("LateUpdate");
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        public static bool Settle(int timeoutMs = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                while (AnyCustomWaitPending())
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
            while (AnyCustomWaitPending());
            return true;
        }

        private static bool AnyCustomWaitPending()
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (!co.m_Done && co.m_Wait is CustomYieldInstruction c && c.keepWaiting)
                {
                    return true;
                }
            }
            return false;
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

        public static void Click(Button button)
        {
            if (Object.IsAlive(button) && button.interactable && button.isActiveAndEnabled)
            {
                try
                {
                    button.onClick.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public static void EndEdit(InputField field, string text)
        {
            field.text = text;
            field.m_Focused = false;
            try
            {
                field.onEndEdit.Invoke(field.text);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- lifecycle ----

        private static void Awaken(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            Send(mb, "Awake");
            SendEnable(mb);
        }

        private static void SendEnable(MonoBehaviour mb)
        {
            if (!mb.m_Destroyed && mb.m_Awoken && !mb.m_EnableSent && mb.enabled && mb.m_GameObject.activeInHierarchy)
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

        private static List<MonoBehaviour> BehavioursIn(GameObject root, bool onlyChanging)
        {
            var list = new List<MonoBehaviour>();
            ComponentSearch.Collect(root, list);
            foreach (Transform child in root.m_Transform.m_Children)
            {
                if (!onlyChanging || child.m_GameObject.m_ActiveSelf)
                {
                    list.AddRange(BehavioursIn(child.m_GameObject, onlyChanging));
                }
            }
            return list;
        }

        internal static void ActivationChanged(GameObject root, bool nowActive)
        {
            foreach (MonoBehaviour mb in BehavioursIn(root, true))
            {
                if (nowActive && mb.m_Seen && !mb.m_Awoken && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    Awaken(mb);
                }
                else if (nowActive)
                {
                    SendEnable(mb);
                }
                else if (!mb.m_GameObject.activeInHierarchy)
                {
                    SendDisable(mb);
                }
            }
            if (!nowActive)
            {
                StopDeadCoroutines();
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled)
            {
                SendEnable(mb);
            }
            else
            {
                SendDisable(mb);
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            List<MonoBehaviour> all = BehavioursIn(go, false);
            foreach (MonoBehaviour mb in all)
            {
                SendDisable(mb);
            }
            foreach (MonoBehaviour mb in all)
            {
                if (mb.m_Awoken && !mb.m_Destroyed)
                {
                    Send(mb, "OnDestroy");
                }
            }
            if (go.m_Destroyed)
            {
                return;
            }
            Transform t = go.m_Transform;
            (t.m_Parent is null ? s_Roots : t.m_Parent.m_Children).Remove(t);
            MarkDestroyed(go);
            StopDeadCoroutines();
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                MarkDestroyed(child.m_GameObject);
            }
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

        // ---- messages ----

        private static MethodInfo FindMessage(Type type, string name, Type[] parameters)
        {
            if (s_Messages.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, parameters, null);
            }
            return s_Messages[(type, name)] = found;
        }

        internal static void Send(Object target, string message, params object[] args)
        {
            Type[] types = args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
            MethodInfo m = FindMessage(target.GetType(), message, types);
            if (m is not null)
            {
                Call(target, m, args.Length == 0 ? null : args);
            }
        }

        private static void Call(Object target, MethodInfo m, object[] args)
        {
            object result;
            try
            {
                result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb)
            {
                StartCoroutine(mb, routine);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine is null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.m_GameObject.activeInHierarchy || owner.m_Destroyed)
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
                case CustomYieldInstruction custom:
                    try
                    {
                        return !custom.keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        co.m_Done = true;
                        return false;
                    }
                case Coroutine other:
                    return other.m_Done;
                default:
                    return true;
            }
        }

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
                if (co.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        co.m_Done = true;
                    }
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
                if (current is WaitForSeconds seconds)
                {
                    co.m_WaitUntil = s_Time + seconds.m_Seconds;
                }
                else if (current is WaitForSecondsRealtime realtime)
                {
                    co.m_WaitUntil = s_Realtime + realtime.waitTime;
                }
                return;
            }
        }

        private static void StopDeadCoroutines()
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                }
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

        public static float fixedDeltaTime
        {
            get => EngineHost.s_FixedDeltaTime;
            set => EngineHost.s_FixedDeltaTime = value;
        }

        public static float timeScale
        {
            get => EngineHost.s_TimeScale;
            set => EngineHost.s_TimeScale = Math.Max(0f, value);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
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

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }
}
