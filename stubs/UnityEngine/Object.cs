// Stand-in for UnityEngine.Object: names, ids, Unity's null for destroyed objects, Instantiate, Destroy.
using System;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;

        [NonSerialized] internal int instanceId = --nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal Object CloneShallow()
        {
            Object o = (Object)MemberwiseClone();
            o.instanceId = --nextId;
            o.name = name + "(Clone)";
            return o;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o is null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        internal static bool Alive(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aa = Alive(a), ba = Alive(b);
            if (!aa || !ba)
            {
                return !aa && !ba;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, position, rotation);
        }

        // At the end of the frame.
        public static void Destroy(Object obj)
        {
            if (Alive(obj))
            {
                EngineLoop.destroys.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (Alive(obj))
            {
                EngineLoop.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go is null && target is Component c)
            {
                go = c.gameObject;
            }
            if (Alive(go))
            {
                // A child object, or a component on one, marks its whole root hierarchy here with
                // no message, whereas Unity warns that DontDestroyOnLoad only works for root
                // GameObjects and components on them.
                go.transform.root.gameObject.dontDestroy = true;
            }
        }

        // The first object of that type on an active scene object.
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (go.activeInHierarchy)
                {
                    Component c = go.GetComponent(type);
                    if (!(c is null))
                    {
                        return c;
                    }
                }
            }
            return null;
        }
    }
}
