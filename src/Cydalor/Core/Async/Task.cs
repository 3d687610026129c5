using System;
using System.Collections.Generic;

namespace Cydalor.Core.Async
{
    /// <summary>
    /// A result that arrives later. No threads: continuations run synchronously on whoever completes the task.
    /// </summary>
    public class Task
    {
        private bool _completed;
        private Exception _exception;
        private Action _succeeded = delegate { };
        private Action<Exception> _failed = delegate { };

        protected bool IsCompleted
        {
            get { return _completed; }
        }

        public static Task FromResult()
        {
            var task = new Task();
            task.Succeed();
            return task;
        }

        public static Task<T> FromResult<T>(T value)
        {
            var task = new Task<T>();
            task.Succeed(value);
            return task;
        }

        /// <summary>
        /// Succeeds when every task has succeeded; fails with the first failure.
        /// </summary>
        public static Task WhenAll(List<Task> tasks)
        {
            var all = new Task();
            int remaining = tasks.Count;
            if (remaining == 0)
            {
                all.Succeed();
                return all;
            }

            foreach (var task in tasks)
            {
                task.OnComplete(() =>
                {
                    remaining--;
                    if (remaining == 0)
                    {
                        all.Succeed();
                    }
                }, all.Fail);
            }
            return all;
        }

        /// <summary>
        /// Like WhenAll(List&lt;Task&gt;); its result lists the tasks.
        /// </summary>
        public static Task<List<Task<T>>> WhenAll<T>(List<Task<T>> tasks)
        {
            var results = new List<Task<T>>(tasks);
            var all = new Task<List<Task<T>>>();
            WhenAll(results.ConvertAll(task => (Task)task)).OnComplete(() => all.Succeed(results), all.Fail);
            return all;
        }

        /// <summary>
        /// Completes the task; a task completes only once.
        /// </summary>
        public void Succeed()
        {
            if (_completed)
            {
                return;
            }

            _completed = true;
            Action succeeded = _succeeded;
            _succeeded = null;
            _failed = null;
            succeeded();
        }

        /// <summary>
        /// Stores the exception and runs no continuation; tasks made by Then fail too.
        /// </summary>
        public void Fail(Exception exception)
        {
            if (_completed)
            {
                return;
            }

            _completed = true;
            _exception = exception ?? new Exception("Task failed");
            Action<Exception> failed = _failed;
            _succeeded = null;
            _failed = null;
            failed(_exception);
        }

        /// <summary>
        /// Runs the action at once when already succeeded, else when this succeeds. The returned task succeeds after it ran.
        /// </summary>
        public Task Then(Action action)
        {
            var next = new Task();
            OnComplete(() =>
            {
                action();
                next.Succeed();
            }, next.Fail);
            return next;
        }

        protected void OnComplete(Action succeeded, Action<Exception> failed)
        {
            if (!_completed)
            {
                _succeeded += succeeded;
                _failed += failed;
            }
            else if (_exception == null)
            {
                succeeded();
            }
            else
            {
                failed(_exception);
            }
        }
    }

    public class Task<T> : Task
    {
        public T Result { get; private set; }

        public void Succeed(T value)
        {
            if (IsCompleted)
            {
                return;
            }

            Result = value;
            Succeed();
        }

        public Task Then(Action<T> action)
        {
            var next = new Task();
            OnComplete(() =>
            {
                action(Result);
                next.Succeed();
            }, next.Fail);
            return next;
        }
    }
}
