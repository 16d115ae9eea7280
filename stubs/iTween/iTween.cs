// Stand-in for the iTween animation library (global class iTween): MoveTo and RotateBy tweens over simulated
// time, driven by the tween component's Update, with the hash keys, ease and loop types that the game passes.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    enum EaseType { linear }
    enum LoopType { none, loop }

    enum Method { MoveTo, RotateBy }

    Method method;
    Hashtable args;
    string tweenName;
    float time = 1f, elapsed;
    EaseType easeType = EaseType.linear;
    LoopType loopType = LoopType.none;
    bool begun, stopped;
    Vector3 from, to;
    Quaternion startRotation;

    /// <summary>Key/value pairs, as iTween.Hash("x", 1, "time", 2f, ...).</summary>
    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        return h;
    }

    /// <summary>Moves to the world position whose "x", "y", "z" are given (the others stay).</summary>
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, Method.MoveTo, args);

    /// <summary>Rotates by "x", "y", "z" full turns (1 = 360 degrees) about the object's own axes.</summary>
    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, Method.RotateBy, args);

    /// <summary>Stops every running tween that was given this "name".</summary>
    public static void StopByName(string name)
    {
        foreach (var t in FindObjectsOfType<iTween>().Where(t => t.tweenName == name && !t.stopped)) t.Stop();
    }

    static void Launch(GameObject target, Method method, Hashtable args)
    {
        // A call that repeats a running tween (as from an Update) leaves it running; another tween of the
        // same kind on the object replaces it.
        foreach (var running in target.GetComponents<iTween>().Where(t => !t.stopped && t.method == method))
        {
            if (SameArgs(running.args, args)) return;
            running.Stop();
        }
        var tween = target.AddComponent<iTween>();
        tween.method = method;
        tween.args = args;
        tween.tweenName = args["name"] as string;
        if (args.ContainsKey("time")) tween.time = Convert.ToSingle(args["time"]);
        if (args.ContainsKey("easetype")) tween.easeType = (EaseType)Enum.Parse(typeof(EaseType), args["easetype"].ToString(), true);
        if (args.ContainsKey("looptype")) tween.loopType = (LoopType)Enum.Parse(typeof(LoopType), args["looptype"].ToString(), true);
    }

    static bool SameArgs(Hashtable a, Hashtable b) =>
        a.Count == b.Count && a.Keys.Cast<object>().All(k => b.ContainsKey(k) && Equals(a[k], b[k]));

    void Stop() { stopped = true; Destroy(this); }

    static float Arg(Hashtable args, string key) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : 0f;

    void Begin()
    {
        begun = true;
        if (method == Method.MoveTo)
        {
            from = transform.position;
            to = new Vector3(args.ContainsKey("x") ? Arg(args, "x") : from.x,
                             args.ContainsKey("y") ? Arg(args, "y") : from.y,
                             args.ContainsKey("z") ? Arg(args, "z") : from.z);
        }
        else
        {
            startRotation = transform.localRotation;
            to = new Vector3(Arg(args, "x"), Arg(args, "y"), Arg(args, "z")) * 360f;
        }
    }

    float Ease(float p) => p; // linear, the only ease type the game uses

    void Apply(float p)
    {
        float e = Ease(p);
        if (method == Method.MoveTo) transform.position = Vector3.LerpUnclamped(from, to, e);
        else transform.localRotation = startRotation * Quaternion.Euler(to * e);
    }

    void Update()
    {
        if (stopped) return;
        if (!begun) Begin();
        elapsed += Time.deltaTime;
        if (time <= 0f) { Apply(1f); Stop(); return; }
        // A loop rewinds to where it began and plays again.
        while (elapsed >= time)
        {
            Apply(1f);
            elapsed -= time;
            if (loopType == LoopType.none) { Stop(); return; }
        }
        Apply(elapsed / time);
    }
}
