// Stand-in for the Unity engine's player loop: the host program's entry to run frames and register prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Plays the engine's frame loop on a fixed step. Each Step advances time by FrameTime, sends
    /// Start, then one FixedUpdate and Update, resumes waiting coroutines, sends LateUpdate,
    /// resumes end-of-frame coroutines and runs due destroys. Messages are found by reflection, by
    /// name and argument count, and cached per type. Objects, behaviours, coroutines and the
    /// destroy queue sit in static lists that GameObject and Behaviour also use.
    /// </summary>
    public static class EngineHost
    {
        public static float FrameTime = 1f / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static bool quitRequested;

        public static bool QuitRequested { get { return quitRequested; } }

        /// <summary>One frame: Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, due destroys.</summary>
        public static void Step()
        {
            Time.frameCount++;
            // Every frame lasts exactly FrameTime, however much real time passes, unlike Unity's
            // measured frame time.
            Time.deltaTime = FrameTime;
            Time.time += Time.deltaTime;
            // This clock moves with game time, not with the wall clock as in Unity.
            Time.realtimeSinceStartup += FrameTime;

            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!b.started && b.awoken && Live(b) && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            // FixedUpdate is sent once per frame, where Unity sends it zero or more times at its
            // own fixed timestep.
            SendToStarted("FixedUpdate");
            SendToStarted("Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && !c.endOfFrame && c.waitingOn == null && Time.frameCount >= c.resumeFrame
                    && Time.time >= c.resumeTime && (c.custom == null || !c.custom.keepWaiting))
                    Advance(c);
            SendToStarted("LateUpdate");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.endOfFrame)
                    Advance(c);

            foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
            {
                if (entry.Value <= Time.time)
                {
                    destroyQueue.Remove(entry);
                    if (entry.Key)
                        DestroyNow(entry.Key);
                }
            }
            Application.FinishLevelLoad();
        }

        /// <summary>Steps until done() is true (true), or the game quit or the time is up (false).</summary>
        public static bool RunUntil(Func<bool> done, float maxGameSeconds)
        {
            float elapsed = 0f;
            while (true)
            {
                if (done())
                    return true;
                if (quitRequested || elapsed >= maxGameSeconds)
                    return false;
                Step();
                elapsed += FrameTime;
                // Real time passes too, so HTTP and worker tasks can finish while game time runs.
                Thread.Sleep(1);
            }
        }

        public static void Run(float maxGameSeconds)
        {
            RunUntil(() => false, maxGameSeconds);
        }

        /// <summary>Makes the object an asset (out of the scene, no messages) that Resources.Load(resourcesPath) returns.</summary>
        public static void RegisterPrefab(string resourcesPath, GameObject prefab)
        {
            prefab.assetFlag = true;
            prefabs[resourcesPath] = prefab;
        }

        /// <summary>Destroys every object without messages and clears prefabs, PlayerPrefs cache, quit flag, time and level.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            prefabs.Clear();
            Resources.ClearCache();
            PlayerPrefs.ClearCache();
            quitRequested = false;
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0;
            Application.ResetLevel();
        }

        internal static void RequestQuit() { quitRequested = true; }

        static bool Live(Behaviour b) { return !b.destroyed && !b.go.IsAsset; }

        static void SendToStarted(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.started && Live(b) && b.isActiveAndEnabled)
                    Send(b, message);
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.awoken && Live(b) && b.go.activeInHierarchy)
                    Send(b, message, args);
        }

        /// <summary>Calls the message method (private or inherited too) if the behaviour's class has one.</summary>
        internal static void Send(Behaviour b, string message, params object[] args)
        {
            MethodInfo method = FindMessage(b.GetType(), message, args.Length);
            if (method == null)
                return;
            try
            {
                object result = method.Invoke(b, args);
                if (result is IEnumerator routine && b is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            (Type, string) key = (type, message);
            lock (messageCache)
            {
                if (messageCache.TryGetValue(key, out MethodInfo cached))
                    return cached;
                MethodInfo found = null;
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == message && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                            found = m;
                messageCache[key] = found;
                return found;
            }
        }

        /// <summary>Awake, then OnEnable if enabled, as a component of an active object gets them.</summary>
        internal static void Awaken(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.go.activeInHierarchy)
                SendEnable(b);
        }

        internal static void SendEnable(Behaviour b)
        {
            if (b.enableSent)
                return;
            b.enableSent = true;
            Send(b, "OnEnable");
        }

        internal static void SendDisable(Behaviour b)
        {
            if (!b.enableSent)
                return;
            b.enableSent = false;
            Send(b, "OnDisable");
        }

        /// <summary>The object and its active children became active (Awake/OnEnable) or inactive (OnDisable, coroutines stop).</summary>
        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || !(c is Behaviour b))
                    continue;
                if (active && go.activeInHierarchy)
                    Awaken(b);
                else if (!active)
                {
                    SendDisable(b);
                    StopCoroutines(co => ReferenceEquals(co.owner, b));
                }
            }
            foreach (Transform child in go.tr.children.ToArray())
                if (child.gameObject.activeSelf)
                    ActivationChanged(child.gameObject, active);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            // A Transform passed here is left as it is, with no message, while Unity refuses to
            // destroy one and logs an error.
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && !go.IsAsset)
                    ActivationChanged(go, false);
                if (go.tr.parentTr != null)
                    go.tr.parentTr.children.Remove(go.tr);
                go.tr.parentTr = null;
                DestroyTree(go);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                if (c is Behaviour b)
                {
                    SendDisable(b);
                    StopCoroutines(co => ReferenceEquals(co.owner, b));
                    if (b.awoken)
                        Send(b, "OnDestroy");
                    behaviours.Remove(b);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Transform))
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    StopCoroutines(co => ReferenceEquals(co.owner, b));
                    if (b.awoken)
                        Send(b, "OnDestroy");
                    behaviours.Remove(b);
                }
                c.destroyed = true;
            }
            foreach (Transform child in go.tr.children.ToArray())
                DestroyTree(child.gameObject);
            objects.Remove(go);
            go.destroyed = true;
            foreach (KeyValuePair<string, GameObject> entry in prefabs)
                if (entry.Value == go)
                {
                    prefabs.Remove(entry.Key);
                    break;
                }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.FindAll(match))
                c.done = true;
            coroutines.RemoveAll(match);
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
        static void Advance(Coroutine c)
        {
            object yielded;
            try
            {
                if (!c.routine.MoveNext())
                {
                    Finish(c);
                    return;
                }
                yielded = c.routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(c);
                return;
            }
            if (c.done)
                return;
            c.resumeFrame = Time.frameCount + 1;
            c.resumeTime = 0f;
            c.endOfFrame = false;
            c.custom = null;
            if (yielded is WaitForSeconds wait)
                c.resumeTime = Time.time + wait.seconds;
            else if (yielded is WaitForEndOfFrame)
                c.endOfFrame = true;
            else if (yielded is CustomYieldInstruction custom)
                c.custom = custom;
            else if (yielded is IEnumerator nested)
                yielded = StartCoroutine(c.owner, nested, null);
            if (yielded is Coroutine child && !child.done)
            {
                c.waitingOn = child;
                child.waiter = c;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            Coroutine waiter = c.waiter;
            if (waiter != null && !waiter.done && waiter.waitingOn == c)
            {
                waiter.waitingOn = null;
                Advance(waiter);
            }
        }
    }
}
