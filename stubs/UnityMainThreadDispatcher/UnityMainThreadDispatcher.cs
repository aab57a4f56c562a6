// Stand-in for the UnityMainThreadDispatcher package: a MonoBehaviour singleton that runs queued
// actions and coroutines on the main thread, from its Update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static readonly Queue<Action> queue = new Queue<Action>();
    static UnityMainThreadDispatcher instance;

    /// <summary>The dispatcher, made on first use on the main thread where none is in the scene.</summary>
    public static UnityMainThreadDispatcher Instance()
    {
        if (instance == null)
        {
            new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
        }
        return instance;
    }

    /// <summary>Safe from any thread.</summary>
    public void Enqueue(Action action)
    {
        lock (queue)
        {
            queue.Enqueue(action);
        }
    }

    public void Enqueue(IEnumerator action) => Enqueue(() => StartCoroutine(action));

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Update()
    {
        while (true)
        {
            Action next;
            lock (queue)
            {
                if (queue.Count == 0) return;
                next = queue.Dequeue();
            }
            next();
        }
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
