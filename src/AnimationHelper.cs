/*
 * Runs time-based animations as coroutines on one lazily created runner object that survives scene
 * loads. Animate starts a coroutine that calls update with a progress value clamped to 0..1 from
 * Time.time, then marks itself done, unregisters and calls complete. enCours holds the coroutines
 * still running, so Cancel stops only live ones. If the animation ends inside StartCoroutine,
 * anim.coroutine is still null at that point, so Animate checks fini before registering it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs timed animations on a runner kept across scenes: update(t) every frame with t from 0 to 1,
/// then complete() once. Cancel may be called from inside complete.
/// </summary>
public class AnimationHelper : MonoBehaviour
{
    private class Anim
    {
        public Coroutine coroutine;
        public bool fini;
    }

    private static AnimationHelper runner;
    private static HashSet<Coroutine> enCours = new HashSet<Coroutine>();

    private static AnimationHelper getRunner()
    {
        // Also true after the runner object has been destroyed. The set is cleared because its
        // coroutines ended with that object.
        if (runner == null)
        {
            GameObject go = new GameObject("AnimationHelper");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<AnimationHelper>();
            enCours.Clear();
        }
        return runner;
    }

    public static Coroutine Animate(float startTime, float duration, Action<float> update, Action complete)
    {
        Anim anim = new Anim();
        Coroutine c = getRunner().StartCoroutine(animation(anim, startTime, duration, update, complete));
        anim.coroutine = c;
        // fini is already true when duration is 0 or less, or the end time has already passed: the
        // whole coroutine ran inside StartCoroutine.
        if (!anim.fini)
        {
            enCours.Add(c);
        }
        return c;
    }

    public static void Cancel(ref Coroutine c)
    {
        // a finished animation (or one already cancelled) is not stopped again
        if (c != null && enCours.Remove(c) && runner != null)
        {
            runner.StopCoroutine(c);
        }
        c = null;
    }

    private static IEnumerator animation(Anim anim, float startTime, float duration, Action<float> update, Action complete)
    {
        float t = 0;
        while (t < 1)
        {
            // Example: startTime 10, duration 2, Time.time 11 gives t = 0.5. A start time in the
            // future gives 0, and a duration of 0 gives 1 at once.
            t = duration > 0 ? Math.Min(1f, Math.Max(0f, (Time.time - startTime) / duration)) : 1f;
            if (update != null)
            {
                update(t);
            }
            if (t < 1)
            {
                yield return null;
            }
        }
        anim.fini = true;
        if (anim.coroutine != null)
        {
            // Removed before complete runs, so a Cancel called from complete finds nothing and
            // does not stop the coroutine.
            enCours.Remove(anim.coroutine);
        }
        if (complete != null)
        {
            complete();
        }
    }
}
