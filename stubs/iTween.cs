// Stand-in for the iTween tweening library: a tween is a behaviour added to its target that
// advances with the frames; a new tween of the same kind on an object replaces the running one.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutBounce
    }

    string kind;
    float duration, elapsed;
    EaseType easeType;
    Vector3 from, to;
    float fromAlpha, toAlpha;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    /// <summary>Moves the local coordinates named "x", "y" and "z" over "time" with "easetype".</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tween = Launch(target, "move", args["time"] == null ? 1 : Convert.ToSingle(args["time"]));
        if (args["easetype"] is EaseType ease) tween.easeType = ease;
        tween.from = tween.to = target.transform.localPosition;
        if (args["x"] != null) tween.to.x = Convert.ToSingle(args["x"]);
        if (args["y"] != null) tween.to.y = Convert.ToSingle(args["y"]);
        if (args["z"] != null) tween.to.z = Convert.ToSingle(args["z"]);
    }

    /// <summary>The scale swings out by amount and settles back to where it was.</summary>
    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        var tween = Launch(target, "punch", time);
        tween.from = target.transform.localScale;
        tween.to = amount;
    }

    /// <summary>Fades the alpha of the target's renderers; a time of 0 sets it at once.</summary>
    public static void FadeTo(GameObject target, float alpha, float time)
    {
        var tween = Launch(target, "fade", time);
        var first = target.GetComponent<Renderer>();
        tween.fromAlpha = first == null ? 1 : first.color.a;
        tween.toAlpha = alpha;
        if (time <= 0) tween.Apply(1);
    }

    static iTween Launch(GameObject target, string kind, float time)
    {
        foreach (var running in target.components.OfType<iTween>().Where(t => t.kind == kind).ToList())
            DestroyImmediate(running);
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.duration = time;
        return tween;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        Apply(Math.Min(1, elapsed / duration));
    }

    void Apply(float t)
    {
        if (kind == "move")
            transform.localPosition = Vector3.Lerp(from, to, Ease(t));
        else if (kind == "punch")
            transform.localScale = from + to * (MathF.Sin(t * MathF.PI * 6) * (1 - t));
        else
            foreach (var renderer in RenderersOf(gameObject))
                renderer.color.a = fromAlpha + (toAlpha - fromAlpha) * t;
        if (t >= 1) DestroyImmediate(this);
    }

    static System.Collections.Generic.IEnumerable<Renderer> RenderersOf(GameObject go) =>
        go.components.OfType<Renderer>().Concat(go.transform.children.SelectMany(c => RenderersOf(c.gameObject)));

    float Ease(float t)
    {
        if (easeType != EaseType.easeOutBounce) return t;
        const float n = 7.5625f, d = 2.75f;
        if (t < 1 / d) return n * t * t;
        if (t < 2 / d) return n * (t -= 1.5f / d) * t + 0.75f;
        if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
        return n * (t -= 2.625f / d) * t + 0.984375f;
    }
}
