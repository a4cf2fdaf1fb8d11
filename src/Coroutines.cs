/*
 * Static coroutine helpers to be started elsewhere: run an action after a scaled or real-time
 * delay, or wait a number of physics seconds measured on Time.fixedTime, one fixed step at a time.
 */
using System;
using System.Collections;
using UnityEngine;

public static class Coroutines
{
    //General coroutines are here:
    public static IEnumerator DelayedAction(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action?.Invoke();
    }

    public static IEnumerator DelayedActionUnscaled(float delay, Action action)
    {
        yield return new WaitForSecondsRealtime(delay);
        action?.Invoke();
    }

    //General coroutines related to physics are here:
    public static IEnumerator WaitForFixedSecondsCoroutine(float time)
    {
        float startTime = Time.fixedTime;

        // A zero or negative time ends without yielding at all.
        while (Time.fixedTime < startTime + time)
        {
            yield return new WaitForFixedUpdate();
        }
    }
}
