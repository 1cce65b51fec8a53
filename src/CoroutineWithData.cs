using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a coroutine on owner and keeps the last value it yielded in result; yield coroutine to
/// wait for it to finish.
/// </summary>
public class CoroutineWithData
{
    public Coroutine coroutine;
    public object result;
    private IEnumerator target;

    public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        coroutine = owner.StartCoroutine(Run());
    }

    private IEnumerator Run()
    {
        while (target.MoveNext())
        {
            result = target.Current;
            // Passed on so that waits (web requests, nested coroutines) still hold this one.
            yield return result;
        }
    }
}
