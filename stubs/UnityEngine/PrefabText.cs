// Stand-in for Unity's prefab and scene files: the project's text format (see DESIGN.md), read into objects.
//   # comment
//   Panel/Button: UIButton BoxCollider          object at a path ('.' = the prefab root) and its components
//   Panel/Label.UILabel.text = "Hello"          <path>.<ComponentType>.<field>[.<subfield>] = <value>
//   Bot: @Bot                                   a copy of a Resources prefab at that path
// Values: numbers, true/false, "strings", enum names, (x, y[, z[, w]]), @resource, #object, [a, b], null.
// Scene files use the same lines, but a path starts with a root object's name. Every null serialized
// reference field left afterwards gets a blank placeholder (a child object or a blank asset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class PrefabText
    {
        const int PlaceholderDepth = 3;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool referencesLoaded;

        sealed class Doc
        {
            internal string file;
            internal GameObject root;
            internal readonly List<GameObject> roots = new List<GameObject>();
            internal readonly Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
            internal readonly List<GameObject> created = new List<GameObject>();
            internal readonly HashSet<(object, string)> written = new HashSet<(object, string)>();
        }

        internal static GameObject LoadPrefab(string file, string name, Action<GameObject> onRoot)
        {
            Doc doc = new Doc { file = file };
            Read(doc, () =>
            {
                doc.root = Create(doc, name, null, "");
                onRoot(doc.root);
            });
            return doc.root;
        }

        internal static List<GameObject> LoadScene(string file)
        {
            Doc doc = new Doc { file = file };
            Read(doc, null);
            return doc.roots;
        }

        static void Read(Doc doc, Action start)
        {
            bool was = EngineLoop.creatingAssets;
            EngineLoop.creatingAssets = true;
            try
            {
                start?.Invoke();
                string[] lines = File.ReadAllLines(doc.file);
                List<int> fieldLines = new List<int>();
                for (int n = 0; n < lines.Length; n++)
                {
                    string line = lines[n].Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    int eq = line.IndexOf(" = ", StringComparison.Ordinal);
                    int colon = line.IndexOf(": ", StringComparison.Ordinal);
                    if (colon < 0 && line.EndsWith(":"))
                    {
                        colon = line.Length - 1;
                    }
                    if (eq >= 0 && (colon < 0 || eq < colon))
                    {
                        fieldLines.Add(n);
                    }
                    else if (colon >= 0)
                    {
                        string[] typeNames = line.Substring(colon + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        GameObject go = typeNames.Length > 0 && typeNames[0].StartsWith("@")
                            ? Place(doc, line.Substring(0, colon).Trim(), typeNames[0].Substring(1))
                            : Node(doc, line.Substring(0, colon).Trim(), true);
                        foreach (string typeName in typeNames)
                        {
                            if (typeName.StartsWith("@"))
                            {
                                continue;
                            }
                            Type t = FindType(typeName);
                            if (t is null)
                            {
                                Error(doc, n, "unknown component type " + typeName);
                            }
                            else if (go.GetComponent(t) is null || go.GetComponent(t).GetType() != t)
                            {
                                go.AddComponent(t);
                            }
                        }
                    }
                    else
                    {
                        Error(doc, n, "neither 'path: components' nor 'target = value'");
                    }
                }
                foreach (int n in fieldLines)
                {
                    string line = lines[n].Trim();
                    int eq = line.IndexOf(" = ", StringComparison.Ordinal);
                    try
                    {
                        SetField(doc, line.Substring(0, eq).Trim(), line.Substring(eq + 3).Trim());
                    }
                    catch (Exception e)
                    {
                        Error(doc, n, e.Message);
                    }
                }
                foreach (GameObject go in doc.created.ToArray())
                {
                    Fill(doc, go, 0);
                }
            }
            finally
            {
                EngineLoop.creatingAssets = was;
            }
        }

        static void Error(Doc doc, int line, string message)
        {
            Debug.LogError(doc.file + ":" + (line + 1) + ": " + message);
        }

        static GameObject Create(Doc doc, string name, GameObject parent, string path)
        {
            GameObject go = new GameObject(name);
            if (parent is null)
            {
                doc.roots.Add(go);
            }
            else
            {
                go.tr.parentT = parent.tr;
                parent.tr.children.Add(go.tr);
            }
            doc.byPath[path] = go;
            doc.created.Add(go);
            return go;
        }

        // A path from the prefab root ("." is the root) or, in a scene, from a root object's name.
        static GameObject Node(Doc doc, string path, bool create)
        {
            if (path.StartsWith("./"))
            {
                path = path.Substring(2);
            }
            if (path == "." || path.Length == 0)
            {
                return doc.root ?? throw new FormatException("a scene has no '.' root");
            }
            if (doc.byPath.TryGetValue(path, out GameObject found) || !create)
            {
                return found;
            }
            int slash = path.LastIndexOf('/');
            GameObject parent = slash < 0 ? doc.root : Node(doc, path.Substring(0, slash), true);
            return Create(doc, path.Substring(slash + 1), parent, path);
        }

        // A prefab placed in the file ("Bot: @Bot"): a copy of its tree at that path, its objects reachable by path.
        static GameObject Place(Doc doc, string path, string prefab)
        {
            GameObject copy = (GameObject)Object.Instantiate(Resources.Load(prefab, typeof(GameObject)) ?? throw new FormatException("no prefab " + prefab));
            int slash = path.LastIndexOf('/');
            GameObject parent = slash < 0 ? doc.root : Node(doc, path.Substring(0, slash), true);
            copy.name = path.Substring(slash + 1);
            if (parent is null)
            {
                doc.roots.Add(copy);
            }
            else
            {
                copy.tr.parentT = parent.tr;
                parent.tr.children.Add(copy.tr);
            }
            Register(doc, copy, path);
            return copy;
        }

        static void Register(Doc doc, GameObject go, string path)
        {
            doc.byPath[path] = go;
            foreach (Transform t in go.tr.children)
            {
                Register(doc, t.go, path + "/" + t.go.name);
            }
        }

        static void SetField(Doc doc, string target, string value)
        {
            for (int i = target.LastIndexOf('.'); i >= 0; i = i == 0 ? -1 : target.LastIndexOf('.', i - 1))
            {
                GameObject go = i == 0 ? doc.root : Node(doc, target.Substring(0, i), false);
                if (go is null)
                {
                    continue;
                }
                string rest = target.Substring(i + 1);
                Component best = null;
                int bestLength = 0;
                foreach (Component c in go.components)
                {
                    foreach (string n in new[] { c.GetType().FullName, c.GetType().Name })
                    {
                        if (rest.StartsWith(n + ".", StringComparison.Ordinal) && n.Length > bestLength)
                        {
                            best = c;
                            bestLength = n.Length;
                        }
                    }
                }
                if (!(best is null))
                {
                    string[] parts = rest.Substring(bestLength + 1).Split('.');
                    doc.written.Add((best, parts[0]));
                    SetPath(doc, best, parts, 0, value);
                    return;
                }
            }
            throw new FormatException("no object with that component for " + target);
        }

        static void SetPath(Doc doc, object target, string[] parts, int i, string value)
        {
            MemberInfo m = FindMember(target.GetType(), parts[i]) ?? throw new FormatException("no field " + parts[i] + " in " + target.GetType().FullName);
            FieldInfo f = m as FieldInfo;
            PropertyInfo p = m as PropertyInfo;
            Type mt = f != null ? f.FieldType : p.PropertyType;
            object v;
            if (i == parts.Length - 1)
            {
                v = Parse(doc, value, mt);
            }
            else
            {
                v = (f != null ? f.GetValue(target) : p.GetValue(target)) ?? Activator.CreateInstance(mt, true);
                SetPath(doc, v, parts, i + 1, value);
            }
            if (f != null)
            {
                f.SetValue(target, v);
            }
            else
            {
                p.SetValue(target, v);
            }
        }

        static MemberInfo FindMember(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members);
                if (f != null && !f.IsStatic)
                {
                    return f;
                }
            }
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, Members);
                if (p != null && p.CanWrite)
                {
                    return p;
                }
            }
            return null;
        }

        static object Parse(Doc doc, string text, Type t)
        {
            if (text == "null")
            {
                return null;
            }
            if (t == typeof(string))
            {
                return text.StartsWith("\"") ? Unquote(text) : text;
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, text.Replace('|', ','));
            }
            if (t.IsPrimitive)
            {
                return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                string inner = text.StartsWith("[") && text.EndsWith("]") ? text.Substring(1, text.Length - 2) : text;
                List<string> items = Split(inner);
                IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = Parse(doc, items[i], et);
                    if (t.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return Reference(doc, text, t);
            }
            if (text.StartsWith("("))
            {
                List<string> parts = Split(text.Substring(1, text.Length - 2));
                float[] n = parts.ConvertAll(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                float Get(int i, float d) => i < n.Length ? n[i] : d;
                if (t == typeof(Vector2)) return new Vector2(Get(0, 0f), Get(1, 0f));
                if (t == typeof(Vector3)) return new Vector3(Get(0, 0f), Get(1, 0f), Get(2, 0f));
                if (t == typeof(Vector4)) return new Vector4(Get(0, 0f), Get(1, 0f), Get(2, 0f), Get(3, 0f));
                if (t == typeof(Color)) return new Color(Get(0, 0f), Get(1, 0f), Get(2, 0f), Get(3, 1f));
                if (t == typeof(Rect)) return new Rect(Get(0, 0f), Get(1, 0f), Get(2, 0f), Get(3, 0f));
                if (t == typeof(Quaternion)) return Quaternion.Euler(Get(0, 0f), Get(1, 0f), Get(2, 0f));
            }
            throw new FormatException("cannot read '" + text + "' as " + t.Name);
        }

        static Object Reference(Doc doc, string text, Type t)
        {
            GameObject go;
            if (text.StartsWith("@"))
            {
                string path = text.Substring(1).Trim('"');
                Object asset = t == typeof(Transform) ? Resources.Load(path, typeof(GameObject)) : Resources.Load(path, t);
                if (asset is null)
                {
                    throw new FormatException("no resource " + path + " of type " + t.Name);
                }
                go = asset as GameObject;
                if (go is null || t == typeof(GameObject) || t == typeof(Object))
                {
                    return asset;
                }
            }
            else if (text.StartsWith("#"))
            {
                go = Node(doc, text.Substring(1).Trim('"'), false) ?? throw new FormatException("no object " + text);
                if (t == typeof(GameObject) || t == typeof(Object))
                {
                    return go;
                }
            }
            else
            {
                throw new FormatException("a reference starts with @ or #: " + text);
            }
            return go.GetComponent(t) ?? throw new FormatException(text + " has no " + t.Name);
        }

        static string Unquote(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length - 1)
                {
                    c = s[++i];
                    c = c == 'n' ? '\n' : c == 't' ? '\t' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        // Splits at top-level commas, keeping quoted strings, (...) and [...] together.
        static List<string> Split(string s)
        {
            List<string> items = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quoted)
                {
                    if (c == '\\')
                    {
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == '(' || c == '[')
                {
                    depth++;
                }
                else if (c == ')' || c == ']')
                {
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    items.Add(s.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            string last = s.Substring(start).Trim();
            if (last.Length > 0 || items.Count > 0)
            {
                items.Add(last);
            }
            return items;
        }

        // Blank placeholders for serialized reference fields still null and not written in the file.
        static void Fill(Doc doc, GameObject go, int depth)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Transform)
                {
                    continue;
                }
                foreach (FieldInfo f in Cloner.SerializedFields(c.GetType()))
                {
                    Type ft = f.FieldType;
                    if (typeof(Object).IsAssignableFrom(ft) && ft != typeof(Object) && f.GetValue(c) is null && !doc.written.Contains((c, f.Name)))
                    {
                        object v = Placeholder(doc, ft, f.Name, go, depth);
                        if (!(v is null))
                        {
                            f.SetValue(c, v);
                        }
                    }
                }
            }
        }

        static object Placeholder(Doc doc, Type ft, string name, GameObject owner, int depth)
        {
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                if (depth >= PlaceholderDepth)
                {
                    return null;
                }
                Type ct = ft == typeof(Collider) ? typeof(BoxCollider) : ft == typeof(Renderer) ? typeof(MeshRenderer) : ft;
                if (ct != typeof(GameObject) && ct != typeof(Transform) && ct != typeof(Component) && ct.IsAbstract)
                {
                    return null;
                }
                GameObject child = new GameObject(name);
                child.tr.parentT = owner.tr;
                owner.tr.children.Add(child.tr);
                object result = ct == typeof(GameObject) ? child : ct == typeof(Transform) || ct == typeof(Component) ? child.tr : (object)child.AddComponent(ct);
                Fill(doc, child, depth + 1);
                return result;
            }
            Type at = ft == typeof(Texture) ? typeof(Texture2D) : ft;
            if (at.IsAbstract || at.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is null)
            {
                return null;
            }
            Object asset = (Object)Activator.CreateInstance(at, true);
            asset.name = name;
            return asset;
        }

        // Component types by full name in every loaded assembly; UnityEngine types also by short name.
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found))
            {
                return found;
            }
            for (int pass = 0; pass < 2 && found is null; pass++)
            {
                if (pass == 1)
                {
                    LoadReferences();
                }
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = a.GetType(name) ?? (a == typeof(Object).Assembly ? a.GetType("UnityEngine." + name) : null);
                    if (found != null && typeof(Component).IsAssignableFrom(found))
                    {
                        break;
                    }
                    found = null;
                }
            }
            if (found != null)
            {
                types[name] = found;
            }
            return found;
        }

        // Loads the program's own assemblies (beside it), since a scene may name types no code has touched yet.
        static void LoadReferences()
        {
            if (referencesLoaded)
            {
                return;
            }
            referencesLoaded = true;
            foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    Assembly.Load(AssemblyName.GetAssemblyName(dll));
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
