// Stand-in for UnityEngine.Component and Behaviour: the owner object, lookups, messages, enabled.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go is null ? null : go.tr; } }

        public override string name
        {
            get { return go is null ? base.name : go.name; }
            set { if (go is null) { base.name = value; } else { go.name = value; } }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }

        public Renderer renderer { get { return go.renderer; } }
        public Collider collider { get { return go.collider; } }
        public Camera camera { get { return go.camera; } }
        public AudioSource audio { get { return go.audio; } }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool running;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool startQueued;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    EngineLoop.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && !(go is null) && go.Live; } }

        // Per-frame work of built-in components (animation, audio) and whether it keeps the loop busy.
        internal virtual void Tick(float dt)
        {
        }

        internal virtual bool Busy { get { return false; } }
    }
}
