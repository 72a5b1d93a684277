// Stand-in for Unity's legacy Animation and the Animator: clips and states are data played over simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    // Loaded from a Resources ".anim" text: "length 1.5" and "event 1.2 MethodName" lines.
    public sealed class AnimationClip : Object
    {
        [SerializeField] internal float m_Length;
        [SerializeField] internal WrapMode m_WrapMode;
        [NonSerialized] internal List<AnimationEvent> events = new List<AnimationEvent>();

        public AnimationClip()
        {
        }

        public float length { get { return m_Length; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public float frameRate { get { return 30f; } }
        public bool legacy { get; set; } = true;

        public void AddEvent(AnimationEvent e)
        {
            events.Add(e);
        }

        internal static AnimationClip Parse(string name, string text)
        {
            AnimationClip clip = new AnimationClip { name = name };
            foreach (string raw in text.Split('\n'))
            {
                string[] p = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length >= 2 && p[0] == "length")
                {
                    clip.m_Length = float.Parse(p[1], CultureInfo.InvariantCulture);
                }
                else if (p.Length >= 2 && p[0] == "wrap")
                {
                    clip.m_WrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), p[1]);
                }
                else if (p.Length >= 3 && p[0] == "event")
                {
                    clip.events.Add(new AnimationEvent { time = float.Parse(p[1], CultureInfo.InvariantCulture), functionName = p[2] });
                }
            }
            return clip;
        }
    }

    public sealed class AnimationState
    {
        internal AnimationClip clipRef;
        internal float lastEvent = -1f;

        public string name { get; set; }
        public AnimationClip clip { get { return clipRef; } }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public float length { get { return clipRef.length; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public AnimationClip[] clips;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] List<AnimationState> states;

        List<AnimationState> States
        {
            get
            {
                if (states is null)
                {
                    states = new List<AnimationState>();
                    AddState(clip, null);
                    if (clips != null)
                    {
                        foreach (AnimationClip c in clips)
                        {
                            AddState(c, null);
                        }
                    }
                }
                return states;
            }
        }

        void AddState(AnimationClip c, string stateName)
        {
            stateName = stateName ?? (c is null ? null : c.name);
            if (!(c is null) && !States.Exists(s => s.name == stateName))
            {
                WrapMode mode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode;
                states.Add(new AnimationState { name = stateName, clipRef = c, wrapMode = mode });
            }
        }

        public void AddClip(AnimationClip c, string newName)
        {
            AddState(c, newName);
        }

        public int GetClipCount()
        {
            return States.Count;
        }

        public AnimationState this[string name]
        {
            get { return States.Find(s => s.name == name); }
        }

        public IEnumerator GetEnumerator()
        {
            return States.ToArray().GetEnumerator();
        }

        public bool isPlaying { get { return States.Exists(s => s.enabled); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public bool Play()
        {
            return !(clip is null) && Play(clip.name);
        }

        public bool Play(PlayMode mode)
        {
            return Play();
        }

        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state is null)
            {
                return false;
            }
            foreach (AnimationState s in States)
            {
                if (s != state)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
            if (!state.enabled)
            {
                state.time = 0f;
                state.lastEvent = -1f;
            }
            state.enabled = true;
            return true;
        }

        public bool Play(string name, PlayMode mode)
        {
            return Play(name);
        }

        public void CrossFade(string name)
        {
            Play(name);
        }

        public void Stop()
        {
            foreach (AnimationState s in States)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in States)
            {
                s.time = 0f;
                s.lastEvent = -1f;
            }
        }

        public void Rewind(string name)
        {
            AnimationState s = this[name];
            if (s != null)
            {
                s.time = 0f;
                s.lastEvent = -1f;
            }
        }

        void Start()
        {
            if (playAutomatically)
            {
                Play();
            }
        }

        internal override void Tick(float dt)
        {
            foreach (AnimationState s in States.ToArray())
            {
                if (!s.enabled || s.speed == 0f)
                {
                    continue;
                }
                s.time += dt * s.speed;
                float length = s.length;
                while (true)
                {
                    foreach (AnimationEvent e in s.clipRef.events.ToArray())
                    {
                        if (e.time > s.lastEvent && e.time <= s.time && s.enabled)
                        {
                            go.SendMessage(e.functionName, null, SendMessageOptions.RequireReceiver);
                        }
                    }
                    s.lastEvent = s.time;
                    if (s.time < length || !s.Loops || length <= 0f)
                    {
                        break;
                    }
                    s.time -= length;
                    s.lastEvent = -1f;
                }
                if (s.time >= length && !s.Loops && s.wrapMode != WrapMode.ClampForever)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }

        internal override bool Busy
        {
            get { return States.Exists(s => s.enabled && s.speed != 0f && !s.Loops && s.wrapMode != WrapMode.ClampForever); }
        }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal string fullName;
        internal float norm;
        internal float len;

        public int nameHash { get { return hash; } }
        public float normalizedTime { get { return norm; } }
        public float length { get { return len; } }
        public bool loop { get { return false; } }

        public bool IsName(string name)
        {
            return name == fullName || "Base Layer." + name == fullName;
        }
    }

    // Loaded from a Resources ".controller" text:
    //   state Idle 1.0 -> Walk                (name, length in seconds, optional next state when it ends)
    //   enter Dance when category=2 index=1   (parameter values that send the Animator into a state)
    // The first state is the default one.
    public class RuntimeAnimatorController : Object
    {
        internal sealed class State
        {
            internal string name;
            internal float length;
            internal string next;
            internal List<KeyValuePair<string, string>> when;
        }

        [NonSerialized] internal List<State> states = new List<State>();

        internal State Find(string name)
        {
            return states.Find(s => s.name == name);
        }

        internal static RuntimeAnimatorController Parse(string name, string text)
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = name };
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.StartsWith("state "))
                {
                    string body = line.Substring(6);
                    string next = null;
                    int arrow = body.IndexOf("->", StringComparison.Ordinal);
                    if (arrow >= 0)
                    {
                        next = body.Substring(arrow + 2).Trim();
                        body = body.Substring(0, arrow).Trim();
                    }
                    int sp = body.LastIndexOf(' ');
                    State s = c.Find(body.Substring(0, sp).Trim()) ?? new State { name = body.Substring(0, sp).Trim() };
                    s.length = float.Parse(body.Substring(sp + 1), CultureInfo.InvariantCulture);
                    s.next = next;
                    if (!c.states.Contains(s))
                    {
                        c.states.Add(s);
                    }
                }
                else if (line.StartsWith("enter "))
                {
                    int w = line.IndexOf(" when ", StringComparison.Ordinal);
                    string stateName = line.Substring(6, w - 6).Trim();
                    State s = c.Find(stateName);
                    if (s is null)
                    {
                        s = new State { name = stateName, length = 1f };
                        c.states.Add(s);
                    }
                    s.when = new List<KeyValuePair<string, string>>();
                    foreach (string cond in line.Substring(w + 6).Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] kv = cond.Split('=');
                        s.when.Add(new KeyValuePair<string, string>(kv[0], kv.Length > 1 ? kv[1] : "true"));
                    }
                }
            }
            return c;
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        [NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized] readonly HashSet<int> triggers = new HashSet<int>();
        [NonSerialized] RuntimeAnimatorController.State current;
        [NonSerialized] float stateTime;

        // FNV-1a over the UTF-16 code units: stable across runs.
        public static int StringToHash(string name)
        {
            uint h = 2166136261u;
            foreach (char c in name)
            {
                h = (h ^ c) * 16777619u;
            }
            return (int)h;
        }

        RuntimeAnimatorController.State Current
        {
            get
            {
                if (current is null && !(runtimeAnimatorController is null) && runtimeAnimatorController.states.Count > 0)
                {
                    current = runtimeAnimatorController.states[0];
                }
                return current;
            }
        }

        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public void SetTrigger(string name) { triggers.Add(StringToHash(name)); }
        public void ResetTrigger(string name) { triggers.Remove(StringToHash(name)); }
        public bool GetBool(string name) { return parameters.TryGetValue(StringToHash(name), out object v) && v is bool b && b; }
        public int GetInteger(string name) { return parameters.TryGetValue(StringToHash(name), out object v) && v is int i ? i : 0; }
        public float GetFloat(string name) { return parameters.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            RuntimeAnimatorController.State s = Current;
            if (s is null)
            {
                return new AnimatorStateInfo();
            }
            string full = "Base Layer." + s.name;
            return new AnimatorStateInfo { hash = StringToHash(full), fullName = full, norm = s.length > 0f ? stateTime / s.length : 0f, len = s.length };
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            RuntimeAnimatorController.State s = runtimeAnimatorController is null ? null : runtimeAnimatorController.Find(stateName);
            if (s != null)
            {
                Enter(s);
                stateTime = normalizedTime * s.length;
            }
        }

        void Enter(RuntimeAnimatorController.State s)
        {
            current = s;
            stateTime = 0f;
        }

        bool Matches(RuntimeAnimatorController.State s)
        {
            foreach (KeyValuePair<string, string> cond in s.when)
            {
                int id = StringToHash(cond.Key);
                object v;
                if (triggers.Contains(id))
                {
                    v = true;
                }
                else if (!parameters.TryGetValue(id, out v))
                {
                    v = cond.Value == "true" || cond.Value == "false" ? (object)false : 0;
                }
                string have = v is bool b ? (b ? "true" : "false") : Convert.ToString(v, CultureInfo.InvariantCulture);
                if (have != cond.Value)
                {
                    return false;
                }
            }
            return true;
        }

        internal override void Tick(float dt)
        {
            RuntimeAnimatorController.State s = Current;
            if (s is null)
            {
                return;
            }
            foreach (RuntimeAnimatorController.State candidate in runtimeAnimatorController.states)
            {
                if (candidate.when != null && candidate != s && Matches(candidate))
                {
                    foreach (KeyValuePair<string, string> cond in candidate.when)
                    {
                        triggers.Remove(StringToHash(cond.Key));
                    }
                    Enter(candidate);
                    return;
                }
            }
            stateTime += dt * speed;
            if (s.next != null && stateTime >= s.length)
            {
                RuntimeAnimatorController.State next = runtimeAnimatorController.Find(s.next);
                if (next != null)
                {
                    Enter(next);
                }
            }
        }

        internal override bool Busy
        {
            get { return Current != null && Current.next != null; }
        }
    }
}
