// Stand-in for Unity's message dispatch: methods found by name at any visibility, exceptions logged.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> cache = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

        // Methods of that name, most derived first, with at most one parameter.
        internal static List<MethodInfo> Methods(Type type, string name)
        {
            if (!cache.TryGetValue(type, out Dictionary<string, List<MethodInfo>> byName))
            {
                byName = new Dictionary<string, List<MethodInfo>>();
                cache[type] = byName;
            }
            if (!byName.TryGetValue(name, out List<MethodInfo> list))
            {
                list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
                        {
                            list.Add(m);
                        }
                    }
                }
                byName[name] = list;
            }
            return list;
        }

        internal static MethodInfo Pick(Type type, string name, object value, bool hasValue)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in Methods(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    none = none ?? m;
                }
                else if (one is null && (value is null || ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    one = m;
                }
            }
            return hasValue ? one ?? none : none ?? one;
        }

        internal static object Invoke(object target, MethodInfo m, object value)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    return m.Invoke(target, null);
                }
                Type pt = ps[0].ParameterType;
                if (value is null && pt.IsValueType)
                {
                    value = Activator.CreateInstance(pt);
                }
                return m.Invoke(target, new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // Lifecycle messages (Awake, Start, Update...): no argument.
        internal static object Lifecycle(Behaviour b, string name)
        {
            MethodInfo m = Pick(b.GetType(), name, null, false);
            if (m is null || m.GetParameters().Length != 0)
            {
                return null;
            }
            return Invoke(b, m, null);
        }

        internal static bool Has(Behaviour b, string name)
        {
            return Methods(b.GetType(), name).Count > 0;
        }

        internal static bool Call(Component c, string name, object value, bool hasValue)
        {
            if (!(c is MonoBehaviour) || c.destroyed)
            {
                return false;
            }
            MethodInfo m = Pick(c.GetType(), name, value, hasValue);
            if (m is null)
            {
                return false;
            }
            object result = Invoke(c, m, value);
            if (result is System.Collections.IEnumerator e && m.ReturnType == typeof(System.Collections.IEnumerator))
            {
                ((MonoBehaviour)c).StartCoroutine(e);
            }
            return true;
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                any |= Call(c, name, value, hasValue);
            }
            Complain(any, name, options);
        }

        internal static void Complain(bool any, string name, SendMessageOptions options)
        {
            if (!any && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }
    }
}
