// Stand-in for iTween 2.x: move, rotate and value tweens run by a component over simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Hashtable args;
    private string type;
    private bool by, local, started;
    private float time, delay, elapsed;
    private Vector3 start, end;
    private object from, to;
    private static readonly List<iTween> tweens = new List<iTween>();

    // Keeps the harness's frame loop running until the running tweens have arrived.
    static iTween()
    {
        EngineLoop.BusyChecks.Add(() =>
        {
            tweens.RemoveAll(t => t == null || t.type == null);
            return tweens.Exists(t => t.isActiveAndEnabled);
        });
    }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            // An odd trailing argument is dropped here; iTween's Hash logs an error and returns
            // null when the count is odd.
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, Clean(args), "value", false);
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Clean(args), "move", false);
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    // Jumps to the given position now and tweens back to where the object was.
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Hashtable a = Clean(args);
        bool isLocal = GetBool(a, "islocal");
        Vector3 current = isLocal ? target.transform.localPosition : target.transform.position;
        Vector3 origin = TargetPosition(a, current);
        if (isLocal)
        {
            target.transform.localPosition = origin;
        }
        else
        {
            target.transform.position = origin;
        }
        a.Remove("x");
        a.Remove("y");
        a.Remove("z");
        a["position"] = current;
        Launch(target, a, "move", false);
    }

    // Moves by an offset along the object's own axes, in world units.
    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, Clean(args), "move", true);
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        Launch(target, Hash("rotation", rotation, "time", time), "rotate", false);
    }

    private static void Launch(GameObject target, Hashtable args, string type, bool by)
    {
        if (type != "value")
        {
            foreach (iTween running in target.GetComponents<iTween>())
            {
                if (running.type == type)
                {
                    running.Finish();
                }
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.type = type;
        tween.by = by;
        tween.local = !by && GetBool(args, "islocal");
        // Only time sets the duration: a speed key is ignored here, while iTween derives the
        // duration from speed when it is given.
        tween.time = GetFloat(args, "time", 1f);
        tween.delay = GetFloat(args, "delay", 0f);
        tweens.Add(tween);
    }

    // Copies the table with lower-case keys, since callers reuse theirs and mix cases.
    private static Hashtable Clean(Hashtable args)
    {
        Hashtable copy = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            copy[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
        }
        return copy;
    }

    private static float GetFloat(Hashtable args, string key, float fallback)
    {
        return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    private static bool GetBool(Hashtable args, string key)
    {
        return args.Contains(key) && Convert.ToBoolean(args[key]);
    }

    private static Vector3 TargetPosition(Hashtable args, Vector3 current)
    {
        Vector3 v = args["position"] is Vector3 ? (Vector3)args["position"] : current;
        v.x = GetFloat(args, "x", v.x);
        v.y = GetFloat(args, "y", v.y);
        v.z = GetFloat(args, "z", v.z);
        return v;
    }

    private void Update()
    {
        if (type == null)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!started)
        {
            // No onstart callback is sent here, unlike iTween, which calls it once the delay has
            // passed.
            Begin();
        }
        float p = time <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / time);
        // The curve is always smoothstep (p 0.5 gives 0.5·0.5·2 = 0.5), and easetype and looptype
        // are ignored; iTween eases with easeOutExpo unless told otherwise and can loop.
        Apply(p * p * (3f - 2f * p), p >= 1f);
        if (p >= 1f)
        {
            Finish();
            Callback("oncomplete", args["oncompleteparams"]);
        }
    }

    private void Begin()
    {
        started = true;
        if (type == "move")
        {
            start = local ? transform.localPosition : transform.position;
            end = by ? start + transform.rotation * TargetPosition(args, Vector3.zero) : TargetPosition(args, start);
        }
        else if (type == "rotate")
        {
            start = local ? transform.localEulerAngles : transform.eulerAngles;
            end = (Vector3)args["rotation"];
        }
        else
        {
            from = args["from"];
            to = args["to"];
        }
    }

    private void Apply(float p, bool done)
    {
        if (type == "move")
        {
            Vector3 v = done ? end : Vector3.Lerp(start, end, p);
            if (local)
            {
                transform.localPosition = v;
            }
            else
            {
                transform.position = v;
            }
        }
        else if (type == "rotate")
        {
            Vector3 e = done ? end : new Vector3(Angle(start.x, end.x, p), Angle(start.y, end.y, p), Angle(start.z, end.z, p));
            if (local)
            {
                transform.localEulerAngles = e;
            }
            else
            {
                transform.eulerAngles = e;
            }
        }
        else
        {
            object value;
            if (from is Vector2)
            {
                value = done ? to : Vector2.Lerp((Vector2)from, (Vector2)to, p);
            }
            else if (from is Vector3)
            {
                value = done ? to : Vector3.Lerp((Vector3)from, (Vector3)to, p);
            }
            else
            {
                // Anything other than Vector2 or Vector3 is converted to float here, so a Color or
                // Rect, which iTween's ValueTo accepts, throws.
                float a = Convert.ToSingle(from), b = Convert.ToSingle(to);
                value = done ? b : a + (b - a) * p;
            }
            Callback("onupdate", value);
            return;
        }
        Callback("onupdate", args["onupdateparams"]);
    }

    private static float Angle(float a, float b, float p)
    {
        float d = (b - a) % 360f;
        if (d > 180f)
        {
            d -= 360f;
        }
        else if (d < -180f)
        {
            d += 360f;
        }
        return a + d * p;
    }

    private void Callback(string key, object param)
    {
        string method = args[key] as string;
        if (method == null)
        {
            return;
        }
        GameObject target = args[key + "target"] as GameObject;
        if (target == null)
        {
            target = gameObject;
        }
        if (param == null)
        {
            target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Finish()
    {
        type = null;
        Destroy(this);
    }
}
