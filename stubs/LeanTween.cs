// Stand-in for the LeanTween tweening library: alpha tweens of canvas groups, one step per frame.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// LTDescr here has no public members, so none of LeanTween's chainable setters, such as
/// setOnComplete or setEase, exist in this stub.
/// </summary>
public class LTDescr
{
    internal CanvasGroup group;
    internal float from, to, time, elapsed;
}

public class LeanTween : MonoBehaviour
{
    static LeanTween runner;
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        if (runner == null)
        {
            tweens.Clear();
            runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
        }
        var d = new LTDescr { group = canvasGroup, from = canvasGroup.alpha, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    void Update()
    {
        foreach (var d in tweens.ToArray())
        {
            if (d.group == null) { tweens.Remove(d); continue; }
            d.elapsed += Time.deltaTime;
            float k = d.time > 0 ? Math.Min(1, d.elapsed / d.time) : 1;
            d.group.alpha = d.from + (d.to - d.from) * k;
            if (k >= 1) tweens.Remove(d);
        }
    }
}
