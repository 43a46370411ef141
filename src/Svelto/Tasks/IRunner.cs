/*
 * Contract for running, pausing, stopping and destroying IEnumerator coroutines.
 */
using System.Collections;

namespace Svelto.Tasks
{
    interface IRunner
    {
        void StartCoroutine(IEnumerator task);
        void StopAllCoroutines();
        bool paused { get; set; }
        void Destroy();
    }
}
