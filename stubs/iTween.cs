// Stand-in for iTween, the outside tween library: a tween is an iTween component on the tweened object that moves
// one value from where it is to its target over "time" after "delay", then calls "oncomplete" and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum LoopType
    {
        none
    }

    public enum EaseType
    {
        linear,
        easeInSine,
        easeInCirc
    }

    string kind;
    Hashtable args;
    float elapsed;
    bool started;
    Vector3 from;
    Vector3 to;
    Color fromColor;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "position"); }
    public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color"); }
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            DestroyImmediate(tween);
        }
    }

    static void Launch(GameObject target, Hashtable args, string kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
    }

    float Get(string key, float value = 0)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : value;
    }

    bool IsLocal { get { return args["islocal"] is bool && (bool)args["islocal"]; } }

    Vector3 Current
    {
        get
        {
            return kind == "scale" ? transform.localScale : kind == "rotate" ? transform.localEulerAngles : IsLocal ? transform.localPosition : transform.position;
        }
        set
        {
            if (kind == "scale")
            {
                transform.localScale = value;
            }
            else if (kind == "rotate")
            {
                transform.localEulerAngles = value;
            }
            else if (IsLocal)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }

    float Ease(float t)
    {
        // With no "easetype" this stub eases linearly, and other ease types also fall back to
        // linear; iTween's default is easeOutExpo.
        switch (args["easetype"] is EaseType ? (EaseType)args["easetype"] : EaseType.linear)
        {
            case EaseType.easeInSine:
                return 1 - Mathf.Cos(t * Mathf.PI / 2);
            case EaseType.easeInCirc:
                return 1 - Mathf.Sqrt(1 - t * t);
        }
        return t;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        // A missing "time" is 0 here, so the tween jumps to its end on the first frame past the
        // delay; iTween defaults time to one second.
        float delay = Get("delay"), time = Get("time");
        if (elapsed < delay)
        {
            return;
        }
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (!started)
        {
            started = true;
            if (kind == "color")
            {
                fromColor = sprite.color;
            }
            else
            {
                from = Current;
                // RotateAdd reads only "x", "y" and "z" here; the "amount" Vector3 that iTween
                // also accepts is ignored.
                to = kind == "rotate" ? from + new Vector3(Get("x"), Get("y"), Get("z"))
                    : args.ContainsKey(kind) ? (Vector3)args[kind] : new Vector3(Get("x", from.x), Get("y", from.y), Get("z", from.z));
            }
        }
        float t = time <= 0 ? 1 : Mathf.Min((elapsed - delay) / time, 1);
        if (kind == "color")
        {
            sprite.color = Color.Lerp(fromColor, (Color)args["color"], Ease(t));
        }
        else
        {
            Current = Vector3.Lerp(from, to, Ease(t));
        }
        if (t >= 1)
        {
            DestroyImmediate(this);
            if (args.ContainsKey("oncomplete"))
            {
                GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
                target.SendMessage((string)args["oncomplete"], args["oncompleteparams"]);
            }
        }
    }
}
