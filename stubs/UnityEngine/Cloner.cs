// Stand-in for Unity's Instantiate: a deep copy of an object tree through its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                return original.CloneShallow();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasCreating = EngineLoop.creatingAssets;
            EngineLoop.creatingAssets = true;
            GameObject root;
            try
            {
                root = CopyTree(src, null, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map, 0);
                    }
                }
            }
            finally
            {
                EngineLoop.creatingAssets = wasCreating;
            }
            root.name = src.name + "(Clone)";
            root.tr.lp = position ?? src.tr.position;
            root.tr.lr = rotation ?? src.tr.rotation;
            if (!wasCreating)
            {
                EngineLoop.Adopt(root);
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.selfActive = src.selfActive;
            go.tr.lp = src.tr.lp;
            go.tr.lr = src.tr.lr;
            go.tr.ls = src.tr.ls;
            map[src] = go;
            map[src.tr] = go.tr;
            if (!(parent is null))
            {
                go.tr.parentT = parent;
                parent.children.Add(go.tr);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform t in src.tr.children)
            {
                CopyTree(t.go, go.tr, map);
            }
            return go;
        }

        // Fields Unity would serialize: public or [SerializeField], not [NonSerialized], of a serializable type.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType, true))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static bool Serializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1)
            {
                return Serializable(t.GetElementType(), false);
            }
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0], false);
            }
            if (t.IsValueType && t.Namespace == "UnityEngine")
            {
                return true;
            }
            return !t.IsAbstract && !t.IsGenericType && !t.IsArray && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v = CopyValue(f.GetValue(src), map, depth);
                if (v != Skip)
                {
                    f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine"))
            {
                return v;
            }
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list)
                {
                    copy.Add(CopyValue(e, map, depth));
                }
                return copy;
            }
            // Plain serializable classes are copied only down to eight nested levels; a deeper one
            // returns Skip, so its field keeps whatever the new instance was built with, whereas
            // Unity's serializer goes down to ten levels.
            if (depth > 7 || !Serializable(t, false))
            {
                return Skip;
            }
            object result = t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType && t.GetConstructor(Type.EmptyTypes) != null)
            {
                result = Activator.CreateInstance(t);
            }
            CopyFields(v, result, map, depth + 1);
            return result;
        }
    }
}
