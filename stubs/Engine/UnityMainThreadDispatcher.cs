// Stand-in for the UnityMainThreadDispatcher plug-in: actions queued from any thread run in the main thread's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static readonly Queue<Action> queue = new Queue<Action>();
    static UnityMainThreadDispatcher instance;

    public static UnityMainThreadDispatcher Instance()
    {
        if (instance == null)
            throw new Exception("No UnityMainThreadDispatcher exists: the scene must hold an object with this component.");
        return instance;
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    public void Enqueue(Action action)
    {
        lock (queue)
        {
            queue.Enqueue(action);
        }
    }

    public void Update()
    {
        // Actions run outside the lock so other threads can keep queueing meanwhile.
        while (true)
        {
            Action action;
            lock (queue)
            {
                if (queue.Count == 0)
                    return;
                action = queue.Dequeue();
            }
            action();
        }
    }
}
