/*
 * Hands work from any thread to Unity's main thread. Callers add entries to a static queue under a
 * lock. Update empties that queue every frame and starts each entry as a coroutine on this
 * component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using UnityEngine;

namespace Game.Managers.AsyncManager
{
    public class AsyncManager : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance shares one queue, and whichever instance updates first drains
        /// it.
        /// </summary>
        private static readonly Queue<Action> ExecutionQueue = new Queue<Action>();
    
        /// <summary>
        /// Entries run while the lock is held, so other threads calling InvokeIntoMainThread block
        /// until the drain finishes.
        /// </summary>
        public void Update()
        {
            lock (ExecutionQueue)
            {
                while (ExecutionQueue.Count > 0)
                {
                    ExecutionQueue.Dequeue().Invoke();
                }
            }
        }

        public void InvokeIntoMainThread(IEnumerator action)
        {
            lock (ExecutionQueue)
            {
                ExecutionQueue.Enqueue(() => {
                    StartCoroutine(action);
                });
            }
        }

        /// <summary>
        /// The wrapper turns a plain action into a one-step coroutine, so both overloads share one
        /// queue. The action runs synchronously when StartCoroutine begins it.
        /// </summary>
        public void InvokeIntoMainThread(Action action) => InvokeIntoMainThread(ActionWrapper(action));

        IEnumerator ActionWrapper(Action a)
        {
            a();
            yield return null;
        }
    }
}
