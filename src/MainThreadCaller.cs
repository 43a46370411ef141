using System;
using System.Collections.Generic;
using UnityEngine;

// Runs on the main thread, in order, the actions that any thread pushes.
public class MainThreadCaller : MonoBehaviour
{
    readonly Queue<Action> _actions = new Queue<Action>();

    public static MainThreadCaller Instance { get; private set; }

    public static void Init()
    {
        Instance = new GameObject("MainThreadCaller").AddComponent<MainThreadCaller>();
    }

    public void PushAction(Action action)
    {
        lock (_actions)
            _actions.Enqueue(action);
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (_actions)
            {
                if (_actions.Count == 0)
                    return;
                action = _actions.Dequeue();
            }
            action();
        }
    }
}
