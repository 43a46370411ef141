using System;
using System.Collections;
using System.Collections.Generic;

namespace Svelto.Tasks
{
    // Runs its tasks one after another. An IEnumerator that yields another IEnumerator runs that one to
    // its end first; an ITask is executed, then waited for. Whatever else a task yields goes up to the runner.
    public class SerialTaskCollection : IEnumerator
    {
        readonly List<object> _tasks = new List<object>();
        IEnumerator _run;
        int _index;

        public event Action onComplete;
        public bool isRunning { get; private set; }
        public float progress => (float)_index / _tasks.Count;
        public object Current { get; private set; }

        public void Add(IEnumerator task)
        {
            _tasks.Add(task);
        }

        public void Add(ITask task)
        {
            _tasks.Add(task);
        }

        public bool MoveNext()
        {
            _run = _run ?? Run();
            isRunning = _run.MoveNext();
            Current = _run.Current;
            if (!isRunning && onComplete != null)
                onComplete();
            return isRunning;
        }

        public void Reset()
        {
        }

        IEnumerator Run()
        {
            for (; _index < _tasks.Count; _index++)
            {
                var task = _tasks[_index] as ITask;
                if (task != null)
                {
                    task.Execute();
                    while (!task.isDone)
                        yield return null;
                }
                else
                {
                    var running = new Stack<IEnumerator>();
                    running.Push((IEnumerator)_tasks[_index]);
                    while (running.Count > 0)
                    {
                        var current = running.Peek();
                        if (!current.MoveNext())
                            running.Pop();
                        else if (current.Current is IEnumerator nested)
                            running.Push(nested);
                        else
                            yield return current.Current;
                    }
                }
                // a task that ends yields once, so that a pause holds the collection before the next one
                yield return null;
            }
        }
    }
}
