// Stand-in for UnityEngine.GameObject: components, activation, tags, Find and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal bool selfActive = true;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool dontDestroy;
        [NonSerialized] string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = EngineLoop.creatingAssets;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (!isAsset)
            {
                EngineLoop.Register(this);
            }
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and reports an error for
        /// values outside that range.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return tagValue; }
            // Any string is accepted and stored; Unity throws when the tag is not defined in the
            // project's tag list.
            set { tagValue = value; }
        }

        public bool CompareTag(string t)
        {
            return tagValue == t;
        }

        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get { return selfActive && (tr.parentT is null || tr.parentT.go.activeInHierarchy); }
        }

        internal bool Live { get { return !isAsset && !destroyed && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed)
            {
                return;
            }
            bool was = Live;
            selfActive = value;
            bool now = Live;
            if (!was && now)
            {
                EngineLoop.Activate(this);
            }
            else if (was && !now)
            {
                EngineLoop.Deactivate(this);
            }
        }

        public Component AddComponent(Type type)
        {
            return EngineLoop.AddComponent(this, type);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            return components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c);
        }

        public Component GetComponentInChildren(Type type)
        {
            Component[] all = GetComponentsInChildren(type, false);
            return all.Length > 0 ? all[0] : null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return (T)GetComponentInChildren(typeof(T));
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(this, type, includeInactive, found);
            }
            return found.ToArray();
        }

        static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            foreach (Component c in go.components)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            foreach (Transform child in go.tr.children)
            {
                if (includeInactive || child.go.selfActive)
                {
                    CollectInChildren(child.go, type, includeInactive, found);
                }
            }
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = tr; !(t is null); t = t.parentT)
            {
                Component c = t.go.GetComponent(type);
                if (!(c is null))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInParent<T>() where T : Component
        {
            return (T)GetComponentInParent(typeof(T));
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.Send(this, methodName, value, true, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Messages.Send(this, methodName, null, false, options);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        // Names ("Panel"), relative paths ("a/b") and absolute paths ("/Root/a/b"); active objects only.
        public static GameObject Find(string name)
        {
            bool absolute = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.tr;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.parentT;
                    if (t is null || t.go.name != parts[i])
                    {
                        break;
                    }
                }
                if (i < 0 && (!absolute || t.parentT is null))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (go.tagValue == tag && go.activeInHierarchy)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
    }
}
