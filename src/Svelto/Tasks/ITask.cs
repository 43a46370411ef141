/*
 * Contract for work started by Execute, reporting progress and completion.
 */
using System;

namespace Svelto.Tasks
{
    public interface ITask
    {
        event Action<bool> onComplete;

        bool isDone { get; }
        float progress { get; }

        void Execute();
    }
}
