// Stand-in for Unity's legacy Animation and the Animator: clips and states are data played over simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Once and Clamp, both with the value 1, are not defined in this stub.
    /// </summary>
    public enum WrapMode
    {
        Default = 0,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    // Loaded from a Resources ".anim" text: "length 1.5", "wrap Loop" and "event 1.2 MethodName" lines.
    public sealed class AnimationClip : Object
    {
        [SerializeField] internal float m_Length;
        [SerializeField] internal WrapMode m_WrapMode;
        [NonSerialized] internal List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();

        public float length { get { return m_Length; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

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
                    clip.events.Add(new KeyValuePair<float, string>(float.Parse(p[1], CultureInfo.InvariantCulture), p[2]));
                }
            }
            return clip;
        }
    }

    public sealed class AnimationState
    {
        internal AnimationClip clip;
        internal float lastEvent = -1f;

        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        /// <summary>
        /// PingPong counts as looping here, and Tick wraps the time back to the start. In Unity, a
        /// PingPong state plays backward on every other pass.
        /// </summary>
        internal bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
        internal bool Holds { get { return Loops || wrapMode == WrapMode.ClampForever; } }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public AnimationClip[] clips;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] List<AnimationState> states;

        // One state per clip, named after the clip.
        List<AnimationState> States
        {
            get
            {
                if (states is null)
                {
                    states = new List<AnimationState>();
                    List<AnimationClip> all = new List<AnimationClip> { clip };
                    all.AddRange(clips ?? new AnimationClip[0]);
                    foreach (AnimationClip c in all)
                    {
                        if (!(c is null) && !states.Exists(s => s.name == c.name))
                        {
                            states.Add(new AnimationState { name = c.name, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode });
                        }
                    }
                }
                return states;
            }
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

        public bool Play()
        {
            return !(clip is null) && Play(clip.name);
        }

        // Like Unity, stops the other states but does not rewind this one.
        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state is null)
            {
                return false;
            }
            foreach (AnimationState s in States)
            {
                if (s != state && s.enabled)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
            if (!state.enabled)
            {
                state.lastEvent = state.time > 0f ? state.time : -1f;
            }
            state.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States)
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
                while (s.speed > 0f)
                {
                    foreach (KeyValuePair<float, string> e in s.clip.events.ToArray())
                    {
                        if (e.Key > s.lastEvent && e.Key <= s.time && s.enabled)
                        {
                            go.SendMessage(e.Value, null, SendMessageOptions.RequireReceiver);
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
                if ((s.speed > 0f ? s.time >= length : s.time <= 0f) && !s.Holds)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }

        internal override bool Busy
        {
            get { return States.Exists(s => s.enabled && s.speed != 0f && !s.Holds); }
        }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;

        public int nameHash { get { return hash; } }
    }

    // Loaded from a Resources ".controller" text; the first state is the default one:
    //   state Idle 1.0 -> Walk                (name, length in seconds, optional next state when it ends)
    //   enter Dance when category=2 index=1   (parameter values that send the Animator into a state)
    public class RuntimeAnimatorController : Object
    {
        internal sealed class State
        {
            internal string name;
            internal float length = 1f;
            internal string next;
            internal List<string[]> when;
        }

        [NonSerialized] internal List<State> states = new List<State>();

        internal State Find(string name)
        {
            return states.Find(s => s.name == name);
        }

        State Get(string name)
        {
            State s = Find(name);
            if (s is null)
            {
                s = new State { name = name };
                states.Add(s);
            }
            return s;
        }

        internal static RuntimeAnimatorController Parse(string name, string text)
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = name };
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.StartsWith("state "))
                {
                    string body = line.Substring(6), next = null;
                    int arrow = body.IndexOf("->", StringComparison.Ordinal);
                    if (arrow >= 0)
                    {
                        next = body.Substring(arrow + 2).Trim();
                        body = body.Substring(0, arrow).Trim();
                    }
                    int sp = body.LastIndexOf(' ');
                    State s = c.Get(body.Substring(0, sp).Trim());
                    s.length = float.Parse(body.Substring(sp + 1), CultureInfo.InvariantCulture);
                    s.next = next;
                }
                else if (line.StartsWith("enter "))
                {
                    int w = line.IndexOf(" when ", StringComparison.Ordinal);
                    State s = c.Get(line.Substring(6, w - 6).Trim());
                    s.when = new List<string[]>();
                    foreach (string cond in line.Substring(w + 6).Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                    {
                        s.when.Add(cond.Split('='));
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
        [NonSerialized] readonly Dictionary<string, string> parameters = new Dictionary<string, string>();
        [NonSerialized] RuntimeAnimatorController.State current;
        [NonSerialized] float stateTime;
        [NonSerialized] bool transition;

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

        /// <summary>
        /// Any name is stored, whether or not the controller uses it. In Unity, a name the
        /// controller does not define logs a warning instead.
        /// </summary>
        public void SetBool(string name, bool value) { parameters[name] = value ? "true" : "false"; }
        public void SetInteger(string name, int value) { parameters[name] = value.ToString(CultureInfo.InvariantCulture); }

        /// <summary>
        /// The layerIndex argument is ignored, as it is in IsInTransition below. Every layer
        /// reports the single state machine of the controller. In Unity, each layer has its own
        /// state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            RuntimeAnimatorController.State s = Current;
            if (s is null)
            {
                return new AnimatorStateInfo();
            }
            return new AnimatorStateInfo { hash = StringToHash("Base Layer." + s.name) };
        }

        // A change of state that parameters caused blends over the next frame.
        public bool IsInTransition(int layerIndex)
        {
            return transition;
        }

        bool Matches(RuntimeAnimatorController.State s)
        {
            foreach (string[] cond in s.when)
            {
                string want = cond.Length > 1 ? cond[1] : "true";
                if (!parameters.TryGetValue(cond[0], out string have))
                {
                    have = want == "true" || want == "false" ? "false" : "0";
                }
                if (have != want)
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
            RuntimeAnimatorController.State enter = runtimeAnimatorController.states.Find(c => c.when != null && c != s && Matches(c));
            transition = !(enter is null);
            if (enter is null)
            {
                stateTime += dt * speed;
                enter = s.next != null && stateTime >= s.length ? runtimeAnimatorController.Find(s.next) : null;
            }
            if (enter != null)
            {
                current = enter;
                stateTime = 0f;
            }
        }

        internal override bool Busy
        {
            get { return Current != null && Current.next != null; }
        }
    }
}
