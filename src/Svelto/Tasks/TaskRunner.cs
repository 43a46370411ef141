using System.Collections;
using UnityEngine;

namespace Svelto.Tasks
{
    public class TaskRunner
    {
        static TaskRunner _instance;
        readonly IRunner _runner = new GameObject("TaskRunner").AddComponent<MonoRunner>();

        public static TaskRunner Instance => _instance ?? (_instance = new TaskRunner());

        public void RunManaged(IEnumerator task)
        {
            var tasks = new SerialTaskCollection();
            tasks.Add(task);
            _runner.StartCoroutine(Pausable(tasks));
        }

        public void PauseManaged()
        {
            _runner.paused = true;
        }

        public void ResumeManaged()
        {
            _runner.paused = false;
        }

        IEnumerator Pausable(IEnumerator task)
        {
            while (true)
            {
                while (_runner.paused)
                    yield return null;
                if (!task.MoveNext())
                    yield break;
                yield return task.Current;
            }
        }
    }

    class MonoRunner : MonoBehaviour, IRunner
    {
        public bool paused { get; set; }

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
