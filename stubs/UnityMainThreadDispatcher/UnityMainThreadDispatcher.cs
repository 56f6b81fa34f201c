// Stand-in for UnityMainThreadDispatcher: queues work from any thread and runs it in the scene instance's Update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Update runs queued actions one at a time outside the lock and logs any exception, continuing
/// until the queue is empty, including actions enqueued meanwhile.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher _instance;
    [NonSerialized] private readonly Queue<Action> _executionQueue = new Queue<Action>();

    public static UnityMainThreadDispatcher Instance()
    {
        if (_instance == null) _instance = FindObjectOfType<UnityMainThreadDispatcher>();
        if (_instance == null)
            throw new Exception("UnityMainThreadDispatcher could not find the UnityMainThreadDispatcher object. Please ensure you have added it to your scene.");
        return _instance;
    }

    public void Enqueue(Action action) { lock (_executionQueue) _executionQueue.Enqueue(action); }

    public void Update()
    {
        while (true)
        {
            Action next;
            lock (_executionQueue) { if (_executionQueue.Count == 0) return; next = _executionQueue.Dequeue(); }
            try { next(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    private void Awake() { if (_instance == null) _instance = this; }
    private void OnDestroy() { if (_instance == this) _instance = null; }
}
