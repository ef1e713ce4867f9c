// Stand-in for the U3D.Threading task library: work on the thread pool, continuation on the engine's main thread.
using System;
using System.Threading;
using UnityEngine;

namespace U3D.Threading.Tasks
{
    public class Task<T>
    {
        readonly System.Threading.Tasks.Task<T> inner;

        Task(System.Threading.Tasks.Task<T> inner) { this.inner = inner; }

        /// <summary>Runs the function on the thread pool.</summary>
        public static Task<T> Run(Func<T> function)
        {
            return new Task<T>(System.Threading.Tasks.Task.Run(function));
        }

        /// <summary>Once the work is done, posts the continuation to the main thread (run during a frame).</summary>
        public void ContinueInMainThreadWith(Action<Task<T>> continuation)
        {
            SynchronizationContext main = EngineHost.MainContext;
            inner.ContinueWith(_ => main.Post(__ => continuation(this), null));
        }

        public bool IsFaulted { get { return inner.IsFaulted; } }

        /// <summary>The function's result; rethrows its exception if it failed.</summary>
        public T Result
        {
            get
            {
                if (inner.IsFaulted) throw inner.Exception.InnerException;
                return inner.Result;
            }
        }
    }
}
