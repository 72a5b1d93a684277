// Stand-in for the Unity player loop, plus the harness API that the player program and tests drive.
//
// Harness API (not part of Unity):
//   EngineLoop.ResourcesPath / ScenesPath   where Resources.Load and Application.LoadLevel read files
//                                           (defaults: AppContext.BaseDirectory/Resources and /Scenes)
//   EngineLoop.Reset()                      destroy every object, clear time and the stand-in's statics
//   EngineLoop.Frame()                      one frame of 1/30 s simulated time: Start, FixedUpdate, Update,
//                                           Invoke, coroutines, animations, LateUpdate, OnGUI, end of frame,
//                                           pending Destroy, pending level load. Waits for WWW requests first.
//   EngineLoop.RunFrames(n), RunSeconds(s)  several frames
//   EngineLoop.RunUntilIdle(max)            frames until IsIdle (at least one); returns the frame count
//   EngineLoop.IsIdle                       nothing timed pending: no WWW, level load, Invoke, WaitForSeconds,
//                                           Destroy or playing animation, and no Awake/Start in the last frames
//   EngineLoop.AllObjects                   live scene objects, roots and children, in creation order
//   EngineLoop.BusyChecks                   extra "still busy" tests other stand-ins may add (e.g. tweens)
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float Step = 1f / 30f;
        const int QuietFrames = 3;

        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string ScenesPath = Path.Combine(AppContext.BaseDirectory, "Scenes");
        public static readonly List<Func<bool>> BusyChecks = new List<Func<bool>>();

        internal enum Wait
        {
            Frame,
            Time,
            EndOfFrame,
            Routine,
            Request
        }

        sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double time;
        }

        internal static bool creatingAssets;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Behaviour> startQueue = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> destroys = new List<Object>();
        internal static readonly List<WWW> requests = new List<WWW>();
        internal static string pendingLevel;
        static int lastActivity;
        static bool inEndOfFrame;
        static bool wasWaiting;

        public static IEnumerable<GameObject> AllObjects
        {
            get { return objects.FindAll(o => !o.destroyed); }
        }

        internal static List<GameObject> SceneObjects()
        {
            return objects;
        }

        internal static IEnumerable<Behaviour> Behaviours()
        {
            return behaviours;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.tr.parentT is null)
                {
                    DestroyGameObject(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            startQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            requests.Clear();
            pendingLevel = null;
            lastActivity = 0;
            inEndOfFrame = false;
            wasWaiting = false;
            creatingAssets = false;
            Time.Reset();
            Random.Reset();
            Resources.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            RenderTexture.active = null;
        }

        public static void Frame()
        {
            foreach (WWW w in requests.ToArray())
            {
                w.Land();
            }
            requests.Clear();
            Time.Advance(Step);
            RunStarts();
            // FixedUpdate runs exactly once per frame here, on the 1/30 s step, and Time.deltaTime
            // inside it reads that step. Unity instead runs FixedUpdate zero or more times per
            // frame on its fixed timestep and reports fixedDeltaTime there.
            CallAll("FixedUpdate");
            CallAll("Update");
            FireInvokes();
            Resume(Wait.Frame);
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.running && !b.destroyed)
                {
                    b.Tick(Time.deltaTime);
                }
            }
            CallAll("LateUpdate");
            // OnGUI gets one call per frame here, where Unity calls it once for each GUI event, so
            // at least twice per frame (layout and repaint).
            CallAll("OnGUI");
            RunStarts();
            inEndOfFrame = true;
            Resume(Wait.EndOfFrame);
            inEndOfFrame = false;
            ProcessDestroys();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadLevelNow(level);
                ProcessDestroys();
            }
            bool waiting = Waiting();
            if (wasWaiting && !waiting)
            {
                Touch();
            }
            wasWaiting = waiting;
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames(Mathf.Max(1, Mathf.CeilToInt(seconds / Step - 1e-3f)));
        }

        public static int RunUntilIdle(float maxSimulatedSeconds = 30f)
        {
            int n = 0;
            float start = Time.realtimeSinceStartup;
            // Input given between frames counts as activity, so polls get their frames to see it.
            Touch();
            do
            {
                Frame();
                n++;
            }
            while (!IsIdle && Time.realtimeSinceStartup - start < maxSimulatedSeconds);
            return n;
        }

        public static bool IsIdle
        {
            get { return !Waiting() && pendingLevel is null && startQueue.Count == 0 && Time.frameCount - lastActivity >= QuietFrames; }
        }

        // Something timed is pending; when that ends, polling coroutines get a few frames to notice.
        static bool Waiting()
        {
            if (requests.Count > 0 || invokes.Count > 0 || destroys.Count > 0)
            {
                return true;
            }
            foreach (Coroutine c in coroutines)
            {
                if (!c.done && (c.wait == Wait.Time || c.wait == Wait.Request))
                {
                    return true;
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.running && b.Busy)
                {
                    return true;
                }
            }
            foreach (Func<bool> busy in BusyChecks)
            {
                if (busy())
                {
                    return true;
                }
            }
            return false;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Touch()
        {
            lastActivity = Time.frameCount;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed)
            {
                return null;
            }
            if (type == typeof(Transform))
            {
                return go.tr;
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: '" + type.FullName + "' is not a component type that can be added");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type that a RequireComponent names is added, while Unity also
                // adds the second and third types it may name.
                Type t = req.m_Type0;
                if (t != null && go.GetComponent(t) is null && !t.IsAbstract)
                {
                    AddComponent(go, t);
                }
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            c.go = go;
            go.components.Add(c);
            if (c is Behaviour b && !go.isAsset)
            {
                behaviours.Add(b);
                if (go.Live)
                {
                    Wake(b);
                }
            }
            return c;
        }

        // Puts objects built as assets (a clone, a loaded scene) into the scene and activates them.
        internal static void Adopt(GameObject root)
        {
            Enlist(root);
            if (root.Live)
            {
                Activate(root);
            }
        }

        static void Enlist(GameObject go)
        {
            go.isAsset = false;
            objects.Add(go);
            foreach (Component c in go.components)
            {
                if (c is Behaviour b)
                {
                    behaviours.Add(b);
                }
            }
            foreach (Transform t in go.tr.children)
            {
                Enlist(t.go);
            }
        }

        static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Touch();
                Messages.Lifecycle(b, "Awake");
            }
            if (b.m_Enabled && !b.running && !b.destroyed && b.go.Live)
            {
                b.running = true;
                Messages.Lifecycle(b, "OnEnable");
                if (!b.started && !b.startQueued)
                {
                    b.startQueued = true;
                    startQueue.Add(b);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed && go.Live)
                {
                    Wake(b);
                }
            }
            foreach (Transform t in go.tr.children.ToArray())
            {
                if (t.go.Live)
                {
                    Activate(t.go);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.running)
                {
                    b.running = false;
                    Messages.Lifecycle(b, "OnDisable");
                }
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, r => true);
                }
            }
            foreach (Transform t in go.tr.children.ToArray())
            {
                if (t.go.selfActive)
                {
                    Deactivate(t.go);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go is null || !b.awoken || b.destroyed || !b.go.Live)
            {
                return;
            }
            if (b.m_Enabled && !b.running)
            {
                Wake(b);
            }
            else if (!b.m_Enabled && b.running)
            {
                b.running = false;
                Messages.Lifecycle(b, "OnDisable");
            }
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                Behaviour[] list = startQueue.ToArray();
                startQueue.Clear();
                foreach (Behaviour b in list)
                {
                    b.startQueued = false;
                    if (b.destroyed || !b.running || b.started)
                    {
                        continue;
                    }
                    b.started = true;
                    Touch();
                    if (Messages.Lifecycle(b, "Start") is IEnumerator routine && b is MonoBehaviour mb)
                    {
                        StartCoroutine(mb, routine, "Start");
                    }
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && b.running && !b.destroyed && b is MonoBehaviour && Messages.Has(b, message))
                {
                    Messages.Lifecycle(b, message);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine is null)
            {
                return null;
            }
            if (!(owner.go is null) && !owner.go.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, method = method };
            coroutines.Add(c);
            Touch();
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            if (c.done)
            {
                return;
            }
            if (c.owner.destroyed)
            {
                Finish(c);
                return;
            }
            if (c.wait != Wait.Frame && c.wait != Wait.EndOfFrame)
            {
                Touch();
            }
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (c.done)
            {
                return;
            }
            if (!more)
            {
                Finish(c);
                return;
            }
            object y = c.routine.Current;
            c.frame = Time.frameCount;
            c.wait = Wait.Frame;
            if (y is WaitForSeconds ws)
            {
                c.wait = Wait.Time;
                c.until = Time.now + ws.seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                c.wait = Wait.EndOfFrame;
                c.frame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            }
            else if (y is WWW w)
            {
                c.wait = Wait.Request;
                c.request = w;
            }
            else if (y is Coroutine || y is IEnumerator)
            {
                Coroutine inner = y as Coroutine ?? StartCoroutine(c.owner, (IEnumerator)y, null);
                if (!(inner is null) && !inner.done)
                {
                    c.wait = Wait.Routine;
                    c.inner = inner;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (Coroutine w in coroutines.ToArray())
            {
                if (w.wait == Wait.Routine && ReferenceEquals(w.inner, c))
                {
                    w.inner = null;
                    Advance(w);
                }
            }
        }

        static void Resume(Wait phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                bool ready;
                switch (c.wait)
                {
                    case Wait.Frame:
                        ready = phase == Wait.Frame && Time.frameCount > c.frame;
                        break;
                    case Wait.Time:
                        ready = phase == Wait.Frame && Time.now >= c.until - 1e-6;
                        break;
                    case Wait.Request:
                        ready = phase == Wait.Frame && c.request.isDone;
                        break;
                    case Wait.EndOfFrame:
                        ready = phase == Wait.EndOfFrame && Time.frameCount >= c.frame;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (ready)
                {
                    Advance(c);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, owner) && !c.done && match(c))
                {
                    Finish(c);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.now + delay });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method is null || i.method == method));
        }

        static void FireInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.owner.destroyed)
                {
                    invokes.Remove(i);
                    continue;
                }
                if (Time.now < i.time - 1e-6 || !invokes.Contains(i))
                {
                    continue;
                }
                invokes.Remove(i);
                Touch();
                if (!Messages.Call(i.owner, i.method, null, false))
                {
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                }
            }
        }

        static void ProcessDestroys()
        {
            while (destroys.Count > 0)
            {
                Object[] due = destroys.ToArray();
                destroys.Clear();
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o))
            {
                return;
            }
            if (o is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.running)
                {
                    b.running = false;
                    Messages.Lifecycle(b, "OnDisable");
                }
                if (b.awoken && !c.go.isAsset)
                {
                    Messages.Lifecycle(b, "OnDestroy");
                }
                Forget(b);
            }
            c.go.components.Remove(c);
            c.destroyed = true;
        }

        static void Forget(Behaviour b)
        {
            behaviours.Remove(b);
            if (b is MonoBehaviour mb)
            {
                StopCoroutines(mb, r => true);
                CancelInvokes(mb, null);
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.Live)
            {
                Deactivate(go);
            }
            List<GameObject> tree = new List<GameObject>();
            Collect(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is Behaviour b && b.awoken && !g.isAsset && !b.destroyed)
                    {
                        Messages.Lifecycle(b, "OnDestroy");
                    }
                }
            }
            if (!(go.tr.parentT is null))
            {
                go.tr.parentT.children.Remove(go.tr);
                go.tr.parentT = null;
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components)
                {
                    if (c is Behaviour b)
                    {
                        Forget(b);
                    }
                    c.destroyed = true;
                }
                g.destroyed = true;
                objects.Remove(g);
            }
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform t in go.tr.children)
            {
                Collect(t.go, tree);
            }
        }

        static void LoadLevelNow(string level)
        {
            // Levels come from text files under ScenesPath, read through PrefabText, instead of
            // from the scenes listed in Unity's build settings.
            string file = Path.Combine(ScenesPath, level + ".scene");
            if (!File.Exists(file))
            {
                Debug.LogError("Level '" + level + "' couldn't be loaded: no file " + file);
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.tr.parentT is null && !go.dontDestroy)
                {
                    DestroyGameObject(go);
                }
            }
            destroys.RemoveAll(o => !Object.Alive(o));
            Application.SetLoaded(level);
            Touch();
            foreach (GameObject root in PrefabText.LoadScene(file))
            {
                Adopt(root);
            }
        }
    }

    public static class Time
    {
        internal static double now;
        static double real;
        static int frames;
        static float delta = EngineLoop.Step;

        public static float timeScale { get; set; } = 1f;
        public static float time { get { return (float)now; } }
        public static float deltaTime { get { return delta; } }
        public static float realtimeSinceStartup { get { return (float)real; } }
        public static int frameCount { get { return frames; } }

        internal static void Advance(float step)
        {
            frames++;
            delta = step * timeScale;
            now += delta;
            // realtimeSinceStartup grows by exactly one unscaled step per frame, so it is
            // simulated time, not the wall-clock time that Unity reports, though, as in Unity,
            // timeScale does not affect it.
            real += step;
        }

        internal static void Reset()
        {
            now = 0;
            real = 0;
            frames = 0;
            timeScale = 1f;
            delta = EngineLoop.Step;
        }
    }
}
